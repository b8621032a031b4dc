namespace LORVINEX
{
	public enum KaijuSelectMode
	{
		fight,
		locked
	}
}
