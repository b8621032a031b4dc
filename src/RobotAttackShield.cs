namespace LORVINEX
{
	/// <summary>
	/// A shield: while it is on its fighter (from its tell until done) the fight blocks the
	/// damage of hits on that fighter.
	/// </summary>
	public class RobotAttackShield : RobotAttackBehaviour
	{
	}
}
