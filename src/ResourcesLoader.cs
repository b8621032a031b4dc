using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Clones every prefab of one ResourcesType category, parents each by name, and collects the
	/// clones for GetLoadedObjects.
	/// </summary>
	public class ResourcesLoader : ALTBehaviour
	{
		ResourcesData data;
		List<ResourcesData.ResObject> list;
		List<GameObject> loadedObjects = new List<GameObject>(); // Store loaded objects
		private bool isLoadDone = false;
		
		public bool IsLoadDone()
		{
			return isLoadDone;
		}

		public GameObject[] GetLoadedObjects()
		{
			return loadedObjects.ToArray();
		}

		public void Load(ResourcesType type)
		{
			// Clearing here means a new Load drops the results of any previous load.
			loadedObjects.Clear();
			
			data = Resources.Load<ResourcesData>("ResourcesData");
			// If the data is missing or the type is unlisted, isLoadDone keeps its previous value.
			if (data == null)
				return;
			list = null;
			
			switch (type)
			{
			case ResourcesType.RunData:
				list = data.runDataL;
				break;
			case ResourcesType.RunSection:
				list = data.runSectionL;
				break;
			case ResourcesType.RunTheme:
				list = data.runThemeL;
				break;
			case ResourcesType.RunChar:
				list = data.runCharL;
				break;
			case ResourcesType.RobotData:
				list = data.robotDataL;
				break;
			case ResourcesType.RobotTheme:
				list = data.robotThemeL;
				break;
			case ResourcesType.RobotChar:
				list = data.robotCharL;
				break;
			}
			
			if (list == null)
				return;
			
			StartCoroutine(LoadCR());
		}
		
		private IEnumerator LoadCR()
		{
			if (data == null || list == null)
				yield break;

			isLoadDone = false;

			foreach (ResourcesData.ResObject ro in list)
			{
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
				
				// We need to parent the clone to the right parent
				// So we do a crawl-up search on this object's parents
				GameObject goParent = Util.Find(gameObject, ro.parentName);
				// If there's a parent name supplied in the resource data,
				// we will expect to find it, and set the clone's parent transform to it
				if (goParent != null)
				{
					clone.transform.parent = goParent.transform;
				} else {
					Util.LogWarning("\tCould not find parent named " + ro.parentName + " for " + clone.name);
				}
				
				Util.Log("\tLoad success " + ro.path);
				// Store it
				loadedObjects.Add(clone);
				
			}
			
			isLoadDone = true;
			// Releases the reference once loading ends; list stays set.
			data = null;
		}
	};
}
