// Stand-in for the Swrve SDK's resource manager: user resources (remote config) read from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Swrve.ResourceManager
{
	/// <summary>
	/// Reads { "uid": { "attribute": "value", ... }, ... } from the file named by the environment variable
	/// SWRVE_RESOURCES, else Resources/SwrveResources.json beside the app. A missing file means no resources.
	/// </summary>
	public class SwrveResourceManager
	{
		readonly Dictionary<string, SwrveResource> resources = new Dictionary<string, SwrveResource>();

		public SwrveResourceManager()
		{
			string path = Environment.GetEnvironmentVariable("SWRVE_RESOURCES");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(AppContext.BaseDirectory, "Resources", "SwrveResources.json");
			if (!File.Exists(path))
				return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty res in doc.RootElement.EnumerateObject())
				{
					SwrveResource r = new SwrveResource();
					foreach (JsonProperty a in res.Value.EnumerateObject())
						r.Attributes[a.Name] = a.Value.ValueKind == JsonValueKind.String ? a.Value.GetString() : a.Value.GetRawText();
					resources[res.Name] = r;
				}
			}
		}

		/// <summary>The resource, or null when there is none with that id.</summary>
		public SwrveResource GetResource(string resourceId)
		{
			SwrveResource r;
			return resourceId != null && resources.TryGetValue(resourceId, out r) ? r : null;
		}
	}

	public class SwrveResource
	{
		public Dictionary<string, string> Attributes = new Dictionary<string, string>();
	}
}
