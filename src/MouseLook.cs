/*
 * Rotates this transform from look input on the axes chosen by axes. MouseXAndY turns yaw and
 * clamped pitch together from the raw mouse axes. MouseX yaws by a smoothed horizontal value
 * scaled by the global look sensitivity and AimAssistCutdown. MouseY accumulates clamped pitch
 * from the mouse, or on mobile from the right-finger delta written by customJoyStick. Nothing
 * moves while the game state is GAME_ENDING, and OnGameOver disables the component.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
    public static Transform lastTarget;
    public static float TimeOnTarget;
    public RotationAxes axes = RotationAxes.MouseXAndY;
    /// <summary>
    /// Accumulated pitch in degrees, clamped to minimumY..maximumY and written negated as the X
    /// Euler angle.
    /// </summary>
    private float rotationY;
    /// <summary>
    /// Smoothed horizontal input value rather than an angle; it eases toward the latest raw input
    /// each frame.
    /// </summary>
    private float rotationX;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;
    public float minimumX = -360F;
    public float maximumX = 360F;
    public float minimumY = -60F;
    public float maximumY = 60F;

    void Update()
	{
		// Input is frozen during GAME_ENDING without disabling the component.
		if (GlobalVals.currentGameState == GameState.GAME_ENDING) 
		{
			return;
		}
		else
        if (axes == RotationAxes.MouseXAndY) {
            // Yaw is read back from the transform every frame while pitch lives in rotationY, so
            // only pitch is clamped.
            var newRot = transform.localEulerAngles.y + (Input.GetAxis("Mouse X") * sensitivityX);
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            transform.localEulerAngles = new Vector3(-rotationY, newRot, 0);
        } else if(axes == RotationAxes.MouseX) {
            if(!Application.isMobilePlatform)
            {
                // A Lerp factor of deltaTime*10 closes about 17% of the gap per frame at 60 fps,
                // smoothing sudden input.
                rotationX = Mathf.Lerp(rotationX, Input.GetAxis("Mouse X"), Time.deltaTime * 10.0f);
                transform.Rotate(0, sensitivityX * rotationX * GlobalVals.game_lookSensitivity * GlobalVals.AimAssistCutdown * Time.deltaTime, 0);
            }
            else
            {
                rotationX = Mathf.Lerp(rotationX, ControlManager.input_lookValue, Time.deltaTime * 10.0f);
                transform.Rotate(0, sensitivityX * rotationX * GlobalVals.game_lookSensitivity * GlobalVals.AimAssistCutdown * Time.deltaTime, 0);
            }
        } else {
            // The desktop path scales by sensitivityY but not by deltaTime. The touch path skips
            // sensitivityY because rightFingerInput already includes a smoothDeltaTime factor.
            if(!Application.isMobilePlatform)
                rotationY += Input.GetAxis("Mouse Y") * sensitivityY * GlobalVals.game_lookSensitivity * GlobalVals.AimAssistCutdown;
            else
                rotationY += GlobalVals.rightFingerInput.y * GlobalVals.game_lookSensitivity * GlobalVals.AimAssistCutdown;
            
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    void Start()
	{
        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().freezeRotation = true;
        }
    }

    void OnGameOver()
	{
        // Disabling stops Update entirely, while the GAME_ENDING check leaves the component
        // enabled.
        this.enabled = false;
    }

    public enum RotationAxes
	{
		MouseXAndY,
		MouseX,
		MouseY
	}
}
