using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Reads the JSON configs under Resources/Config: "String" (the texts shown to the player) and
	/// others by name, such as "InfoConfig". A file is parsed again whenever Resources gives a new
	/// asset for it, so a reloaded folder is seen.
	/// </summary>
	public static class HelperConfig
	{
		private const string ConfigFolder = "Config/";

		private static readonly object s_Lock = new object();
		private static readonly Dictionary<string, KeyValuePair<TextAsset, ConfigData>> s_Configs = new Dictionary<string, KeyValuePair<TextAsset, ConfigData>>();

		/// <summary>
		/// The String.json text of key, formatted with args when any are given ("{0}" takes the first).
		/// A missing key gives the key itself.
		/// </summary>
		public static string Get(string key, params object[] args)
		{
			string text = Load("String").GetString(key, null);
			if (text == null)
			{
				Log.Error("HelperConfig.Get: no text for key " + key);
				return key;
			}
			if (args == null || args.Length == 0)
			{
				return text;
			}
			return string.Format(text, args);
		}

		/// <summary>
		/// The config Resources/Config/name.json; a missing file gives an empty config.
		/// </summary>
		public static ConfigData Load(string name)
		{
			lock (s_Lock)
			{
				TextAsset asset = Resources.Load<TextAsset>(ConfigFolder + name);
				KeyValuePair<TextAsset, ConfigData> cached;
				if (s_Configs.TryGetValue(name, out cached) && ReferenceEquals(cached.Key, asset))
				{
					return cached.Value;
				}
				JObject root = null;
				if (asset != null)
				{
					try
					{
						root = JObject.Parse(asset.text);
					}
					catch (Newtonsoft.Json.JsonException e)
					{
						Log.Exp("HelperConfig.Load " + name + " exp:", e);
					}
				}
				else
				{
					Log.Error("HelperConfig.Load: no config " + ConfigFolder + name);
				}
				ConfigData config = new ConfigData(root ?? new JObject());
				s_Configs[name] = new KeyValuePair<TextAsset, ConfigData>(asset, config);
				return config;
			}
		}
	}

	/// <summary>
	/// One loaded JSON config. A key is a JSON path, so "a.b" reads b inside the object a.
	/// </summary>
	public class ConfigData
	{
		private readonly JObject m_Root;

		public ConfigData(JObject root)
		{
			m_Root = root;
		}

		/// <summary>The value at key, 0 when missing.</summary>
		public long GetLong(string key)
		{
			JToken token = Find(key);
			return token == null ? 0L : token.Value<long>();
		}

		/// <summary>The value at key, 0 when missing.</summary>
		public int GetInt(string key)
		{
			JToken token = Find(key);
			return token == null ? 0 : token.Value<int>();
		}

		/// <summary>The value at key as text, defaultValue when missing.</summary>
		public string GetString(string key, string defaultValue = "")
		{
			JToken token = Find(key);
			return token == null ? defaultValue : token.Value<string>();
		}

		private JToken Find(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			JToken token = m_Root[key];
			if (token == null)
			{
				try
				{
					token = m_Root.SelectToken(key, false);
				}
				catch (Newtonsoft.Json.JsonException)
				{
					token = null;
				}
			}
			if (token == null || token.Type == JTokenType.Null)
			{
				return null;
			}
			return token;
		}
	}
}
