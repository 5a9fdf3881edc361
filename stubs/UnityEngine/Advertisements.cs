// Stand-in for Unity Ads (UnityEngine.Advertisements): shows nothing and earns nothing; Show only logs and counts. Nothing is paid or bought.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		// Host-set: whether an ad is ready (default true).
		public static bool isInitialized = true;
		// Host-read: how many ads Show would have shown.
		public static int shownCount;

		public static bool IsReady() { return isInitialized; }
		public static void Show() { Show(null); }

		public static void Show(string placementId)
		{
			if (!isInitialized) return;
			shownCount++;
			Debug.Log("Advertisement: interstitial shown" + (placementId == null ? "" : " (" + placementId + ")"));
		}

		public static void Reset() { isInitialized = true; shownCount = 0; }
	}
}
