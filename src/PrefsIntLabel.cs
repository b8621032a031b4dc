/*
 * Shows an integer user preference on a UILabel, either through a localized term or as prefix,
 * number and postfix, and rewrites the text only when the stored value changes.
 */
using UnityEngine;

namespace LORVINEX
{
	public class PrefsIntLabel : ALTBehaviour
	{
		public string prefName = string.Empty;
		public string prefix = string.Empty;
		public string postfix = string.Empty;
		public string locTerm = string.Empty;

		private UILabel label = null;
		/// <summary>
		/// Starting at -1 makes the first poll write the label unless the stored value is also -1;
		/// a missing preference reads as 0.
		/// </summary>
		private int currValue = -1;

		// Refresh interval based on unscaled time, so the label keeps updating
		// while the timescale is zero
		const float DEFAULT_INTERVAL = 1f / 30f;
		private Counter interval = new Counter(DEFAULT_INTERVAL);
		
		private void Start()
		{
			label = gameObject.GetComponent<UILabel>();
		}

		private void Update()
		{
			interval.Update(Time.unscaledDeltaTime);
			if (!interval.IsReady())
				return;
			interval.Reset();
			
			if (label == null)
				return;

			if (GameMgr.GetUDM() == null)
				return;

			int val = GameMgr.GetUDM().GetInt(prefName, 0);
			if (val == currValue)
				return;

			currValue = val;
			if (!string.IsNullOrEmpty(locTerm))
			{
				label.text = Util.GetLocReplace(locTerm, currValue.ToString());
			}
			else
			{
				label.text = prefix + currValue.ToString() + postfix;
			}
		}
	};
}
