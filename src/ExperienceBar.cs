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
			// The summary empties the bar while it is still inactive.
			foreach (UIProgressBar bar in GetComponentsInChildren<UIProgressBar>(true))
			{
				bar.value = 0f;
			}
		}
	}
}
