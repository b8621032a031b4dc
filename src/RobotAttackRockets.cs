namespace LORVINEX
{
	/// <summary>
	/// Rockets: hit the target when done.
	/// </summary>
	public class RobotAttackRockets : RobotAttackHit
	{
	}
}
