namespace LORVINEX
{
	public class RobotAttackShield : RobotAttackBehaviour
	{
	}
}
