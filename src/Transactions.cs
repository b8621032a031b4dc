using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Audit log of currency transactions: persistentDataPath/transactions.log, one CSV line per
	/// entry under a header line. SendToServer uploads the whole file; AltitudePlatformMgr deletes
	/// it once the server has accepted it.
	/// </summary>
	public static class Transactions
	{
		public class Entry
		{
			public string eventCode;
			public string description;
			public int delta;
			public int balance;
			public string itemCode;
			public string realMoney;
			public string extras;
			public string realMoneyCurrency;
			public string realMoneyAmount;
		}

		private const string HEADER = "timestamp,eventCode,description,delta,balance,itemCode,realMoney,realMoneyCurrency,realMoneyAmount,extras";

		/// <summary>
		/// Values added to every entry; an entry without its own extras gets these as JSON.
		/// </summary>
		public static Dictionary<string, object> extras = new Dictionary<string, object>();

		private static string LogPath
		{
			get { return Path.Combine(Application.persistentDataPath, "transactions.log"); }
		}

		public static void Add(Entry e)
		{
			string[] fields = {
				DateTime.UtcNow.ToString("o"), e.eventCode, e.description, e.delta.ToString(), e.balance.ToString(),
				e.itemCode, e.realMoney, e.realMoneyCurrency, e.realMoneyAmount,
				e.extras ?? ALTMiniJSON.Json.Serialize(extras)
			};
			Directory.CreateDirectory(Application.persistentDataPath);
			string line = string.Join(",", fields.Select(Csv)) + "\n";
			if (!File.Exists(LogPath))
			{
				line = HEADER + "\n" + line;
			}
			File.AppendAllText(LogPath, line);
		}

		public static void SendToServer()
		{
			if (!File.Exists(LogPath) || AltitudePlatformMgr.Instance == null)
			{
				return;
			}
			string csv = File.ReadAllText(LogPath);
			if (csv.Length > 0)
			{
				AltitudePlatformMgr.Instance.apiSendLog(csv);
			}
		}

		private static string Csv(string s)
		{
			if (s == null)
			{
				return string.Empty;
			}
			if (s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
			{
				return s;
			}
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}
	}
}
