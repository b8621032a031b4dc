namespace LORVINEX
{
	/// <summary>
	/// A punch: hits the target when done.
	/// </summary>
	public class RobotAttackPunch : RobotAttackHit
	{
	}
}
