using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Publish/subscribe hub: every listener of a type gets every post of that type.
	/// </summary>
	public class NotifyMgr
	{
		private Dictionary<NotifyType, List<NotifyCallback>> listeners = new Dictionary<NotifyType, List<NotifyCallback>>();

		/// <summary>
		/// A delegate already held for this type (same method on the same object) is not added again.
		/// </summary>
		public void AddListener(NotifyType type, NotifyCallback cb)
		{
			List<NotifyCallback> list;
			if(!listeners.TryGetValue(type, out list))
			{
				list = new List<NotifyCallback>();
				listeners.Add(type, list);
			}
			if(!list.Contains(cb))
				list.Add(cb);
		}

		public void RemoveListener(NotifyType type, NotifyCallback cb)
		{
			List<NotifyCallback> list;
			if(listeners.TryGetValue(type, out list))
				list.Remove(cb);
		}

		public void PostNotify(NotifyType type, object sender)
		{
			PostNotify(type, sender, null);
		}

		/// <summary>
		/// Runs over a copy of the listeners, so a handler may add or remove listeners; the ones in
		/// the list when the post began are all called.
		/// </summary>
		public void PostNotify(NotifyType type, object sender, Hashtable data)
		{
			List<NotifyCallback> list;
			if(!listeners.TryGetValue(type, out list) || list.Count == 0)
				return;

			Notify n = new Notify();
			n.type = type;
			n.sender = sender;
			n.data = data ?? new Hashtable();

			foreach(NotifyCallback cb in list.ToArray())
				cb(n);
		}
	}
}
