// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): typed key/value settings kept in memory and written to
// PlayerPrefs.json in Application.persistentDataPath on Save. The file is read on first use after a start or a Reset.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(FilePath)))
							s_Values[p.Key] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
								: p.Value.Type == JTokenType.Float ? (object)p.Value.Value<float>() : p.Value.Value<string>();
				}
				return s_Values;
			}
		}

		internal static void Drop() { s_Values = null; }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save()
		{
			// Writes a JSON file under persistentDataPath, while Unity keeps PlayerPrefs in a
			// platform store such as the Windows registry.
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}
}
