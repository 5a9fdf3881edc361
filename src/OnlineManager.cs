/*
 * Component with empty Start and Update that does no work.
 */
using UnityEngine;
public class OnlineManager : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
