/*
 * Keeps a static list of prizes, each with a code, a display name and an icon path, and persists
 * the list to prizes.dat in the persistent data folder using BinaryFormatter. Load must run before
 * any lookup. It reads the file if one exists; if not, it builds the built-in defaults and writes
 * them; if the file cannot be read as a prize list, it falls back to the defaults. GetByCode,
 * GetByName and AddOrReplace work only on the in-memory list, so their changes reach disk only
 * through a later Save.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
 
namespace LORVINEX
{
	[System.Serializable]
	public class InfoPrize
	{
		public string code; 
		public string name; // short description
		public string icon;
 
		/// <summary>
		/// Plain record of one prize; its fields are public, and AddOrReplace edits them in place
		/// on the stored entry.
		/// </summary>
		public InfoPrize(string _code, string _name, string _icon)
		{
			code = _code;
			name = _name;
			icon = _icon;
		}
	}

	/// <summary>
	/// Hold various information about data, mainly to load and save data
	/// </summary>
	[System.Serializable]
	public static class DataPrize
	{
		private static List<InfoPrize> prizes = new List<InfoPrize>(); 

		/// <summary>
		/// Accepts only the prize list, a single prize and a prize array during deserialization.
		/// Any other type name, or one that cannot be resolved, raises SerializationException,
		/// which Load catches to fall back to the defaults.
		/// </summary>
		private sealed class PrizeBinder : SerializationBinder
		{
			public override System.Type BindToType(string assemblyName, string typeName)
			{
				System.Type type = null;
				try
				{
					// A resolution failure is swallowed here and leaves type null, which then
					// fails the check below and reaches the throw.
					type = System.Type.GetType(typeName + ", " + assemblyName);
				}
				catch(System.Exception)
				{
				}

				if(type == typeof(List<InfoPrize>) || type == typeof(InfoPrize) || type == typeof(InfoPrize[]))
					return type;

				throw new SerializationException("Unexpected type in prizes file: " + typeName);
			}
		}
		
		public static string GetFilePath() 
		{ 
			return Path.Combine(Application.persistentDataPath, "prizes.dat"); 
		}
 
		public static void InitDefaults()
		{
			// Builds the folder Sprites/Rewards under the game data path and appends a separator,
			// so each icon path is that folder plus a file name, for example ending in
			// Sprites/Rewards/UI_MB_load.png.
			string path = Path.Combine(Application.dataPath, "Sprites");
			path = Path.Combine(path, "Rewards");
			path += Path.DirectorySeparatorChar;
			// Clearing first keeps repeated calls from duplicating entries.
			prizes.Clear();
			// All fourteen L codes share the same icon and differ only in code and name.
			prizes.Add(new InfoPrize("L10", "P10 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L20", "P20 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L30", "P30 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L40", "P40 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L50", "P50 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L60", "P60 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L70", "P70 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L80", "P80 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L90", "P90 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L100", "P100 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L200", "P200 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L300", "P300 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L400", "P400 Load", path + "UI_MB_load.png"));
			prizes.Add(new InfoPrize("L500", "P500 Load", path + "UI_MB_load.png"));
			
			prizes.Add(new InfoPrize("ipad", "an iPad Mini 1 Wifi 16 GB", path + "UI_MB_ipad.png"));
			prizes.Add(new InfoPrize("ipadretina", "an iPad Mini Retina Wifi 16 GB", path + "UI_MB_ipadretina.png"));
			prizes.Add(new InfoPrize("ipadair", "an iPad Air Wifi 16 GB", path + "UI_MB_ipadair.png"));
			
			prizes.Add(new InfoPrize("iphone6", "an iPhone 6 16 GB", path + "UI_MB_iphone6.png"));
			prizes.Add(new InfoPrize("iphone6plus", "an iPhone 6 Plus 16 GB", path + "UI_MB_iphone6plus.png"));
			
			prizes.Add(new InfoPrize("sg5", "a Samsung Galaxy S5", path + "UI_MB_sg5.png"));
			prizes.Add(new InfoPrize("sgn4", "a Samsung Galaxy Note 4", path + "UI_MB_sgn4.png"));
			
			prizes.Add(new InfoPrize("sxz3", "a Sony Xperia Z3", path + "UI_MB_sxz3.png"));	
			
			prizes.Add(new InfoPrize("htc", "an HTC One M8", path + "UI_MB_htc.png"));
			prizes.Add(new InfoPrize("lgg3", "an LG G3", path + "UI_MB_lgg3.png"));

			prizes.Add(new InfoPrize("n6", "a Nexus 6", path + "UI_MB_n6.png"));			
			prizes.Add(new InfoPrize("n9", "a Nexus 9", path + "UI_MB_n9.png"));	
		}
 
 		public static void Load()
		{
			// Cleared before branching so that a failed read cannot leave stale entries mixed with
			// the defaults.
			prizes.Clear();
			
			if(false == File.Exists(GetFilePath()))
			{
				// Defaults are written to disk at once only when the file is missing; after a read
				// failure they stay in memory until the next Save.
				InitDefaults();
				Save();
			}
			else
			{
				FileStream file = new FileStream(GetFilePath(), FileMode.Open); 
				try 
				{ 
					BinaryFormatter binaryFormatter = new BinaryFormatter(); 
					binaryFormatter.Binder = new PrizeBinder();
					// On success the list is replaced with the file's contents, not merged.
					// Exceptions other than SerializationException are not caught here, so they
					// leave Load with the list empty, although finally still closes the file.
					prizes = (List<InfoPrize>)binaryFormatter.Deserialize(file); 
				}
				catch (SerializationException ex) 
				{ 
					Util.LogWarning("Failed to deserialize prizes. Reason: " + ex.Message); 
					InitDefaults();
				} 
				finally 
				{ 
					file.Close(); 
				} 
			}
		}
 
		public static void Save()
		{
			Util.Log("DataPrize::Save()");
			Util.Log("Saving to: " + GetFilePath());
			
			FileStream dataFile = null;
			
			// Open the file (or create it if it doesn't exist) 
			try 
			{ 
				// FileMode.Create truncates an existing file, so a save always rewrites the whole
				// list.
				dataFile = new FileStream(GetFilePath(), FileMode.Create); 
			} 
			catch(System.Exception ex)
			{
				Util.LogWarning("Failed to serialize prizes. Reason: " + ex.Message);
				// If the file cannot be opened, nothing is written and the previous file is left
				// as it was.
				return;
			}
			
			try 
			{ 
				BinaryFormatter binaryFormatter = new BinaryFormatter(); 
				binaryFormatter.Serialize(dataFile, prizes); 
			} 
			catch(System.Exception ex) 
			{ 
				// Serialization errors are logged and not rethrown, so callers cannot tell a
				// failed save from a successful one.
				Util.LogWarning("Failed to serialize prizes. Reason: " + ex.Message);
			} 
			
			if(dataFile != null)
			{
				dataFile.Close();
			}
		}
 
		public static InfoPrize GetByCode(string code)
		{
			foreach(InfoPrize entry in prizes)
			{
				// Linear search: the first entry whose code compares equal is returned, and null
				// is returned when none does.
				if(Util.StringCompare(entry.code, code, false) == 0)
				{
					return entry;
				}
			}		
			return null;
		}
		
		public static InfoPrize GetByName(string name)
		{
			foreach(InfoPrize entry in prizes)
			{
				// Same first-match search as GetByCode, applied to the display name.
				if(Util.StringCompare(entry.name, name, false) == 0)
				{
					return entry;
				}
			}		
			return null;
		}
		
		public static void AddOrReplace(InfoPrize info)
		{
			// A null prize is ignored silently.
			if(info == null)
			{
				return;
			}
			
			InfoPrize res = GetByCode(info.code);
			if(res != null)
			{
				// An existing entry is updated in place, so any reference already returned by
				// GetByCode sees the new name.
				res.code = info.code;
				res.name = info.name;
				// A null or empty icon keeps the stored one, so a caller can change the name
				// alone.
				if( !string.IsNullOrEmpty(info.icon) )
					res.icon = info.icon;
			}
			else
			{
				// Prizes with new codes are appended to the end of the list.
				prizes.Add(info);
			}
		}
	}
}
