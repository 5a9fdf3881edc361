/*
 * Holds the icon and text fields for one character's end-of-match entry.
 */
using UnityEngine;

using UnityEngine.UI;

public class EndGameCard : MonoBehaviour 
{
	public Image UIT_AvatarIcon;
	public Text UIT_AvatarName;
	public Text UIT_AvatarKills;
}
