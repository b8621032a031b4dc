using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One goal row of UILeaderboard: its description label and a check mark.
	/// </summary>
	public class UIGoalsCheckItem : MonoBehaviour
	{
		public UILabel label;
		public UISprite check;

		public void SetCompleted()
		{
			if (check != null)
			{
				NGUITools.SetActive(check.gameObject, true);
			}
		}

		/// <summary>Appends " track/target" to the description.</summary>
		public void UpdateTracker(int track, int target)
		{
			if (label != null)
			{
				label.text += " " + track + "/" + target;
			}
		}
	}
}
