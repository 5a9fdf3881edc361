using UnityEngine;

/// <summary>
/// The weapons in a fighter's hand, in WeaponType order; index 0 is the default weapon.
/// </summary>
public class WeaponHolder : MonoBehaviour {

	public CharacterScript AIscript;
	public WeaponScript[] Weapons;

	int[] startClips;

	void Awake() {
		startClips = new int[Weapons.Length];
		for (int i = 0; i < Weapons.Length; i++)
			startClips[i] = Weapons[i].ammoClip;
	}

	// Network avatars never spawn through OnSpawned, so their weapons learn the owner here.
	void Start() {
		for (int i = 0; i < Weapons.Length; i++)
			Weapons[i].myOwner = AIscript;
	}

	public void OnSpawned() {
		for (int i = 0; i < Weapons.Length; i++)
		{
			Weapons[i].myOwner = AIscript;
			Weapons[i].ammoClip = startClips[i];
		}
		AIscript.currentWeapon = Weapons[0];
		SelectWeapon(0);
	}

	public void OnKilled() {
		for (int i = 0; i < Weapons.Length; i++)
			Weapons[i].gameObject.SetActive(false);
	}

	public void SelectWeapon(int id) {
		for (int i = 0; i < Weapons.Length; i++)
			Weapons[i].gameObject.SetActive(i == id);
	}
}
