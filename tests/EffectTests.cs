/*
 * Each test resets the Engine, builds one component with TweenTests.New and a setup callback, then
 * runs frames or seconds and checks what the component shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TweenTests;

// Debug overlays, then the mode labels and the reward popup.
public class EffectTests
{
	public EffectTests() { Engine.Reset(); }

	[Fact]
	public void CustomDebuggerShowsItselfWithTheLastCountMessages()
	{
		// Count 2 keeps only the last two of the three messages, each written with a leading * and
		// a trailing newline.
		customDebugger debug = New<customDebugger>(d => { d.label = d.gameObject.AddComponent<Text>(); d.active = true; d.Count = 2; });
		Assert.False(debug.gameObject.activeSelf);
		foreach (string m in new[] { "a", "b", "c" }) customDebugger.Log(m);
		Assert.True(debug.gameObject.activeSelf);
		Assert.Equal("*b\n*c\n", debug.label.text);
	}

	[Fact]
	public void ReporterGUIDrawsTheReportersMessagesInOnGUI()
	{
		New<ReporterGUI>(r => r.gameObject.AddComponent<Reporter>());
		Debug.Log("hello");
		Engine.RunFrames(1);
		Assert.Equal(new[] { "hello" }, GUI.labels);
	}

	[Fact]
	public void AdaptMessageToModeReplacesItsTextOnlyInItsMode()
	{
		// The current mode is DeathMatch, so only the label whose Mode matches has its text
		// replaced by Msg.
		ModeManager.currentGameMode = new GameMode { type = GameType.DeathMatch };
		Text Label(GameType mode) => New<AdaptMessageToMode>(a =>
		{
			a.Mode = mode;
			a.Msg = "KILL";
			a.gameObject.AddComponent<Text>().text = "old";
		}).GetComponent<Text>();
		Text mine = Label(GameType.DeathMatch), other = Label(GameType.Monsters);
		Engine.RunFrames(1);
		Assert.Equal("KILL", mine.text);
		Assert.Equal("old", other.text);
	}

	[Fact]
	public void PopupRewardClosesOnEscapeOnlyOnceItsRewardShows()
	{
		popup_reward popup = New<popup_reward>(p => { p.Obj1 = new GameObject("opening"); p.Obj2 = new GameObject("opened"); });
		// The first Escape arrives before the reward shows and is ignored. After 1.6 seconds Obj2
		// is up, and the second Escape hides the popup.
		Input.Press(KeyCode.Escape);
		Engine.RunSeconds(1.6f);
		Assert.True(popup.gameObject.activeSelf && popup.Obj2.activeSelf);
		Input.Press(KeyCode.Escape);
		Engine.RunFrames(1);
		Assert.False(popup.gameObject.activeSelf);
	}
}
