// Stand-in for Unity's UI (UnityEngine.UI): held state of texts, images, buttons and outlines, for running the scripts headless.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Button : MonoBehaviour
	{
		// Listeners added at run time; a clone starts with none, as in Unity.
		public class ButtonClickedEvent
		{
			readonly List<Action> calls = new List<Action>();
			public void AddListener(Action call) { calls.Add(call); }
			public void Invoke() { foreach (Action call in calls.ToArray()) call(); }
		}

		public bool interactable = true;
		ButtonClickedEvent clicked;
		public ButtonClickedEvent onClick { get { return clicked ?? (clicked = new ButtonClickedEvent()); } }
	}

	public class Outline : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
	}
}
