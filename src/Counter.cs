namespace LORVINEX
{
	/// <summary>
	/// Timer: Update adds time, IsReady once the time reaches the limit, Reset starts over.
	/// </summary>
	public class Counter
	{
		private float limit;
		private float elapsed;

		public Counter(){}

		public Counter(float limit)
		{
			this.limit = limit;
		}

		public void SetLimit(float limit)
		{
			this.limit = limit;
		}

		public void Update(float dt)
		{
			elapsed += dt;
		}

		public bool IsReady()
		{
			return elapsed >= limit;
		}

		public void Reset()
		{
			elapsed = 0;
		}

		public void ForceReady()
		{
			elapsed = limit;
		}
	}
}
