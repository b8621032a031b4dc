namespace LORVINEX
{
	/// <summary>
	/// Punch is 0, the value of an unset attack type.
	/// </summary>
	public enum RobotAttackType
	{
		Punch,
		Rocket,
		Sword,
		Heal,
		Shield,
		Counter,
		Bazooka,
		Grenade
	}
}
