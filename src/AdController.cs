using UnityEngine;
using UnityEngine.Advertisements;

public class AdController : MonoBehaviour
{
	public void ShowAdvertisement()
	{
		if(Advertisement.IsReady())
		{
			Advertisement.Show();
		}
	}
}
