namespace LORVINEX
{
	/// <summary>
	/// One boost taken into a run (RunnerController.boostSet). It is used up once its effect has
	/// been applied.
	/// </summary>
	public class RunBoostLogic
	{
		public DataRunBoosts.Info info;
		public bool used;

		/// <summary>
		/// True for an unused Revive boost, which this uses up.
		/// </summary>
		public bool CanRevive(RunnerController rc)
		{
			if (used || info == null || info.logic != DataRunBoosts.LogicType.Revive)
			{
				return false;
			}
			used = true;
			return true;
		}
	}
}
