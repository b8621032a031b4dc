using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	public static class Util
	{
		public static void Log(string s)
		{
			Debug.Log(s);
		}

		public static void LogWarning(string s)
		{
			Debug.LogWarning(s);
		}

		public static void LogDebug(string s)
		{
			Debug.Log(s);
		}

		/// <summary>
		/// There is no localisation table: the term is its own text.
		/// </summary>
		public static string GetLoc(string term)
		{
			return term;
		}

		/// <summary>
		/// The term with its "{0}" replaced by value, e.g. "Run {0} times" gives "Run 5 times".
		/// </summary>
		public static string GetLocReplace(string term, string value)
		{
			return GetLoc(term).Replace("{0}", value);
		}

		/// <summary>
		/// The first object named name below root, active or not (root itself is not considered).
		/// </summary>
		public static GameObject Find(GameObject root, string name)
		{
			if(root == null)
				return null;
			foreach(Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				if(t.gameObject != root && t.gameObject.name == name)
					return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// Ordinal compare; 0 when equal. ignoreCase false is case-sensitive.
		/// </summary>
		public static int StringCompare(string a, string b, bool ignoreCase = false)
		{
			return string.Compare(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		/// <summary>
		/// Stable hash of a name (FNV-1a); FSM.GetCurrentStateHash uses the same.
		/// </summary>
		public static int StringToHash(string s)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach(char c in s)
					h = (h ^ c) * 16777619;
				return (int)h;
			}
		}

		/// <summary>
		/// True while the object's animator is in the named state and has not played it to the end.
		/// </summary>
		public static bool IsAnimationPlaying(GameObject go, string anim)
		{
			Animator a = go != null ? go.GetComponent<Animator>() : null;
			if(a == null)
				return false;
			AnimatorStateInfo info = a.GetCurrentAnimatorStateInfo(0);
			return info.IsName(anim) && info.normalizedTime < 1f;
		}

		/// <summary>
		/// Plays the named state. Returns false, playing nothing, while that state is still playing
		/// (unless restart is true) or when there is no object; an object without an animator has
		/// nothing to wait for and returns true. powerUpName does not change the state played.
		/// </summary>
		public static bool SetAnimation(GameObject go, string anim, string powerUpName = "", bool restart = false)
		{
			if(go == null)
				return false;
			Animator a = go.GetComponent<Animator>();
			if(a == null)
				return true;
			if(!restart && IsAnimationPlaying(go, anim))
				return false;
			a.Play(anim);
			return true;
		}

		public static void SetAnimatorBool(GameObject go, string param, bool value)
		{
			Animator a = go != null ? go.GetComponent<Animator>() : null;
			if(a != null)
				a.SetBool(param, value);
		}

		public static bool GetAnimatorBool(GameObject go, string param)
		{
			Animator a = go != null ? go.GetComponent<Animator>() : null;
			return a != null && a.GetBool(param);
		}

		public static void DeleteAllChildren(GameObject go, string except)
		{
			if(go == null)
				return;
			List<GameObject> children = new List<GameObject>();
			foreach(Transform t in go.transform)
				children.Add(t.gameObject);
			foreach(GameObject child in children)
			{
				if(child.name != except)
					UnityEngine.Object.Destroy(child);
			}
		}

		/// <summary>
		/// Appends root and every object below it carrying tag to results.
		/// </summary>
		public static void GetObjectsWithTag(GameObject root, string tag, List<GameObject> results, bool includeInactive)
		{
			if(root == null)
				return;
			foreach(Transform t in root.GetComponentsInChildren<Transform>(includeInactive))
			{
				if(t.gameObject.CompareTag(tag))
					results.Add(t.gameObject);
			}
		}

		/// <summary>
		/// The object's renderer bounds, else its 2D collider's, else an empty box at its position.
		/// </summary>
		public static Bounds GetBounds2D(GameObject go)
		{
			if(go == null)
				return new Bounds(Vector3.zero, Vector3.zero);
			Renderer r = go.GetComponent<Renderer>();
			if(r != null)
				return r.bounds;
			Collider2D c = go.GetComponent<Collider2D>();
			if(c != null)
				return c.bounds;
			return new Bounds(go.transform.position, Vector3.zero);
		}

		public static void SetUILabel(GameObject root, string childName, string text)
		{
			GameObject go = Find(root, childName);
			UILabel label = go != null ? go.GetComponent<UILabel>() : null;
			if(label != null)
				label.text = text;
		}
	}
}
