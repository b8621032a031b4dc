using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The player's saved data: one table of ints, floats and strings by key (bools are ints 0/1),
	/// kept as JSON in userdata.json under persistentDataPath. Ints and floats read as each other;
	/// a missing key, or a string read as a number, gives the default (0, "" or false when none is
	/// given). Changes are written by Save, which GameMgr calls at the end of each frame.
	/// </summary>
	public class UserDataMgr
	{
		private const string FILE_NAME = "userdata.json";
		/// <summary>
		/// The rating prompt may show again after this many more runs.
		/// </summary>
		private const int RATE_RUNS = 5;

		private SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		private bool dirty;

		public UserDataMgr()
		{
			string path = GetPath();
			if(File.Exists(path))
				LoadFromJSON(File.ReadAllText(path), true);
			dirty = false;
		}

		private static string GetPath()
		{
			return Path.Combine(Application.persistentDataPath, FILE_NAME);
		}

		/// <summary>
		/// Writes the file if anything changed since the last save.
		/// </summary>
		public void Save()
		{
			if(!dirty)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(GetPath()));
			File.WriteAllText(GetPath(), ToJSONNormalized());
			dirty = false;
		}

		private void Set(string key, object value)
		{
			values[key] = value;
			dirty = true;
		}

		public bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public int GetInt(string key, int defaultValue)
		{
			object v;
			if(!values.TryGetValue(key, out v))
				return defaultValue;
			if(v is int)
				return (int)v;
			if(v is float)
				return (int)(float)v;
			return defaultValue;
		}

		public void SetInt(string key, int value)
		{
			Set(key, value);
		}

		/// <summary>
		/// Adds delta to the int under key (0 when missing). The flag is not used.
		/// </summary>
		public void AddInt(string key, int delta, bool b)
		{
			SetInt(key, GetInt(key) + delta);
		}

		public float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public float GetFloat(string key, float defaultValue)
		{
			object v;
			if(!values.TryGetValue(key, out v))
				return defaultValue;
			if(v is float)
				return (float)v;
			if(v is int)
				return (int)v;
			return defaultValue;
		}

		public void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public string GetString(string key, string defaultValue)
		{
			object v;
			if(values.TryGetValue(key, out v) && v is string)
				return (string)v;
			return defaultValue;
		}

		public void SetString(string key, string value)
		{
			Set(key, value ?? string.Empty);
		}

		public bool GetBool(string key, bool defaultValue)
		{
			if(!values.ContainsKey(key))
				return defaultValue;
			return GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		public void SetBool(string key, bool value)
		{
			SetInt(key, value ? 1 : 0);
		}

		/// <summary>
		/// Copies the PlayerPrefs value under key, whatever its type, into user data.
		/// </summary>
		public void MigratePlayerPrefsKey(string key)
		{
			if(!PlayerPrefs.HasKey(key))
				return;
			int i = PlayerPrefs.GetInt(key, int.MinValue);
			if(i != int.MinValue)
			{
				SetInt(key, i);
				return;
			}
			float f = PlayerPrefs.GetFloat(key, float.NaN);
			if(!float.IsNaN(f))
			{
				SetFloat(key, f);
				return;
			}
			string s = PlayerPrefs.GetString(key, null);
			if(s != null)
				SetString(key, s);
		}

		/// <summary>
		/// Spends coins from TotalCoins; false, spending nothing, when there are not enough.
		/// </summary>
		public bool UseCoins(int amount)
		{
			int coins = GetInt("TotalCoins", 0);
			if(amount > coins)
				return false;
			SetInt("TotalCoins", coins - amount);
			return true;
		}

		/// <summary>
		/// Spends gems from TotalGems; false, spending nothing, when there are not enough.
		/// </summary>
		public bool UseGems(int amount, string itemId, string category)
		{
			int gems = GetInt("TotalGems", 0);
			if(amount > gems)
				return false;
			SetInt("TotalGems", gems - amount);
			Util.Log("UseGems " + amount + " on " + itemId + " (" + category + ")");
			return true;
		}

		public int GetRunCount()
		{
			return GetInt("PlayCountRun", 0);
		}

		public int GetPlayerLevel()
		{
			return GetInt("PlayerLevel", 0);
		}

		/// <summary>
		/// The run level for analytics event names, e.g. "level3" (there is no character key).
		/// </summary>
		public string GetCurrCharAndLevel()
		{
			return "level" + GetInt("RunCurrentLevel", 0);
		}

		public string GetCurrKaijuTarget()
		{
			return GetString("CurrentKaijuTarget", string.Empty);
		}

		/// <summary>
		/// Keeps the best coins and distance of the current run level, under HighScoreCoins and
		/// HighScoreDistance followed by the level index (no index for level 0), as UIWorldMap reads them.
		/// </summary>
		public void UpdateHighScore()
		{
			int level = GetInt("RunCurrentLevel", 0);
			string suffix = level > 0 ? level.ToString() : string.Empty;
			int coins = GetInt("CurrentCoins", 0);
			int dist = GetInt("RunPlayerDistance", 0);
			if(coins > GetInt("HighScoreCoins" + suffix, 0))
				SetInt("HighScoreCoins" + suffix, coins);
			if(dist > GetInt("HighScoreDistance" + suffix, 0))
				SetInt("HighScoreDistance" + suffix, dist);
		}

		/// <summary>
		/// All values as one JSON object with the keys in ordinal order.
		/// </summary>
		public string ToJSONNormalized()
		{
			return ALTMiniJSON.Json.Serialize(values);
		}

		/// <summary>
		/// Reads values from a JSON object (as ToJSONNormalized writes it). With replace, the
		/// current values are dropped first; otherwise the read values are merged in. Whole numbers
		/// become ints, other numbers floats, true/false 1/0; anything else is skipped.
		/// </summary>
		public void LoadFromJSON(string json, bool replace)
		{
			Dictionary<string, object> dict = ALTMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if(dict == null)
			{
				Util.LogWarning("UserDataMgr: user data is not a JSON object");
				return;
			}
			if(replace)
				values.Clear();
			foreach(KeyValuePair<string, object> kv in dict)
			{
				object v = kv.Value;
				if(v is int || v is string)
					values[kv.Key] = v;
				else if(v is long || v is double)
					values[kv.Key] = Convert.ToSingle(v);
				else if(v is bool)
					values[kv.Key] = (bool)v ? 1 : 0;
			}
			dirty = true;
		}

		/// <summary>
		/// Adds delta to an int of the game's user data, when there is a GameMgr.
		/// </summary>
		public static void AddToPrefsInt(string key, int delta)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			if(udm != null)
				udm.AddInt(key, delta, false);
		}

		/// <summary>
		/// The player rated the game: the prompt never shows again.
		/// </summary>
		public static void RateRated()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			if(udm != null)
				udm.SetInt("RateRated", 1);
		}

		/// <summary>
		/// The player sent feedback instead: the prompt never shows again.
		/// </summary>
		public static void RateFeedback()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			if(udm != null)
				udm.SetInt("RateFeedback", 1);
		}

		/// <summary>
		/// True when the player has neither rated nor sent feedback and has played RATE_RUNS runs
		/// since the prompt last could show; a true answer counts as the prompt showing.
		/// </summary>
		public static bool RateCanShow()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			if(udm == null || udm.GetInt("RateRated") != 0 || udm.GetInt("RateFeedback") != 0)
				return false;
			int runs = udm.GetRunCount();
			if(runs < udm.GetInt("RateLastShownRun") + RATE_RUNS)
				return false;
			udm.SetInt("RateLastShownRun", runs);
			return true;
		}
	}
}
