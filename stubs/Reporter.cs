// Stand-in for the Reporter log viewer asset that ReporterGUI forwards to: lists the messages logged since it woke.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	int first;

	void Awake() { first = Engine.Logs.Count; }

	// The messages logged since this woke.
	public List<string> messages
	{
		get
		{
			List<string> logs = Engine.Logs;
			int from = first <= logs.Count ? first : 0;
			return logs.GetRange(from, logs.Count - from);
		}
	}

	public void OnGUIDraw()
	{
		List<string> list = messages;
		for (int i = 0; i < list.Count; i++)
			GUI.Label(new Rect(10, 10 + 20 * i, 800, 20), list[i]);
	}
}
