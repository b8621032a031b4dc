namespace LORVINEX
{
	/// <summary>
	/// A sword slash: hits the target when done.
	/// </summary>
	public class RobotAttackSword : RobotAttackBehaviour
	{
		public override void OnDone()
		{
			PostFighterHit();
			base.OnDone();
		}
	}
}
