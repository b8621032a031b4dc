namespace LORVINEX
{
	/// <summary>
	/// A grenade: hits the target when done.
	/// </summary>
	public class RobotAttackGrenade : RobotAttackHit
	{
	}
}
