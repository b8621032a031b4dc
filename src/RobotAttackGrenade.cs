namespace LORVINEX
{
	public class RobotAttackGrenade : RobotAttackBehaviour
	{
	}
}
