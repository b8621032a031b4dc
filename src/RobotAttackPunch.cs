namespace LORVINEX
{
	/// <summary>
	/// A punch: hits the target when done.
	/// </summary>
	public class RobotAttackPunch : RobotAttackBehaviour
	{
		public override void OnDone()
		{
			PostFighterHit();
			base.OnDone();
		}
	}
}
