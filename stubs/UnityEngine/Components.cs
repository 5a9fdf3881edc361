// Stand-in for Unity's Texture, renderers, camera, audio, animation, GUI, CanvasGroup, settings, Resources and PlayerPrefs: held state only, no drawing and no sound, for running the scripts headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; }
	}

	public class Renderer : Behaviour
	{
		public Material sharedMaterial;
		Material instance;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// This renderer's own copy of sharedMaterial, made on first use.
		public Material material
		{
			get
			{
				if ((object)instance == null) instance = (object)sharedMaterial == null ? new Material() : new Material(sharedMaterial);
				return instance;
			}
			set { instance = value; }
		}
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play(bool withChildren = true) { isPlaying = true; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic;

		// The ray through a screen point (pixels, origin bottom left); the centre looks along forward.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
			Transform t = transform;
			if (orthographic)
				return new Ray(t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize), t.forward);
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Ray(t.position, (t.forward + t.right * (nx * h * aspect) + t.up * (ny * h)).normalized);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying;

		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { }
		// Host: the clip PlayClipAtPoint played last.
		public static AudioClip lastClipAtPoint;
		public static void PlayClipAtPoint(AudioClip audioClip, Vector3 position, float volume = 1f) { lastClipAtPoint = audioClip; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public bool applyRootMotion;
		public string currentState;
		Dictionary<string, float> parameters = new Dictionary<string, float>();

		public void Play(string stateName, int layer = -1) { currentState = stateName; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value ? 1f : 0f; }
		public float GetFloat(string name) { float v; parameters.TryGetValue(name, out v); return v; }

		protected internal override void OnCloned(Component original, Func<Object, Object> remap)
		{
			base.OnCloned(original, remap);
			parameters = new Dictionary<string, float>(((Animator)original).parameters);
		}
	}

	public class AnimationState
	{
		public string name;
		public float time;
		public bool enabled;
	}

	// Legacy animation: current is the clip playing, queued the one to follow it.
	public class Animation : Behaviour
	{
		public string current, queued;
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool Play(string animation)
		{
			if (current != null) this[current].enabled = false;
			current = animation;
			queued = null;
			this[animation].enabled = true;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public AnimationState CrossFadeQueued(string animation) { queued = animation; return this[animation]; }
	}

	public class GUITexture : Behaviour { }

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing = 2;
	}

	public static class RenderSettings { public static bool fog = true; }

	public static class Resources { public static void UnloadUnusedAssets() { } }

	// Kept in memory for the process.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) { object v; return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class GUI
	{
		// Host side: the texts drawn by OnGUI this frame.
		public static readonly List<string> labels = new List<string>();
		public static void Label(Rect position, string text) { labels.Add(text); }
		internal static void BeginFrame() { labels.Clear(); }
	}

	// The static settings above back to their defaults, for the engine's Reset.
	internal static class HeldState
	{
		internal static void Reset()
		{
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			AudioSource.lastClipAtPoint = null;
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			Screen.SetResolution(1280, 720, false);
			QualitySettings.antiAliasing = 2;
			RenderSettings.fog = true;
			PlayerPrefs.DeleteAll();
			GUI.BeginFrame();
		}
	}
}
