/*
 * A weapon owned by a bare CharacterScript is built through Engine.Build and the shoot input is
 * held for a second: the trigger registers, the 32-round clip stays full and no exception escapes.
 */
using UnityEngine;
using Xunit;

// Coroutines stopped by name from inside.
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
}
