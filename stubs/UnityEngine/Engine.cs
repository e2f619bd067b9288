// Stand-in for the Unity engine's player loop (not Unity API): the host's hook to register scenes,
// load them and run frames. Messages are found by reflection, as Unity finds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static bool s_loadingScene, s_buildingAsset;
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Component> s_tickers = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
		static string s_pendingLevel;
		static Dictionary<string, Type> s_types;


		public static void RegisterScene(string name, Action build)
		{
			s_scenes.RemoveAll(s => s.Key == name);
			s_scenes.Add(new KeyValuePair<string, Action>(name, build));
		}
		internal static int SceneCount { get { return s_scenes.Count; } }
		internal static int SceneIndex(string name) { return s_scenes.FindIndex(s => s.Key == name); }
		internal static string SceneName(int index) { return index >= 0 && index < s_scenes.Count ? s_scenes[index].Key : null; }

		/// <summary>Destroys everything and starts again with a fresh clock, input and random seed (scenes stay registered).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray()) DestroyNow(go);
			s_objects.Clear(); s_behaviours.Clear(); s_tickers.Clear(); s_toDestroy.Clear();
			s_coroutines.Clear(); s_invokes.Clear();
			s_pendingLevel = null;
			Time.Reset(); Input.Reset(); GUI.Reset(); Random.seed = 0; Resources.Clear(); PlayerPrefs.Reload();
			Application.loadedLevelName = "";
		}

		/// <summary>Loads a scene at once (the host's first scene).</summary>
		public static void LoadScene(string name) { s_pendingLevel = null; DoLoadLevel(name); }
		internal static void RequestLevel(string name)
		{
			if (SceneIndex(name) < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			s_pendingLevel = name;
		}

		static void DoLoadLevel(string name)
		{
			int index = SceneIndex(name);
			if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded."); return; }
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_keep) DestroyNow(go);
			s_toDestroy.RemoveAll(p => !p.Key);
			Application.loadedLevelName = name;
			int first = s_objects.Count;
			s_loadingScene = true;
			try { s_scenes[index].Value(); }
			finally { s_loadingScene = false; }
			List<GameObject> created = s_objects.Skip(first).ToList();
			foreach (GameObject go in created)
				foreach (Component c in go.m_components.ToArray()) Cloner.FillSerializedDefaults(c, true);
			foreach (GameObject go in created)
				if (go.m_active) foreach (Component c in go.m_components.ToArray()) Awaken(c);
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (Eligible(b)) Messages.Call(b, "OnLevelWasLoaded", index);
		}

		internal static void AddObject(GameObject go) { s_objects.Add(go); }
		internal static IEnumerable<GameObject> LiveObjects() { return s_objects.Where(g => !g.m_destroyed); }
		public static IEnumerable<GameObject> Objects { get { return LiveObjects(); } }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (go.m_live)
			{
				Register(c);
				if (!s_loadingScene && go.m_active) Awaken(c);
			}
			return c;
		}
		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			if (c.Ticks) s_tickers.Add(c);
		}
		internal static void Awaken(Component c)
		{
			if (c.m_awoken || c.m_destroyed) return;
			c.m_awoken = true;
			if (c is MonoBehaviour)
			{
				Messages.Call(c, "Awake");
				if (((Behaviour)c).m_enabled && c.m_gameObject.m_active) Messages.Call(c, "OnEnable");
			}
		}
		internal static void ActiveChanged(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (go.m_active)
				{
					if (!c.m_awoken) Awaken(c);
					else if (c is MonoBehaviour b && b.m_enabled) Messages.Call(c, "OnEnable");
				}
				else if (c is MonoBehaviour b && c.m_awoken)
				{
					if (b.m_enabled) Messages.Call(c, "OnDisable");
					StopCoroutines(b, null);
				}
			}
		}
		static bool Eligible(MonoBehaviour b)
		{
			return !b.m_destroyed && b.m_awoken && b.m_enabled && b.m_gameObject.m_active;
		}

		internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Engine).Assembly; }
		internal static Type FindType(string name)
		{
			if (s_types == null)
			{
				s_types = new Dictionary<string, Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
						if (typeof(Object).IsAssignableFrom(t) && !t.IsNested && (t.Namespace == null || t.Namespace == "UnityEngine" || !s_types.ContainsKey(t.Name)))
							s_types[t.Name] = t;
				}
			}
			Type found;
			if (!s_types.TryGetValue(name, out found)) { s_types = null; Debug.LogError("Can't find the type " + name); }
			return found;
		}

		// ---- the frame ----
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Frame()
		{
			Time.Advance();
			Input.NextFrame();
			GUI.NextFrame();
			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (Eligible(b) && !b.m_started)
				{
					b.m_started = true;
					if (Messages.Invoke(b, "Start", null, false) is IEnumerator routine) StartCoroutine(b, routine, "Start");
				}
			// FixedUpdate and the physics step run exactly once per frame here. Unity runs them
			// zero, one or several times per frame, as its fixed timestep requires.
			foreach (MonoBehaviour b in list) if (b.m_started && Eligible(b)) Messages.Call(b, "FixedUpdate");
			Physics.Step();
			foreach (MonoBehaviour b in list) if (b.m_started && Eligible(b)) Messages.Call(b, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (Component c in s_tickers.ToArray()) if (c && c.m_gameObject.m_active) c.Tick();
			foreach (MonoBehaviour b in list) if (b.m_started && Eligible(b)) Messages.Call(b, "LateUpdate");
			// OnGUI is called once per frame here. Unity calls it once for each GUI event, which
			// is several times in a frame.
			foreach (MonoBehaviour b in s_behaviours.ToArray()) if (b.m_started && Eligible(b)) Messages.Call(b, "OnGUI");
			foreach (var p in s_toDestroy.ToArray())
				if (p.Value <= Time.time + 1e-4f) { s_toDestroy.Remove(p); DestroyNow(p.Key); }
			if (s_pendingLevel != null) { string l = s_pendingLevel; s_pendingLevel = null; DoLoadLevel(l); }
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_tickers.RemoveAll(c => c.m_destroyed);
			s_objects.RemoveAll(g => g.m_destroyed);
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj, float when)
		{
			if (!s_toDestroy.Any(p => ReferenceEquals(p.Key, obj))) s_toDestroy.Add(new KeyValuePair<Object, float>(obj, when));
		}
		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.m_transform.m_children.ToArray()) DestroyNow(t.gameObject);
				foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
				if (go.m_transform.m_parent) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				go.m_destroyed = true;
			}
			else if (obj is Transform) DestroyNow(((Transform)obj).gameObject);
			else if (obj is Component comp) { DestroyComponent(comp); comp.m_gameObject.m_components.Remove(comp); }
			else obj.m_destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour b && c.m_awoken)
			{
				if (b.m_enabled && c.m_gameObject.m_active) Messages.Call(c, "OnDisable");
				Messages.Call(c, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour b, string method, float delay, float repeat)
		{
			s_invokes.Add(new Invocation { owner = b, method = method, time = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour b, string method)
		{
			s_invokes.RemoveAll(i => i.owner == (object)b && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i)) continue;
				if (!i.owner) { s_invokes.Remove(i); continue; }
				if (i.time > Time.time + 1e-4f || !i.owner.m_gameObject.m_active) continue;
				if (i.repeat < 0f) s_invokes.Remove(i);
				else i.time += Math.Max(i.repeat, Time.deltaTime);
				Messages.Invoke(i.owner, i.method, null, true);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { m_owner = b, m_name = name };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour b, string name)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == (object)b && (name == null || co.m_name == name)) co.m_done = true;
			s_coroutines.RemoveAll(c => c.m_done);
		}
		static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				if (!co.m_owner || !co.m_owner.m_gameObject.m_active) { co.m_done = true; continue; }
				if (co.m_waitFor != null && !co.m_waitFor.m_done) continue;
				if (co.m_waitUntil > Time.time + 1e-4f) continue;
				Step(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}
		static void Step(Coroutine co)
		{
			co.m_waitFor = null;
			while (co.m_stack.Count > 0)
			{
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { ReportException(e); co.m_done = true; return; }
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is WaitForSeconds w) co.m_waitUntil = Time.time + w.m_seconds;
				else if (y is Coroutine c) { if (!c.m_done) co.m_waitFor = c; }
				else if (y is IEnumerator inner) { co.m_stack.Push(inner); continue; }
				// A yielded value other than WaitForSeconds, a Coroutine or an IEnumerator only
				// waits for the next frame's coroutine pass. In Unity, WaitForEndOfFrame and
				// WaitForFixedUpdate resume at their own points in the frame instead.
				return;
			}
			co.m_done = true;
		}

		internal static void ReportException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.")).Take(6)));
		}
	}

	static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (s_cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
				if (list.Count > 0) break;
			}
			return s_cache[key] = list.ToArray();
		}

		static MethodInfo Pick(Component c, string name, object arg)
		{
			MethodInfo[] ms = Find(c.GetType(), name);
			if (ms.Length == 0) return null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
			}
			foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) return m;
			return ms[0];
		}

		internal static object Invoke(Component c, string name, object arg, bool logMissing)
		{
			MethodInfo m = Pick(c, name, arg);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			if (args != null && args[0] != null && !ps[0].ParameterType.IsInstanceOfType(args[0]))
			{
				try { args[0] = Convert.ChangeType(args[0], ps[0].ParameterType); }
				catch (Exception) { Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": wrong parameter type"); return null; }
			}
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Engine.ReportException(e); return null; }
		}
		internal static void Call(Component c, string name) { if (Find(c.GetType(), name).Length > 0) Invoke(c, name, null, false); }
		internal static void Call(Component c, string name, object arg) { if (Find(c.GetType(), name).Length > 0) Invoke(c, name, arg, false); }
		internal static bool Has(Component c, string name) { return Find(c.GetType(), name).Length > 0; }

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool got = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed && Find(c.GetType(), name).Length > 0) { got = true; Invoke(c, name, arg, true); }
			return got;
		}
	}
}
