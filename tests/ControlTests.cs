using System.IO;
using UnityEngine;
using Xunit;

// The HUD, pause and the controls as the user plays them, then their rules.
public class ControlTests
{
	/// <summary>
	/// Used to put the player on a named pickup, so the scene must contain an object with that
	/// name.
	/// </summary>
	static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

	/// <summary>
	/// The delta defaults to zero, so a Began touch carries no movement.
	/// </summary>
	static Touch Finger(int id, Vector2 at, TouchPhase phase, Vector2 delta = default(Vector2))
	{
		return new Touch { fingerId = id, position = at, phase = phase, deltaPosition = delta };
	}

	[Fact]
	public void WeaponKeysFollowTheClipsAndTheHudShowsPickupsAndHits()
	{
		// Difficulty 0 is chosen before ok and map 0 after it. The match opens with the pistol
		// selected: its button is scaled to 1.2, while the magnum, which is not owned yet, is
		// dimmed to alpha 0.1.
		Play play = Scene.Start("custom", "difficulty", "0", "ok", "map", "0");
		GameManager gm = GameManager.self;
		CharacterScript me = gm.LocalPlayer;
		uiButton_WeaponSelect pistol = gm.SelectionButtons[1], magnum = gm.SelectionButtons[2];
		Assert.Equal(1.2f, pistol.transform.localScale.x);
		Assert.Equal(0.1f, magnum.GetComponent<CanvasGroup>().alpha);

		me.myTrans.position = At("MagnumPickup");
		// Two frames after the player is placed on the magnum pickup, the magnum button shows 6
		// rounds at full alpha, and the weapon pickup sound is the last clip played at a point.
		Engine.RunFrames(2);
		Assert.Equal("6", magnum.Ammo.text);
		Assert.Equal(1f, magnum.GetComponent<CanvasGroup>().alpha);
		Assert.Same(gm.uiSfx_gotWeap, AudioSource.lastClipAtPoint);
		// Weapon commands count from 1 for the fist, so 3 is the magnum and 4 is the club picked
		// up below. Selecting one scales its button up to 1.2 and sets the previous one back to 1.
		play.Run("weapon", "3");
		Assert.Equal(WeaponType.Magnum, me.currentWeapon.Type);
		Assert.Equal(1.2f, magnum.transform.localScale.x);
		Assert.Equal(1f, pistol.transform.localScale.x);

		// A hit by the local player shows the hit marker. The sound follows the weapon in hand:
		// the club gives the bat's hit-marker clip.
		Scene.Bot(Abilities.KingOfCards).takeDamage(me, 10);
		Assert.True(gm.hud_obj_hitmarker.activeSelf);
		Assert.Same(gm.uiSfx_hitmarker, AudioSource.lastClipAtPoint);
		me.myTrans.position = At("ClubPickup");
		play.Run("weapon", "4");
		Scene.Bot(Abilities.KingOfCards).takeDamage(me, 10);
		Assert.Same(gm.uiSfx_hitmarker_bat, AudioSource.lastClipAtPoint);

		AiScript king = Scene.Bot(Abilities.KingOfCards);
		// With 3 kills the king is the leader, and after a second of frames the leader panel shows
		// its icon and score.
		king.myKills = 3;
		Engine.RunSeconds(1);
		Assert.True(gm.UIL_LeaderTexture.gameObject.activeInHierarchy);
		Assert.Same(king.icon, gm.UIL_LeaderTexture.sprite);
		Assert.Equal("3", gm.UIL_LeaderScore.text);
	}

	[Fact]
	public void AnEmptyWeaponIsNotSelectedButTheFistAlwaysIs()
	{
		// The magnum has no ammo here, so weapon 3 leaves the pistol in hand, while weapon 1
		// always selects the fist.
		Play play = Scene.Start("custom", "ok", "map", "0", "weapon", "3");
		Assert.Equal(WeaponType.Pistol, GameManager.self.LocalPlayer.currentWeapon.Type);
		play.Run("weapon", "1");
		Assert.Equal(WeaponType.Fist, GameManager.self.LocalPlayer.currentWeapon.Type);
	}

