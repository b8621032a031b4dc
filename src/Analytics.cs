using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Hands events, purchases and user properties to Swrve. An event is built between
	/// EventDataBegin and EventDataEnd; user properties gather until UpdateUserProperties. Without
	/// Swrve nothing is sent.
	/// </summary>
	public static class Analytics
	{
		private static string eventName;
		private static Dictionary<string, string> eventData = new Dictionary<string, string>();
		private static Dictionary<string, string> userProperties = new Dictionary<string, string>();

		private static SwrveSDK SDK
		{
			get { return SwrveComponent.Instance != null ? SwrveComponent.Instance.SDK : null; }
		}

		public static void EventDataBegin()
		{
			eventName = null;
			eventData = new Dictionary<string, string>();
		}

		public static void EventSetName(string name)
		{
			eventName = name;
		}

		public static void EventAddData(string key, string value)
		{
			eventData[key] = value;
		}

		public static void EventDataEnd()
		{
			if (SDK != null && !string.IsNullOrEmpty(eventName))
			{
				SDK.NamedEvent(eventName, eventData);
			}
			EventDataBegin();
		}

		/// <summary>
		/// A purchase paid in game currency ("gems" or "coin").
		/// </summary>
		public static void Purchase(string item, string currency, int cost, int quantity)
		{
			if (SDK != null)
			{
				SDK.Purchase(item, currency, cost, quantity);
			}
		}

		/// <summary>
		/// A purchase paid with real money.
		/// </summary>
		public static void InAppPurchase(int quantity, string productId, double price, string currency)
		{
			if (SDK != null)
			{
				SDK.Iap(quantity, productId, price, currency);
			}
		}

		public static void AddUserProperty(string key, string value)
		{
			userProperties[key] = value;
		}

		public static void UpdateUserProperties()
		{
			if (SDK != null)
			{
				SDK.UserUpdate(userProperties);
			}
			userProperties = new Dictionary<string, string>();
		}
	}
}
