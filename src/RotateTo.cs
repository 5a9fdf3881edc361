/*
 * Tweens local rotation between the Euler angles From and To over Duration seconds after Delay,
 * with Curve shaping progress. OnEnable plays it when playOnEnable is set, and Play starts it on
 * demand. RewindToBeginning runs it from the To end back to From. Loop repeats the same direction;
 * otherwise disableAfter disables the component.
 */
using UnityEngine;
using System.Collections;

public class RotateTo : MonoBehaviour
{
	public bool		playOnEnable = true;
	public bool 	loop;
	public bool 	disableAfter = true;
	public float 	Duration = 1.0f;
	public AnimationCurve Curve;
	public Vector3	From;
	public Vector3 	To;
	public float 	Delay;
	
	float 			_lerpStartTime;
	Transform		myTrans;

	void OnEnable() 
	{
		myTrans = GetComponent<Transform>();
		if(playOnEnable)
		{
			ResetToBeginning();
			_lerpStartTime = Time.time;
			StartCoroutine(Fade());
		}
	}
	
	public void Play()
	{
		ResetToBeginning();
		_lerpStartTime = Time.time;
		StartCoroutine(Fade());
	}

	public void ResetToBeginning() 
	{
		if(myTrans != null) //Since scenes are awake loaded or some shit, fuck unity
		myTrans.localEulerAngles = From;
	}
	
	public void RewindToBeginning()
	{
		StartCoroutine(RewindFade());
	}
	
	IEnumerator Fade() 
	{
		yield return new WaitForSeconds(Delay);
		var Perc = 0.0f;
		while (Perc < Duration) 
		{
			Perc += Time.deltaTime;
			// Blending quaternions rather than the Euler vectors moves between the two
			// orientations, so an angle of 360 on an axis is the same orientation as 0.
			myTrans.localRotation = Quaternion.Lerp(Quaternion.Euler(From), Quaternion.Euler(To), Curve.Evaluate(Perc / Duration));
			yield return null;
		}

		if(loop)
			StartCoroutine(Fade());
		else if(disableAfter)
			enabled = false;
	}
	
	IEnumerator RewindFade()
	{
		yield return new WaitForSeconds(Delay);
		// Counting down from Duration samples the curve from 1 back toward 0.
		var Perc = this.Duration;
		while (Perc > 0.0f) 
		{
			Perc -= Time.deltaTime;
			myTrans.localRotation = Quaternion.Lerp(Quaternion.Euler(From), Quaternion.Euler(To), Curve.Evaluate(Perc / Duration));
			yield return null;
		}
		if(loop)
			StartCoroutine(RewindFade());
		else if(disableAfter)
			enabled = false;
	}
}