	[Fact]
	public void EscapeStopsTheOfflineMatchUntilResumed()
	{
		Play play = Scene.Start("custom", "ok", "map", "0", "pause");
		GameManager gm = GameManager.self;
		Assert.Equal(GameState.GAME_PAUSED, GlobalVals.currentGameState);
		Assert.True(gm.UIOBJ_gameState_paused.activeSelf);
		Assert.False(gm.UIOBJ_gameState_playing.activeSelf);
		Assert.Equal("PAUSED", gm.PauseTitle.text);
		// While paused, Time.time stays fixed and the bot does not move over two seconds of
		// frames; resume starts the clock again.
		float time = Time.time;
		Vector3 king = Scene.Bot(Abilities.KingOfCards).myTrans.position;
		Engine.RunSeconds(2);
		Assert.Equal(time, Time.time);
		Assert.Equal(king, Scene.Bot(Abilities.KingOfCards).myTrans.position);

		play.Run("resume");
		Assert.Equal(GameState.GAME_PLAYING, GlobalVals.currentGameState);
		Assert.True(gm.UIOBJ_gameState_playing.activeSelf);
		Assert.True(Time.time > time);
	}

	[Fact]
	public void WhilePausedEveryTouchKeyButPauseIsCleared()
	{
		Scene.Start("phone", "custom", "ok", "map", "0", "pause");
		touchButtons keys = GameManager.self.TOUCHbuttons;
		// Both fingers land on touch keys in the same frame. Only the pause key stays set, and
		// both the shot key and inputShoot read false.
		Input.touches = new[]
		{
			Finger(1, Play.ScreenPointOf(keys, touchButtons.KEYS.Shot_pri), TouchPhase.Began),
			Finger(2, Play.ScreenPointOf(keys, touchButtons.KEYS.Pause), TouchPhase.Began),
		};
		Engine.RunFrames(1);
		Assert.True(GlobalVals.GetTouch[(int)touchButtons.KEYS.Pause]);
		Assert.False(GlobalVals.GetTouch[(int)touchButtons.KEYS.Shot_pri]);
		Assert.False(ControlManager.inputShoot);
	}

	[Fact]
	public void OnAPhoneTheStickMovesTheRightFingerTurnsAndTheTouchKeysShootAndSnipe()
	{
		Play play = Scene.Start("phone", "custom", "difficulty", "0", "ok", "map", "0");
		GameManager gm = GameManager.self;
		Transform me = gm.LocalPlayer.myTrans;
		me.position = At("MagnumPickup");
		Engine.RunFrames(2);
		Vector3 start = me.position;
		float yaw = me.eulerAngles.y;
		// Moving more than 2 units along the player's forward counts as walking, and the look
		// command must turn the player by 2 to 90 degrees.
		play.Run("stick", "1");
		Assert.True(Vector3.Dot(me.position - start, me.forward) > 2);
		play.Run("look", "1");
		Assert.InRange(me.eulerAngles.y - yaw, 2f, 90f);

		int ammo = gm.LocalPlayer.currentWeapon.ammoClip;
		play.Run("fight", "1");
		Assert.True(gm.LocalPlayer.currentWeapon.ammoClip < ammo);

		// The magnum picked up above brings the sniper scope up when selected, and each snipe
		// command toggles it.
		play.Run("weapon", "3");
		Assert.True(ControlManager.self.hudObjectSnipe.activeSelf);
		play.Run("snipe");
		Assert.False(ControlManager.self.hudObjectSnipe.activeSelf);
		play.Run("snipe");
		Assert.True(ControlManager.self.hudObjectSnipe.activeSelf);
	}

