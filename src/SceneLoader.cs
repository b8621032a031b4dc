using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Loads the listed scenes additively when it starts, then removes itself.
	/// </summary>
	public class SceneLoader : MonoBehaviour
	{
		public string[] scenes;

		void Start()
		{
			if (scenes != null)
			{
				foreach (string scene in scenes)
				{
					Application.LoadLevelAdditiveAsync(scene);
				}
			}
			Destroy(this);
		}
	}
}
