namespace LORVINEX
{
	/// <summary>
	/// Added by name to each generated section: deletes it once it is behind the view.
	/// </summary>
	public class DeleteSection : DeleteObject
	{
	}
}
