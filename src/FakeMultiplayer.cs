/*
 * A persistent singleton fakes online matchmaking. The init coroutine fetches a page and checks it
 * for an expected marker string. It then shows a search and fills the current game mode with
 * random combatants, a random map, HEAVY difficulty and a pistol start, and starts the game. The
 * check repeats every 15 seconds until it fails, Cancel is called or the menu scene loads. The
 * coroutine is stopped by its string name, so it has to be started by name too.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.IO;

public class FakeMultiplayer : MonoBehaviour {

	public static FakeMultiplayer instance;
	public string CheckUri = "http://google.com";
	
	/// <summary>
	/// Only the first 80 characters are read. The whole buffer is appended, so a shorter reply
	/// leaves null characters at the end. Any status outside 200–298, or any exception, yields an
	/// empty string.
	/// </summary>
	public string GetHtmlFromUri(string resource)
	{
		string html = string.Empty;
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
		
		try
		{
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
			{
				bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200; 
								 
				if (isSuccess)
				{
					using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
					{
						//We are limiting the array to 80 so we don't have
						//to parse the entire html document
						char[] cs = new char[80];
						reader.Read(cs, 0, cs.Length);
						foreach(char ch in cs)
						{
							html +=ch;
						}
					}
				}
			}
		}
		catch(System.Exception)
		{	return string.Empty;
		}
		return html;
	}
	//#######################################
	void Awake()
	{
		// A second copy is destroyed, so the first instance survives scene loads alone.
		if (instance!=null) { Destroy(gameObject); return; }
		
		DontDestroyOnLoad(gameObject);
		instance = this;	
	}
	
	//#######################################
	public void Cancel()
	{
		StopCoroutine("init");
		menuMain.self.FakeMP_Searching.Hide("Left Match");
	}
	
	//#######################################
	public static bool Connected;
	IEnumerator init()
	{
		while(true)
		{
			string HtmlText = GetHtmlFromUri(CheckUri);
			
			// An empty reply means no connection; the loop returns to the menu scene, waits for
			// the menu to exist, reports and ends.
			if ( HtmlText =="")
			{
				Connected = false;
				if (Application.loadedLevel != 0)
				Application.LoadLevel(0);
				
				while(menuMain.self == null) yield return null;
				menuMain.self.FakeMP_Searching.Hide("No connection");
				
				break; // End Story; No InternetConnection
			}
			else
			if ( !HtmlText.Contains("schema.org/WebPage"))
			{
				Connected = false;
				if (Application.loadedLevel != 0)
				Application.LoadLevel(0);
				
				while(menuMain.self == null) yield return null;
				menuMain.self.FakeMP_Searching.Hide("Error Connecting");
				
				break; // End Story; No InternetConnection
			}
			
			
			if (Application.loadedLevel==0)
			{
				menuMain.self.FakeMP_Searching.Show("Searching for battle");
				
				// The integer overload waits a whole number of seconds from 1 to 5.
				yield return new WaitForSeconds(Random.Range(1,6));
				
				menuMain.self.FakeMP_Searching.Hide("Battle Found");
				
				Connected = true;
				
				// Seat 0 keeps the player's own choice from the custom mode.
				ModeManager.currentGameMode.Combatants[0] = ModeManager.customGameMode.Combatants[0];
				// The number of seats filled is drawn once; the seats past it are left empty.
				int seats = Random.Range(2,ModeManager.currentGameMode.Combatants.Length+1);
				for(int i=1 ;i<ModeManager.currentGameMode.Combatants.Length;i++)
				ModeManager.currentGameMode.Combatants[i] = i < seats ? menuMain.self.AllCombatants[Random.Range(0,menuMain.self.AllCombatants.Length)] : null;
				ModeManager.currentGameMode.Difficulty = Diff.HEAVY;// crazy!!
				ModeManager.currentGameMode.map = MapManager.self.AllMaps[Random.Range(0,MapManager.self.AllMaps.Length)];
				DataManager.CurrentPlayerData.StartWeapon = (int)WeaponType.Pistol; //single pistol!
				menuMain.self.menPage_CustomMatch.SetActive(true);
				
				yield return new WaitForSeconds(5.0f);
				
				menuMain.self.FakeMP_Searching.Hide("Starting Battle");
				MissionManager.currentMission=null;
				menuMain.self.StartGame();
			}
			
			yield return new WaitForSeconds(15.0f);
		}
	}
	
	//#######################################
	void OnLevelWasLoaded()
	{
		// Going back to the menu ends any running search and clears the connected flag.
		if (Application.loadedLevel ==0)
		{
		Connected = false;
		StopCoroutine("init");
		}
	}
	
}
