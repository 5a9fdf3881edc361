using UnityEngine;
using System.Collections;

public class ForceFixCameraCrap : MonoBehaviour 
{
	public Camera CamNorm ,CamWeap,CamGUI;
	
	IEnumerator Start()
	{
		while(true)
		{
		  CamNorm.fieldOfView-=0.1f;
		  CamWeap.fieldOfView-=0.1f;
		  CamGUI.orthographicSize-=0.1f;
		  yield return null;
		}
	}
}
