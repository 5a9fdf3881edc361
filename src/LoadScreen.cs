using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a full-screen CanvasGroup in (Show) and out (Hide); kept across scenes. Show also puts up
/// a copy of loadingSign as GlobalVals.LoadScreenOBJ_active, which the next scene destroys once
/// it is ready.
/// </summary>
public class LoadScreen : MonoBehaviour
{
	public static LoadScreen self;
	public CanvasGroup cGroup;
	public GameObject loadingSign;
	public float Duration = 0.5f;
	public bool transitioning;

	void Awake()
	{
		if (self != null) { Destroy(gameObject); return; }

		DontDestroyOnLoad(gameObject);
		self = this;
	}

	public void Show()
	{
		GlobalVals.LoadScreenOBJ_active = Instantiate(loadingSign) as GameObject;
		GlobalVals.LoadScreenOBJ_active.transform.SetParent(transform, false);
		StopAllCoroutines();
		StartCoroutine(Fade(1));
	}

	public void Hide()
	{
		StopAllCoroutines();
		StartCoroutine(Fade(0));
	}

	IEnumerator Fade(float to)
	{
		transitioning = true;
		float from = cGroup.alpha;
		float Perc = 0;
		while(Perc < Duration)
		{
			Perc += customTime.deltaTime;
			cGroup.alpha = Mathf.Lerp(from, to, Perc / Duration);
			yield return null;
		}
		transitioning = false;
	}
}
