using UnityEngine;

public class aimAssist_target
{
	public Transform trans;
	public float timeStamp;

	public aimAssist_target(Transform trans, float timeStamp)
	{
		this.trans = trans;
		this.timeStamp = timeStamp;
	}
}
