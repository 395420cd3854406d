// A stand-in for the Unity engine: the player's frame loop (Host), time, input, saved settings and scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// What the Unity player does for a game: it registers and loads scenes and runs frames. Not Unity API.
	/// </summary>
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(MonoBehaviour b, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		private static readonly List<(Object o, float time)> doomed = new List<(Object, float)>();
		private static readonly List<Action> scenes = new List<Action>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static readonly RenderTexture screen = new RenderTexture(1920, 1080, 24), target = new RenderTexture(1920, 1080, 24);
		internal static bool building;
		internal static int pendingLoad = -1;

		/// <summary>True once the game has called Application.Quit.</summary>
		public static bool quit { get; internal set; }

		/// <summary>Registers a scene; its build index is the order added.</summary>
		public static void AddScene(Action build) => scenes.Add(build);

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>One frame of 1/50 s unscaled time.</summary>
		public static void Frame()
		{
			if (pendingLoad >= 0) Load();
			// Every frame is exactly 0.02 s before time scale, unlike Unity, where a frame's delta
			// follows the real time it took.
			Time.Advance(0.02f);
			Input.NextFrame();
			foreach (Behaviour b in Running(false))
				if (b.live && !b.started) {
					b.started = true;
					Send(b, "Start");
				}
			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6) {
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				SendAll("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			SendAll("Update");
			foreach (var i in invokes.Where(i => i.time <= Time.now + 1e-5).ToArray()) {
				invokes.Remove(i);
				if (!i.b.destroyed) Send(i.b, i.method);
			}
			SendAll("LateUpdate");
			GL.lines.Clear();
			SendAll("OnWillRenderObject", b => b.GetComponent<Renderer>() != null);
			SendAll("OnRenderObject");
			SendAll("OnRenderImage", b => b.GetComponent<Camera>() != null, screen, target);
			foreach (AudioSource a in Live().SelectMany(g => g.components).OfType<AudioSource>().ToArray())
				a.Advance(Time.unscaledDeltaTime);
			foreach (var d in doomed.Where(d => d.time <= Time.now + 1e-5).ToArray()) {
				doomed.Remove(d);
				DestroyNow(d.o);
			}
		}

		/// <summary>Forgets scenes, objects, time, input, saved settings and physics settings.</summary>
		public static void Clear()
		{
			objects.Clear();
			invokes.Clear();
			doomed.Clear();
			scenes.Clear();
			pendingLoad = -1;
			quit = false;
			building = false;
			Time.Reset();
			Input.Clear();
			PlayerPrefs.DeleteAll();
			Physics2D.Reset();
			GL.lines.Clear();
			EventSystem.current = null;
		}

		private static void Load()
		{
			int index = pendingLoad;
			pendingLoad = -1;
			Forget(objects.ToArray());
			objects.Clear();
			invokes.Clear();
			doomed.Clear();
			Physics2D.Reset(false);
			building = true;
			try {
				scenes[index]();
			} finally {
				building = false;
			}
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour b) Wake(b);
		}

		internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy);

		private static Behaviour[] Running(bool started) =>
			Live().SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.live && (b.started || !started)).ToArray();

		private static void SendAll(string method, Func<Behaviour, bool> only = null, params object[] args)
		{
			foreach (Behaviour b in Running(true))
				if (b.live && (only == null || only(b))) Send(b, method, args);
		}

		internal static void Wake(Behaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken) {
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.gameObject.activeInHierarchy) b.Live(true);
		}

		// A message is a method of that name, public or private, on the class or a base class.
		internal static void Send(Behaviour b, string method, params object[] args)
		{
			Type type = b.GetType();
			if (!methods.TryGetValue((type, method, args.Length), out MethodInfo m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				methods[(type, method, args.Length)] = m;
			}
			if (m == null && args.Length == 1) {
				Send(b, method);
				return;
			}
			try {
				m?.Invoke(b, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		// Public fields come out of a scene as Unity serializes them: no null strings, arrays or events.
		internal static void Serialize(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				Type t = f.FieldType;
				if (f.GetValue(c) != null) continue;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, System.Activator.CreateInstance(t));
			}
		}

		internal static void Destroy(Object o, float t)
		{
			if (o) doomed.Add((o, Time.time + t));
		}

		private static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g) {
				GameObject[] tree = g.Tree().ToArray();
				g.transform.parent?.children.Remove(g.transform);
				Forget(tree);
				objects.RemoveAll(x => x.destroyed);
			} else if (o is Component c) {
				if (c is Behaviour b) {
					b.Live(false);
					if (b.awoken) Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		// Objects on their way out: marked first, so that what their OnDisable does wakes none of them.
		private static void Forget(GameObject[] gone)
		{
			foreach (GameObject g in gone) g.destroyed = true;
			Component[] all = gone.SelectMany(g => g.components).ToArray();
			foreach (Behaviour b in all.OfType<Behaviour>()) b.Live(false);
			foreach (Behaviour b in all.OfType<Behaviour>())
				if (b.awoken) Send(b, "OnDestroy");
			foreach (Component c in all) c.destroyed = true;
		}

		internal static Object Instantiate(Object o)
		{
			if (o is Component || o is GameObject) {
				GameObject source = o is Component oc ? oc.gameObject : (GameObject) o;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				GameObject copy = Clone(source, null, map);
				foreach (Component c in map.Values.OfType<Component>())
					for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
							if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object w)) f.SetValue(c, w);
				if (!building && copy.activeInHierarchy) copy.Activate(true);
				return map[o];
			}
			Object a = o.Copy();
			a.destroyed = false;
			return a;
		}

		private static GameObject Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject n = new GameObject(parent == null ? g.name + "(Clone)" : g.name) { layer = g.layer, tag = g.tag, active = g.active };
			map[g] = n;
			map[g.transform] = n.transform;
			if (parent == null) {
				n.transform.localPosition = g.transform.position;
				n.transform.localRotation = g.transform.rotation;
				n.transform.localScale = g.transform.lossyScale;
			} else {
				n.transform.Attach(parent);
				n.transform.localPosition = g.transform.localPosition;
				n.transform.localRotation = g.transform.localRotation;
				n.transform.localScale = g.transform.localScale;
			}
			foreach (Component c in g.components.Where(c => !(c is Transform))) {
				Component k = (Component) c.Copy();
				k.gameObject = n;
				k.Cloned();
				n.components.Add(k);
				map[c] = k;
			}
			foreach (Transform t in g.transform.children.ToArray()) Clone(t.gameObject, n.transform, map);
			return n;
		}
	}

	public static class Time
	{
		internal static double now, fixedNow, unscaledNow;
		internal static bool inFixed;
		private static float frameDelta;

		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float time => (float) (inFixed ? fixedNow : now);
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float unscaledTime => (float) unscaledNow;
		public static float unscaledDeltaTime { get; private set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledNow += dt;
			frameDelta = dt * timeScale;
			now += frameDelta;
		}

		internal static void Reset()
		{
			now = fixedNow = unscaledNow = 0;
			frameDelta = unscaledDeltaTime = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum KeyCode { UpArrow = 273, DownArrow = 274 }

	public static class Input
	{
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly HashSet<string> held = new HashSet<string>(), before = new HashSet<string>(), down = new HashSet<string>();

		/// <summary>The host sets an axis (not Unity API).</summary>
		public static void SetAxis(string name, float value) => axes[name] = value;

		/// <summary>The host holds or lets go of a button (not Unity API).</summary>
		public static void SetButton(string name, bool pressed)
		{
			if (pressed) held.Add(name);
			else held.Remove(name);
		}

		/// <summary>The host holds or lets go of a key (not Unity API).</summary>
		public static void SetKey(KeyCode key, bool pressed) => SetButton("key:" + key, pressed);

		/// <summary>
		/// An axis the host never set reads 0 here, and no smoothing is applied. Unity throws for
		/// an axis missing from its input settings and smooths GetAxis. GetAxisRaw here gives the
		/// same value as GetAxis.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		public static float GetAxisRaw(string name) => GetAxis(name);
		/// <summary>
		/// A button name never set reads as not held here, unlike Unity, which throws for a button
		/// missing from its input settings.
		/// </summary>
		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonDown(string name) => down.Contains(name);
		public static bool GetKeyDown(KeyCode key) => GetButtonDown("key:" + key);
		public static bool anyKey => held.Count > 0 || axes.Values.Any(v => v != 0);

		internal static void NextFrame()
		{
			down.Clear();
			down.UnionWith(held.Except(before));
			before.Clear();
			before.UnionWith(held);
		}

		internal static void Clear()
		{
			axes.Clear();
			held.Clear();
			before.Clear();
			down.Clear();
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory and are lost when the process ends, unlike Unity, which
		/// stores them on disk.
		/// </summary>
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		/// <summary>
		/// These fields only hold values; nothing hides or locks a cursor, unlike Unity.
		/// </summary>
		public static bool visible = true;
		public static CursorLockMode lockState;
	}

	public static class Application
	{
		/// <summary>
		/// Only sets the flag, and frames keep running until the caller stops, unlike Unity, which
		/// closes the player.
		/// </summary>
		public static void Quit() => Host.quit = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Asks for a load; the next frame starts with it.</summary>
		public static void LoadScene(int sceneBuildIndex) => Host.pendingLoad = sceneBuildIndex;
	}
}
