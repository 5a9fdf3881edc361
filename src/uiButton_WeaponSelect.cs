/*
 * Drives one weapon-select HUD button: after the player starts, a per-frame coroutine handles its
 * hotkey, refreshes the ammo label, enlarges the button for the equipped weapon and dims it when
 * the clip is empty.
 */
using UnityEngine;
using System.Collections;

public class uiButton_WeaponSelect : MonoBehaviour {

	public WeaponType	Type; 
	public KeyCode		m_keyCode;
	WeaponScript		myWeap;
	UnityEngine.UI.Button button;
	CanvasGroup canvasGroup;
	public UnityEngine.UI.Image image;
	Transform trans;
	public UnityEngine.UI.Text Ammo;

	int stamp_ammo;

	public ScaleTo anm_scale_getAmmo;

	/// <summary>
	/// Must run before the coroutine, which reads the weapon cached here; the Button is fetched
	/// only on mobile.
	/// </summary>
	void OnPlayerStart(PlayerScript pScript) {
		trans = transform;
		myWeap = pScript.AllWeapons[(int)Type];
		if (Application.isMobilePlatform)
			button = GetComponent<UnityEngine.UI.Button>();
		canvasGroup = GetComponent<CanvasGroup>();
		if (Ammo)
			StartCoroutine("customUpdate");
	}

	/// <summary>
	/// Restarts the coroutine on re-enable only once OnPlayerStart has set myWeap.
	/// </summary>
	void OnEnable() {
		if (Ammo && myWeap != null)
			StartCoroutine("customUpdate");
	}

	void OnDisable() {
		StopCoroutine("customUpdate");
	}



	IEnumerator customUpdate () 
	{
		while (true)
		{

			if (Input.GetKeyDown(m_keyCode)) {
				// Fist is selectable even with an empty clip.
				if (myWeap.ammoClip > 0 || Type == WeaponType.Fist)
					GameManager.self.OnWeaponSelect(this);
			}

			if (stamp_ammo != myWeap.ammoClip)
			{
				Ammo.text = string.Empty + myWeap.ammoClip;
				if (myWeap.ammoClip > stamp_ammo)
					anm_scale_getAmmo.enabled = true;
				stamp_ammo = myWeap.ammoClip;
			}

			if (GameManager.self.LocalPlayer.currentWeapon.Type == Type) 
			{
				trans.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}
			else trans.localScale = new Vector3(1f, 1f, 1f);
			


			if (myWeap.ammoClip <= 0)
			{
				if (Application.isMobilePlatform)
					button.enabled = false;

				canvasGroup.alpha = 0.1f;
			}
			else {
				canvasGroup.alpha = 1f;

				if (Application.isMobilePlatform)
					button.enabled = true;
			
			}

			yield return null;
		}
	}

}
