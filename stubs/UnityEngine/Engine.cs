// Stand-in for the Unity player's runtime: the host's side (frames of simulated time, scenes, prefabs)
// and the lifecycle, coroutines, messages, cloning and destruction that Core.cs calls into.
// Also Time, Input, Application and Debug as the scripts read them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of a frame when the host gives none.</summary>
		public static float Step = 0.02f;
		/// <summary>Exceptions thrown by scripts, logged as Unity does; the frame goes on.</summary>
		public static int ExceptionCount;
		public static readonly List<string> Logs = new List<string>();
		/// <summary>Whether Debug messages are also written to standard error.</summary>
		public static bool Echo = true;
		public static IEnumerable<GameObject> Live { get { return objects.ToArray(); } }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static int assetDepth, deferDepth;
		static readonly List<GameObject> pendingWake = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static int sceneIndex = -1;
		static int pendingScene = -1;
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

		// ---------------------------------------------------------------- host

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) Kill(go, false);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
			pendingWake.Clear(); pendingDestroy.Clear(); scenes.Clear();
			assetDepth = deferDepth = 0;
			sceneIndex = pendingScene = -1;
			ExceptionCount = 0;
			Logs.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			HeldState.Reset();
			Advertisements.Advertisement.Reset();
			PhotonNetwork.Reset();
			Layers.LayerNames = Layers.Defaults();
		}

		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static string SceneName(int i) { return i >= 0 && i < scenes.Count ? scenes[i].Key : ""; }
		internal static void RequestScene(int index) { pendingScene = index; }
		internal static void RequestScene(string name) { pendingScene = scenes.FindIndex(s => s.Key == name); }
		public static void LoadScene(string name) { RequestScene(name); LoadPending(); }

		/// <summary>Builds a prefab: objects in no scene, which never run and are never found; their clones are live.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			assetDepth++;
			try
			{
				var go = new GameObject(name);
				build?.Invoke(go);
				return go;
			}
			finally { assetDepth--; }
		}

		/// <summary>Builds live objects with Awake deferred until the whole build is done, as a scene loads.</summary>
		public static void Build(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			WakePending();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(Step); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Step - 1e-4)); }

		public static void Frame(float dt)
		{
			Time.Advance(dt);
			// FixedUpdate is never sent in this stub, unlike Unity, which calls it on every fixed
			// physics step, so scripts that move or apply forces in FixedUpdate do nothing here.
			Guard(Physics.Simulate);
			foreach (var b in behaviours.ToArray())
			{
				if (b.destroyed || b.started || !b.awoken || !b.isActiveAndEnabled) continue;
				b.started = true;
				if (Call(b, "Start", null) is IEnumerator routine) StartCoroutine(b, routine, null);
			}
			CallAll("Update");
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToArray())
			{
				invokes.Remove(inv);
				if (inv.owner) Call(inv.owner, inv.method, null);
			}
			foreach (var c in coroutines.ToArray())
				if (!c.done && !c.endOfFrame && c.lastFrame < Time.frameCount && (c.waitFor == null ? c.resumeAt <= Time.time : c.waitFor.done))
					Resume(c);
			CallAll("LateUpdate");
			// Coroutines waiting on WaitForEndOfFrame resume here, before GUI.BeginFrame and
			// OnGUI. Unity instead resumes them at the very end of the frame, after all cameras
			// and the GUI have rendered.
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.endOfFrame) Resume(c);
			Guard(GUI.BeginFrame);
			CallAll("OnGUI");
			foreach (var d in pendingDestroy.Where(d => d.Value <= Time.time).ToArray())
			{
				pendingDestroy.Remove(d);
				Kill(d.Key, true);
			}
			LoadPending();
			Input.EndFrame();
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void CallAll(string method)
		{
			foreach (var b in behaviours.ToArray())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, method, null);
		}

		static void LoadPending()
		{
			if (pendingScene < 0) return;
			int index = pendingScene;
			pendingScene = -1;
			foreach (var go in objects.Where(g => g.transform.parent == null && !g.kept).ToArray()) Kill(go, true);
			sceneIndex = index;
			Build(scenes[index].Value);
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnLevelWasLoaded", new object[] { index });
		}

		// ---------------------------------------------------------------- lifecycle

		internal static Component NewComponent(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb && !go.isAsset) behaviours.Add(mb);
			return c;
		}

		/// <summary>Runs Awake and OnEnable on what is new on an active object, or defers it while a build runs.</summary>
		internal static void Wake(GameObject go)
		{
			if (go.isAsset) return;
			if (deferDepth > 0) { if (!pendingWake.Contains(go)) pendingWake.Add(go); return; }
			if (!go.activeInHierarchy) return;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed) continue;
				if (!mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake", null);
				}
				if (mb._enabled && !mb.onEnabled && !mb.destroyed && go.activeInHierarchy)
				{
					mb.onEnabled = true;
					Call(mb, "OnEnable", null);
				}
			}
		}

		static void WakePending()
		{
			if (deferDepth > 0) return;
			var list = pendingWake.ToArray();
			pendingWake.Clear();
			foreach (var go in list) if (!go.destroyed) Wake(go);
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.children.ToArray())
				foreach (var g in Tree(child.gameObject)) yield return g;
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.activeInHierarchy == wasActive) return;
			foreach (var g in Tree(go).ToArray())
			{
				if (wasActive) Disable(g);
				else if (g.activeInHierarchy) Wake(g);
			}
		}

		static void Disable(GameObject go)
		{
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				foreach (var c in coroutines.Where(c => c.owner == mb).ToArray()) Stop(c);
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Call(mb, "OnDisable", null);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.gameObject.isAsset || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb._enabled && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable", null); }
			else if (!mb._enabled && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void Kill(Object obj, bool callbacks)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray()) Kill(child.gameObject, callbacks);
				foreach (var c in go.components.ToArray()) if (!(c is Transform)) Kill(c, callbacks);
				go.transform._parent?.children.Remove(go.transform);
				go.transform.destroyed = go.destroyed = true;
				objects.Remove(go);
				return;
			}
			var comp = (Component)obj;
			if (comp is Transform) { Kill(comp.gameObject, callbacks); return; }
			if (comp is MonoBehaviour mb)
			{
				foreach (var c in coroutines.Where(c => c.owner == mb).ToArray()) Stop(c);
				invokes.RemoveAll(i => i.owner == mb);
				if (callbacks && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
				if (callbacks && mb.awoken) Call(mb, "OnDestroy", null);
				behaviours.Remove(mb);
			}
			comp.gameObject.components.Remove(comp);
			comp.destroyed = true;
		}

		// ---------------------------------------------------------------- messages

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			string key = type.FullName + "." + name + "/" + argc;
			if (methodCache.TryGetValue(key, out var found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && (argc < 0 || m.GetParameters().Length == argc));
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a method by name, with or without its argument; exceptions are logged and the caller goes on.</summary>
		internal static object Call(MonoBehaviour target, string name, object[] args)
		{
			var m = FindMethod(target.GetType(), name, args == null ? 0 : args.Length) ?? (args == null ? null : FindMethod(target.GetType(), name, 0));
			if (m == null) return null;
			return Invoke(target, m, m.GetParameters().Length == 0 ? null : args);
		}

		static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				var m = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
				if (m == null) continue;
				received = true;
				var p = m.GetParameters();
				object arg = value;
				if (p.Length == 1 && arg == null && p[0].ParameterType.IsValueType) arg = Activator.CreateInstance(p[0].ParameterType);
				Invoke(mb, m, p.Length == 0 ? null : new[] { arg });
			}
			return received;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			c.stopped = true;
			if (!c.done) { c.done = true; coroutines.Remove(c); }
		}

		static void Resume(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			c.endOfFrame = false;
			c.waitFor = null;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.stopped || !more) { Stop(c); return; }
			object y = c.routine.Current;
			c.resumeAt = -1;
			if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
			else if (y is WaitForEndOfFrame) c.endOfFrame = true;
			else if (y is Coroutine inner) c.waitFor = inner;
			else if (y is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested, null);
		}

		// ---------------------------------------------------------------- cloning

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			int savedAsset = assetDepth;
			assetDepth = 0;
			deferDepth++;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map, pairs);
				copy.name = source.name + "(Clone)";
				Func<Object, Object> remap = o => o != null && map.TryGetValue(o, out var r) ? r : o;
				foreach (var p in pairs) CopyFields(p.Key, p.Value, remap);
				foreach (var p in pairs) p.Value.OnCloned(p.Key, remap);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			}
			finally { deferDepth--; assetDepth = savedAsset; }
			WakePending();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = go;
			foreach (var c in src.components)
			{
				var n = go.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			if (parent != null)
			{
				go.transform._parent = parent;
				parent.children.Add(go.transform);
			}
			foreach (var child in src.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
		}

		static void CopyFields(object from, object to, Func<Object, Object> remap)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f) && Copyable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), remap));
		}

		static bool Copyable(Type t)
		{
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || OwnSerializable(t);
		}

		static bool OwnSerializable(Type t)
		{
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.Namespace ?? "").StartsWith("System");
		}

		static object CopyValue(object v, Func<Object, Object> remap)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return remap(o);
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), remap), i);
				return copy;
			}
			if (v is IList list)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) copy.Add(CopyValue(item, remap));
				return copy;
			}
			var clone = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, clone, remap);
			return clone;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			// In this stub smoothDeltaTime is just this frame's scaled delta. Unity's value is
			// smoothed over recent frames, so it lags behind a sudden change in frame time.
			smoothDeltaTime = deltaTime;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = smoothDeltaTime = unscaledTime = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		/// <summary>
		/// In this stub the members take ordinal values from zero (Escape is 1, Alpha0 is 2). Unity
		/// gives them ASCII-like values (Escape is 27, Alpha0 is 48), so casting a KeyCode to or
		/// from int gives different numbers here.
		/// </summary>
		None, Escape, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
	}

	/// <summary>Input as the host feeds it: a key pressed before a frame is down during that frame only.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0; }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

		// host side
		public static void Press(KeyCode key) { down.Add(key); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (mouse[button] == pressed) return;
			mouse[button] = pressed;
			if (pressed) mouseDown[button] = true; else mouseUp[button] = true;
		}
		internal static void EndFrame()
		{
			down.Clear();
			for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
		}
		internal static void Reset()
		{
			EndFrame(); axes.Clear();
			for (int i = 0; i < 3; i++) mouse[i] = false;
			touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}

	public enum RuntimePlatform { OSXPlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static bool isMobilePlatform, isEditor;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// Setting this changes nothing in this stub, because frame length comes only from the
		/// host's Frame and Step. In Unity it caps the player's frame rate.
		/// </summary>
		public static int targetFrameRate = -1;
		/// <summary>
		/// In this stub the path is a fixed folder under the system temp directory, shared by every
		/// run on the machine. Unity gives a per-application folder meant to keep data between
		/// sessions.
		/// </summary>
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-persistent");
		public static int loadedLevel { get { return Engine.sceneIndex; } }
		public static string loadedLevelName { get { return Engine.SceneName(Engine.sceneIndex); } }
		/// <summary>Loads at the end of this frame, as Unity does.</summary>
		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		public static void LoadLevel(int index) { Engine.RequestScene(index); }
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string line = kind + message;
			Engine.Logs.Add(line);
			if (Engine.Echo) Console.Error.WriteLine(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception)
		{
			Engine.ExceptionCount++;
			Write("Exception: ", exception);
		}
	}
}
