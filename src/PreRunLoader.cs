using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LORVINEX
{
	/// <summary>
	/// Runs the additive run scene load and then the theme and section loads as one coroutine,
	/// posting progress from 0 to 1; poll IsDone() for completion.
	/// </summary>
	public class PreRunLoader : ALTBehaviour
	{
		private const string RUNCHAR_PREFIX = "RunChar/";
		private bool isDone = false;
		private AsyncOperation asyncLoad;
		private float progress = 0f;
		private string currentTheme = string.Empty;

		public bool IsDone()
		{
			return isDone;
		}

		// We use a coroutine to let Unity render in between loading stages
		public void Load()
		{
			isDone = false;
			StartCoroutine(LoadCR());
		}

		/// <summary>
		/// Falls back to run data 0 when the saved level index has no data object.
		/// </summary>
		private GameObject GetRunData()
		{
			int currLoc = GameMgr.GetUDM().GetInt("RunCurrentLevel", 0);
			GameObject goData = GSRun.GetRunDataObject(currLoc);
			if (goData != null)
				return goData;
			else
				return GSRun.GetRunDataObject(0);
		}

		/// <summary>
		/// Returns null when there is no source or holder, which makes LoadList load every theme;
		/// also records currentTheme for GetSectionList.
		/// </summary>
		private List<string> GetThemeList(GameObject goDataSource)
		{
			if (goDataSource == null)
				return null;

			DataProcHolder dataProc = goDataSource.GetComponent<DataProcHolder>();
			if (dataProc == null)
				return null;
	
			List<string> names = new List<string>();
			names.Add(dataProc.theme);
			currentTheme = dataProc.theme;
			return names;
		}
	
		/// <summary>
		/// Depends on GetThemeList having run first, since it filters by currentTheme.
		/// </summary>
		private List<string> GetSectionList(ResourcesData data)
		{
			List<string> names = new List<string>();
			foreach (ResourcesData.ResSection rs in data.runSectionDataL)
			{
				if (DataSection.ValidWithTheme(currentTheme, rs.themes))
					names.Add(rs.path);
			}
			return names;
		}
	
		/// <summary>
		/// Strips the RunChar/ prefix so only the bare character name is returned; an empty result
		/// is skipped.
		/// </summary>
		private List<string> GetCharList(GameObject goDataSource, ResourcesData data)
		{
			List<string> names = new List<string>();

			if (data == null)
				return names;

			UserDataMgr dataMgr = GetUserDataMgr();
			if (dataMgr == null)
				return names;

			foreach (ResourcesData.ResObject ro in data.runCharL)
			{
				string name = null;
				name = ro.path;
				name = name.Replace(RUNCHAR_PREFIX, string.Empty);
				if (!string.IsNullOrEmpty(name))
					names.Add(name);

				Util.LogDebug("PRL " + name);
			}
			return names;
		}

		private IEnumerator LoadCR()
		{
			progress = 0f;
			// The scene load fills the first half of the bar, so 0.9 from the loader shows as
			// 0.45.
			asyncLoad = Application.LoadLevelAdditiveAsync("Run_release"); 
			while (!asyncLoad.isDone)
			{
				SetProgress(asyncLoad.progress * 0.5f);
				yield return null;
			}

			// Force finish progress to 50% here
			SetProgress(0.5f);

			// Move the children of all root objects under GameMgr
			Transform tGameMgr = GameMgr.Instance.gameObject.transform;
			// Reparents every child before destroying the root, otherwise the children would be
			// destroyed with it. The children are listed first: each reparent shifts the rest.
			GameObject[] goA = GameObject.FindGameObjectsWithTag("Root");
			foreach (GameObject go in goA)
			{
				if (go == null)
					continue;

				foreach (Transform t in go.transform.Cast<Transform>().ToArray())
				{
					t.parent = tGameMgr;
					// Each moved child adds 5%; clamping in NotifyProgress keeps many children
					// from passing 100%.
					IncProgress(0.05f);
					yield return null;
				}
				Destroy(go);
			}
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();

			// Load our reference to resources
			ResourcesData data = Resources.Load<ResourcesData>("ResourcesData");
			GameObject goDataSource = GetRunData();
			IncProgress(0.05f);
			yield return null;

			// Start cloning and parenting
			yield return StartCoroutine(LoadList(data.runThemeL, GetThemeList(goDataSource), false, false));
			IncProgress(0.05f);
			yield return null;

			yield return StartCoroutine(LoadList(data.runSectionL, GetSectionList(data), false, false));
			IncProgress(0.05f);
			yield return null;

			IncProgress(0.05f);
			yield return null;

			SetProgress(1f);
			yield return new WaitForEndOfFrame();
			isDone = true;
		}

		/// <summary>
		/// Matches by substring on the resource path, so a name also matches every path containing
		/// it.
		/// </summary>
		private IEnumerator LoadList(List<ResourcesData.ResObject> source, List<string> names, bool enableGo, bool cloneAndDelete)
		{
			if (source == null)
				yield break;

			bool loadAll = false;
			// If no names are give, we will just load everything from source list
			if (names == null || names.Count == 0)
				loadAll = true;

			List<GameObject> cachedParents = new List<GameObject>();
			List<GameObject> tempClones = new List<GameObject>();
			foreach (ResourcesData.ResObject ro in source)
			{
				if (!loadAll)
				{
					bool found = false;
					foreach (string n in names)
					{
						if (ro.path.LastIndexOf(n) <= -1)
						{
							continue;
						}
					
						found = true;
						break;
					}
					// If specific files are requested, we will skip those we didn't ask for
					if (!found)
						continue;
				}

				GameObject go = Resources.Load<GameObject>(ro.path);
				if (go == null)
				{
					continue;
				}
	
				// Disable so it doesn't wake up, create clone
				go.SetActive(false);
				GameObject clone = (GameObject)Instantiate(go);
				if (clone == null)
				{
					Util.LogWarning("\tclone == null");
					continue;
				}
	
				// Clones all have name appended so we need to remove it here
				clone.name = clone.name.Replace("(Clone)", string.Empty);
				
				GameObject goParent = null;
				// Caches found parents so that GameObject.Find runs once per parent name.
				foreach (GameObject gOption in cachedParents)
				{
					if (gOption.name == ro.parentName)
					{
						goParent = gOption;
						break;
					}
				}
				if (goParent == null)
				{
					goParent = GameObject.Find(ro.parentName);
					if (goParent != null)
					{
						cachedParents.Add(goParent);
					}
				}
	
				// If there's a parent name supplied in the resource data,
				// we will expect to find it, and set the clone's parent transform to it
				if (goParent != null)
				{
					clone.transform.parent = goParent.transform;
				}
				else
				{
					Util.LogWarning("\tCould not find parent named " + ro.parentName + " for " + clone.name);
				}
	
				// If explicitly asked, we enable it now
				// and it might wake up at this point
				if (enableGo)
				{
					clone.SetActive(true);
				}
	
				// We try to simulate the character appearing
				// by creating some clones in a far away position and then deleting them after a while
				if (cloneAndDelete)
				{
					// Creates exactly one warm-up clone per object.
					for (int i = 0; i < 1; i++)
					{
						GameObject goClone = (GameObject)Instantiate(clone, new Vector3(1000f, 1000f, 1000f), Quaternion.identity);
						goClone.SetActive(true);
						tempClones.Add(goClone);
					}
				}
			}
	
			// Wait for some time then delete the precached character
			if (tempClones.Count > 0)
			{
				yield return new WaitForSeconds(0.5f);
				foreach (GameObject goTemp in tempClones)
					Destroy(goTemp);
			}
		}

		private void IncProgress(float delta)
		{
			progress += delta;
			NotifyProgress();
		}

		private void SetProgress(float val)
		{
			progress = val;
			NotifyProgress();
		}

		private void NotifyProgress()
		{
			// Clamps before posting so listeners always receive a value in 0..1.
			progress = Mathf.Clamp(progress, 0f, 1f);
			Hashtable data = new Hashtable();
			data.Add("progress", progress);
			GetNotifyMgr().PostNotify(NotifyType.PreRunProgress, this, data);
		}
	};
}
