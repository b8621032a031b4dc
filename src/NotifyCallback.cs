namespace LORVINEX
{
	public delegate void NotifyCallback(Notify n);
}
