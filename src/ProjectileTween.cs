using UnityEngine;
using System.Collections;
using System.Reflection;

namespace LORVINEX {
	/// <summary>
	/// Moves to target at constant speed with iTween, rotated to face it, then posts
	/// ProjectileTweenDone.
	/// </summary>
	public class ProjectileTween : ALTBehaviour {
		[HideInInspector]
		public Vector3 target;
		public float speed = 10f;
		public bool destroyOnEnd = true;
		// Use this for initialization
		void Start() {
			Hashtable data = new Hashtable();
			data.Add("position", target);
			data.Add("speed", speed);
			data.Add("easetype", "linear");
			data.Add("oncomplete", "OnComplete");

			// Rotate the rocket based on the angle difference between source to target
			Vector2 d = (Vector2)target - (Vector2)transform.position;
			float a = Vector2.Angle(d, Vector2.right);
			Util.Log("angle = " + a);
			// Vector2.Angle is unsigned (0–180), so the sign comes from whether the target is
			// below.
			if (target.y < transform.position.y)
			{
				transform.Rotate(new Vector3(0,0,-a));
			} else {
				transform.Rotate(new Vector3(0,0,a));
			}

			iTween.MoveTo (gameObject, data);
		}

		void OnComplete() {
			Util.Log(GetType().Name + "::" + MethodBase.GetCurrentMethod().Name);
			if (destroyOnEnd)
			{
				// The object is hidden now and destroyed 0.1 s later.
				gameObject.SetActive(false);
				Destroy (gameObject, 0.1f);
			}

			Hashtable data = new Hashtable();
			data.Add("gameobject", gameObject);
			data.Add("position", gameObject.transform.position);
			// The position posted is the final tween position.
			GetNotifyMgr().PostNotify(NotifyType.ProjectileTweenDone, this, data);
		}
	};
}
