using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Index of the prefabs under Resources, loaded from Resources/ResourcesData. Each entry gives
	/// the prefab's Resources path and the name of the object its clone is parented under.
	/// </summary>
	public class ResourcesData : ScriptableObject
	{
		[Serializable]
		public class ResObject
		{
			public string path;
			public string parentName;
		}

		/// <summary>
		/// A run section with the themes it may appear in (see DataSection.ValidWithTheme).
		/// </summary>
		[Serializable]
		public class ResSection : ResObject
		{
			public string themes;
		}

		public List<ResObject> runDataL = new List<ResObject>();
		public List<ResObject> runSectionL = new List<ResObject>();
		public List<ResObject> runThemeL = new List<ResObject>();
		public List<ResObject> runCharL = new List<ResObject>();
		public List<ResObject> robotDataL = new List<ResObject>();
		public List<ResObject> robotThemeL = new List<ResObject>();
		public List<ResObject> robotCharL = new List<ResObject>();
		public List<ResSection> runSectionDataL = new List<ResSection>();
	}
}
