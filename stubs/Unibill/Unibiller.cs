// Stand-in for Unibill (in-app billing). It answers unpaid: a purchase fails, a restore restores nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Items come from Resources/UnibillInventory.json beside the app: a JSON list of
/// { "Id", "name", "localizedPriceString", "PurchaseType" } (optionally also
/// "isoCurrencySymbol" and "priceInLocalCurrency"). A missing file means no items.
/// </summary>
public static class Unibiller
{
	static List<PurchasableItem> items;

	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	public static PurchasableItem GetPurchasableItemById(string unibillPurchasableId)
	{
		return Items().Find(i => i.Id == unibillPurchasableId);
	}

	/// <summary>There is no store to pay in: the purchase fails at once.</summary>
	public static void initiatePurchase(PurchasableItem purchasable, string developerPayload = "")
	{
		Debug.Log("Unibiller: purchase of " + (purchasable != null ? purchasable.Id : "null") + " failed (no billing)");
		Raise(onPurchaseFailed, purchasable);
	}

	public static void restoreTransactions()
	{
		Debug.Log("Unibiller: nothing to restore");
		Raise(onTransactionsRestored, true);
	}

	/// <summary>For tests only: reports a completed purchase of the item carrying the given receipt.</summary>
	public static void CompletePurchaseForTest(string id, string receipt)
	{
		Raise(onPurchaseCompleteEvent, new PurchaseEvent(GetPurchasableItemById(id), receipt));
	}

	/// <summary>
	/// Calls each handler, skipping those of destroyed components: they would have removed
	/// themselves in OnDisable, which a whole-scene reset does not send.
	/// </summary>
	static void Raise<T>(Action<T> handlers, T arg)
	{
		if (handlers == null)
			return;
		foreach (Action<T> h in handlers.GetInvocationList())
		{
			UnityEngine.Object o = h.Target as UnityEngine.Object;
			if (ReferenceEquals(o, null) || o)
				h(arg);
		}
	}

	static List<PurchasableItem> Items()
	{
		if (items != null)
			return items;
		items = new List<PurchasableItem>();
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "UnibillInventory.json");
		if (!File.Exists(path))
			return items;
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
		{
			foreach (JsonElement e in doc.RootElement.EnumerateArray())
				items.Add(new PurchasableItem(e));
		}
		return items;
	}
}

public enum PurchaseType { Consumable, NonConsumable }

public class PurchasableItem
{
	public string Id { get; private set; }
	public string name { get; private set; }
	public string localizedPriceString { get; private set; }
	public PurchaseType PurchaseType { get; private set; }
	public string isoCurrencySymbol { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }

	internal PurchasableItem(JsonElement e)
	{
		Id = Text(e, "Id");
		name = Text(e, "name");
		localizedPriceString = Text(e, "localizedPriceString");
		PurchaseType = (PurchaseType)Enum.Parse(typeof(PurchaseType), Text(e, "PurchaseType") ?? "Consumable");
		isoCurrencySymbol = Text(e, "isoCurrencySymbol") ?? "";
		JsonElement price;
		if (e.TryGetProperty("priceInLocalCurrency", out price))
			priceInLocalCurrency = price.GetDecimal();
	}

	static string Text(JsonElement e, string key)
	{
		JsonElement v;
		return e.TryGetProperty(key, out v) ? v.GetString() : null;
	}
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }

	internal PurchaseEvent(PurchasableItem item, string receipt)
	{
		PurchasedItem = item;
		Receipt = receipt;
	}
}
