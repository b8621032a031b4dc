/*
 * Drives a projectile at constant velocity along its normalized direction through its 2D
 * rigidbody, hides it once it passes the main camera's right edge, and posts a hit notification
 * when it touches a collider whose shared material name matches the opposing team.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX {
	public class Projectile : ALTBehaviour {
		public Vector2	direction = new Vector2(1, 0);
		public float	speed = 1.0f;
		public Team		team;

		private float	cameraHalfWidth;
		private const float	OFFSCREEN_CHECK_INTERVAL = 10f;

		// Use this for initialization
		void Start() {
			direction.Normalize();
		}
		
		// Update is called once per frame
		void Update() {
		}
		
		/// <summary>
		/// Each enable starts a fresh refresh loop; Unity stops an object's coroutines when it is
		/// deactivated, so loops do not pile up across reuse.
		/// </summary>
		void OnEnable() {
			StartCoroutine(CheckForOffscreen());
		}
		
		void OnDisable() {
			if (rigidbody2D != null) {
				rigidbody2D.velocity = new Vector3();
				rigidbody2D.Sleep();
			}
		}
		
		void FixedUpdate() {
			if (rigidbody2D == null)
				return;
			
			Vector2 velocity = direction * speed;
			
			rigidbody2D.velocity = velocity;

			// Disable if transform is outside of the bounds of the camera
			if (Camera.main != null) {
				float xMax = Camera.main.transform.position.x + cameraHalfWidth;
				// Only the right edge is tested, e.g. camera x 5 and half width 8.9 hide the
				// projectile past x 13.9.
				if (transform.position.x > xMax)
					gameObject.SetActive(false);
			}
		}
		
		private void ComputeCameraHalfWidth()
		{
			float camHeight = Camera.main.orthographicSize * 2.0f;
			// For example, size 5 on 1920x1080 gives height 10, width about 17.8, half width 8.9.
			float camWidth = camHeight / Screen.height * Screen.width;
			cameraHalfWidth = camWidth * 0.5f;
		}
		
		// Force a check of boundaries every "OFFSCREEN_CHECK_INTERVAL" seconds
		private IEnumerator CheckForOffscreen()
		{
			while (gameObject.activeSelf)
			{
				ComputeCameraHalfWidth();
				
				yield return new WaitForSeconds(OFFSCREEN_CHECK_INTERVAL);
			}
			yield return null;
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			if (col == null || col.sharedMaterial == null)
				return;

			Hashtable hdata = new Hashtable();
			hdata.Add("name", gameObject.name);
			hdata.Add("gameobject", col.gameObject);
		
			if (col.sharedMaterial.name == "Player" && team == Team.Enemy)
			{
				GetNotifyMgr().PostNotify(NotifyType.VehicleLaserHitPlayer, this, hdata);
			}
			else if (col.sharedMaterial.name == "Enemy" && team == Team.Player)
			{
				GetNotifyMgr().PostNotify(NotifyType.VehicleLaserHitEnemy, this, hdata);
			}
		}
	};
}
