namespace LORVINEX
{
	/// <summary>
	/// Rockets: hit the target when done.
	/// </summary>
	public class RobotAttackRockets : RobotAttackBehaviour
	{
		public override void OnDone()
		{
			PostFighterHit();
			base.OnDone();
		}
	}
}
