// Stand-in for the Unity engine (UnityEngine.dll): MonoBehaviour and the player loop that calls its messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded,
// OnApplicationFocus), Invoke timers, coroutines, SendMessage, deferred Destroy and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, running, started;

		public void Invoke(string methodName, float time) { Engine.AddTimer(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddTimer(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Engine.timers.RemoveAll(t => t.mb == this && t.name == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			foreach (MethodInfo m in Engine.Methods(GetType(), methodName))
			{
				int n = m.GetParameters().Length;
				if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && (n == 0 || (n == 1 && value != null)))
					return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, n == 0 ? null : new[] { value }));
			}
			Debug.LogError("StartCoroutine: " + GetType().Name + " has no method " + methodName + " that returns an IEnumerator and takes no value (or one, when a value is given)");
			return null;
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}

	internal sealed class Timer
	{
		public MonoBehaviour mb;
		public string name;
		public float at, repeat;
		public long seq;
	}

	// The player loop. One world per process.
	internal static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>(), assets = new List<GameObject>();
		internal static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		internal static readonly List<WWW> web = new List<WWW>();
		internal static readonly List<IAnimated> animated = new List<IAnimated>();
		internal static int cloning, frame, fixedSteps;
		internal static bool deferred, inFixed;
		internal static float time, fixedTime;
		internal const float FrameTime = 1f / 30f, FixedTime = 0.02f;
		internal static string levelName = "", pendingLevel;
		internal static int level = -1;
		static bool loadedOnce;
		static long timerSeq;

		internal static void Register(GameObject g) { scene.Add(g); }

		// Brings the lifecycle of g's hierarchy in line with its active/enabled flags (Awake, OnEnable, OnDisable).
		internal static void Refresh(GameObject g)
		{
			if (ReferenceEquals(g, null) || cloning > 0 || deferred || Host.Building || g.isAsset || g.destroyed) return;
			bool active = g.activeInHierarchy;
			foreach (Component c in g.components.ToArray())
			{
				if (c is IAutoPlay ap && !c.destroyed) ap.Live(active && ((Behaviour)c).enabled);
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
				bool want = active && mb.enabled && !mb.destroyed;
				if (want && !mb.running)
				{
					mb.running = true;
					if (!mb.started) pendingStart.Add(mb);
					Call(mb, "OnEnable");
				}
				else if (!want && mb.running) { mb.running = false; Call(mb, "OnDisable"); }
				if (!active) StopCoroutines(mb);
			}
			foreach (Transform ch in g.transform.children.ToArray()) Refresh(ch.gameObject);
		}

		// ---- messages by name ----
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Methods(Type t, string name)
		{
			var key = (t, name);
			if (methodCache.TryGetValue(key, out MethodInfo[] r)) return r;
			var l = new List<MethodInfo>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(object); b = b.BaseType)
				foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && !l.Exists(x => SameParams(x, m))) l.Add(m);
			return methodCache[key] = l.ToArray();
		}
		static bool SameParams(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] x = a.GetParameters(), y = b.GetParameters();
			if (x.Length != y.Length) return false;
			for (int i = 0; i < x.Length; i++) if (x[i].ParameterType != y[i].ParameterType) return false;
			return true;
		}

		internal static void Call(Component c, string name) { CallMessage(c, name, false, null); }

		// Calls c's method `name` taking the argument (if given and it fits), or else taking none.
		internal static bool CallMessage(Component c, string name, bool hasArg, object arg)
		{
			MethodInfo[] ms = Methods(c.GetType(), name);
			if (ms.Length == 0) return false;
			if (hasArg)
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
					{ Run(c, m, new[] { arg }); return true; }
				}
			foreach (MethodInfo m in ms)
				if (m.GetParameters().Length == 0) { Run(c, m, null); return true; }
			return false;
		}

		internal static void Run(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void SendMessage(GameObject g, string name, bool hasArg, object arg, bool require)
		{
			bool any = false;
			if (!g.destroyed && g.activeInHierarchy)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) any |= CallMessage(c, name, hasArg, arg);
			if (!any && require) Debug.LogError("SendMessage: no active script on " + g.name + " has a method " + name + ", and the message asked for one");
		}

		static void Broadcast(string name, object arg)
		{
			foreach (GameObject g in scene.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) CallMessage(mb, name, true, arg);
		}

		static void RunAll(string name)
		{
			foreach (GameObject g in scene.ToArray())
			{
				if (g.destroyed || g.isAsset) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.running && mb.started && !mb.destroyed) Call(mb, name);
			}
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
					if (mb.running && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
			}
		}

		// ---- Invoke ----
		internal static void AddTimer(MonoBehaviour mb, string name, float delay, float repeat)
		{
			if (mb.destroyed) return;
			timers.Add(new Timer { mb = mb, name = name, at = Time.time + delay, repeat = repeat, seq = ++timerSeq });
		}

		static void RunTimers()
		{
			long last = timerSeq;
			while (true)
			{
				Timer next = null;
				foreach (Timer t in timers)
					if (t.seq <= last && t.at <= time && (next == null || t.at < next.at || (t.at == next.at && t.seq < next.seq))) next = t;
				if (next == null) return;
				if (next.repeat > 0) next.at += next.repeat; else timers.Remove(next);
				if (next.mb.destroyed) { timers.Remove(next); continue; }
				MethodInfo m = Array.Find(Methods(next.mb.GetType(), next.name), x => x.GetParameters().Length == 0);
				if (m == null) Debug.LogError("Invoke: " + next.mb.GetType().Name + " has no method " + next.name + " without parameters to call");
				else Run(next.mb, m, null);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("StartCoroutine was given null instead of an IEnumerator");
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("StartCoroutine: " + mb.name + " is inactive, so no coroutine starts on it");
				return null;
			}
			var co = new Coroutine { owner = mb };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.wait = null;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator sub) { co.stack.Push(sub); continue; }
				if (y is Coroutine c && c.done) continue;
				co.wait = y;
				co.frame = frame;
				if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
				return;
			}
			co.stack.Clear();
			co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			if (co.wait is WWW w) return w.isDone;
			if (co.wait is Coroutine c) return c.done;
			if (co.frame >= frame) return false;
			return !(co.wait is WaitForSeconds) || time >= co.until;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && !co.owner.destroyed && Ready(co)) Step(co);
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines) if (co.owner == mb) { co.done = true; co.stack.Clear(); }
		}

		// ---- Destroy ----
		internal static void Destroy(Object o, float delay)
		{
			if (Object.IsNull(o)) return;
			if (o is Transform) { Debug.LogError("Destroy: a Transform goes only with its GameObject; destroy " + o.name + " itself"); return; }
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null && g.isAsset) { Debug.LogError("Destroy: " + g.name + " is a prefab, not in the scene; destroy a clone of it instead"); return; }
			doomed.Add(new KeyValuePair<Object, float>(o, time + delay));
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject g) Kill(g);
			else if (o is Transform) Debug.LogError("DestroyImmediate: a Transform goes only with its GameObject; destroy " + o.name + " itself");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb) Finish(mb);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Finish(MonoBehaviour mb)
		{
			if (mb.running) { mb.running = false; Call(mb, "OnDisable"); }
			if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
			StopCoroutines(mb);
		}

		static void Kill(GameObject g)
		{
			var all = new List<GameObject>();
			Gather(g, all);
			foreach (GameObject x in all)
				foreach (Component c in x.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed) Finish(mb);
			g.transform.Detach();
			foreach (GameObject x in all)
			{
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
			}
			scene.RemoveAll(x => x.destroyed);
			assets.RemoveAll(x => x.destroyed);
			timers.RemoveAll(t => t.mb.destroyed);
		}
		static void Gather(GameObject g, List<GameObject> all)
		{
			if (g.destroyed) return;
			all.Add(g);
			foreach (Transform ch in g.transform.children) Gather(ch.gameObject, all);
		}

		static void RunDestroys()
		{
			while (true)
			{
				var due = doomed.FindAll(d => d.Value <= time);
				if (due.Count == 0) return;
				doomed.RemoveAll(d => d.Value <= time);
				foreach (var d in due) DestroyNow(d.Key);
			}
		}

		// ---- frames and levels ----
		internal static void Frame()
		{
			frame++;
			time = (float)(frame / 30.0);
			foreach (WWW w in web.ToArray()) w.Complete();
			web.Clear();
			while ((fixedSteps + 1) * 0.02 <= frame / 30.0 + 1e-9)
			{
				fixedSteps++;
				fixedTime = (float)(fixedSteps * 0.02);
				inFixed = true;
				try { RunStarts(); RunAll("FixedUpdate"); Physics.Step(FixedTime); }
				finally { inFixed = false; }
			}
			RunStarts();
			RunTimers();
			RunStarts();
			RunAll("Update");
			RunCoroutines();
			foreach (IAnimated a in animated.ToArray()) a.Tick(FrameTime);
			RunAll("LateUpdate");
			RunDestroys();
			Input.EndFrame();
			if (pendingLevel != null) LoadScene(pendingLevel);
		}

		internal static void LoadScene(string name)
		{
			pendingLevel = null;
			int index = Host.Scenes == null ? -1 : Array.IndexOf(Host.Scenes, name);
			// With Host.Scenes null or empty, any name is accepted and loadedLevel becomes -1,
			// whereas Unity refuses to load a scene that is not in the build settings.
			if (index < 0 && Host.Scenes != null && Host.Scenes.Length > 0)
			{
				Debug.LogError("LoadLevel: there is no scene " + name + " in Host.Scenes, the build order; nothing is loaded");
				return;
			}
			foreach (GameObject g in scene.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.keep) Kill(g);
			doomed.RemoveAll(d => Object.IsNull(d.Key));
			levelName = name;
			level = index;
			deferred = true;
			try { if (Host.BuildScene != null) Host.BuildScene(name); }
			finally { deferred = false; }
			foreach (GameObject g in scene.ToArray())
				if (!g.destroyed && g.transform.parent == null) Refresh(g);
			if (!loadedOnce) { loadedOnce = true; Broadcast("OnApplicationFocus", true); }
			else Broadcast("OnLevelWasLoaded", index); // Unity sends no OnLevelWasLoaded for the first scene
		}

		internal static void Reset()
		{
			foreach (GameObject g in scene.ToArray()) if (!g.destroyed && g.transform.parent == null) Kill(g);
			foreach (GameObject g in assets.ToArray()) if (!g.destroyed && g.transform.parent == null) Kill(g);
			scene.Clear(); assets.Clear(); timers.Clear(); coroutines.Clear(); pendingStart.Clear(); doomed.Clear();
			web.Clear(); animated.Clear(); Physics.touching.Clear();
			frame = 0; fixedSteps = 0; time = 0; fixedTime = 0;
			pendingLevel = null; levelName = ""; level = -1; loadedOnce = false;
			Input.ClearTouches();
			Host.Opened.Clear();
			Host.Errors.Clear();
			Resources.assets.Clear();
			Screen.Reset();
			Random.Reset();
		}
	}

	internal interface IAnimated { void Tick(float dt); }
}
