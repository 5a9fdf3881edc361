/*
 * Turns touches on the left of the screen, or the left mouse button in the editor, into a virtual
 * movement stick, and right-side touch drags into look deltas, publishing both through GlobalVals.
 * A press in the left 40% of the screen sets the stick centre and shows the outline and pad there.
 * Dragging writes a direction whose length is capped at 1 and moves the pad. Release hides both
 * GUITextures and zeroes the input.
 */
using UnityEngine;

public class customJoyStick : MonoBehaviour
{
	static customJoyStick[] joysticks;         // A static collection of all joysticks
	/// <summary>
	/// Finger ids that own each side, -1 when none; only the touch with leftFingerID drives the
	/// stick.
	/// </summary>
	private int rightFingerID = -1, leftFingerID = -1;
	public GUITexture moveOutline;

	public GUITexture movePad;

	/// <summary>
	/// Drag distance in pixels that counts as full deflection.
	/// </summary>
	private float moveStickDiff = 50;
	private Vector2 leftFingerCenter;

	private Vector2 mDiff;

	void Start()
	{
	}

	void OnPlayerStart()
	{
        // GUITexture positions are in 0..1 screen units, so (-1,-1) puts the stick off-screen.
        movePad.transform.position = new Vector2(-1f, -1f);
        moveOutline.transform.position = new Vector2(-1f, -1f);
    }

	void Update()
	{
	
		if (Application.isEditor)
		{
			
			Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if (Input.GetMouseButtonDown(0))
			{
				// The editor path has no finger ids. A click outside the left 40% is ignored, and
				// dragging into the right side stops updating the stick without resetting it.
				if (mousePos.x < Screen.width * .4f)
				{
					leftFingerCenter = mousePos;
					moveOutline.transform.position =  new Vector3(mousePos.x / Screen.width, mousePos.y / Screen.height, 0);
					movePad.transform.position =  new Vector3(mousePos.x / Screen.width, mousePos.y / Screen.height, 0);
				}
			}
			else if (Input.GetMouseButton(0))
			{
				
				if (mousePos.x < Screen.width * .4f)
				{
					mDiff = mousePos - leftFingerCenter;
					// power is the drag as a percentage of moveStickDiff, capped at 100; a 25 px
					// drag gives 50, so leftFingerInput has length 0.5.
					float power = (mDiff.magnitude * 100) / moveStickDiff;

					if (power > 100)
					{
						power = 100;
					}
					GlobalVals.leftFingerInput = mDiff.normalized * power / 100;
				    // The pad is offset from the centre by the capped drag, converted from pixels
				    // to screen units separately per axis.
				    movePad.transform.position =  new Vector3(leftFingerCenter.x / Screen.width + (mDiff.normalized.x * power/100 * moveStickDiff / Screen.width), leftFingerCenter.y / Screen.height + (mDiff.normalized.y * power/100 * moveStickDiff / Screen.height), 0);

                }
			}
			else if (Input.GetMouseButtonUp(0))
			{
				movePad.transform.position  = new Vector2(-1, -1);
				moveOutline.transform.position  = new Vector2(-1, -1);
				leftFingerID = -1;
				GlobalVals.leftFingerInput = new Vector2(0, 0);
			}

			
		}
		else
		{
			foreach (Touch t in Input.touches)
			{
				if (t.phase == TouchPhase.Began)
				{
					if (t.position.x < Screen.width * .4f)
					{
						leftFingerID = t.fingerId;
						leftFingerCenter = t.position;
						moveOutline.transform.position  = new Vector3(t.position.x / Screen.width, t.position.y / Screen.height, 0);
						movePad.transform.position =  new Vector3(t.position.x / Screen.width, t.position.y / Screen.height, 0);
					}
					else
					{
						rightFingerID = t.fingerId;
					}
				}
				else if ((t.phase == TouchPhase.Moved) || (t.phase == TouchPhase.Stationary))
				{
					// A held left finger that crosses into the right side stops updating the
					// stick, and its last value stays until release.
					if (t.position.x < Screen.width * .4f)
					{
						if (leftFingerID == t.fingerId)
						{
							mDiff = t.position - leftFingerCenter;
							float power = (mDiff.magnitude * 100) / moveStickDiff;
							if (power > 100)
							{	
								power = 100;
							}
							GlobalVals.leftFingerInput = mDiff.normalized * power / 100;
							movePad.transform.position =  new Vector3(leftFingerCenter.x / Screen.width + (mDiff.normalized.x * power/100 * moveStickDiff / Screen.width), leftFingerCenter.y / Screen.height + (mDiff.normalized.y * power/100 * moveStickDiff / Screen.height), 0);
						}
					}
					else
					{
						// Any moving touch on the right updates the look delta, even one that
						// began on the left. A stationary touch counts only if it owns
						// rightFingerID, which writes zero because its deltaPosition is zero.
						if ((t.phase == TouchPhase.Moved) || (rightFingerID == t.fingerId))
						{
							// deltaPosition is the pixel movement since the last frame; MouseLook
							// adds the y part to pitch each frame.
							GlobalVals.rightFingerInput = t.deltaPosition * 2.5f * Time.smoothDeltaTime;
				       }
					}
				}
				else if ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled))
				{
					if (t.fingerId == leftFingerID)
					{
						movePad.transform.position  = new Vector2(-1, -1);
						moveOutline.transform.position  = new Vector2(-1, -1);
						leftFingerID = -1;
						GlobalVals.leftFingerInput = new Vector2(0, 0);
					}

					// Only the owning right finger zeroes the look delta, so a delta written by
					// another finger can remain after it lifts.
					if (t.fingerId == rightFingerID)
					{
						rightFingerID = -1;
						GlobalVals.rightFingerInput = new Vector2(0, 0);
					}
				}
			}

		}
			
	}
}
