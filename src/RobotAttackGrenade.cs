namespace LORVINEX
{
	/// <summary>
	/// A grenade: hits the target when done.
	/// </summary>
	public class RobotAttackGrenade : RobotAttackBehaviour
	{
		public override void OnDone()
		{
			PostFighterHit();
			base.OnDone();
		}
	}
}
