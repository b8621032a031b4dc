namespace LORVINEX
{
	/// <summary>
	/// An attack that hits when done (PostFighterHit), before it finishes.
	/// </summary>
	public class RobotAttackHit : RobotAttackBehaviour
	{
		public override void OnDone()
		{
			PostFighterHit();
			base.OnDone();
		}
	}
}
