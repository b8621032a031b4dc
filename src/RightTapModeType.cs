namespace LORVINEX
{
	/// <summary>
	/// Shares "RightTapMode" with Toggle: CONTINUOUS is Toggle.ON.
	/// </summary>
	public enum RightTapModeType
	{
		CONTINUOUS = 1
	}
}
