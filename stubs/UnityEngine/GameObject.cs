// Stand-in for the Unity engine: GameObject (components, active state, tag, layer, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		readonly Transform tf;
		string tagName = "Untagged";

		public GameObject(string name)
		{
			objName = name ?? "";
			tf = new Transform { hostGO = this };
			components.Add(tf);
			Engine.objects.Add(this);
		}

		public Transform transform => tf;
		public GameObject gameObject => this;
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored as the tag, even one never defined, and null becomes Untagged.
		/// Unity throws for a tag that isn't defined in the project.
		/// </summary>
		public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
		public bool CompareTag(string tag) => tagName == tag;

		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => !wasDestroyed && activeSelfFlag && (tf.parentT == null || tf.parentT.gameObject.activeInHierarchy);
		/// <summary>Legacy: reads activeInHierarchy, writes like SetActive.</summary>
		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			// A destroyed object silently ignores SetActive here, where Unity throws a
			// MissingReferenceException.
			if (wasDestroyed || activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.SyncTree(this);
		}

		public Camera camera => GetComponent<Camera>();

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (!c.wasDestroyed && c is T t) return t;
			return default;
		}

		public T[] GetComponents<T>() => components.Where(c => !c.wasDestroyed).OfType<T>().ToArray();

		public T GetComponentInChildren<T>()
		{
			var all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (g.wasDestroyed || (!includeInactive && !g.activeInHierarchy)) return;
			foreach (var c in g.components)
				if (!c.wasDestroyed && c is T t) list.Add(t);
			foreach (var child in g.tf.children.ToArray())
				Collect(child.gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = tf; t != null; t = t.parentT)
				if (t.gameObject.activeInHierarchy)
				{
					var c = t.gameObject.GetComponent<T>();
					if (c != null) return c;
				}
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>Legacy: adds the component whose class has this simple name (any loaded assembly).</summary>
		public Component AddComponent(string className)
		{
			var type = Engine.FindType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no component class named '" + className + "'");
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.hostGO = this;
			components.Add(c);
			Engine.Register(c);
			if (c is MonoBehaviour b) Engine.Sync(b);
			return c;
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }

		/// <summary>An active object by name, or by path "a/b/c" (a leading '/' means a root object).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (var g in Engine.objects.ToArray())
			{
				if (g.wasDestroyed || g.objName != parts[0] || !g.activeInHierarchy) continue;
				if (rooted && g.tf.parentT != null) continue;
				if (parts.Length == 1) return g;
				var t = g.tf.Find(string.Join("/", parts, 1, parts.Length - 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.objects.Where(g => !g.wasDestroyed && g.activeInHierarchy && g.tagName == tag).ToArray();
	}
}
