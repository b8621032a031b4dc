// Stand-in for the Unity engine: the frame loop, messages by reflection, coroutines, Invoke, Destroy and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The engine's control surface for the host and the tests.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Animator> animators = new List<Animator>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<(string name, AsyncOperation op, int frame)> loads = new List<(string, AsyncOperation, int)>();
		static float fixedAccumulator;

		/// <summary>Every exception thrown by a message, coroutine or Invoke (each is also logged); cleared by Reset.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Application.LoadLevelAdditiveAsync(name) runs build on the next frame, then the operation is done.</summary>
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		/// <summary>Resources.Load&lt;GameObject&gt;(path) answers this prefab (an inactive object; Instantiate copies it).</summary>
		public static void RegisterPrefab(string path, GameObject prefab) { prefabs[path] = prefab; }

		internal static AsyncOperation LoadScene(string name)
		{
			var op = new AsyncOperation();
			loads.Add((name, op, Time.frames));
			return op;
		}

		/// <summary>Advances one frame of deltaTime seconds (unscaled).</summary>
		public static void Frame(float deltaTime)
		{
			Input.NextFrame();
			Time.frames++;
			Time.unscaledDt = deltaTime;
			Time.dt = deltaTime * Time.scale;
			Time.now += Time.dt;
			Time.realNow += deltaTime;

			foreach (var l in loads.Where(l => l.frame < Time.frames).ToArray())
			{
				loads.Remove(l);
				if (scenes.TryGetValue(l.name, out var build)) Guard(build);
				l.op.done = true;
			}

			StartPass();
			float frameDt = Time.dt;
			fixedAccumulator += frameDt;
			// Nothing limits the fixed steps per frame here, so a long frame runs as many
			// FixedUpdate and physics steps as its time holds (for example 1 s at a 0.02 s step
			// gives 50). Unity caps the time a frame can feed in with Time.maximumDeltaTime.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.dt = Time.fixedDeltaTime;
				foreach (var b in behaviours.ToArray())
					if (Runs(b)) Send(b, "FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
			}
			Time.dt = frameDt;
			StartPass();

			foreach (var b in behaviours.ToArray())
				if (Runs(b)) Send(b, "Update");

			// A method the behaviour doesn't declare is dropped silently, because the false result
			// of Call is ignored. Unity instead logs an error that the invoked method couldn't be
			// called.
			foreach (var inv in invokes.ToArray())
				if (inv.time <= Time.now && invokes.Remove(inv) && !inv.owner.wasDestroyed)
					Call(inv.owner, inv.method, null, false);

			foreach (var c in coroutines.ToArray())
			{
				if (c.done || c.yieldFrame >= Time.frames) continue;
				bool ready = c.wait switch
				{
					Coroutine.Wait.NextFrame => true,
					Coroutine.Wait.Seconds => Time.now >= c.until,
					Coroutine.Wait.Poll => c.polled is AsyncOperation op ? op.isDone : ((WWW)c.polled).isDone,
					_ => false,
				};
				if (ready || !Alive(c)) Step(c);
			}

			foreach (var a in animators.ToArray())
				if (!a.wasDestroyed) a.Advance(Time.dt);

			foreach (var b in behaviours.ToArray())
				if (Runs(b)) Send(b, "LateUpdate");

			foreach (var c in coroutines.ToArray())
				if (!c.done && c.wait == Coroutine.Wait.EndOfFrame) Step(c);

			for (int guard = 0; guard < 10; guard++)
			{
				var due = destroys.Where(d => d.time <= Time.now).ToArray();
				if (due.Length == 0) break;
				foreach (var d in due) { destroys.Remove(d); DestroyNow(d.obj); }
			}
			Compact();
		}

		/// <summary>Destroys every object at once (no messages) and clears scenes, Input, Time and physics; for tests.</summary>
		public static void Reset()
		{
			foreach (var g in objects)
			{
				g.wasDestroyed = true;
				foreach (var c in g.components) c.wasDestroyed = true;
			}
			objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); cameras.Clear(); animators.Clear();
			coroutines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear(); prefabs.Clear(); loads.Clear(); Exceptions.Clear();
			fixedAccumulator = 0;
			Time.Reset();
			Input.Reset();
			Physics2D.Reset();
			PlayerPrefs.Forget();
			Application.quitRequested = false;
			Application.lastOpenedURL = null;
		}

		static bool Runs(MonoBehaviour b) => !b.wasDestroyed && b.didEnable && b.didStart;

		static void StartPass()
		{
			for (int guard = 0; guard < 10; guard++)
			{
				var pending = behaviours.Where(b => !b.wasDestroyed && b.didEnable && !b.didStart).ToArray();
				if (pending.Length == 0) return;
				foreach (var b in pending)
					if (!b.wasDestroyed && b.didEnable && !b.didStart) { b.didStart = true; Send(b, "Start"); }
			}
		}

		static void Compact()
		{
			objects.RemoveAll(o => o.wasDestroyed);
			behaviours.RemoveAll(o => o.wasDestroyed);
			colliders.RemoveAll(o => o.wasDestroyed);
			bodies.RemoveAll(o => o.wasDestroyed);
			cameras.RemoveAll(o => o.wasDestroyed);
			animators.RemoveAll(o => o.wasDestroyed);
		}

		internal static void Register(Component c)
		{
			switch (c)
			{
				case MonoBehaviour b: behaviours.Add(b); break;
				case Collider2D col: colliders.Add(col); break;
				case Rigidbody2D rb: bodies.Add(rb); break;
				case Camera cam: cameras.Add(cam); break;
				case Animator an: animators.Add(an); break;
			}
		}

		// ---- activation ----

		static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject>();
			void Add(GameObject g)
			{
				list.Add(g);
				foreach (var c in g.transform.children.ToArray()) Add(c.gameObject);
			}
			Add(root);
			return list;
		}

		/// <summary>Brings every behaviour in the tree in line with its object's active state: Awake, OnEnable, OnDisable.</summary>
		internal static void SyncTree(GameObject root)
		{
			foreach (var g in Subtree(root))
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour b) Sync(b);
		}

		internal static void Sync(MonoBehaviour b)
		{
			if (b.wasDestroyed) return;
			bool active = b.hostGO.activeInHierarchy;
			if (active && !b.didAwake)
			{
				b.didAwake = true;
				Send(b, "Awake");
				if (b.wasDestroyed) return;
				active = b.hostGO.activeInHierarchy;
			}
			bool want = active && b.isEnabledFlag;
			if (want && !b.didEnable) { b.didEnable = true; Send(b, "OnEnable"); }
			else if (!want && b.didEnable) { b.didEnable = false; Send(b, "OnDisable"); }
			if (!b.hostGO.activeInHierarchy) StopCoroutines(b, null);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.wasDestroyed) return;
			if (o is GameObject hostGO)
			{
				var all = Subtree(hostGO);
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour b && b.didEnable && !b.wasDestroyed) { b.didEnable = false; Send(b, "OnDisable"); }
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour b && b.didAwake && !b.wasDestroyed) Send(b, "OnDestroy");
				hostGO.transform.parentT?.children.Remove(hostGO.transform);
				hostGO.transform.parentT = null;
				foreach (var g in all)
				{
					g.wasDestroyed = true;
					foreach (var c in g.components)
					{
						c.wasDestroyed = true;
						if (c is MonoBehaviour b) StopCoroutines(b, null);
					}
				}
			}
			else if (o is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
				if (comp is MonoBehaviour b)
				{
					if (b.didEnable) { b.didEnable = false; Send(b, "OnDisable"); }
					if (b.didAwake) Send(b, "OnDestroy");
					StopCoroutines(b, null);
				}
				comp.hostGO?.components.Remove(comp);
				comp.wasDestroyed = true;
			}
			else o.wasDestroyed = true;
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The method of this name declared by the most-derived class that declares one (any access), preferring one with a parameter when hasArg.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			if (methodCache.TryGetValue((type, name, hasArg), out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				var ms = t.GetMethods(AnyInstance).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
				if (ms.Length == 0) continue;
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
				break;
			}
			return methodCache[(type, name, hasArg)] = found;
		}

		internal static void Send(MonoBehaviour b, string name) { Call(b, name, null, false); }

		/// <summary>Calls the method if the behaviour declares it; a returned IEnumerator runs as a coroutine. Returns whether it was found.</summary>
		internal static bool Call(MonoBehaviour b, string name, object arg, bool hasArg)
		{
			var m = FindMethod(b.GetType(), name, hasArg);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				var pt = ps[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				if (arg is IConvertible && pt.IsPrimitive && arg.GetType() != pt) args[0] = Convert.ChangeType(arg, pt);
			}
			try
			{
				var r = m.Invoke(b, args);
				if (r is IEnumerator e && b.hostGO != null && b.hostGO.activeInHierarchy) StartCoroutine(b, e, null);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return true;
		}

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.ToString());
		}

		internal static void SendMessage(GameObject g, string name, object arg, bool hasArg)
		{
			bool any = false;
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour b && !b.wasDestroyed) any |= Call(b, name, arg, hasArg);
			if (!any) Debug.LogError("SendMessage " + name + " has no receiver! (" + g.name + ")");
		}

		/// <summary>Sends a physics message to every behaviour (enabled or not) on the objects given.</summary>
		internal static void SendPhysics(GameObject a, GameObject b, string name, object arg)
		{
			foreach (var g in a == b || b == null ? new[] { a } : new[] { a, b })
				if (!g.wasDestroyed)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour mb && !mb.wasDestroyed) Call(mb, name, arg, true);
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out var t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				t = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
				if (t != null) break;
			}
			if (t != null) typeCache[name] = t;
			return t;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.wasDestroyed || !owner.hostGO.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (var c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, owner) && (method == null || c.method == method)) { c.done = true; coroutines.Remove(c); }
		}

		static bool Alive(Coroutine c) => !c.owner.wasDestroyed && c.owner.hostGO.activeInHierarchy;

		/// <summary>Runs the coroutine to its next wait; a finished coroutine resumes the one waiting on it at once.</summary>
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (!Alive(c)) { c.done = true; coroutines.Remove(c); return; }
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				if (c.done) return;
				if (!more)
				{
					c.done = true;
					coroutines.Remove(c);
					var w = c.waiter;
					c.waiter = null;
					if (w != null) Step(w);
					return;
				}
				c.yieldFrame = Time.frames;
				object y = c.routine.Current;
				if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested, null);
				switch (y)
				{
					case Coroutine child:
						if (child.done) continue;
						c.wait = Coroutine.Wait.Child;
						child.waiter = c;
						return;
					case WaitForSeconds s:
						c.wait = Coroutine.Wait.Seconds;
						c.until = Time.now + s.seconds;
						return;
					case WaitForEndOfFrame _:
						c.wait = Coroutine.Wait.EndOfFrame;
						return;
					case AsyncOperation _:
					case WWW _:
						c.wait = Coroutine.Wait.Poll;
						c.polled = y;
						return;
					default:
						c.wait = Coroutine.Wait.NextFrame;
						return;
				}
			}
		}
	}
}
