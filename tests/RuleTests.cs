/*
 * Drives whole offline matches and lone characters through the Scene and Engine helpers to pin
 * down the game's rules. Match tests start a custom game with Scene.Start's menu steps and fetch
 * bots by ability with Scene.Bot. They then set fields such as kills, health or LastAttacker
 * directly and run simulated seconds or frames before asserting. Shared statics such as
 * GameManager.self, ModeManager.currentGameMode and Time.timeScale carry state between steps, so
 * each test sets what it relies on before running time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the offline match rests on: coins at game over, damage, kill credit, abilities, bot weapons.
public class RuleTests
{
	/// <summary>
	/// With 7 kill coins the expected bonuses fit a quarter of them per difficulty step, rounded
	/// up: 7 × 0.25 = 1.75 → 2 and 7 × 0.5 = 3.5 → 4, while difficulty 0 gives none.
	/// </summary>
	[Theory]
	[InlineData(0, 0)]
	[InlineData(1, 2)]
	[InlineData(2, 4)]
	public void TheDifficultyBonusIsAShareOfTheKillCoinsRoundedUp(int difficulty, int bonus)
	{
		Scene.Start("custom", "ok", "map", "0");
		GameManager gm = GameManager.self;
		ModeManager.currentGameMode.Difficulty = difficulty;
		gm.Coins_fromKills = 7;
		// Twenty kills make the local player the leader, which the asserts tie to a victory reward
		// of 10 coins.
		gm.LocalPlayer.myKills = 20;
		gm.StartCoroutine("DoGameOver");
		// Twenty simulated seconds let the game-over coroutine finish before the coin fields are
		// read.
		Engine.RunSeconds(20);
		Assert.Equal(bonus, gm.Coins_fromBonus);
		Assert.Equal("10", gm.coins_victory.text);
		// Coins_pickedUp is read back from the manager rather than fixed, so the sum holds
		// whatever was picked up during the run.
		Assert.Equal(7 + gm.Coins_pickedUp + 10 + bonus, gm.Coins_Total);
	}

	[Fact]
	public void ABotLeaderEarnsNoVictoryCoins()
	{
		Scene.Start("custom", "ok", "map", "0");
		GameManager gm = GameManager.self;
		Scene.Bot(Abilities.KingOfCards).myKills = 20;
		gm.StartCoroutine("DoGameOver");
		Engine.RunSeconds(1);
		// Pressing Escape during the game-over sequence must not leave the game paused: timeScale
		// is expected back at 1 once it ends.
		Input.Press(KeyCode.Escape);
		Engine.RunSeconds(20);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("0", gm.coins_victory.text);
		Assert.Equal("King Wins !", gm.UIL_Winner.text);
	}

	[Fact]
	public void OnLightOnlyThePlayerTakesLessDamage()
	{
		Engine.Reset();
		CharacterScript player = new GameObject("player").AddComponent<CharacterScript>();
		CharacterScript bot = new GameObject("bot").AddComponent<CharacterScript>();
		bot.isBOT = true;
		ModeManager.currentGameMode = new GameMode { Difficulty = Diff.LIGHT };
		// On LIGHT a 20-point hit costs the player only 17 (100 → 83), while the bot, though hit
		// by a bot, loses the full 20; on HEAVY the same hit takes the player from 83 to 63.
		player.takeDamage(bot, 20);
		bot.takeDamage(bot, 20);
		Assert.Equal(83f, player.myHealth);
		Assert.Equal(80f, bot.myHealth);
		ModeManager.currentGameMode.Difficulty = Diff.HEAVY;
		player.takeDamage(bot, 20);
		Assert.Equal(63f, player.myHealth);
	}

	[Fact]
	public void AKillIsCreditedToTheLastAttackerAndTheGoalScoreEndsTheMatch()
	{
		Scene.Start("custom", "ok", "map", "0");
		GameManager gm = GameManager.self;
		AiScript king = Scene.Bot(Abilities.KingOfCards);
		// Waits until the player is alive so that setting health to zero counts as a fresh death.
		Scene.Until(() => gm.LocalPlayer.myHealth > 0);
		gm.LocalPlayer.LastAttacker = king;
		gm.LocalPlayer.myHealth = 0;
		Engine.RunSeconds(0.5f);
		Assert.True(king.myKills >= 1);
		Assert.True(gm.UIOBJ_gameState_respawning.activeSelf);
		// Five more seconds cover the respawn, after which the player is back at full 100 health.
		Engine.RunSeconds(5);
		Assert.Equal(100f, gm.LocalPlayer.myHealth);

		Scene.Until(() => king.myHealth > 0);
		// At 24 kills the next credited kill is expected to reach the goal score and move the
		// match to GAME_ENDING.
		gm.LocalPlayer.myKills = 24;
		king.LastAttacker = gm.LocalPlayer;
		king.myHealth = 0;
		Engine.RunSeconds(0.5f);
		Assert.Equal("YOU killed King", gm.UIHUD_KillMsg.Text.text);
		Assert.Equal(GameState.GAME_ENDING, GlobalVals.currentGameState);
	}

	[Fact]
	public void MrHealiHealsAndLeechRefillsOnAKill()
	{
		Scene.Start("custom", "edit", "1", "pick", "4", "ok", "map", "0");
		AiScript doc = Scene.Bot(Abilities.MrHeali), leech = Scene.Bot(Abilities.Leech);
		doc.myHealth = leech.myHealth = 50;
		// The clip is saved before the kill so the gain can be checked: a tenth of the default
		// clip size rounded up, e.g. 12 → 1.2 → 2 extra rounds.
		int clip = leech.currentWeapon.ammoClip;
		doc.OnKillConfirmed();
		leech.OnKillConfirmed();
		// MrHeali gains 10 health (50 → 60); Leech's health stays at 50, its reward coming as ammo
		// instead.
		Assert.Equal(60f, doc.myHealth);
		Assert.Equal(50f, leech.myHealth);
		Assert.Equal(clip + Mathf.CeilToInt(leech.currentWeapon.defaultClipSize * 0.1f), leech.currentWeapon.ammoClip);
	}

	[Fact]
	public void JackExplodesOnDeathHurtingThoseNearby()
	{
		Scene.Start("custom", "edit", "1", "pick", "5", "ok", "map", "0");
		GameManager gm = GameManager.self;
		AiScript jack = Scene.Bot(Abilities.Jack);
		Scene.Until(() => jack.myHealth > 0 && gm.LocalPlayer.myCollider.enabled);
		// Three units to one side puts the player in the blast; two frames later it must have lost
		// at least 40 of its 100 health.
		gm.LocalPlayer.myTrans.position = jack.myTrans.position + new Vector3(3, 0, 0);
		gm.LocalPlayer.myHealth = 100;
		jack.myHealth = 0;
		Engine.RunFrames(2);
		Assert.True(gm.LocalPlayer.myHealth <= 60);
	}

	[Fact]
	public void EngineerGunslingerAndKingOfCardsChangeTheirFightersPace()
	{
		Scene.Start("custom", "edit", "3", "pick", "6", "ok", "map", "0");
		Engine.RunSeconds(1);
		AiScript king = Scene.Bot(Abilities.KingOfCards), slinger = Scene.Bot(Abilities.Gunslinger), tinker = Scene.Bot(Abilities.Engineer);
		// The Engineer's pistol fires every 0.15 s and the King's every 0.3 s; the King respawns
		// in 2 s while the Gunslinger keeps GameManager.respawnDelay.
		Assert.Equal(0.15f, tinker.WEAPmanager.Weapons[(int)WeaponType.Pistol].FireRate, 3);
		Assert.Equal(0.3f, king.WEAPmanager.Weapons[(int)WeaponType.Pistol].FireRate, 3);
		Assert.Equal(2, king.respawnTime);
		Assert.Equal(GameManager.respawnDelay, slinger.respawnTime);
		// Both bots get a loaded pistol before the frame whose nav speeds are checked; with
		// mySpeed 4 and my_speedBonus 2 the Gunslinger would run at 4 × 1.5 + 1 = 7 and the King
		// at 4 × 0.5 + 1 = 3.
		foreach (AiScript bot in new[] { king, slinger })
		{
			bot.currentWeapon = bot.WEAPmanager.Weapons[(int)WeaponType.Pistol];
			bot.WEAPmanager.Weapons[(int)WeaponType.Pistol].ammoClip = 30;
		}
		Engine.RunFrames(1);
		Assert.Equal(slinger.mySpeed * 1.5f + slinger.my_speedBonus * 0.5f, slinger.myNavAgent.speed);
		Assert.Equal(king.mySpeed * 0.5f + king.my_speedBonus * 0.5f, king.myNavAgent.speed);
	}

	[Fact]
	public void ABotsBurstEndsWhenItsSightIsBlockedAndARespawnedBotFiresFromOneLoop()
	{
		Scene.Start("custom", "remove", "2", "remove", "3", "ok", "map", "0");
		GameManager gm = GameManager.self;
		gm.StopAllCoroutines(); // no sight checks: the test sets what the bot sees
		AiScript king = Scene.Bot(Abilities.KingOfCards);
		gm.LocalPlayer.myHealth = 10000;
		// The bot's sight is set by writing SightHit.collider: the player's collider means a clear
		// line, the wall's collider below a blocked one.
		king.SightHit.collider = gm.LocalPlayer.myCollider;
		Scene.Until(() => king.currentWeapon.TriggerPressed);
		king.SightHit.collider = new GameObject("wall").AddComponent<SphereCollider>();
		Engine.RunSeconds(0.2f);
		// Within 0.2 s of the view being blocked, the trigger must be up and the burst over.
		Assert.False(king.currentWeapon.TriggerPressed);

		// Killed in a burst, the bot respawns 2 s later, before its 3 s pause ends; half-second bursts.
		king.AttackDelayRange = new Vector2(3, 3);
		king.AttackDurationRange = new Vector2(0.5f, 0.5f);
		king.SightHit.collider = gm.LocalPlayer.myCollider;
		Scene.Until(() => king.currentWeapon.TriggerPressed);
		king.myHealth = 0;
		Engine.RunFrames(1);
		Scene.Until(() => king.myHealth > 0);
		king.currentTarget = gm.LocalPlayer;
		// 1.2 s is longer than one 0.5 s burst and shorter than one 3 s pause; at that point the
		// test expects the trigger up.
		Engine.RunSeconds(1.2f);
		Assert.False(king.currentWeapon.TriggerPressed);
	}

	[Fact]
	public void BotsTakeTheLoadedWeaponOfHighestPriority()
	{
		Scene.Start("custom", "ok", "map", "0");
		AiScript bot = Scene.Bot(Abilities.KingOfCards);
		WeaponScript[] weapons = bot.WEAPmanager.Weapons;
		// With Club and Magnum loaded the Magnum is chosen and the previously held weapon's
		// trigger is released. Of the weapons after index 0, only the Magnum is left active.
		weapons[(int)WeaponType.Club].ammoClip = 3;
		weapons[(int)WeaponType.Magnum].ammoClip = 6;
		WeaponScript held = bot.currentWeapon;
		held.TriggerPressed = true;
		bot.SendMessage("GetHighestPriorityWeapon");
		Assert.Equal(WeaponType.Magnum, bot.currentWeapon.Type);
		Assert.False(held.TriggerPressed);
		Assert.Equal(new[] { WeaponType.Magnum }, weapons.Skip(1).Where(w => w.gameObject.activeSelf).Select(w => w.Type).ToArray());
		// Emptying weapons one by one walks down the choice: Club once the Magnum is empty, Fist
		// once Club and Pistol are empty too.
		weapons[(int)WeaponType.Magnum].ammoClip = 0;
		bot.SendMessage("GetHighestPriorityWeapon");
		Assert.Equal(WeaponType.Club, bot.currentWeapon.Type);
		weapons[(int)WeaponType.Club].ammoClip = 0;
		weapons[(int)WeaponType.Pistol].ammoClip = 0;
		bot.SendMessage("GetHighestPriorityWeapon");
		Assert.Equal(WeaponType.Fist, bot.currentWeapon.Type);
	}
}
