namespace LORVINEX
{
	/// <summary>
	/// Hits through RobotAttackHit.OnDone and adds nothing of its own.
	/// </summary>
	public class RobotAttackPunch : RobotAttackHit
	{
	}
}
