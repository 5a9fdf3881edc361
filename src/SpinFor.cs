/*
 * Adds SpinSpeed degrees per second to each local Euler angle from the moment of enabling, then
 * disables itself after Duration seconds unless loop is set. Speed ramps up from zero at a rate
 * set by AccelDuration, and ResetToBeginning restores the rotation saved on enable.
 */
using UnityEngine;
using System.Collections;

public class SpinFor : MonoBehaviour
{
	public bool	loop;
	public float Duration = 1.0f;
	public float AccelDuration = 0.0f;
	public Vector3 SpinSpeed = Vector3.zero;
	
	float _lerpStartTime;
	private Quaternion StartRot;

	void OnEnable() 
	{
		this.StartRot = transform.localRotation;
		_lerpStartTime = Time.time;
		StartCoroutine(Spin());
	}

	public void ResetToBeginning() {
		transform.localRotation = this.StartRot;
	}
	
	IEnumerator Spin()
	{
		var Perc = 0.0f;
		var accel = 0.0f;
		var accelPerc = 0.0f;

        while ((Perc < 1.0f) || (this.loop)) {
			var timeSinceStarted = Time.time - _lerpStartTime;
			Perc = timeSinceStarted / Duration;
			
			// With AccelDuration 0 there is no easing: accel jumps to 1 on the first frame.
			accelPerc = AccelDuration > 0 ? timeSinceStarted / AccelDuration : 1.0f;
			// accelPerc is used as the step size and grows with time, so accel reaches 1 at an
			// accelerating rate. With AccelDuration 1 at 60 fps the steps are 0, 1/60, 2/60 and so
			// on, reaching 1 about 11 frames in.
			accel = Mathf.MoveTowards(accel, 1.0f, accelPerc);
			
			transform.localEulerAngles = (transform.localEulerAngles + new Vector3(this.SpinSpeed.x * accel, this.SpinSpeed.y * accel, this.SpinSpeed.z * accel) * Time.deltaTime);
			yield return null;
		}

		enabled = false;
	}
}
