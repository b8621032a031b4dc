/*
 * Names the two sides a unit can belong to: Player and Enemy.
 */
namespace LORVINEX
{
	public enum Team
	{
		Player,
		Enemy
	}
}
