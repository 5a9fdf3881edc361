using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The online search popup: Show keeps the message up, Hide shows it for hideDelay seconds and
/// then hides the popup.
/// </summary>
public class popup_searching : MonoBehaviour
{
	public Text message;
	public float hideDelay = 1.5f;

	public void Show(string msg)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		message.text = msg;
	}

	public void Hide(string msg)
	{
		Show(msg);
		StartCoroutine(DelayedHide());
	}

	IEnumerator DelayedHide()
	{
		yield return new WaitForSeconds(hideDelay);
		gameObject.SetActive(false);
	}
}
