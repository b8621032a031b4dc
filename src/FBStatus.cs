/*
 * Declares a status enum whose only member is Ready.
 */
namespace LORVINEX
{
	public enum FBStatus
	{
		Ready
	}
}
