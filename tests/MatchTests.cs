/*
 * Whole offline matches are played through Scene.Start command lists on the first map, and the
 * tests check the game state, the bots, the HUD, the coin tally and the saved data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The offline match as the user plays it from the main menu.
public class MatchTests
{
	[Fact]
	public void AnOfflineMatchSpawnsSeatsOneToThreeAndPlays()
	{
		// Seat 0 is the local PlayerScript, and seats 1 to 3 become the bots King, Slinger and
		// Doc.
		Scene.Start("custom", "ok", "map", "0");
		GameManager gm = GameManager.self;
		Assert.Equal("Warehouse", Application.loadedLevelName);
		Assert.Equal(GameState.GAME_PLAYING, GlobalVals.currentGameState);
		Assert.Equal(new[] { "King", "Slinger", "Doc" }, gm.AllBOTS.Select(b => b.myName).ToArray());
		Assert.IsType<PlayerScript>(gm.LocalPlayer);
		Assert.Equal("Get <color=red>[25]</color> kills to win!", gm.MatchMessage.text);
		Assert.True(gm.music_player.isPlaying);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void BotsHuntShootPickUpDieAndRespawn()
	{
		Scene.Start("custom", "ok", "map", "0");
		GameManager gm = GameManager.self;
		bool died = false, respawned = false;
		var taken = new System.Collections.Generic.HashSet<pickupType>();
		// The bots are checked once per simulated second: died is set when any bot has health 0 or
		// less, and respawned is set by a later check that finds no bot dead.
		for (int s = 0; s < 90; s++)
		{
			Engine.RunSeconds(1);
			if (gm.AllBOTS.Any(b => b.myHealth <= 0)) died = true;
			else if (died) respawned = true;
			foreach (itemOfInterest item in GameManager.AllPickups.Where(p => p != null).Select(p => p.GetComponent<itemOfInterest>()))
				if (!item.Active) taken.Add(item.Class);
		}
		Assert.True(died && respawned);
		Assert.True(gm.AllPlayers.Sum(c => c.myKills) > 0);
		// The player stood still: the bots took a weapon and the coins, which are not the player's.
		Assert.Contains(pickupType.Weapon, taken);
		Assert.Contains(pickupType.Coins, taken);
		Assert.Equal(0, gm.Coins_pickedUp);
	}

	[Fact]
	public void AWonMatchTalliesSavesTheCoinsShowsAnAdAndGoesBackToTheRoster()
	{
		// The fight command ends with the goal reached at difficulty 0. Each kill gives one coin,
		// so the total is kills plus picked-up coins plus 10 for the win; for example 15 kills and
		// 0 pickups make 25.
		Scene.Start("custom", "difficulty", "0", "ok", "map", "0", "fight", "150");
		GameManager gm = GameManager.self;
		Assert.Equal(GameState.GAME_ENDING, GlobalVals.currentGameState);
		Assert.StartsWith("YOU killed ", gm.UIHUD_KillMsg.Text.text);
		Assert.Equal("+1", gm.UIHUD_CoinMsg.Text.text);
		Assert.Equal(ModeManager.currentGameMode.GoalScore, gm.LocalPlayer.myKills);
		Assert.Equal(gm.LocalPlayer.myKills, gm.Coins_fromKills);
		Assert.Equal("You Win !", gm.UIL_Winner.text);
		Assert.Equal("YOU", gm.UIOBJ_CharCards[0].UIT_AvatarName.text);
		Assert.Equal("10", gm.coins_victory.text);
		Assert.Equal(gm.Coins_fromKills + gm.Coins_pickedUp + 10, gm.Coins_Total);
		Assert.Equal(gm.Coins_Total.ToString(), gm.coins_total.text);
		int saved = DataManager.CurrentPlayerData.Coins;
		Assert.Equal(gm.Coins_Total, saved);
		Assert.Equal(0, Advertisement.shownCount);

		// A new Play with its output discarded runs roster on the same session, and the ad count
		// goes from 0 to 1.
		new Play(System.IO.TextWriter.Null).Run("roster");
		Assert.Equal(1, Advertisement.shownCount);
		Assert.True(menuMain.self.menPage_CustomMatch.activeSelf);

		// Coins saved at the end of the match are read back after the restart.
		Scene.Restart();
		Assert.Equal(saved, DataManager.CurrentPlayerData.Coins);
	}
}
