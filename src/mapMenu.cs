/*
 * Map selection screen. Choosing an unlocked map starts a game. Choosing a locked map buys it with
 * coins when affordable, or otherwise opens the shop. The replay toggle flips SaveReplay between 0
 * and 1, saves it, and applies either lowered or normal graphics settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class mapMenu : MonoBehaviour 
{

	public Text map_name;
	public Text map_desc;
	public Text map_cost;
	public GameObject[] map_locked;
	public Text[] map_values;
	public GameObject obj_RecordMatch;

	public GameObject obj_ReplayButton;
	public Text obj_ReplayButtonText;
	public Text obj_ReplayWarning;

	void OnEnable()
	{
		UpdateInfo();
	}
	public void ToggleReplay()
	{
		// Any value other than 1 counts as off and is switched to 1.
		if(ModeManager.currentGameMode.SaveReplay == 1)
		{
			ModeManager.currentGameMode.SaveReplay = 0;
		}
		else
		{
			ModeManager.currentGameMode.SaveReplay = 1;
		}
		DataManager.self.Save();
		UpdateReplayState();

	}
	private void UpdateReplayState()
	{
		if(ModeManager.currentGameMode.SaveReplay == 1)
		{
			obj_ReplayButton.GetComponent<Outline>().effectColor = Color.green;
			obj_ReplayButtonText.text = "ON";
			// Replay mode turns anti-aliasing off, caps the frame rate at 30 and sets 960x540
			// fullscreen at 30 Hz.
			QualitySettings.antiAliasing = 0;
			Application.targetFrameRate = 30;
			Screen.SetResolution(960,540,true,30);
			obj_ReplayWarning.text = "GRAPHIC QUALITY SLIGHTLY LOWERED!";
		}
		else
		{
			obj_ReplayButton.GetComponent<Outline>().effectColor = Color.black;
			obj_ReplayButtonText.text = "OFF";
			menuMain.self.SetGraphicsQuality();
			obj_ReplayWarning.text = "ONLY FOR FAST DEVICES!";
		}
	}
	public void SetMap(int i)
	{
		if(DataManager.CurrentPlayerData.UnlockedMaps[i] == true)
		{
			ModeManager.currentGameMode.map = MapManager.self.AllMaps[i];
			// Starting from this menu clears any active mission.
			MissionManager.currentMission = null;
			menuMain.self.StartGame();
		}
		else
		{
			// For example, with 300 coins and a cost of 250, the player keeps 50 and the map
			// unlocks. The screen refreshes instead of starting a game.
			if(DataManager.CurrentPlayerData.Coins >= MapManager.self.AllMaps[i].Cost)
			{
				DataManager.CurrentPlayerData.Coins -= MapManager.self.AllMaps[i].Cost;
				DataManager.CurrentPlayerData.UnlockedMaps[i] = true;
				DataManager.self.Save();
				//Update Menu
				UpdateInfo();
			}
			else
			{
				menuMain.self.Goto_Shop();
			}
		}
		
	}
	
	private void UpdateInfo()
	{
		// map_locked and map_values are parallel to AllMaps. The price is written only for maps
		// that are still locked.
		for(int i = 0; i < MapManager.self.AllMaps.Length; i++)
		{
			if(DataManager.CurrentPlayerData.UnlockedMaps[i] == true)
			{
				map_locked[i].SetActive(false);
			}
			else
			{
				map_locked[i].SetActive(true);
				map_values[i].text = MapManager.self.AllMaps[i].Cost.ToString();
			}
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			menuMain.self.MapSelectionToCustom();
		}
	}
}
