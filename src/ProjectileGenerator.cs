/*
 * Fires projectiles from a pool of inactive clones of a source prefab kept under a separately
 * named parent object, either on a timer every interval seconds or through Fire when manualFire is
 * set. Start fills the pool, or adopts the children of an existing parent with the derived name.
 * Firing reactivates the first inactive clone at this object's position and plays the fire clip.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX {
	public class ProjectileGenerator : ALTBehaviour {
		public int initCount = 50;
		public float interval = 0.5f;
		public GameObject source;
		public InfoClip clipFire;
		public bool manualFire = false;

		private const string GEN_NAME = "_proj_parent";

		private GameObject goParent;
		private Transform targetParent;
		private Counter counter = new Counter(1f);

		private List<GameObject> projSet = new List<GameObject>();

		// Use this for initialization
		void Start() {
			projSet.Clear();
			bool initGenerate = false;
			// The parent name is this object's name plus the suffix, so generators sharing a name
			// share one parent, and only the one that creates it fills it with clones.
			string parentName = name + GEN_NAME;
			goParent = GameObject.Find (parentName);
			if (goParent == null)
			{
				goParent = new GameObject(name + GEN_NAME);
				initGenerate = true;
			}

			targetParent = goParent.transform;
			if (targetParent == null) {
				Debug.Log("ProjectileGenerator does not have a targetParent: " + gameObject.name);
				return;
			}

			// Precreate initCount amount of projectiles to avoid spending time on runtime instantiation
			if (source != null)
			{
				if (initGenerate)
				{
					for (int i = 0; i < initCount; i++)
					{
						GameObject go = (GameObject) Instantiate(source);
						go.SetActive(false);
						go.transform.parent = targetParent;
						go.transform.position = transform.position;
						projSet.Add(go);
					}
				}
				else
				{
					foreach (Transform child in targetParent)
					{
						projSet.Add(child.gameObject);
					}
				}
			}
			
			counter.SetLimit(interval);
		}

		void Init() {
		}

		// Update is called once per frame
		void Update() {
			if (manualFire)
				return;

			counter.Update(Time.deltaTime);
			if (counter.IsReady())
			{
				counter.Reset();
				CreateProjectile(transform.position);
			}
		}

		void OnDestroy() {
			// Destroy parent, and all precreated projectiles should also be destroyed alongside it
			if (goParent != null)
			{
				Destroy(goParent);
			}
		}

		void OnEnable() {
			
		}
		
		void OnDisable() {
		}

		public void Fire()
		{
			CreateProjectile(transform.position);
		}

		private void CreateProjectile(Vector3 pos) {
			if (source == null)
				return;

			// Use a precreated object, see Start()
			foreach (GameObject go in projSet)
			{
				// When every pooled projectile is active the shot is dropped; the pool never grows
				// beyond what Start built.
				if (go.activeSelf)
					continue;

				go.SetActive(true);
				go.transform.position = pos;
				if (clipFire != null)
				{
					GetAudioMgr().PlaySFX(clipFire.clip, clipFire.volume);
				}
				break;
			}
		}
	};
}
