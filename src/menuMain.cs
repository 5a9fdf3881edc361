using UnityEngine;
using System.Collections;

public class menuMain : MonoBehaviour
{
	public static menuMain self;
	public GameObject[] AllCombatants;
	public popup_searching FakeMP_Searching;
	public rosterMenu roster;

	// Pages, shown one at a time.
	public GameObject menPage_Main;
	public GameObject menPage_CustomMatch;
	public GameObject menPage_MapSelection;
	public GameObject menPage_CharSelect;
	public GameObject menPage_Shop;
	public GameObject generalButtons;

	void Awake()
	{
		self = this;
	}

	void Start()
	{
		// The player's fighter is the first one until another is picked.
		if(ModeManager.customGameMode.Combatants[0] == null)
			ModeManager.customGameMode.Combatants[0] = AllCombatants[0];
		SetGraphicsQuality();
		LoadScreen.self.Hide();
		Destroy(GlobalVals.LoadScreenOBJ_active);
		if(GlobalVals.GotoRoster)
		{
			GlobalVals.GotoRoster = false;
			MainToCustom();
		}
	}

	public void ShowPage(GameObject page)
	{
		menPage_Main.SetActive(false);
		menPage_CustomMatch.SetActive(false);
		menPage_MapSelection.SetActive(false);
		menPage_CharSelect.SetActive(false);
		menPage_Shop.SetActive(false);
		page.SetActive(true);
	}

	public void MainToCustom()
	{
		// customMenu writes its first seats into the current mode, so that must be the custom one.
		ModeManager.currentGameMode = ModeManager.customGameMode;
		ShowPage(menPage_CustomMatch);
	}

	public void CustomToMain()
	{
		ShowPage(menPage_Main);
	}

	public void CustomToMapSelection()
	{
		ShowPage(menPage_MapSelection);
	}

	public void MapSelectionToCustom()
	{
		ShowPage(menPage_CustomMatch);
	}

	public void Goto_CharSelect()
	{
		ShowPage(menPage_CharSelect);
	}

	public void Goto_Shop()
	{
		ShowPage(menPage_Shop);
	}

	public void ShowGeneralButtons()
	{
		generalButtons.SetActive(true);
	}

	public void SetGraphicsQuality()
	{
		if(GlobalVals.game_graphicMode == GraphicsMode.PERFORMANCE)
		{
			QualitySettings.antiAliasing = 0;
			Application.targetFrameRate = 30;
		}
		else
		{
			QualitySettings.antiAliasing = 4;
			Application.targetFrameRate = 60;
		}
	}

	public void StartGame()
	{
		StartCoroutine(LoadGame());
	}

	IEnumerator LoadGame()
	{
		LoadScreen.self.Show();
		while(LoadScreen.self.transitioning)
		{
			yield return null;
		}
		Application.LoadLevel(ModeManager.currentGameMode.map.Scene);
	}
}
