// Stand-in for the Unity engine: Resources (ScriptableObjects from JSON files) and PlayerPrefs (a JSON file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class Resources
	{
		/// <summary>For a ScriptableObject type: a new T filled from Resources/&lt;path&gt;.json beside the program; a GameObject: the prefab registered under path; else null.</summary>
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		static Object Load(string path, Type type)
		{
			// Only GameObjects are loaded, and only from prefabs registered with the engine; any
			// other type that is not a ScriptableObject, such as a texture, gives null, whereas
			// Unity loads every asset kind from a Resources folder.
			if (type == typeof(GameObject)) return Engine.prefabs.TryGetValue(path, out var prefab) ? prefab : null;
			if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			string file = null;
			foreach (var dir in new[] { Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? ""), AppContext.BaseDirectory })
			{
				if (string.IsNullOrEmpty(dir)) continue;
				var f = Path.Combine(dir, "Resources", path + ".json");
				if (File.Exists(f)) { file = f; break; }
			}
			if (file == null) return null;
			// Each call builds a fresh object, so loading one path twice gives two different
			// objects, unlike Unity, which hands back the same loaded asset.
			var obj = (ScriptableObject)Activator.CreateInstance(type, true);
			obj.name = Path.GetFileName(path);
			using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				Fill(obj, type, doc.RootElement);
			type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null); // as Unity does when an asset loads
			return obj;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static void Fill(object target, Type type, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (json.TryGetProperty(f.Name, out var v)) f.SetValue(target, Convert(f.FieldType, v));
				}
		}

		static object Convert(Type t, JsonElement v)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive)
			{
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble();
				return System.Convert.ChangeType(d, t);
			}
			if (t == typeof(AudioClip) && v.ValueKind == JsonValueKind.String) return new AudioClip { name = v.GetString() }; // a blank sound placeholder
			// References to other engine objects in the JSON are left null (an AudioClip given by
			// name aside), where Unity would link the referenced asset.
			if (typeof(Object).IsAssignableFrom(t)) return null;
			if (t.IsArray)
			{
				var et = t.GetElementType();
				var items = new List<object>();
				if (v.ValueKind == JsonValueKind.Array) foreach (var e in v.EnumerateArray()) items.Add(Convert(et, e));
				var arr = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				if (v.ValueKind == JsonValueKind.Array) foreach (var e in v.EnumerateArray()) list.Add(Convert(t.GetGenericArguments()[0], e));
				return list;
			}
			var obj = Activator.CreateInstance(t, true);
			Fill(obj, t, v);
			return obj;
		}
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath; each Set writes the file.</summary>
	public class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string storePath;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Store Data
		{
			get
			{
				var p = FilePath;
				if (store == null || p != storePath)
				{
					storePath = p;
					store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p)) ?? new Store() : new Store();
				}
				return store;
			}
		}

		internal static void Forget() { store = null; }

		static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }

		public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
		public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }
		public static void Save() { var d = Data; File.WriteAllText(storePath, JsonSerializer.Serialize(d)); }
	}
}
