/*
 * Keeps three cameras nudging their field of view and orthographic size every frame, for as long
 * as the object lives.
 */
using UnityEngine;
using System.Collections;

public class ForceFixCameraCrap : MonoBehaviour 
{
	public Camera CamNorm ,CamWeap,CamGUI;
	
	IEnumerator Start()
	{
		// Nudges the views down one frame and back up the next, so they keep their size.
		float nudge = 0.1f;
		while(true)
		{
		  CamNorm.fieldOfView-=nudge;
		  CamWeap.fieldOfView-=nudge;
		  CamGUI.orthographicSize-=nudge;
		  nudge = -nudge;
		  yield return null;
		}
	}
}
