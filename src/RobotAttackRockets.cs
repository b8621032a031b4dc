namespace LORVINEX
{
	public class RobotAttackRockets : RobotAttackBehaviour
	{
	}
}
