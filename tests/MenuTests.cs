/*
 * Tests drive the main menu through Scene.Start and Play.Run command lists. They check the seats
 * held in ModeManager.currentGameMode, which menu pages are active, saved player data across
 * Scene.Restart, and the fake online search. For the online search, Serve provides a local HTTP
 * page whose url is given to the online command as the connectivity target, and disposing the
 * listener takes that target down.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The menus, the saved data and the fake online match.
public class MenuTests
{
	/// <summary>
	/// Gives each seat's combatant name, with "-" for an empty seat.
	/// </summary>
	static string[] Seats()
	{
		return ModeManager.currentGameMode.Combatants.Select(c => c == null ? "-" : c.name).ToArray();
	}

	[Fact]
	public void ACustomMatchIsSetUpSeatBySeatAndEscapeGoesBack()
	{
		Scene.Start("custom");
		Assert.Equal(new[] { "Rex", "King", "Slinger", "Doc" }, Seats());
		// remove 2 empties seat 2, edit 3 followed by pick 5 puts Jack in seat 3, and difficulty 1
		// shows x25%. After back, the goal held by the mode is 20, the goal for difficulty 1.
		new Play(System.IO.TextWriter.Null).Run("remove", "2", "edit", "3", "pick", "5", "difficulty", "1");
		Assert.Equal(new[] { "Rex", "King", "-", "Jack" }, Seats());
		Assert.Equal("x25%", customMenu.self.coinMultiplier.text);
		Assert.True(customMenu.self.obj_Okay.activeSelf);
		new Play(System.IO.TextWriter.Null).Run("back");
		Assert.True(menuMain.self.menPage_Main.activeSelf);
		Assert.False(menuMain.self.menPage_CustomMatch.activeSelf);
		Assert.Equal("Get <color=red>[20]</color> kills to win!", ModeManager.currentGameMode.ConditionMessage);
	}

	[Fact]
	public void AMatchNeedsTwoSeatsFilled()
	{
		// With seats 1 to 3 removed only one seat is filled, so Okay is hidden and the warning
		// shows; filling seat 2 brings Okay back.
		Scene.Start("custom", "remove", "1", "remove", "2", "remove", "3");
		Assert.False(customMenu.self.obj_Okay.activeSelf);
		Assert.True(customMenu.self.obj_Warning.activeSelf);
		new Play(System.IO.TextWriter.Null).Run("edit", "2", "pick", "6");
		Assert.True(customMenu.self.obj_Okay.activeSelf);
		Assert.False(customMenu.self.obj_Warning.activeSelf);
	}

	/// <summary>
	/// The bonus text changes as soon as the difficulty is picked, but the goal score is checked
	/// only after ok closes the page.
	/// </summary>
	[Theory]
	[InlineData(0, 15, "no bonus")]
	[InlineData(1, 20, "x25%")]
	[InlineData(2, 25, "x50%")]
	public void TheGoalScoreFollowsTheDifficultyWhenThePageCloses(int difficulty, int goal, string bonus)
	{
		Scene.Start("custom", "difficulty", difficulty.ToString());
		Assert.Equal(bonus, customMenu.self.coinMultiplier.text);
		new Play(System.IO.TextWriter.Null).Run("ok");
		Assert.Equal(goal, ModeManager.currentGameMode.GoalScore);
	}

	[Fact]
	public void ALockedMapIsBoughtOnlyWithEnoughCoinsAndTheSavedDataOutlivesARestart()
	{
		Scene.Start();
		// Map 1 costs 30 here: 50 coins become 20 and the map unlocks without loading a level. Map
		// 2 with 20 coins opens the shop and changes nothing.
		DataManager.CurrentPlayerData.Coins = 50;
		new Play(System.IO.TextWriter.Null).Run("custom", "difficulty", "0", "ok", "map", "1");
		Assert.True(DataManager.CurrentPlayerData.UnlockedMaps[1]);
		Assert.Equal(20, DataManager.CurrentPlayerData.Coins);
		Assert.Equal(0, Application.loadedLevel);
		new Play(System.IO.TextWriter.Null).Run("map", "2");
		Assert.True(menuMain.self.menPage_Shop.activeSelf);
		Assert.False(DataManager.CurrentPlayerData.UnlockedMaps[2]);
		Assert.Equal(20, DataManager.CurrentPlayerData.Coins);
		// The replay option set here comes back as SaveReplay 1 after the restart below.
		new Play(System.IO.TextWriter.Null).Run("back", "replay");
		Assert.Equal(0, QualitySettings.antiAliasing);
		Assert.Equal(30, Application.targetFrameRate);
		new Play(System.IO.TextWriter.Null).Run("map", "1");
		Assert.Equal("Rooftops", Application.loadedLevelName);

		// Coins, unlocked maps, difficulty and the replay flag are all read back from the saved
		// data.
		Scene.Restart("custom");
		Assert.Equal(20, DataManager.CurrentPlayerData.Coins);
		Assert.Equal(new[] { true, true, false }, DataManager.CurrentPlayerData.UnlockedMaps);
		Assert.Equal(0, ModeManager.currentGameMode.Difficulty);
		Assert.Equal(1, ModeManager.currentGameMode.SaveReplay);
		Assert.Equal("no bonus", customMenu.self.coinMultiplier.text);
	}

	/// <summary>A page on 127.0.0.1 for the connectivity check, served while the test runs.</summary>
	static HttpListener Serve(out string url)
	{
		// Port 0 lets the system pick a free loopback port. The probe is stopped so that
		// HttpListener can bind that same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port + "/";
		HttpListener server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		// Every request gets the same page until GetContext throws because the listener was
		// stopped or disposed. IsBackground keeps the thread from holding the test process open.
		new Thread(() =>
		{
			byte[] page = Encoding.UTF8.GetBytes("<html itemscope itemtype=\"http://schema.org/WebPage\"><title>up</title></html>");
			try
			{
				while (true)
				{
					HttpListenerContext context = server.GetContext();
					context.Response.OutputStream.Write(page, 0, page.Length);
					context.Response.Close();
				}
			}
			catch (HttpListenerException) { }
			catch (System.ObjectDisposedException) { }
		}) { IsBackground = true }.Start();
		return server;
	}

	[Fact]
	public void AFakeOnlineMatchFindsOpponentsOnAHeavyRandomMap()
	{
		// The listener is up only while the search runs for 12 idle seconds; the checks after the
		// block see the scene that the search loaded.
		using (HttpListener server = Serve(out string url))
		{
			Scene.Start("online", url);
			Assert.Equal("Searching for battle", menuMain.self.FakeMP_Searching.message.text);
			new Play(System.IO.TextWriter.Null).Run("idle", "12");
		}
		Assert.True(FakeMultiplayer.Connected);
		Assert.NotEqual(0, Application.loadedLevel);
		// Level 0 is the menu, so a nonzero level together with the mode's map scene shows the
		// match loaded.
		Assert.Equal(ModeManager.currentGameMode.map.Scene, Application.loadedLevelName);
		Assert.Equal(Diff.HEAVY, ModeManager.currentGameMode.Difficulty);
		Assert.Equal(GameState.GAME_PLAYING, GlobalVals.currentGameState);
		Assert.NotEmpty(GameManager.self.AllBOTS);
	}

	[Fact]
	public void WithNoServerOrACancelNoOnlineMatchStarts()
	{
		string down;
		// The listener is disposed at once, so the url has nothing behind it and the search
		// reports No connection.
		using (Serve(out down)) { }
		Scene.Start("online", down);
		Assert.Equal("No connection", menuMain.self.FakeMP_Searching.message.text);
		new Play(System.IO.TextWriter.Null).Run("idle", "10");
		Assert.False(FakeMultiplayer.Connected);
		Assert.Equal(0, Application.loadedLevel);

		using (HttpListener server = Serve(out string url))
			Scene.Start("online", url, "cancel", "idle", "10");
		Assert.Equal("Left Match", menuMain.self.FakeMP_Searching.message.text);
		Assert.False(FakeMultiplayer.Connected);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void OnlineOnlyTheFirstSeatCanBeEdited()
	{
		Scene.Start("custom");
		// Connected is set by hand. Editing seat 2 leaves the custom page up, while editing seat 0
		// opens character select.
		FakeMultiplayer.Connected = true;
		new Play(System.IO.TextWriter.Null).Run("edit", "2");
		Assert.True(menuMain.self.menPage_CustomMatch.activeSelf);
		new Play(System.IO.TextWriter.Null).Run("edit", "0");
		Assert.True(menuMain.self.menPage_CharSelect.activeSelf);
	}
}
