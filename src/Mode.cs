namespace LORVINEX
{
	public enum Mode
	{
		Run
	}
}
