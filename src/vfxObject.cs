/*
 * Holds references to a particle system, transform and audio source, with no behaviour.
 */
using UnityEngine;

public class vfxObject : MonoBehaviour 
{
	public ParticleSystem pSystem;
	public Transform myTrans;
	public AudioSource audSrc;
	
	//#########################
	void Start () 
	{
	}
	
	//#########################
	void Update () 
	{
	}
}
