/*
 * Drives the match-setup screen. Awake fills the combatant slots from menuMain's roster. OnEnable
 * picks the online or quick-match title, and offline it switches the current mode to
 * customGameMode. SetDifficulty saves the choice and updates the coin-multiplier text.
 * UpdateButtons decides which controls are shown. OnDisable turns the chosen difficulty into the
 * goal score and condition message that GameManager displays.
 */
using UnityEngine;
using UnityEngine.UI;

public class customMenu : MonoBehaviour 
{

	public static customMenu self;
	public Sprite iconAddCombatant;

	public GameObject obj_Okay;
	public GameObject obj_Warning;
	public GameObject obj_Difficulty;
	public GameObject obj_Waiting;

	public GameObject[] buttonsDifficulty;
	public ScaleTo anm_scale_coinMultiplier;
	public Text Title;
	public Text coinMultiplier;

	void Awake()
	{
		self = this;
		// Starts at slot 1, so slot 0 is left as it is.
		for(int i = 1; i < ModeManager.currentGameMode.Combatants.Length;i++)
		{
			ModeManager.currentGameMode.Combatants[i] = menuMain.self.AllCombatants[i];
		}
	}

	void OnEnable()
	{
		if(FakeMultiplayer.Connected)
		{
			Title.text = "ONLINE MATCH";
		}
		else
		{
			Title.text = "QUICK MATCH";

			// From here on, edits to currentGameMode change customGameMode, since both refer to
			// the same object.
			ModeManager.currentGameMode = ModeManager.customGameMode;
		}
		
		GlobalVals.currentGameState = GameState.MENU_CUSTOM;
		UpdateButtons();
		SetDifficulty(ModeManager.currentGameMode.Difficulty);
	}
	void OnDisable()
	{	
		// Difficulty maps to a goal score. Case 1, for instance, gives 20 and the message "Get
		// [20] kills to win!", with the number in red rich text.
		switch(ModeManager.currentGameMode.Difficulty)
		{
			case Diff.LIGHT:
				ModeManager.currentGameMode.GoalScore = 15;
				break;
			case 1:
				ModeManager.currentGameMode.GoalScore = 20;
				break;
    		case Diff.HEAVY:
				ModeManager.currentGameMode.GoalScore = 25;
				break;
		}
		ModeManager.currentGameMode.ConditionMessage = "Get <color=red>["+ModeManager.currentGameMode.GoalScore.ToString()+"]</color> kills to win!";
	}

	public void SetDifficulty(int d)
	{
		// The multiplier animation plays only when the value actually changes.
		if(ModeManager.currentGameMode.Difficulty != d)	anm_scale_coinMultiplier.enabled = true;
		ModeManager.currentGameMode.Difficulty = d;
		DataManager.self.Save();
		switch(d)
		{
			case Diff.LIGHT:
				coinMultiplier.text = "no bonus";
			break;
			case 1:
				coinMultiplier.text = "x25%";
				break;
			case Diff.HEAVY:
				coinMultiplier.text = "x50%";
				break;
		}
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		int i = 0;
		// Counts the filled combatant slots.
		for (int x = 0; x < ModeManager.currentGameMode.Combatants.Length;x++)
		{
			if(ModeManager.currentGameMode.Combatants[x] != null)
			{
				i++;
			}
		}
		if(FakeMultiplayer.Connected)
		{
			obj_Okay.SetActive(false);
			obj_Difficulty.SetActive(false);
			obj_Warning.SetActive(false);
			obj_Waiting.SetActive(true);
		}
		else
		{
		// Offline, starting needs at least two combatants. With fewer, a warning replaces the Okay
		// and difficulty controls.
		if(i > 1)
		{
			obj_Okay.SetActive(true);
			obj_Difficulty.SetActive(true);
			obj_Warning.SetActive(false);
		}
		else
		{
			obj_Okay.SetActive(false);
			obj_Difficulty.SetActive(false);
			obj_Warning.SetActive(true);
		}
		}
		for (int x = 0; x < buttonsDifficulty.Length;x++)
		{
			// The difficulty value doubles as the button index, so button x is highlighted for
			// difficulty x.
			if(ModeManager.currentGameMode.Difficulty == x)
			{
				buttonsDifficulty[x].GetComponent<Outline>().effectColor = Color.yellow;
			}
			else
			{
				buttonsDifficulty[x].GetComponent<Outline>().effectColor = Color.black;
			}
		}
	}
	public void EditCombatant(rosterButton button)
	{
		// Online, only slot 0 can be edited.
		if(FakeMultiplayer.Connected && button.ID>0) return;
		menuMain.self.roster.selectedSlot = button.ID;
		menuMain.self.Goto_CharSelect();
		menuMain.self.ShowGeneralButtons();
	}
	public void OnAdd(rosterButton button)
	{
	}
	public void RemoveCombatant(rosterButton button)
	{
		// Empties the slot and resets its button to the add icon before the control checks run
		// again.
		ModeManager.currentGameMode.Combatants[button.ID] = null;
		button.image.sprite = self.iconAddCombatant;
		button.anm_scale_portrait.enabled = true;
		button.bttnRemove.SetActive(false);
		UpdateButtons();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			menuMain.self.CustomToMain();
		}
	}
}
