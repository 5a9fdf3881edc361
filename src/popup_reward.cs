/*
 * A two-stage reward popup. Each time it is enabled it shows the first object. After Delay plus
 * half a second it switches to the second, then closes on Escape.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class popup_reward : MonoBehaviour 
{
	public  Text _strAmount;
	public GameObject Obj1,Obj2;
	public float Delay=1.0f;
	
	//#########################
	void OnEnable()
	{
		Obj1.SetActive(true);
		Obj2.SetActive(false);
		
		// Stopping first restarts the timer when the popup is enabled again.
		StopCoroutine("DelayedEnable");
		StartCoroutine("DelayedEnable");
	}
	
	//#########################
	IEnumerator DelayedEnable()
	{
		yield return new WaitForSeconds(Delay + 0.5f);
		
		Obj1.SetActive(false);
		Obj2.SetActive(true);
		
		while(true)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
			gameObject.SetActive(false);
			}
			
			yield return null;
		}
	}
}
