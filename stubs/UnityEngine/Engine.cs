// Stand-in for the Unity player loop: the frame, the lifecycle calls (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), scenes and assets the start registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static float step = 1f / 30;
		public static string dataPath = "./save";
		public static string resourcesPath => Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string webPath => Path.Combine(dataPath, "web");
		public static bool quitRequested;
		public static TextWriter log;
		public static event Action onFrame;
		public static event Action onReset;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		internal static readonly List<AsyncOperation> ops = new List<AsyncOperation>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>(), s_deferred = new List<MonoBehaviour>(), s_starting = new List<MonoBehaviour>();
		static readonly List<Object> s_doomed = new List<Object>();
		static int s_defer;
		static bool s_quit;
		internal static bool inEndOfFrame;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void RegisterPrefab(string resourcesPath, Object asset) => prefabs[resourcesPath] = asset;
		public static GameObject NewPrefab(string name) => new GameObject(name) { m_asset = true };

		public static void BeginScene() => s_defer++;
		public static void EndScene()
		{
			if (s_defer > 0 && --s_defer > 0) return;
			var woken = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (var mb in woken) { mb.m_queued = false; Wake(mb); }
		}

		public static void Run(float seconds) { for (int i = (int)Math.Ceiling(seconds / step - 1e-4); i > 0; i--) Frame(); }

		public static void Frame()
		{
			Time.Advance();
			foreach (var op in ops.ToArray()) if (op.Tick()) { ops.Remove(op); op.Finish(); }
			while (s_starting.Count > 0)
			{
				var l = s_starting.ToArray();
				s_starting.Clear();
				foreach (var mb in l)
					if (mb.m_on && !mb.m_started && !mb.m_destroyed)
					{
						mb.m_started = true;
						if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
					}
			}
			// This loop has no FixedUpdate pass, while Unity calls FixedUpdate on its fixed
			// physics step, so code kept there never runs here.
			Each("Update");
			Coroutine.Run(false);
			try { onFrame?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
			Each("LateUpdate");
			GUI.drawn.Clear();
			// OnGUI runs once per frame here with no layout or input events, while Unity calls it
			// several times a frame, once per GUI event, Layout and Repaint included.
			Each("OnGUI");
			inEndOfFrame = true;
			Coroutine.Run(true);
			inEndOfFrame = false;
			var due = s_doomed.ToArray();
			s_doomed.Clear();
			foreach (var o in due) DestroyNow(o);
			objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		static void Each(string method) { foreach (var mb in s_behaviours.ToArray()) if (mb.m_on && mb.m_started && !mb.m_destroyed) Call(mb, method); }

		// Calls OnApplicationFocus/OnApplicationPause/... (any method by name) on every enabled behaviour.
		public static void Broadcast(string method, params object[] args) { foreach (var mb in s_behaviours.ToArray()) if (mb.m_on && !mb.m_destroyed) Call(mb, method, args); }

		public static void Quit()
		{
			if (s_quit) return;
			s_quit = true;
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (var g in objects) { g.m_destroyed = true; foreach (var c in g.m_comps) c.m_destroyed = true; }
			objects.Clear(); s_behaviours.Clear(); s_deferred.Clear(); s_starting.Clear(); s_doomed.Clear();
			ops.Clear(); scenes.Clear(); prefabs.Clear(); Coroutine.s_all.Clear();
			s_defer = 0; s_quit = quitRequested = false;
			Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset();
			onReset?.Invoke();
		}

		// ---- lifecycle ----
		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			s_behaviours.Add(mb);
			Wake(mb);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.m_destroyed) return;
			if (s_defer > 0) { if (!mb.m_queued) { mb.m_queued = true; s_deferred.Add(mb); } return; }
			var g = mb.m_go;
			if (g.isAsset || !g.activeInHierarchy) return;
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (mb.m_enabled && !mb.m_on && !mb.m_destroyed && g.activeInHierarchy)
			{
				mb.m_on = true;
				Call(mb, "OnEnable");
				if (!mb.m_started) s_starting.Add(mb);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.m_on) { mb.m_on = false; Call(mb, "OnDisable"); }
			if (mb.m_destroyed || !mb.m_go.activeInHierarchy) Coroutine.Stop(c => c.m_owner == mb);
		}

		internal static void Refresh(MonoBehaviour mb) { if (mb.m_enabled && mb.m_go.activeInHierarchy) Wake(mb); else Sleep(mb); }
		internal static void Refresh(GameObject g)
		{
			foreach (var c in g.m_comps.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
			foreach (var t in g.m_transform.m_children.ToArray()) Refresh(t.m_go);
		}

		internal static void Destroy(Object o) { if (!(o is null) && !o.m_destroyed) s_doomed.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.m_destroyed) return;
			if (o is GameObject g)
			{
				foreach (var c in g.m_comps.ToArray()) if (!(c is Transform)) DestroyNow(c);
				foreach (var t in g.m_transform.m_children.ToArray()) DestroyNow(t.m_go);
				g.m_transform.m_parent?.m_children.Remove(g.m_transform);
				g.m_transform.m_destroyed = g.m_destroyed = true;
			}
			else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.m_on) { mb.m_on = false; Call(mb, "OnDisable"); }
					if (mb.m_awoken) Call(mb, "OnDestroy");
					Coroutine.Stop(x => x.m_owner == mb);
				}
				c.m_go.m_comps.Remove(c);
				c.m_destroyed = true;
			}
			else o.m_destroyed = true;
		}

		// ---- calling game methods (private ones too) ----
		static readonly Dictionary<(Type, string), (MethodInfo m, int n)> s_methods = new Dictionary<(Type, string), (MethodInfo, int)>();

		internal static MethodInfo Method(Type type, string name, out int nargs)
		{
			if (!s_methods.TryGetValue((type, name), out var f))
			{
				for (var t = type; f.m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					f.m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(x => x.Name == name && !x.IsGenericMethod).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				f.n = f.m?.GetParameters().Length ?? 0;
				s_methods[(type, name)] = f;
			}
			nargs = f.n;
			return f.m;
		}

		internal static object Call(Object target, string name, params object[] args)
		{
			var m = Method(target.GetType(), name, out int n);
			if (m == null) return null;
			if (n != args.Length) args = Enumerable.Range(0, n).Select(i => i < args.Length ? args[i] : Type.Missing).ToArray();
			try { return m.Invoke(target, n == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
	}
}
