namespace LORVINEX
{
	public class RobotAttackSword : RobotAttackBehaviour
	{
	}
}
