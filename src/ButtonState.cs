/*
 * Declares three button states, valued 0, 1 and 2 in order.
 */
namespace LORVINEX
{
	public enum ButtonState
	{
		Pressed,
		Repeat,
		Released
	}
}
