namespace LORVINEX
{
	/// <summary>
	/// Data is the ground plane.
	/// </summary>
	public enum RunnerPlane
	{
		Data,
		Sky
	}
}
