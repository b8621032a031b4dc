namespace LORVINEX
{
	public class RobotAttackCounter : RobotAttackBehaviour
	{
	}
}
