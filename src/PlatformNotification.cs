using System;

namespace LORVINEX
{
	/// <summary>
	/// A notification for the player from the platform server (/player/{id}/notifs/).
	/// </summary>
	public class PlatformNotification
	{
		public enum NotificationType
		{
			Unknown,
			Message,
			Gift,
		}

		public int id;
		public NotificationType type;
		public string message;
		public string timestamp;
		public DateTime expiry;
		public DateTime serverTime;
		public string attachmentCode;
		public int attachmentAmount;
		public DateTime retrievalTime;

		/// <summary>
		/// The server's type name, in any case; an unknown name gives Unknown.
		/// </summary>
		public static NotificationType GetNotificationType(string s)
		{
			NotificationType type;
			return Enum.TryParse(s, true, out type) ? type : NotificationType.Unknown;
		}
	}
}
