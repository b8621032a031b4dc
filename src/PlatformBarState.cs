/*
 * Base class for one platform bar state. Enter starts loading the state's scene and resets a
 * timer, Update adds each frame's time, and Exit destroys the scene root if one was found.
 * PostLoadScene, when a subclass calls it, finds that root among the objects tagged Root.
 */
using UnityEngine;

namespace LORVINEX
{
	public class PlatformBarState
	{
		public GameObject goBase{get;set;}
		protected GameObject sceneGameObject;
		protected string sceneName = string.Empty;

		public PlatformBarState(){}

		protected float timeElapsed;

		public NotifyMgr GetNotifyMgr()
		{
			return GameMgr.Instance.GetNotifyMgr();
		}

		public UIMgr GetUIMgr()
		{
			return GameMgr.Instance.GetUIMgr();
		}

		public GameStateMgr GetGameStateMgr()
		{
			return GameMgr.Instance.GetGameStateMgr();
		}

		public UserDataMgr GetUserDataMgr()
		{
			return GameMgr.GetUDM();
		}

		public virtual void Enter()
		{
			LoadScene();
			// The timer restarts from zero on every entry, so GetTimeElapsed measures only the
			// current visit.
			timeElapsed = 0;
		}

		public virtual void Update()
		{
			timeElapsed += Time.deltaTime;
		}
		
		public virtual void Exit()
		{
			// Unity's bool conversion is false for both null and destroyed objects, so a root that
			// was never found, or was already destroyed, is skipped.
			if(sceneGameObject)
				Object.Destroy(sceneGameObject);
		}

		public virtual GameObject GetPlayerGO()
		{
			return null;
		}

		public virtual GameObject GetRootGO()
		{
			return null;
		}

		public virtual bool IsPlaying()
		{
			return true;
		}

		public float GetTimeElapsed()
		{
			return timeElapsed;
		}

		public virtual void LoadScene()
		{
			// States with no scene name load nothing.
			if(sceneName == string.Empty)
				return;
			
			GameObject go = GameMgr.Instance.gameObject;
			if(go != null)
			{
				// Loading is handed to a SceneLoader component, which is added to the GameMgr
				// object and given this one scene.
				var sceneloader = go.AddComponent<SceneLoader>();
				sceneloader.scenes = new string[]{sceneName};
			}
			Util.Log("LoadScene " + sceneName);
		}

		protected virtual void PostLoadScene()
		{
			// find by tag
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Root");
			foreach(GameObject go in gos)
			{
				if(go == null) continue;
				
				// The first Root-tagged object whose name equals sceneName becomes the scene root;
				// if none matches, sceneGameObject keeps its previous value.
				if(go.name != sceneName) continue;
				
				sceneGameObject = go;
				break;
			}
		}
	}
}
