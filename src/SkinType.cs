/*
 * Lists the skin kinds; MinionSkin is the only member.
 */
namespace LORVINEX
{
	public enum SkinType
	{
		MinionSkin
	}
}
