using UnityEngine;

public class uiHud_killMsg : MonoBehaviour {

	public UnityEngine.UI.Text Text;

	/// <summary>
	/// Shows "killer killed victim"; a kill by the local player (offline its PlayerScript, online
	/// its avatar) earns one coin.
	/// </summary>
	public void GetKill(CharacterScript victim, CharacterScript killer) {
		Text.text = NameOf(killer) + " killed " + NameOf(victim);
		gameObject.SetActive(true);
		if (isLocal(killer))
		{
			GameManager.self.Coins_fromKills++;
			GameManager.self.UIHUD_CoinMsg.GetCoin(1);
		}
	}

	// As on the game-over cards: anyone neither a bot nor a remote player is "YOU".
	bool isLocal(CharacterScript Char) {
		return !Char.isBOT && !Char.isNetRemote;
	}

	string NameOf(CharacterScript Char) {
		return isLocal(Char) ? "YOU" : Char.myName;
	}
}
