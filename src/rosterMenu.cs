using UnityEngine;

public class rosterMenu : MonoBehaviour
{
	public int selectedSlot;

	/// <summary>
	/// Called by the fighter buttons of the character selection page.
	/// </summary>
	public void PickCombatant(int index)
	{
		ModeManager.currentGameMode.Combatants[selectedSlot] = menuMain.self.AllCombatants[index];
		menuMain.self.ShowPage(menuMain.self.menPage_CustomMatch);
	}
}
