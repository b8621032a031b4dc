/*
 * Mirrors a boolean user preference onto a target object's active state, polling on unscaled time
 * so it keeps working while the timescale is zero.
 */
using UnityEngine;

namespace LORVINEX
{
	public class PrefsEnableGO : ALTBehaviour
	{
		public string prefName;
		public GameObject go;

		public float interval = DEFAULT_INTERVAL;

		private const float DEFAULT_INTERVAL = 1f / 10f;

		private Counter counter = new Counter(DEFAULT_INTERVAL);

		private void Start()
		{
			// Replaces the default limit with the inspector value.
			counter.SetLimit(interval);
		}

		private void Update()
		{
			if (go == null)
				return;

			counter.Update(Time.unscaledDeltaTime);
			if (!counter.IsReady())
				return;
			counter.Reset();

			go.SetActive(GameMgr.GetUDM().GetBool(prefName, false));
		}
	};
}