	[Fact]
	public void OnlyTheFingerThatStartedTheStickSteersIt()
	{
		Scene.Start("phone", "custom", "ok", "map", "0");
		// The stick finger starts on the left at 20% across and 30% up, the other finger on the
		// right. In the next frame finger 1 moves up 25 pixels while finger 2 jumps onto the left
		// side. The left input reads (0, 0.5), so only finger 1 steers.
		Vector2 stick = new Vector2(Screen.width * 0.2f, Screen.height * 0.3f), right = new Vector2(Screen.width * 0.7f, Screen.height * 0.5f);
		Input.touches = new[] { Finger(1, stick, TouchPhase.Began), Finger(2, right, TouchPhase.Began) };
		Engine.RunFrames(1);
		Input.touches = new[]
		{
			Finger(1, stick + new Vector2(0, 25), TouchPhase.Moved, new Vector2(0, 25)),
			Finger(2, new Vector2(10, 10), TouchPhase.Moved, new Vector2(10, 10) - right),
		};
		Engine.RunFrames(1);
		Assert.Equal(0f, GlobalVals.leftFingerInput.x, 3);
		Assert.Equal(0.5f, GlobalVals.leftFingerInput.y, 3);
	}

	[Fact]
	public void TheMouseTurnsTheViewAndTheAimAssistPullsItTowardABotWhileTheMouseMoves()
	{
		Play play = Scene.Start("custom", "ok", "map", "0");
		Transform me = GameManager.self.LocalPlayer.myTrans, view = GlobalVals.CamTrans;
		// Five frames of positive Mouse Y pitch the view up past forward.y 0.5, which is about 30
		// degrees; five frames of -1 bring it back before the yaw check.
		Input.SetAxis("Mouse Y", 1);
		Engine.RunFrames(5);
		Assert.True(view.forward.y > 0.5f);
		Input.SetAxis("Mouse Y", -1);
		Engine.RunFrames(5);
		Input.SetAxis("Mouse Y", 0);
		float yaw = me.eulerAngles.y;
		play.Run("look", "1");
		Assert.InRange(me.eulerAngles.y - yaw, 2f, 90f);

		AiScript king = Scene.Bot(Abilities.KingOfCards);
		// Every bot has its coroutines stopped and its nav agent turned off, and is placed 20
		// units behind the player, so only the king, moved next, is in front.
		foreach (AiScript bot in GameManager.self.AllBOTS)
		{
			bot.StopAllCoroutines();
			bot.myNavAgent.enabled = false;
			bot.myTrans.position = me.position - me.forward * 20;
		}
		play.Run("aim");
		view.localRotation = Quaternion.identity;
		// The king stands 8 units away, 8 degrees off the forward direction. With no mouse motion
		// the angle stays between 6 and 10 degrees after 10 frames. With Mouse X at 0.2 for 30
		// frames it falls below 1 degree.
		king.myTrans.position = me.position + Quaternion.Euler(0, 8, 0) * me.forward * 8;
		Engine.RunFrames(10);
		Assert.InRange(Vector3.Angle(view.forward, king.myTrans.position - view.position), 6f, 10f);
		Input.SetAxis("Mouse X", 0.2f);
		Engine.RunFrames(30);
		Assert.True(Vector3.Angle(view.forward, king.myTrans.position - view.position) < 1);

		// A listed target 40 degrees off the crosshair is past the assist's angle: no pull.
		view.localRotation = Quaternion.identity;
		king.myTrans.position = me.position + Quaternion.Euler(0, 40, 0) * me.forward * 8;
		// The expiry is 10 seconds ahead, so the king stays listed through all 30 frames. Mouse X
		// is still 0.2 at this point.
		GlobalVals.aimAssist_potentialTargets.Add(new aimAssist_target(king.myTrans, Time.time + 10));
		Engine.RunFrames(30);
		Assert.True(Vector3.Angle(view.forward, king.myTrans.position - view.position) > 30);
	}
}
