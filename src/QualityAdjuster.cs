using UnityEngine;

namespace LORVINEX
{
	// Change quality setting based on current resolution
	public class QualityAdjuster : ALTBehaviour
	{
		public Vector2 Quality0Size;
		/// <summary>
		/// The thresholds compare pixel area, x × y, against the screen area.
		/// </summary>
		public Vector2 Quality1Size; // anything >= will get the highest settings
		private const float INTERVAL = 5f;
		private float timeLeft = INTERVAL;
		/// <summary>
		/// This starts at level 2, so a first result of 2 never calls SetQualityLevel.
		/// </summary>
		private int currQuality = 2; // Default to highest setting
		FPSLogic fpsLogic = new FPSLogic();

		// Use this for initialization
		void Start()
		{
			timeLeft = INTERVAL;
			fpsLogic.Start(0.5f);
		}

		// Update is called once per frame
		void Update()
		{
			fpsLogic.Update();

			if (timeLeft <= 0)
			{
				CheckResolution();
				timeLeft = INTERVAL;
			}
			else
			{
				timeLeft -= Time.deltaTime;
			}
		}

		// Checks against our various criterias what quality setting to use
		private void CheckResolution()
		{
			int oldQuality = currQuality;
			int newQuality = 2;
			int res = Screen.width * Screen.height;
			// Low FPS overrides resolution: under 20 fps means level 0 even on a large screen.
			if (res <= Quality0Size.x * Quality0Size.y || fpsLogic.fps < 20)
			{
				newQuality = 0;
			}
			else if (res <= Quality1Size.x * Quality1Size.y || fpsLogic.fps < 40)
			{
				newQuality = 1;
			}
			else
			{
				newQuality = 2; // Anythign higher, we'll assume powerful computer
			}

			// Apply quality settings if there are changes
			if (oldQuality != newQuality)
			{
				currQuality = newQuality;
				Util.Log("Change Quality to " + currQuality);
				QualitySettings.SetQualityLevel(currQuality);
			}
		}
	};
}
