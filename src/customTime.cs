using UnityEngine;

public static class customTime
{
	/// <summary>
	/// Goes on while Time.timeScale is 0.
	/// </summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
