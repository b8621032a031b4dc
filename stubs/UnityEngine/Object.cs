// Stand-in for the Unity engine: Object (fake null, Destroy, Instantiate as a deep copy) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal bool wasDestroyed;
		internal string objName = "";
		int id = ++nextId;

		public string name { get => GetObjName(); set => SetObjName(value); }
		internal virtual string GetObjName() => objName;
		internal virtual void SetObjName(string value) { objName = value; }

		static bool IsNull(Object o) => (object)o == null || o.wasDestroyed;
		public static implicit operator bool(Object exists) => !IsNull(exists);
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => id;
		public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().Name + ")";

		/// <summary>Destroys at the end of the current frame.</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>Destroys at the end of the first frame where Time.time has passed t seconds from now.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.destroys.Add((obj, Time.time + t));
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			// Only GameObjects can be copied, because a Component or ScriptableObject makes this
			// cast throw. Unity accepts any Object: for a component it clones the component's
			// whole object and returns the copied component.
			return Cloner.Clone((GameObject)original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Awake and OnEnable of the copy have already run inside the call above, while it
			// still sat at the original's position. In Unity the copy is placed at position before
			// Awake runs.
			var copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		internal Object ShallowCopy()
		{
			var o = (Object)MemberwiseClone();
			o.id = ++nextId;
			o.wasDestroyed = false;
			return o;
		}
	}

	public class ScriptableObject : Object { }

	/// <summary>Instantiate: copies a GameObject tree and its components' fields, remapping references inside the tree.</summary>
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var comps = new List<Component>();
			GameObject root = CopyTree(original, null, map, comps);
			root.objName = original.objName + "(Clone)";
			root.transform.localPosition = original.transform.position;
			root.transform.localRotation = original.transform.rotation;
			foreach (var c in comps) Remap(c, c.GetType(), map, 0);
			Engine.SyncTree(root);
			return root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> comps)
		{
			var hostGO = new GameObject(src.objName);
			hostGO.activeSelfFlag = src.activeSelfFlag;
			hostGO.tag = src.tag;
			hostGO.layer = src.layer;
			map[src] = hostGO;
			map[src.transform] = hostGO.transform;
			var t = hostGO.transform;
			t.localPos = src.transform.localPos;
			t.localRot = src.transform.localRot;
			t.localScl = src.transform.localScl;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (var c in src.components)
			{
				if (c is Transform || c.wasDestroyed) continue;
				// The memberwise copy carries over every field, private and non-serialized ones
				// included. Unity's Instantiate copies only serialized fields and leaves the
				// others at their initial values.
				var copy = (Component)c.ShallowCopy();
				copy.ResetForCopy(hostGO);
				hostGO.components.Add(copy);
				map[c] = copy;
				comps.Add(copy);
				Engine.Register(copy);
			}
			foreach (var child in src.transform.children.ToArray())
				if (!child.wasDestroyed) CopyTree(child.gameObject, t, map, comps);
			return hostGO;
		}

		static void Remap(object target, Type type, Dictionary<object, object> map, int depth)
		{
			for (; type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
				foreach (var f in type.GetFields(Fields))
				{
					if (f.IsInitOnly && f.FieldType.IsValueType) continue;
					object v = f.GetValue(target);
					object nv = Copy(v, map, depth);
					if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
				}
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
			if (depth > 6) return v;
			var t = v.GetType();
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(Copy(na.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(Copy(e, map, depth + 1));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(v is IEnumerable) && t.Namespace != "System")
			{
				object n = CloneObject(v);
				Remap(n, t, map, depth + 1);
				return n;
			}
			return v;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object CloneObject(object v) => memberwise.Invoke(v, null);
	}
}
