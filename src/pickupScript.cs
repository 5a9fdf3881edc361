using UnityEngine;
using System.Collections;

/// <summary>
/// A pickup on an "ITEM" trigger; its kind is the Class of the itemOfInterest beside it. A map
/// pickup hides when taken and comes back after respawnDelay; a dropped weapon (isDrop) is gone.
/// </summary>
public class pickupScript : MonoBehaviour {

	public int Amount = 25;
	public WeaponType Type;
	public float respawnDelay = 10f;
	public bool isDrop;

	itemOfInterest myItem;

	void Awake() {
		myItem = GetComponent<itemOfInterest>();
	}

	void Start() {
		GameManager.AllPickups.Add(this);
	}

	public void Take(CharacterScript taker) {
		bool isLocal = taker == GameManager.self.LocalPlayer;
		switch (myItem.Class)
		{
			case pickupType.Health:
				taker.myHealth += Amount;
				if (isLocal)
				{
					GameManager.self.OnGotHealth();
					// Online the avatar takes the hits, so it gets the health too, as in PlayerScript.Spawn.
					if (taker.myNetScript != null) taker.myNetScript.myHealth = taker.myHealth;
				}
				break;
			case pickupType.Weapon:
				WeaponScript[] weapons = taker.isBOT ? taker.WEAPmanager.Weapons : taker.AllWeapons;
				weapons[(int)Type].ammoClip += Amount;
				if (isLocal)
					GameManager.self.OnGotWeapon(Type);
				break;
			case pickupType.Coins:
				if (isLocal)
				{
					GameManager.self.Coins_pickedUp += Amount;
					GameManager.self.UIHUD_CoinMsg.GetCoin(Amount);
				}
				break;
		}

		if (isDrop)
		{
			Destroy(gameObject);
			return;
		}
		myItem.Active = false;
		gameObject.SetActive(false);
		// An inactive object runs no coroutines, so the GameManager waits out the delay.
		GameManager.self.StartCoroutine(Respawn());
	}

	IEnumerator Respawn() {
		yield return new WaitForSeconds(respawnDelay);
		myItem.Active = true;
		gameObject.SetActive(true);
	}
}
