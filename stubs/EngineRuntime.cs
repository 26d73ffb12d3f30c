// Stand-in for the engine API (UnityEngine): the frame loop, object life cycle, Instantiate,
// Destroy and scene loading that the engine itself would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The stand-in runtime. A host calls Reset, sets SceneResolver, calls Application.LoadLevel and then Frame()
	/// once per 1/60 s.
	/// </summary>
	public static class Runtime
	{
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> _live = new List<GameObject>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> _timedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		internal static int LoadingAssets;
		internal static string PendingLevel;

		/// <summary>Maps a scene name to the root script type that starts it (set by the host).</summary>
		public static Func<string, Type> SceneResolver;
		/// <summary>Receives every Debug line (default: standard output).</summary>
		public static Action<string> LogSink = Console.WriteLine;
		/// <summary>Exceptions thrown by game scripts; the engine logs them and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested;

		/// <summary>Forgets every object and asset, as a new start of the program.</summary>
		public static void Reset()
		{
			_live.Clear(); _destroyQueue.Clear(); _timedDestroy.Clear(); Errors.Clear(); _reported.Clear();
			PendingLevel = null; QuitRequested = false;
			Time.timeScale = 1f; Time.time = 0f;
			Application.loadedLevelName = "";
			Input.Reset();
			Resources.ClearCache();
		}

		public static IEnumerable<GameObject> LiveObjects() => _live.Where(g => !g._destroyed).ToArray();

		internal static void Register(GameObject go) { if (!go._asset) _live.Add(go); }

		/// <summary>Resolves a type by name from every loaded assembly.</summary>
		public static Type FindType(string name)
		{
			if (_types.TryGetValue(name, out Type t) && t != null) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && !x.IsNested) ?? t;
				if (t != null && t.FullName == name) break;
			}
			return _types[name] = t;
		}

		// ---- messages ----------------------------------------------------------------------

		static MethodInfo Find(Type type, string name, int args)
		{
			if (_methods.TryGetValue((type, name + args), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				if (m != null) break;
			}
			return _methods[(type, name + args)] = m;
		}

		/// <summary>Calls a script's message method (Awake, Update, ...) if it has one; exceptions are logged.</summary>
		internal static bool Call(Component c, string method, object arg = null, bool withArg = false)
		{
			MethodInfo m = Find(c.GetType(), method, withArg ? 1 : 0);
			if (m == null && withArg) m = Find(c.GetType(), method, 0);
			if (m == null) return false;
			try { m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			return true;
		}

		static readonly HashSet<string> _reported = new HashSet<string>();

		/// <summary>Logs a script's exception: in full the first time, in one line when the same one comes again.</summary>
		internal static void Report(Exception e)
		{
			Errors.Add(e);
			string where = e.StackTrace?.Split('\n')[0].Trim() ?? "";
			LogSink?.Invoke(_reported.Add(e.GetType() + where) ? "Exception: " + e : "Exception again: " + e.GetType().Name + ": " + e.Message + " " + where);
		}

		internal static void SendMessage(GameObject go, string method, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour && !c._destroyed) found |= Call(c, method, value, value != null);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + go.name);
		}

		// ---- components and activation -----------------------------------------------------

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._go = go;
			go._components.Add(c);
			if (!go._asset && go._active) Wake(c);
			return c;
		}

		static void Wake(Component c)
		{
			if (c._awoken || c._destroyed) return;
			c._awoken = true;
			c.EngineAwake();
			if (c is MonoBehaviour)
			{
				Call(c, "Awake");
				if (((Behaviour)c).enabled) Call(c, "OnEnable");
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go._active == value) return;
			go._active = value;
			if (go._asset || go._destroyed) return;
			foreach (Component c in go._components.ToArray())
			{
				if (value)
				{
					if (!c._awoken) Wake(c);
					else if (c is MonoBehaviour mb && mb.enabled) Call(c, "OnEnable");
				}
				else if (c is MonoBehaviour mb && mb.enabled && c._awoken) Call(c, "OnDisable");
			}
		}

		// ---- Instantiate ---------------------------------------------------------------------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy._destroyed = false;
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			int saved = LoadingAssets;
			LoadingAssets = 0;
			GameObject root;
			try { root = CloneTree(src, null, map, created); }
			finally { LoadingAssets = saved; }
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform)) Serialization.CopyFields(from, (Component)pair.Value, map);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (GameObject go in created)
				if (go._active) foreach (Component c in go._components.ToArray()) Wake(c);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
		{
			GameObject go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			go._active = src._active;
			created.Add(go);
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._go = go;
				go._components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform._children.ToArray())
				if (!child._destroyed) CloneTree(child.gameObject, go.transform, map, created);
			return go;
		}

		// ---- Destroy ---------------------------------------------------------------------------

		internal static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			if (delay > 0f) { _timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); return; }
			if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
				if (go._destroyed) return;
				foreach (Component c in go._components.ToArray()) DestroyComponent(c);
				go.transform._parent?._children.Remove(go.transform);
				go.transform._parent = null;
				go._destroyed = true;
				_live.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c._go?._components.Remove(c);
			}
			else obj._destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c._destroyed) return;
			if (c is MonoBehaviour mb && c._awoken && !c._go._asset)
			{
				if (c._go._active && mb.enabled) Call(c, "OnDisable");
				Call(c, "OnDestroy");
			}
			c._destroyed = true;
		}

		// ---- frame -------------------------------------------------------------------------------

		/// <summary>Runs one frame: Start for new scripts, Update, LateUpdate, then the end-of-frame destroys and scene load.</summary>
		public static void Frame()
		{
			Time.Advance(FrameTime);
			GameObject[] objects = _live.ToArray();
			foreach (GameObject go in objects)
				foreach (Component c in go._components.ToArray())
					if (Runnable(go, c) && !c._started)
					{
						c._started = true;
						Call(c, "Start");
					}
			foreach (GameObject go in objects)
				foreach (Component c in go._components.ToArray())
				{
					if (!Runnable(go, c)) continue;
					if (c is MonoBehaviour) { if (c._started) Call(c, "Update"); }
					else
					{
						try { c.EngineTick(Time.deltaTime); }
						catch (Exception e) { Report(e); }
					}
				}
			foreach (GameObject go in objects)
				foreach (Component c in go._components.ToArray())
					if (c is MonoBehaviour && c._started && Runnable(go, c)) Call(c, "LateUpdate");
			EndOfFrame();
			Input.EndFrame();
		}

		static bool Runnable(GameObject go, Component c)
			=> !go._destroyed && go._active && !c._destroyed && c._awoken && (!(c is Behaviour b) || b.enabled);

		static void EndOfFrame()
		{
			for (int i = _timedDestroy.Count - 1; i >= 0; i--)
				if (_timedDestroy[i].Key <= Time.time) { Destroy(_timedDestroy[i].Value, 0f); _timedDestroy.RemoveAt(i); }
			while (_destroyQueue.Count > 0)
			{
				Object o = _destroyQueue[0];
				_destroyQueue.RemoveAt(0);
				if (o is GameObject g && g._asset) { Debug.LogError("Destroying assets is not permitted: " + g.name); continue; }
				DestroyNow(o);
			}
			if (PendingLevel != null)
			{
				string level = PendingLevel;
				PendingLevel = null;
				LoadScene(level);
			}
		}

		static void LoadScene(string level)
		{
			Type root = SceneResolver?.Invoke(level);
			if (root == null)
			{
				Debug.LogError("Level '" + level + "' (-1) couldn't be loaded because it is not added to the build settings.");
				return;
			}
			foreach (GameObject go in _live.ToArray())
				if (go.transform._parent == null && !go._persistent) DestroyNow(go);
			Application.loadedLevelName = level;
			new GameObject(level).AddComponent(root);
		}
	}

	/// <summary>Copies serialized fields from one component to its clone, as Instantiate does.</summary>
	static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Public fields and [SerializeField] private ones, not readonly, static or [NonSerialized], of a serializable type.</summary>
		static FieldInfo[] Fields(Type type)
		{
			if (_fields.TryGetValue(type, out FieldInfo[] f)) return f;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && (fi.Attributes & FieldAttributes.NotSerialized) == 0 && !fi.IsInitOnly && Serializable(fi.FieldType))
						list.Add(fi);
			return _fields[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo fi in Fields(from.GetType())) fi.SetValue(to, Copy(fi.GetValue(from), fi.FieldType, map));
		}

		static object Copy(object v, Type type, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), t.GetElementType(), map), i);
				return n;
			}
			if (v is IList l && t.IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in l) n.Add(Copy(e, t.GetGenericArguments()[0], map));
				return n;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine") return v;
			object copy = Activator.CreateInstance(t, true);
			CopyFields(v, copy, map);
			return copy;
		}
	}

	public static class Time
	{
		static float _timeScale = 1f;
		static float _delta;
		/// <summary>Seconds of the last frame, scaled by timeScale.</summary>
		public static float deltaTime => _delta * _timeScale;
		public static float timeScale { get => _timeScale; set => _timeScale = value; }
		public static float time { get; internal set; }
		internal static void Advance(float dt)
		{
			_delta = dt;
			time += dt * _timeScale;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Runtime.LogSink?.Invoke(message == null ? "Null" : message.ToString());
		public static void LogWarning(object message) => Log("Warning: " + message);
		public static void LogError(object message) => Log("Error: " + message);
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		/// <summary>
		/// Screen.dpi is fixed at 96 in this stub, whereas Unity reports the display's real
		/// density, or 0 when it cannot tell.
		/// </summary>
		public static float dpi => 96f;
		/// <summary>The desktop's resolution (the host has no display; a common desktop size).</summary>
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		/// <summary>
		/// This stub changes width, height and fullScreen at once and touches no display, whereas
		/// Unity applies a resolution switch only when the current frame finishes.
		/// </summary>
		public static void SetResolution(int w, int h, bool full)
		{
			width = w; height = h; fullScreen = full;
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// This stub only stores targetFrameRate, and Frame always advances time by FrameTime
		/// whatever is set here, whereas Unity uses the value to cap the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// isEditor is always false in this stub; Unity returns true when running inside the
		/// editor.
		/// </summary>
		public static bool isEditor => false;

		/// <summary>Env GAME_DATA_DIR, default ./save; created when first asked for.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = "save";
				dir = System.IO.Path.GetFullPath(dir);
				System.IO.Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) => Runtime.PendingLevel = name;
		/// <summary>
		/// This stub does not end the process. It only sets Runtime.QuitRequested and sends
		/// OnApplicationQuit once to the live objects, leaving it to the host to stop calling
		/// Frame, whereas Unity closes the player.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			if (Runtime.QuitRequested) return;
			Runtime.QuitRequested = true;
			foreach (GameObject go in Runtime.LiveObjects()) Runtime.SendMessage(go, "OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
		}
		/// <summary>
		/// This stub only logs the URL; Unity opens it in the system's default browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Comma = 44, Minus = 45, Period = 46,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Input state of the current frame; the host feeds it between frames.</summary>
	public static class Input
	{
		static readonly bool[] _mouse = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		/// <summary>Characters typed during this frame ('\b' for backspace, '\n' for return).</summary>
		public static string inputString { get; private set; } = "";

		public static bool GetMouseButtonDown(int b) => _mouseDown[b];
		public static bool GetMouseButtonUp(int b) => _mouseUp[b];
		public static bool GetKey(KeyCode k) => _held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
		public static bool GetKeyUp(KeyCode k) => _up.Contains(k);
		public static bool anyKeyDown => _down.Count > 0 || _mouseDown.Any(m => m);
		/// <summary>Virtual buttons: Fire1 is the left mouse button (or left control), Fire2 the right one.</summary>
		public static bool GetButtonDown(string name) => name == "Fire1" ? _mouseDown[0] || GetKeyDown(KeyCode.LeftControl) : name == "Fire2" && _mouseDown[1];
		public static bool GetButtonUp(string name) => name == "Fire1" ? _mouseUp[0] || GetKeyUp(KeyCode.LeftControl) : name == "Fire2" && _mouseUp[1];

		// ---- host side: set before a frame; the per-frame flags clear after it ----
		public static void FeedMousePosition(float x, float y) => mousePosition = new Vector3(x, y, 0);
		public static void FeedMouseButton(int button, bool pressed)
		{
			if (_mouse[button] == pressed) return;
			_mouse[button] = pressed;
			(pressed ? _mouseDown : _mouseUp)[button] = true;
		}
		public static void FeedKey(KeyCode key, bool pressed)
		{
			if (pressed) { if (_held.Add(key)) _down.Add(key); }
			else if (_held.Remove(key)) _up.Add(key);
		}
		public static void FeedText(string text) => inputString += text;

		internal static void EndFrame()
		{
			Array.Clear(_mouseDown, 0, 3); Array.Clear(_mouseUp, 0, 3);
			_down.Clear(); _up.Clear();
			inputString = "";
		}
		internal static void Reset()
		{
			EndFrame(); Array.Clear(_mouse, 0, 3); _held.Clear(); mousePosition = Vector3.zero;
		}
	}

	/// <summary>The one orthographic camera: 384 pixels per world unit, screen centre at world origin.</summary>
	public class Camera : Behaviour
	{
		public const float PixelsPerUnit = 384f;
		static Camera _main;
		/// <summary>
		/// When no camera exists, this stub creates and keeps one on first access. Unity instead
		/// returns the first enabled camera tagged MainCamera, or null if there is none.
		/// </summary>
		public static Camera main
		{
			get
			{
				if (_main == null)
				{
					Runtime.LoadingAssets++;
					try { _main = new GameObject("Main Camera").AddComponent<Camera>(); }
					finally { Runtime.LoadingAssets--; }
					// Far enough back that collider rays (1100 units long) reach every layer the game uses (z down to -500).
					_main.transform.position = new Vector3(0, 0, -1000);
				}
				return _main;
			}
		}
		/// <summary>
		/// This stub maps pixels to world units at a fixed 384 to one around the world origin. For
		/// example, with a 1024×768 screen, point (1024, 384) gives x 512/384 ≈ 1.33 and y 0.
		/// Unity's mapping uses the camera's orthographic size and its x and y position, which are
		/// ignored here.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
			=> new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, transform.position.z + p.z);
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
			return new Ray(o, Vector3.forward);
		}
	}
}
