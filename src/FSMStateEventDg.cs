/*
 * Parameterless callback that FSM stores as each state's enter, update and exit handler.
 */
namespace LORVINEX
{
	public delegate void FSMStateEventDg();
}
