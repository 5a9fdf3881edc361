using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A seat of the custom match page: the seated fighter's icon and its remove button, or the add
/// icon when the seat is empty.
/// </summary>
public class rosterButton : MonoBehaviour
{
	public int ID;
	public Image image;
	public ScaleTo anm_scale_portrait;
	public GameObject bttnRemove;

	void OnEnable()
	{
		GameObject seat = ModeManager.currentGameMode.Combatants[ID];
		if(seat != null)
		{
			image.sprite = seat.GetComponent<CharacterScript>().icon;
			bttnRemove.SetActive(true);
		}
		else
		{
			image.sprite = customMenu.self.iconAddCombatant;
			bttnRemove.SetActive(false);
		}
	}
}
