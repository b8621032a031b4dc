using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The summary's experience bar; Initialize empties it before it is shown.
	/// </summary>
	public class ExperienceBar : MonoBehaviour
	{
		public void Initialize()
		{
			UIProgressBar bar = GetComponentInChildren<UIProgressBar>();
			if (bar != null)
			{
				bar.value = 0f;
			}
		}
	}
}
