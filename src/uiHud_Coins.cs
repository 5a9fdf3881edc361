/*
 * Shows the HUD object with the coin gain, so 5 displays "+5".
 */
using UnityEngine;

public class uiHud_Coins : MonoBehaviour {

public UnityEngine.UI.Text	Text;


	public void GetCoin(int Coin) {
		gameObject.SetActive(true);
		Text.text = "+" + Coin;
	}
}
