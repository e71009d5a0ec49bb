using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace ETModel
{
	/// <summary>
	/// JSON to and from objects, and the encoded JSON files the app keeps on disk (the local
	/// Version.json): the UTF-8 JSON XORed with a fixed key, written as base64.
	/// </summary>
	public static class HelperJson
	{
		private static readonly byte[] s_Key = Encoding.UTF8.GetBytes("ETModel.HelperJson");

		public static T ToObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		/// <summary>
		/// Writes obj to path encoded, creating its folder.
		/// </summary>
		public static void SaveEncyptJson<T>(T obj, string path)
		{
			byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
			Xor(data);
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			File.WriteAllText(path, Convert.ToBase64String(data));
		}

		/// <summary>
		/// Decodes text written by SaveEncyptJson (surrounding white space is ignored); null (the
		/// default of T) when it does not decode.
		/// </summary>
		public static T DecyptToObject<T>(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return default(T);
			}
			try
			{
				byte[] data = Convert.FromBase64String(text.Trim());
				Xor(data);
				return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
			}
			catch (FormatException)
			{
				return default(T);
			}
			catch (JsonException)
			{
				return default(T);
			}
		}

		private static void Xor(byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i] ^= s_Key[i % s_Key.Length];
			}
		}
	}
}
