using UnityEngine;

/// <summary>
/// Turns the touch keys and the right finger into the player's shoot and look input, and toggles
/// sniping with the secondary shot key.
/// </summary>
public class ControlManager : MonoBehaviour {

	public static ControlManager self;
	public static bool inputShoot;
	public static float input_lookValue;

	public GameObject hudObjectSnipe;
	public ScaleTo anm_snipe;

	void Awake() {
		self = this;
	}

	// Reads GetTouchDown, which touchButtons sets in its Update and clears in its LateUpdate.
	void Update() {
		if (GlobalVals.GetTouch != null)
		{
			inputShoot = GlobalVals.GetTouch[(int)touchButtons.KEYS.Shot_pri];
			if (GlobalVals.GetTouchDown[(int)touchButtons.KEYS.ShotSec])
				processSnipeButton();
		}
		input_lookValue = GlobalVals.rightFingerInput.x;
	}

	public void processSnipeButton() {
		WeaponScript weap = GameManager.self.LocalPlayer.currentWeapon;
		if (!weap.CanSnipe)
			return;
		if (hudObjectSnipe.activeSelf)
			OnSnipeCancel();
		else
		{
			hudObjectSnipe.SetActive(true);
			weap.OnSnipe();
		}
	}

	public void OnSnipeCancel() {
		hudObjectSnipe.SetActive(false);
		GameManager.self.LocalPlayer.currentWeapon.OnSnipeCancel();
	}
}
