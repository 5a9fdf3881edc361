/*
 * Tweens localPosition from From to To over Duration seconds after Delay, with Curve shaping
 * progress, and restarts on every enable. With ignoreTimescale the delay and the progress both
 * advance by customTime.deltaTime instead of Time.deltaTime. RewindToBeginning plays the path
 * backwards with no delay. Loop repeats the same direction; otherwise disableAfter turns the
 * component off.
 */
using UnityEngine;
using System.Collections;

public class MoveTo : MonoBehaviour
{
	public bool	loop;
	public bool disableAfter = true;
	public bool ignoreTimescale;
	public float Duration = 1.0f;
	public AnimationCurve Curve;
	public Vector3 From;
	public Vector3 To;
	public float Delay;
	
	float _lerpStartTime;
	
	void OnEnable() 
	{
		ResetToBeginning();
		_lerpStartTime = Time.time;
		StartCoroutine(Move());
	}

	public void ResetToBeginning()
	{
		transform.localPosition = From;
	}
	
	public void RewindToBeginning()
	{
		StartCoroutine(RewindMove());
	}
	
	public IEnumerator Move()
	{
		// With ignoreTimescale the delay also runs on customTime, so it ends while Time.timeScale is zero.
		if(ignoreTimescale) for(float waited = 0; waited < Delay; waited += customTime.deltaTime) yield return null;
		else yield return new WaitForSeconds(Delay);
		// Perc is elapsed seconds, so Perc / Duration is the curve input, e.g. 0.25 s of a 1 s
		// move samples 0.25.
		var Perc = 0.0f;

		while (Perc < Duration)
        {
			if(ignoreTimescale)
				Perc += customTime.deltaTime;
			else
				Perc += Time.deltaTime;

            transform.localPosition = Vector3.Lerp(From, To, Curve.Evaluate(Perc / Duration));
			yield return null;
		}
		// Looping re-enters Move, so Delay is waited again before each pass.
		if(loop)
			StartCoroutine(Move());
		else if(disableAfter)
			enabled = false;
	}
	
	IEnumerator RewindMove()
	{
		var Perc = this.Duration;
		while (Perc > 0.0f)
        {
			if(ignoreTimescale)
				Perc -= customTime.deltaTime;
			else
				Perc -= Time.deltaTime;
			
			transform.localPosition = Vector3.Lerp(From, To, Curve.Evaluate(Perc / Duration));
			yield return null;
		}
		if(loop)
			StartCoroutine(RewindMove());
		else if(disableAfter)
			enabled = false;
	}
}
