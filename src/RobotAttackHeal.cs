namespace LORVINEX
{
	/// <summary>
	/// A heal: heals its own fighter when done.
	/// </summary>
	public class RobotAttackHeal : RobotAttackHit
	{
	}
}
