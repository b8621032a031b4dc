// Stand-in for the Unity engine: Transform (parent, children, positions without rotation of positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>World position = parent position + parent scale * localPosition (rotation is kept, not applied to positions).</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }

		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.position + Vector3.Scale(parentT.lossyScale, localPos);
			set => localPos = parentT == null ? value : Div(value - parentT.position, parentT.lossyScale);
		}

		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		internal Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		static Vector3 Div(Vector3 a, Vector3 b) =>
			new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent { get => parentT; set => SetParent(value); }

		void SetParent(Transform newParent)
		{
			if (newParent == parentT || wasDestroyed) return;
			for (var p = newParent; p != null; p = p.parentT)
				if (p == this) { Debug.LogError("SetParent: would make a cycle"); return; }
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = newParent == null || newParent.wasDestroyed ? null : newParent;
			parentT?.children.Add(this);
			position = pos;
			rotation = rot;
			localScl = parentT == null ? scl : Div(scl, parentT.lossyScale);
			Engine.SyncTree(gameObject);
		}

		public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }

		/// <summary>A child by name, or a descendant by path "a/b/c" (inactive ones included).</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children)
					if (!c.wasDestroyed && c.gameObject.objName == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) => Find(name);

		/// <summary>Enumerates a snapshot of the children.</summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
