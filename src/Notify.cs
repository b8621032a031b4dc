using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// One posted notification. NotifyMgr fills data with an empty table when the post has none.
	/// </summary>
	public class Notify
	{
		public NotifyType type;
		public object sender;
		public Hashtable data;
	}
}
