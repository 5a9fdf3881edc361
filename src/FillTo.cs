/*
 * Drives fillAmount of the Image on this GameObject from From to To over Duration seconds after
 * Delay, with Curve shaping progress. Every enable resets fillAmount to From and starts the
 * forward fill. RewindToBeginning runs the curve backwards, and disableAfter switches the
 * component off at the end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FillTo : MonoBehaviour {
	public bool disableAfter = true;
	public float Duration = 1.0f;
	public AnimationCurve Curve;
	public float From;
	public float To;
	public float Delay;
	float _lerpStartTime;
	Image image;
	
	void OnEnable()
	{
		image = GetComponent<Image>();
		ResetToBeginning();
		_lerpStartTime = Time.time;
		StartCoroutine(Fill());
	}
	
	public void ResetToBeginning()
	{
		image.fillAmount = From;
	}
	
	public void RewindToBeginning()
	{
		StartCoroutine(RewindFill());
	}
	
	IEnumerator Fill()
	{
        yield return new WaitForSeconds(Delay);
        var Perc = 0.0f;
        while (Perc < Duration)
        {
            Perc += Time.deltaTime;
            image.fillAmount = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));
			yield return null;
		}
		if(disableAfter)
			enabled = false;
	}
	
	IEnumerator RewindFill()
	{
		yield return new WaitForSeconds(Delay);
		// Counting down from Duration samples the curve from 1 back toward 0.
		var Perc = this.Duration;
        while (Perc > 0.0f)
        {
            Perc -= Time.deltaTime;
			image.fillAmount = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));
			yield return null;
		}
		if(disableAfter)
			enabled = false;
	}
}
