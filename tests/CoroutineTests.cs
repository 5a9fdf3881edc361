using UnityEngine;
using Xunit;

// Coroutines of the first commit: stopped by name from inside, and stopped by deactivation.
public class CoroutineTests
{
	public CoroutineTests() { Engine.Reset(); }

	[Fact]
	public void AWeaponOfARemoteOwnerStopsItsOwnLoopAndNeverFires()
	{
		WeaponScript weapon = null;
		Engine.Build(() =>
		{
			var owner = new GameObject("remote").AddComponent<CharacterScript>();
			owner.myHealth = 100;
			weapon = new GameObject("pistol").AddComponent<WeaponScript>();
			weapon.myOwner = owner;
		});
		ControlManager.inputShoot = true;
		Engine.RunSeconds(1);
		ControlManager.inputShoot = false;
		Assert.True(weapon.TriggerPressed);
		Assert.Equal(32, weapon.ammoClip);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void DeactivatingAPopupStopsItsDelayedSwap()
	{
		popup_reward popup = null;
		Engine.Build(() =>
		{
			popup = new GameObject("reward").AddComponent<popup_reward>();
			popup.Obj1 = new GameObject("opening");
			popup.Obj2 = new GameObject("opened");
		});
		Engine.RunSeconds(0.5f);
		popup.gameObject.SetActive(false);
		Engine.RunSeconds(2);
		Assert.True(popup.Obj1.activeSelf);
		Assert.False(popup.Obj2.activeSelf);
		popup.gameObject.SetActive(true);
		Engine.RunSeconds(1.6f);
		Assert.False(popup.Obj1.activeSelf);
		Assert.True(popup.Obj2.activeSelf);
	}
}
