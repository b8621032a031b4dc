namespace LORVINEX
{
	public class RobotAttackPunch : RobotAttackBehaviour
	{
	}
}
