/*
 * Fades only the alpha of the Image on this GameObject, taking alpha directly from Curve over
 * Duration seconds after Delay. Enabling re-shows the Image, sets alpha to the curve's value at 0
 * and starts the fade. RewindToBeginning plays the curve backwards. At the end hideImageAfter can
 * hide the Image and disableAfter can disable the component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class GuiFade : MonoBehaviour {
	public bool disableAfter = true;
	public float Duration = 1.0f;
	public bool	hideImageAfter;
	public AnimationCurve Curve;
	public float Delay;
	private Image img;
	
	void OnEnable() 
	{
		img = GetComponent<Image>();
		img.enabled = true;
		ResetToBeginning();
		StartCoroutine(Fade());
	}
	
	public void ResetToBeginning()
	{
		Color c = img.color;
		img.color = new Color(c.r, c.g, c.b, Curve.Evaluate(0.0f));
	}
	
	public void RewindToBeginning()
	{
		StartCoroutine(RewindFade());
	}
	
	IEnumerator Fade() 
	{
		yield return new WaitForSeconds(Delay);
		var t = 0.0f;
		// RGB is read once after the delay, so a colour change made during the fade is overwritten
		// on the next frame.
		var startColor = img.color;
        while (t < Duration)
        {
            t += Time.deltaTime;
			img.color = new Color(startColor.r, startColor.g, startColor.b, Curve.Evaluate(t / Duration));
			
			yield return null;
		}
		if(hideImageAfter)
			img.enabled = false;
		if(disableAfter)
			enabled = false;
		
	}
	
	IEnumerator RewindFade() 
	{
		yield return new WaitForSeconds(Delay);
		var t = this.Duration;
		
		var startColor = img.color;
        while (t > 0.0f)
        {
            t -= Time.deltaTime;
			img.color = new Color(startColor.r, startColor.g, startColor.b, Curve.Evaluate(t / Duration));
			yield return null;
		}

		if(hideImageAfter)
			img.enabled = false;
		if(disableAfter)
			enabled = false;
		
	}
}
