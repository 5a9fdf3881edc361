using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The Photon online match: the program in a room on the stand-in, and a remote player through its host side.
public class OnlineTests
{
	/// <summary>
	/// Both are set by StartInRoom: the local PlayerScript and its network avatar.
	/// </summary>
	PlayerScript me;
	netScript_avatar mine;

	void StartInRoom()
	{
		Scene.Start("room", "Ann", "custom", "ok", "map", "0");
		me = (PlayerScript)GameManager.self.LocalPlayer;
		mine = me.myNetScript;
	}

	/// <summary>Bob joins and his client's PhotonNetwork.Instantiate makes his avatar here.</summary>
	static netScript_avatar Bob()
	{
		// Bob is player 2. The half second of frames runs his avatar's start-up before the test
		// uses it.
		PhotonPlayer bob = new PhotonPlayer(2, "Bob", false);
		PhotonNetwork.HostPlayerConnected(bob);
		netScript_avatar b = PhotonNetwork.HostInstantiate(bob, "NetPlayer", new Vector3(5, 0, 5), Quaternion.identity).GetComponent<netScript_avatar>();
		Engine.RunSeconds(0.5f);
		return b;
	}

	[Fact]
	public void AMatchInARoomRunsOnlineFromTheMenuToLeaving()
	{
		StartInRoom();
		GameManager gm = GameManager.self;
		// Online, AllPlayers holds only the avatar, whose pScript is the local PlayerScript; the
		// local avatar's own renderers are hidden.
		Assert.Equal(new CharacterScript[] { mine }, gm.AllPlayers);
		Assert.True(mine.isNetLocal && mine.myPhotonview.isMine);
		Assert.Same(me, mine.pScript);
		Assert.Equal("Ann", mine.myName);
		Assert.False(mine.myRenderers[0].enabled);

		Input.SetAxis("Vertical", 1);
		Engine.RunSeconds(5);
		Input.SetAxis("Vertical", 0);
		Engine.RunFrames(1);
		// After five seconds of forward input and one frame at rest, the avatar sits exactly 1.5
		// units below the player's transform.
		Assert.Equal(me.myTrans.position - new Vector3(0, 1.5f, 0), mine.myTrans.position);
		Assert.All(gm.AllBOTS, b => Assert.Null(b.SightHit.collider));

		Play play = new Play(TextWriter.Null);
		play.Run("pause");
		// Pausing online shows OPTIONS and leaves timeScale at 1, where the offline pause shows
		// PAUSED and stops time.
		Assert.Equal("OPTIONS", gm.PauseTitle.text);
		Assert.Equal(1, Time.timeScale);

		me.myKills = 3;
		// Leaving through roster disconnects and adds the 3 kills to the online kill total.
		play.Run("roster");
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(3, GlobalVals.Stat_TotalMPKills);
		Assert.True(menuMain.self.menPage_CustomMatch.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ARemoteAvatarReadsMovementWeaponHealthAndKillsInOrder()
	{
		StartInRoom();
		// Bob's fighter has no bullet origin of its own: his avatar makes one.
		PhotonNetwork.PrefabPool["NetPlayer"].GetComponent<AiScript>().BulletOrigin = null;
		netScript_avatar bob = Bob();
		Assert.True(bob.isNetRemote);
		Assert.Equal("Bob", bob.transform.Find("Bob").name);
		bob.myPhotonview.RPC("OnFireWeapon", PhotonNetwork.player);
		// The user snipes with the magnum; Bob's magnum coming out below leaves the scope alone.
		me.AllWeapons[(int)WeaponType.Magnum].ammoClip = 12;
		new Play(TextWriter.Null).Run("weapon", "3", "snipe");
		Assert.True(ControlManager.self.hudObjectSnipe.activeSelf);
		Input.SetAxis("Horizontal", 0.5f);
		// Weapon id 2 sent to Bob's copy selects the magnum, the third of four weapons. Id 9, sent
		// below, is out of range and leaves the magnum in place.
		mine.CurrentWeaponID = 2;
		me.myHealth = 70;
		mine.myKills = 3;
		PhotonView.HostSerialize(mine.myPhotonview, bob.myPhotonview);
		Engine.RunFrames(1);
		Assert.Equal(0.5f, bob.myAnimator.GetFloat("Horizontal"));
		Assert.Equal((70f, 3), (bob.myHealth, bob.myKills));
		Assert.Equal(WeaponType.Magnum, bob.currentWeapon.Type);
		Assert.Equal(new[] { false, false, true, false }, bob.WEAPmanager.Weapons.Select(w => w.gameObject.activeSelf));
		Assert.True(ControlManager.self.hudObjectSnipe.activeSelf);

		mine.CurrentWeaponID = 9;
		PhotonView.HostSerialize(mine.myPhotonview, bob.myPhotonview);
		Engine.RunFrames(1);
		Assert.Equal(WeaponType.Magnum, bob.currentWeapon.Type);

		// Health 0 is sent once and then set back to 70 locally. Within 0.2 s Bob's copy hides and
		// leaves one ragdoll, and after the next send with 70 he shows again within 1.5 s.
		me.myHealth = 0;
		PhotonView.HostSerialize(mine.myPhotonview, bob.myPhotonview);
		me.myHealth = 70;
		Engine.RunSeconds(0.2f);
		Assert.False(bob.myRenderers[0].enabled || bob.WEAPmanager.gameObject.activeSelf || bob.myCollider.enabled);
		Assert.Single(Object.FindObjectsOfType<RagdollScript>());
		PhotonView.HostSerialize(mine.myPhotonview, bob.myPhotonview);
		Engine.RunSeconds(1.5f);
		Assert.True(bob.myRenderers[0].enabled && bob.WEAPmanager.gameObject.activeSelf && bob.myCollider.enabled);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void HitsAndKillsAreConfirmedToTheirPlayersAndTheGoalEndsTheMatchForAll()
	{
		StartInRoom();
		GameManager gm = GameManager.self;
		netScript_avatar bob = Bob();
		PhotonView.sent.Clear();
		// Two 60-point hits from Bob take health from 100 to 40 and then to a kill, so the second
		// takeDamage and confirmHit pair is followed by a kill confirmation to Bob. After 5
		// seconds the next 30-point hit leaves 70.
		mine.myPhotonview.RPC("takeDamage", PhotonTargets.All, 60f, bob.myPhotonview.viewID);
		Assert.Equal((40f, bob), (me.myHealth, me.LastAttacker));
		mine.myPhotonview.RPC("takeDamage", PhotonTargets.All, 60f, bob.myPhotonview.viewID);
		Assert.Equal(new[] { ("takeDamage", "All"), ("confirmHit", "Bob"), ("takeDamage", "All"), ("confirmHit", "Bob"), ("OnRemoteKillConfirmed", "Bob") }, PhotonView.sent);
		Engine.RunSeconds(5);
		mine.myPhotonview.RPC("takeDamage", PhotonTargets.All, 30f, bob.myPhotonview.viewID);
		Assert.Equal(70f, me.myHealth);
		me.myTrans.position = GameObject.Find("HealthPickup").transform.position;
		Engine.RunFrames(2);
		mine.myPhotonview.RPC("takeDamage", PhotonTargets.All, 10f, bob.myPhotonview.viewID);
		Assert.Equal(100f, me.myHealth);

		// A thrown club: the copy made for Bob's throw is for show, the own copy hurts Bob by RPC.
		GameObject club = me.AllWeapons[(int)WeaponType.Club].Projectile;
		Object.Instantiate(club, me.myTrans.position, Quaternion.identity).GetComponent<Projectile>().myOwner = bob;
		Object.Instantiate(club, bob.myTrans.position, Quaternion.identity).GetComponent<Projectile>().myOwner = me;
		PhotonView.sent.Clear();
		Engine.RunFrames(2);
		Assert.Equal((100f, 50f), (me.myHealth, bob.myHealth));
		Assert.Equal(("takeDamage", "All"), PhotonView.sent[0]);

		mine.myPhotonview.RPC("confirmHit", PhotonNetwork.player);
		Assert.True(gm.hud_obj_hitmarker.activeSelf);
		// With MrHeali a confirmed kill adds one kill and sets health to 120. With Leech it adds a
		// tenth of the default clip, rounded up; for example a 12-round clip gains 2.
		mine.my_Ability = Abilities.MrHeali;
		mine.myPhotonview.RPC("OnRemoteKillConfirmed", PhotonNetwork.player, bob.myPhotonview.viewID);
		Assert.Equal((1, 1, 120f), (mine.myKills, me.myKills, mine.myHealth));
		Assert.Equal("YOU killed Bob", gm.UIHUD_KillMsg.Text.text);
		mine.my_Ability = Abilities.Leech;
		int clip = me.currentWeapon.ammoClip;
		mine.myPhotonview.RPC("OnRemoteKillConfirmed", PhotonNetwork.player, bob.myPhotonview.viewID);
		Assert.Equal(clip + Mathf.CeilToInt(me.currentWeapon.defaultClipSize * 0.1f), me.currentWeapon.ammoClip);

		// Reaching GoalScore is seen within one frame: the game-over RPC goes buffered to the
		// others, and the state here moves to ending.
		mine.myKills = ModeManager.currentGameMode.GoalScore;
		Engine.RunFrames(1);
		Assert.Contains(("GetGameOVer", "OthersBuffered"), PhotonView.sent);
		Assert.Equal(GameState.GAME_ENDING, GlobalVals.currentGameState);
	}

	[Fact]
	public void WhenARemotePlayerReachesTheGoalHeIsTheWinnerHere()
	{
		StartInRoom();
		netScript_avatar bob = Bob();
		// Bob at the goal sends the game-over himself, and after 20 seconds the winner label names
		// him.
		bob.myKills = ModeManager.currentGameMode.GoalScore;
		bob.myPhotonview.RPC("GetGameOVer", PhotonNetwork.player);
		Engine.RunSeconds(20);
		Assert.Equal("Bob Wins !", GameManager.self.UIL_Winner.text);
	}

	[Fact]
	public void ANewPlayerAloneGetsTheStateAndALeavingPlayersFightersGo()
	{
		StartInRoom();
		GameManager gm = GameManager.self;
		netScript_avatar bob = Bob();
		PhotonView.sent.Clear();
		// A third player joining gets UpdateNewlyConnectedPlayer sent to him alone, and nothing
		// else is sent.
		PhotonNetwork.HostPlayerConnected(new PhotonPlayer(3, "Cy", false));
		Assert.Equal(new[] { ("UpdateNewlyConnectedPlayer", "Cy") }, PhotonView.sent);

		bob.myPhotonview.RPC("UpdateNewlyConnectedPlayer", PhotonNetwork.player, new Vector3(1, 0, 1), 55f, 4);
		Assert.Equal((new Vector3(1, 0, 1), 55f, 4), (bob.myTrans.position, bob.myHealth, bob.myKills));

		// When Bob leaves, his avatar is destroyed after a frame, so the Unity-style comparison
		// with null becomes true and AllPlayers is back to the local avatar.
		PhotonNetwork.HostPlayerDisconnected(bob.myPhotonview.owner);
		Engine.RunFrames(1);
		Assert.Equal(new CharacterScript[] { mine }, gm.AllPlayers);
		Assert.True(bob == null);
	}

	[Fact]
	public void TheLightReductionOfRpcDamageIsOfflineOnly()
	{
		Engine.Reset();
		CharacterScript player = new GameObject("player").AddComponent<CharacterScript>();
		// On LIGHT difficulty, offline a 20-point hit costs only 17 (100 to 83); after joining a
		// room the same hit costs the full 20 (83 to 63).
		ModeManager.currentGameMode = new GameMode { Difficulty = Diff.LIGHT };
		player.takeDamage(20f, 0);
		Assert.Equal(83f, player.myHealth);
		PhotonNetwork.HostJoinRoom("Ann");
		player.takeDamage(20f, 0);
		Assert.Equal(63f, player.myHealth);
	}
}
