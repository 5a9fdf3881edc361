using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Tweens of the first commit running on the stand-in's frames of simulated time.
public class TweenTests
{
	public TweenTests() { Engine.Reset(); }

	static MoveTo NewMove(bool ignoreTimescale)
	{
		MoveTo move = null;
		Engine.Build(() =>
		{
			move = new GameObject("panel").AddComponent<MoveTo>();
			move.Curve = AnimationCurve.Linear(0, 0, 1, 1);
			move.From = Vector3.zero;
			move.To = new Vector3(10, 0, 0);
			move.Duration = 1;
			move.ignoreTimescale = ignoreTimescale;
		});
		return move;
	}

	[Fact]
	public void MoveToReachesItsEndOverSimulatedTimeThenDisablesItself()
	{
		var move = NewMove(false);
		Engine.RunSeconds(0.5f);
		Assert.InRange(move.transform.localPosition.x, 4f, 6f);
		Engine.RunSeconds(0.6f);
		Assert.Equal(10f, move.transform.localPosition.x, 3);
		Assert.False(move.enabled);
	}

	[Fact]
	public void PausedTimeStopsScaledTweensButNotThoseThatIgnoreTimescale()
	{
		var frozen = NewMove(false);
		var running = NewMove(true);
		Time.timeScale = 0;
		Engine.RunSeconds(1.2f);
		Assert.Equal(0f, frozen.transform.localPosition.x);
		Assert.Equal(10f, running.transform.localPosition.x, 3);
	}

	[Fact]
	public void ScaleToStopsWhenItsObjectIsDisabledAndRestartsFromTheBeginning()
	{
		ScaleTo scale = null;
		Engine.Build(() =>
		{
			scale = new GameObject("coin").AddComponent<ScaleTo>();
			scale.Curve = AnimationCurve.Linear(0, 0, 1, 1);
			scale.StartScale = Vector3.one;
			scale.EndScale = new Vector3(3, 3, 3);
		});
		Engine.RunSeconds(0.5f);
		Assert.InRange(scale.transform.localScale.x, 1.8f, 2.2f);
		scale.gameObject.SetActive(false);
		Assert.Equal(1f, scale.transform.localScale.x);
		Engine.RunSeconds(2);
		Assert.Equal(1f, scale.transform.localScale.x);
		scale.gameObject.SetActive(true);
		Engine.RunSeconds(0.5f);
		Assert.InRange(scale.transform.localScale.x, 1.8f, 2.2f);
	}
}
