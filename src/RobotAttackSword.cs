namespace LORVINEX
{
	/// <summary>
	/// A sword slash: hits the target when done.
	/// </summary>
	public class RobotAttackSword : RobotAttackHit
	{
	}
}
