using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Frame-rate meter: fps is the average over the last full sampling interval of real time.
	/// </summary>
	public class FPSLogic
	{
		public float fps;

		private float interval = 0.5f;
		private float elapsed;
		private int frames;

		public void Start(float interval)
		{
			this.interval = interval;
			elapsed = 0;
			frames = 0;
		}

		public void Update()
		{
			frames++;
			elapsed += Time.unscaledDeltaTime;
			if(elapsed < interval)
				return;
			fps = frames / elapsed;
			elapsed = 0;
			frames = 0;
		}
	}
}
