// Stand-in for the Swrve SDK: the component, the SDK object and its config; events go to a local log file, not a server.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Swrve;
using Swrve.ResourceManager;
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	public static SwrveComponent Instance { get; private set; }

	public int GameId;
	public string ApiKey;
	public SwrveConfig Config = new SwrveConfig();
	public SwrveSDK SDK;

	void Awake()
	{
		Instance = this;
		SDK = new SwrveSDK();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}

/// <summary>
/// Serves the user resources from a file (see SwrveResourceManager) and appends each event as one
/// JSON line {"name", "payload"} to persistentDataPath/swrve_events.log, at once.
/// </summary>
public class SwrveSDK
{
	public SwrveResourceManager ResourceManager { get; private set; }

	public SwrveSDK()
	{
		ResourceManager = new SwrveResourceManager();
	}

	public void NamedEvent(string name, Dictionary<string, string> payload)
	{
		Write(name, payload);
	}

	public void Purchase(string item, string currency, int cost, int quantity)
	{
		Write("purchase", new Dictionary<string, string> {
			{ "item", item }, { "currency", currency }, { "cost", cost.ToString() }, { "quantity", quantity.ToString() } });
	}

	public void Iap(int quantity, string productId, double productPrice, string currency)
	{
		Write("iap", new Dictionary<string, string> {
			{ "quantity", quantity.ToString() }, { "product_id", productId },
			{ "product_price", productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) }, { "currency", currency } });
	}

	public void UserUpdate(Dictionary<string, string> attributes)
	{
		Write("user", attributes);
	}

	static void Write(string name, Dictionary<string, string> payload)
	{
		string line = JsonSerializer.Serialize(new Dictionary<string, object> { { "name", name }, { "payload", payload } });
		Directory.CreateDirectory(Application.persistentDataPath);
		File.AppendAllText(Path.Combine(Application.persistentDataPath, "swrve_events.log"), line + "\n");
	}
}

namespace Swrve
{
	public class SwrveConfig
	{
		public string UserId;
	}
}
