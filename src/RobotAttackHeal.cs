namespace LORVINEX
{
	public class RobotAttackHeal : RobotAttackBehaviour
	{
	}
}
