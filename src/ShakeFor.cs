/*
 * Jitters localPosition by up to Amplitude in a random direction every frame for Duration seconds,
 * around the position captured after Delay. A positive Repeatrate waits that many seconds and
 * shakes again indefinitely; otherwise the component disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShakeFor : MonoBehaviour
{
	public float Duration = 1.0f;
	public float Delay;

	public float Amplitude = 1.0f;
	public float Repeatrate = 5;
	
	float _lerpStartTime;
	private Vector3 StartPos;

	void OnEnable() 
	{
		Invoke("Init", this.Delay);
	}

	void Init()
	{
		// Captured once per enable, so repeated shakes reuse it.
		this.StartPos = transform.localPosition;
		_lerpStartTime = Time.time;
		StartCoroutine(Shake());
	}

	public void ResetToBeginning() 
	{
		transform.localPosition = this.StartPos;
	}

	IEnumerator Shake()
	{
		var Perc = this.Duration;
		while (Perc > 0.0f) 
		{
			transform.localPosition = this.StartPos + Random.insideUnitSphere * Amplitude;
			Perc -= Time.deltaTime;
			yield return null;
		}

		if(Repeatrate > 0)
		{
			yield return new WaitForSeconds(Repeatrate);
			StartCoroutine("Shake");
		}
		else
		{
			enabled = false;
		}
	}
}
