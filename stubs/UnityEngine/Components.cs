// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject hostGO;

		public GameObject gameObject => hostGO;
		public Transform transform => hostGO?.transform;

		internal override string GetObjName() => hostGO != null ? hostGO.objName : objName;
		internal override void SetObjName(string value) { if (hostGO != null) hostGO.objName = value; else objName = value; }

		/// <summary>Legacy typed shortcuts.</summary>
		public Rigidbody2D rigidbody2D => hostGO.GetComponent<Rigidbody2D>();
		public AudioSource audio => hostGO.GetComponent<AudioSource>();
		public Renderer renderer => hostGO.GetComponent<Renderer>();

		public T GetComponent<T>() => hostGO.GetComponent<T>();
		public T[] GetComponents<T>() => hostGO.GetComponents<T>();
		public T GetComponentInChildren<T>() => hostGO.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => hostGO.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => hostGO.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => hostGO.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value) { hostGO.SendMessage(methodName, value); }

		/// <summary>Called on the shallow copy Instantiate makes, before its fields are remapped.</summary>
		internal virtual void ResetForCopy(GameObject owner) { hostGO = owner; }
	}

	public class Behaviour : Component
	{
		internal bool isEnabledFlag = true;

		/// <summary>A disabled MonoBehaviour gets OnDisable and no Update/FixedUpdate/LateUpdate.</summary>
		public bool enabled
		{
			get => isEnabledFlag;
			set
			{
				if (isEnabledFlag == value) return;
				isEnabledFlag = value;
				if (this is MonoBehaviour b && !wasDestroyed) Engine.Sync(b);
			}
		}

	}

	public class MonoBehaviour : Behaviour
	{
		internal bool didAwake, didStart, didEnable;

		internal override void ResetForCopy(GameObject owner)
		{
			base.ResetForCopy(owner);
			didAwake = didStart = didEnable = false;
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

		/// <summary>Starts the coroutine method of this name (any access); StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null, false);
		public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine(methodName, value, true);

		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			var m = Engine.FindMethod(GetType(), methodName, hasValue);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var args = m.GetParameters().Length == 0 ? null : new[] { value };
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, args); }
			catch (System.Reflection.TargetInvocationException e) { Engine.LogException(e.InnerException); return null; }
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

		/// <summary>Calls the method of this name (any access) after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Time.time + time)); }
	}
}
