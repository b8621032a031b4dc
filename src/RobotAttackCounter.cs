namespace LORVINEX
{
	/// <summary>
	/// A counter: hits when done; the fight interrupts the other side's attack (its data sets interrupt).
	/// </summary>
	public class RobotAttackCounter : RobotAttackHit
	{
	}
}
