/*
 * Checks the tween and effect components frame by frame under simulated time, each on a fresh
 * GameObject built by the New helper with a linear Curve. Each test sets the fields it needs,
 * advances Engine.RunSeconds or RunFrames, and reads back the transform, CanvasGroup, Image or
 * Camera values the component drives. Engine, Time.timeScale and the match singletons are static,
 * so the constructor resets the engine and the assembly turns off xUnit's parallel runs, which
 * would otherwise let the classes share that state at once. Two tests start a full match through
 * Scene instead of a lone component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Tweens and effects running on the stand-in's frames of simulated time.
public class TweenTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every one.
	/// </summary>
	public TweenTests() { Engine.Reset(); }

	/// <summary>
	/// A one-second move from the origin to x = 10, so halfway through it should sit near x = 5.
	/// </summary>
	static MoveTo NewMove(bool ignoreTimescale, float delay = 0)
	{
		return New<MoveTo>(move =>
		{
			move.From = Vector3.zero;
			move.To = new Vector3(10, 0, 0);
			move.Duration = 1;
			move.ignoreTimescale = ignoreTimescale;
			move.Delay = delay;
		});
	}

	[Fact]
	public void MoveToReachesItsEndOverSimulatedTimeThenDisablesItself()
	{
		var move = NewMove(false);
		Engine.RunSeconds(0.5f);
		Assert.InRange(move.transform.localPosition.x, 4f, 6f);
		Engine.RunSeconds(0.6f);
		// After 1.1 s the move has passed its 1 s duration, holds exactly 10 and has switched
		// itself off.
		Assert.Equal(10f, move.transform.localPosition.x, 3);
		Assert.False(move.enabled);
	}

	[Fact]
	public void PausedTimeStopsScaledTweensButNotThoseThatIgnoreTimescale()
	{
		var frozen = NewMove(false);
		var running = NewMove(true);
		var delayed = NewMove(true, 0.5f);
		var alpha = New<AlphaTo>(t => { t.To = 1; t.ignoreTimescale = true; t.Delay = 0.5f; });
		var scale = New<ScaleTo>(t => { t.EndScale = Vector3.one * 2; t.autoReset = false; t.ignoreTimescale = true; t.Delay = 0.5f; });
		// With time stopped, 1.6 s covers the 0.5 s delays and the runs of the tweens that ignore
		// timescale, while the scaled move stays at 0.
		Time.timeScale = 0;
		Engine.RunSeconds(1.6f);
		Assert.Equal(0f, frozen.transform.localPosition.x);
		Assert.Equal(10f, running.transform.localPosition.x, 3);
		Assert.Equal(10f, delayed.transform.localPosition.x, 3);
		Assert.Equal(1f, alpha.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(2f, scale.transform.localScale.x);
	}

	[Fact]
	public void ScaleToStopsWhenItsObjectIsDisabledAndRestartsFromTheBeginning()
	{
		ScaleTo scale = New<ScaleTo>(t =>
		{
			t.StartScale = Vector3.one;
			t.EndScale = new Vector3(3, 3, 3);
		});
		Engine.RunSeconds(0.5f);
		// Linear from 1 to 3, half a second in gives about 2.
		Assert.InRange(scale.transform.localScale.x, 1.8f, 2.2f);
		scale.gameObject.SetActive(false);
		// Disabling snaps the scale back to its start at once, and it does not advance while off;
		// re-enabling starts again from 1, so 0.5 s later it is near 2 again.
		Assert.Equal(1f, scale.transform.localScale.x);
		Engine.RunSeconds(2);
		Assert.Equal(1f, scale.transform.localScale.x);
		scale.gameObject.SetActive(true);
		Engine.RunSeconds(0.5f);
		Assert.InRange(scale.transform.localScale.x, 1.8f, 2.2f);
	}

	// A component on a new object with an Image and a CanvasGroup; its Curve linear.
	internal static T New<T>(Action<T> set) where T : MonoBehaviour
	{
		// t is assigned inside the callback, so the returned value relies on Engine.Build running
		// it before returning.
		T t = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.AddComponent<Image>();
			go.AddComponent<CanvasGroup>();
			t = go.AddComponent<T>();
			// Curve is set only on types with a public field of that name; GetField returns null
			// otherwise and ?. skips it. The caller's setup runs after, so it can replace the
			// curve.
			typeof(T).GetField("Curve")?.SetValue(t, AnimationCurve.Linear(0, 0, 1, 1));
			set(t);
		});
		return t;
	}

	[Fact]
	public void InAMatchANewLeaderSlidesInAndTakingHealthFlashesTheHud()
	{
		Scene.Start("custom", "ok", "map", "0");
		GameManager gm = GameManager.self;
		// The high health keeps the player alive through the run.
		gm.LocalPlayer.myHealth = 1000;
		// Five kills put the Gunslinger ahead and bring up the leader panel; half a second after
		// it shows, its slide has it between x = -200 and -100.
		Scene.Bot(Abilities.Gunslinger).myKills = 5;
		Scene.Until(() => gm.UIL_LeaderScore.gameObject.activeInHierarchy);
		Engine.RunSeconds(0.5f);
		Assert.InRange(gm.anm_leader.transform.localPosition.x, -200, -100);

		// Standing on the health pickup starts the heal flash: 0.5 s later the fade image's alpha
		// is between 0.2 and 0.3 and the scale between 1.05 and 1.15.
		gm.LocalPlayer.transform.position = GameObject.Find("HealthPickup").transform.position;
		Engine.RunSeconds(0.5f);
		Assert.InRange(gm.anm_fade_heal.GetComponent<Image>().color.a, 0.2f, 0.3f);
		Assert.InRange(gm.anm_scale_heal.transform.localScale.x, 1.05f, 1.15f);
	}

	[Fact]
	public void AlphaToFadesAfterItsDelayThenDisablesItself()
	{
		var alpha = New<AlphaTo>(t => { t.To = 1; t.Delay = 0.5f; });
		var group = alpha.GetComponent<CanvasGroup>();
		// At 0.4 s the 0.5 s delay has not run out; at 1.0 s the fade is about halfway; at 1.6 s
		// it is done at 1 and switched off.
		Engine.RunSeconds(0.4f);
		Assert.Equal(0, group.alpha);
		Engine.RunSeconds(0.6f);
		Assert.InRange(group.alpha, 0.4f, 0.6f);
		Engine.RunSeconds(0.6f);
		Assert.Equal(1, group.alpha);
		Assert.False(alpha.enabled);
	}

	[Fact]
	public void CurveToBendsItsPathAndLandsOnTheEnd()
	{
		var curve = New<CurveTo>(t =>
		{
			t.StartTrans = new GameObject().transform;
			t.EndTrans = new GameObject().transform;
			t.EndTrans.localPosition = new Vector3(10, 0, 0);
			t.CurveX = new AnimationCurve();
			t.CurveY = AnimationCurve.Linear(0, 4, 1, 0);
			t.CurveZ = AnimationCurve.Linear(0, 0, 1, 1);
		});
		Engine.RunSeconds(0.5f);
		// Halfway, the test expects (5, 1, 0), and after 1.1 s exactly the end point; Vector3's ==
		// compares within a small tolerance.
		Assert.True(curve.transform.localPosition == new Vector3(5, 1, 0));
		Engine.RunSeconds(0.6f);
		Assert.True(curve.transform.localPosition == new Vector3(10, 0, 0));
		Assert.False(curve.enabled);
	}

	[Fact]
	public void ALoopingFadeToHoldsItsEndThroughTheDelayOfEachPass()
	{
		var fade = New<FadeTo>(t => { t.To = Color.white; t.Delay = 0.5f; t.loop = true; });
		var image = fade.GetComponent<Image>();
		// At 1.7 s the first pass has ended at full alpha and the second pass is held in its
		// delay; by 2.5 s it is about halfway again.
		Engine.RunSeconds(1.7f);
		Assert.Equal(1, image.color.a);
		Engine.RunSeconds(0.8f);
		Assert.InRange(image.color.a, 0.4f, 0.6f);
	}

	[Fact]
	public void FillToWithoutDisableAfterFillsAndStaysOn()
	{
		var fill = New<FillTo>(t => { t.To = 1; t.disableAfter = false; });
		// Past its run, with disableAfter false the fill holds 1 and the component stays enabled.
		Engine.RunSeconds(1.1f);
		Assert.Equal(1, fill.GetComponent<Image>().fillAmount);
		Assert.True(fill.enabled);
	}

	[Fact]
	public void GuiFadeTakesOnlyTheAlphaFromItsCurveThenHidesTheImage()
	{
		var fade = New<GuiFade>(t => { t.hideImageAfter = true; t.GetComponent<Image>().color = Color.red; });
		var image = fade.GetComponent<Image>();
		Engine.RunSeconds(0.5f);
		// Only alpha follows the linear curve, 0.5 at half time; red, green and blue stay those of
		// the red colour set beforehand.
		Assert.True(image.color == new Color(1, 0, 0, 0.5f));
		Engine.RunSeconds(0.6f);
		Assert.False(image.enabled || fade.enabled);
	}

	[Fact]
	public void ScaleToSwitchesOffItsDisableObjectAndGoesBackToItsStartOnlyWithAutoReset()
	{
		// With autoReset left at its default, the first scale returns to 1 and deactivates its
		// disableObject when done; the second, autoReset off, keeps 2.
		var reset = New<ScaleTo>(t => { t.StartScale = Vector3.one; t.EndScale = Vector3.one * 2; t.disableObject = new GameObject(); });
		var kept = New<ScaleTo>(t => { t.EndScale = Vector3.one * 2; t.autoReset = false; });
		Engine.RunSeconds(1.1f);
		Assert.False(reset.disableObject.activeSelf);
		Assert.Equal(1, reset.transform.localScale.x);
		Assert.Equal(2, kept.transform.localScale.x);
	}

	[Fact]
	public void ShakeForJittersAroundItsSpotAfterTheDelayAndRepeatsAfterItsRate()
	{
		var shake = New<ShakeFor>(t => { t.Delay = 0.5f; t.Amplitude = 0.1f; t.Repeatrate = 1; t.transform.localPosition = Vector3.one; });
		var once = New<ShakeFor>(t => t.Repeatrate = 0);
		// Still at 0.4 s inside the delay; at 0.8 s within 0.1 of (1, 1, 1) yet moved; unmoved
		// from 1.8 s to 2.3 s while waiting to repeat; moving again by 2.7 s. With Repeatrate 0
		// the other shake runs once and switches off.
		Engine.RunSeconds(0.4f);
		Assert.True(shake.transform.localPosition == Vector3.one);
		Engine.RunSeconds(0.4f);
		Vector3 p = shake.transform.localPosition;
		Assert.InRange(Vector3.Distance(p, Vector3.one), 1e-4f, 0.1f);
		Engine.RunSeconds(1);
		p = shake.transform.localPosition;
		Engine.RunSeconds(0.5f);
		Assert.True(p == shake.transform.localPosition);
		Assert.False(once.enabled);
		Engine.RunSeconds(0.4f);
		Assert.True(p != shake.transform.localPosition);
	}

	[Fact]
	public void SpinForSpinsForItsDurationAndWithLoopGoesOn()
	{
		var spin = New<SpinFor>(t => { t.AccelDuration = 0.5f; t.SpinSpeed = new Vector3(0, 90, 0); });
		var loop = New<SpinFor>(t => { t.loop = true; t.AccelDuration = 0.5f; });
		var steady = New<SpinFor>(t => { t.Duration = 2; t.SpinSpeed = new Vector3(0, 90, 0); });
		// The steady spin, with no acceleration, turns 90 × 0.9 = 81 degrees; the accelerating one
		// lags it, between 70 and 81, and ends by 1.1 s, the looping one stays on, and the steady
		// one ends after its 2 s.
		Engine.RunSeconds(0.9f);
		Assert.InRange(spin.transform.localEulerAngles.y, 70, 81);
		Assert.Equal(81, steady.transform.localEulerAngles.y, 0);
		Engine.RunSeconds(0.2f);
		Assert.False(spin.enabled);
		Assert.True(loop.enabled);
		Engine.RunSeconds(1);
		Assert.False(steady.enabled);
	}

	[Fact]
	public void RotateWaterFlowAndForceFixCameraCrapChangeSomethingEveryFrame()
	{
		var rotate = New<Rotate>(t => t.transform.eulerAngles = new Vector3(0, 10, 0));
		var flow = New<WaterFlow>(t => t.gameObject.AddComponent<Renderer>());
		var fix = New<ForceFixCameraCrap>(t =>
		{
			t.CamNorm = t.gameObject.AddComponent<Camera>();
			t.CamWeap = new GameObject().AddComponent<Camera>();
			t.CamGUI = new GameObject().AddComponent<Camera>();
		});
		Engine.RunSeconds(0.5f);
		// Rotate turns 50 degrees in 0.5 s (10 → 60), and WaterFlow shifts the texture offset by
		// 0.05 on each axis in opposite directions.
		Assert.Equal(60, rotate.transform.eulerAngles.y, 1);
		Assert.True(flow.GetComponent<Renderer>().material.mainTextureOffset == new Vector2(0.05f, -0.05f));
		// The views are nudged down and back up on alternate frames: they keep their size.
		Assert.Equal(59.9f, fix.CamNorm.fieldOfView, 3);
		Assert.Equal(4.9f, fix.CamGUI.orthographicSize, 3);
		Engine.RunFrames(1);
		Assert.Equal(60f, fix.CamNorm.fieldOfView, 3);
		Assert.Equal(5f, fix.CamGUI.orthographicSize, 3);
	}

	[Fact]
	public void RewindsPlayTheTweensBackToTheirStart()
	{
		var alpha = New<AlphaTo>(t => t.To = 1);
		var fade = New<FadeTo>(t => t.To = Color.white);
		var fill = New<FillTo>(t => t.To = 1);
		var gui = New<GuiFade>(t => { });
		var move = New<MoveTo>(t => t.To = Vector3.one);
		var rotate = New<RotateTo>(t => t.To = new Vector3(0, 90, 0));
		var scale = New<ScaleTo>(t => { t.EndScale = Vector3.one; t.autoReset = false; });
		// Each entry reads 1 at a tween's end and 0 at its start; the rotation is divided by its
		// 90-degree target to match.
		float[] Progress() => new[]
		{
			alpha.GetComponent<CanvasGroup>().alpha, fade.GetComponent<Image>().color.a, fill.GetComponent<Image>().fillAmount,
			gui.GetComponent<Image>().color.a, move.transform.localPosition.x, rotate.transform.localEulerAngles.y / 90, scale.transform.localScale.x,
		};
		Engine.RunSeconds(1.1f);
		Assert.All(Progress(), p => Assert.Equal(1, p, 2));
		// SendMessage calls RewindToBeginning by name on each object's components; 1.1 s later
		// every tween is back at its start.
		foreach (MonoBehaviour tween in new MonoBehaviour[] { alpha, fade, fill, gui, move, rotate, scale })
			tween.SendMessage("RewindToBeginning");
		Engine.RunSeconds(1.1f);
		Assert.All(Progress(), p => Assert.Equal(0, p, 2));
	}
}
