/*
 * Sets the attached Text to Msg only when the current mode's type equals Mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdaptMessageToMode : MonoBehaviour 
{
	public GameType Mode;
	public string Msg;
	
	void Start () 
	{
		if(ModeManager.currentGameMode.type == Mode)
		{
			GetComponent<Text>().text = Msg;
		}
	}
}
