using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// The build's channel and what depends on it, read from InfoConfig: channel, ids, web URLs
	/// and copyright numbers; and the parsing of web view URLs. Exposed to Lua as a static table.
	/// </summary>
	public static class ChannelSortUtil
	{
		private static ConfigData InfoConfig
		{
			get { return HelperConfig.Load("InfoConfig"); }
		}

		/// <summary>InfoConfig "channel", by name (official when missing or unknown).</summary>
		public static EM_Channel Channel
		{
			get
			{
				EM_Channel channel;
				string name = InfoConfig.GetString("channel");
				if (Enum.TryParse(name, true, out channel) && Enum.IsDefined(typeof(EM_Channel), channel))
				{
					return channel;
				}
				return EM_Channel.official;
			}
		}

		/// <summary>The channel's number on the servers (InfoConfig "channel_id").</summary>
		public static int ChannelId
		{
			get { return InfoConfig.GetInt("channel_id"); }
		}

		/// <summary>The channel's name, e.g. "xiaomi".</summary>
		public static string ChannelName
		{
			get { return Channel.ToString(); }
		}

		/// <summary>The login SDK of the build (InfoConfig "sdk_name").</summary>
		public static string SDKName
		{
			get { return InfoConfig.GetString("sdk_name"); }
		}

		public static string BundleId
		{
			get { return Application.identifier; }
		}

		/// <summary>True for every store channel other than the official one.</summary>
		public static bool IsThirdChannel
		{
			get { return Channel != EM_Channel.official; }
		}

		public static string WebSendMacUrl
		{
			get { return InfoConfig.GetString("web_send_mac_url"); }
		}

		public static string WebOppoPayCBUrl
		{
			get { return InfoConfig.GetString("web_oppo_pay_cb_url"); }
		}

		public static string WebOppoPayCBSandboxUrl
		{
			get { return InfoConfig.GetString("web_oppo_pay_cb_sandbox_url"); }
		}

		/// <summary>The account system of the channel; the official one for the official channel.</summary>
		public static EM_LoginChannel GetLoginChannel()
		{
			switch (Channel)
			{
				case EM_Channel.xiaomi:
					return EM_LoginChannel.Xiaomi;
				case EM_Channel.huawei:
					return EM_LoginChannel.Huawei;
				case EM_Channel.oppo:
					return EM_LoginChannel.Oppo;
				case EM_Channel.vivo:
					return EM_LoginChannel.Vivo;
				default:
					return EM_LoginChannel.Official;
			}
		}

		/// <summary>
		/// The query of url as name/value pairs, unescaped ("+" is a space); "a?x=1&amp;y" gives
		/// x = "1" and y = "". A name given twice keeps both values.
		/// </summary>
		public static NameValueCollection ParseWebUrl(string url)
		{
			NameValueCollection result = new NameValueCollection();
			if (string.IsNullOrEmpty(url))
			{
				return result;
			}
			int start = url.IndexOf('?');
			if (start < 0)
			{
				return result;
			}
			string query = url.Substring(start + 1);
			int hash = query.IndexOf('#');
			if (hash >= 0)
			{
				query = query.Substring(0, hash);
			}
			foreach (string pair in query.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				result.Add(Unescape(name), Unescape(value));
			}
			return result;
		}

		/// <summary>
		/// Splits url into scheme, path and arguments: "app://pay/result?id=3" gives "app",
		/// "pay/result" and {id: "3"}. Without "://" the scheme is "" and the path starts at the
		/// beginning. A name given twice keeps its last value.
		/// </summary>
		public static UniWebUrlParseMsg ParseWebUrlToUniMsg(string url)
		{
			UniWebUrlParseMsg msg = new UniWebUrlParseMsg
			{
				Scheme = "",
				Path = "",
				Args = new Dictionary<string, string>()
			};
			if (string.IsNullOrEmpty(url))
			{
				return msg;
			}
			string rest = url;
			int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
			if (schemeEnd >= 0)
			{
				msg.Scheme = rest.Substring(0, schemeEnd);
				rest = rest.Substring(schemeEnd + 3);
			}
			int pathEnd = rest.IndexOfAny(new[] { '?', '#' });
			msg.Path = Unescape(pathEnd < 0 ? rest : rest.Substring(0, pathEnd)).TrimEnd('/');
			NameValueCollection args = ParseWebUrl(url);
			foreach (string name in args.AllKeys)
			{
				string[] values = args.GetValues(name);
				msg.Args[name ?? ""] = values == null || values.Length == 0 ? "" : values[values.Length - 1];
			}
			return msg;
		}

		/// <summary>
		/// The copyright (registration) number of a game module (InfoConfig "copyright_numbers"),
		/// "" for a module it does not list.
		/// </summary>
		public static string GetGameCopyRightNumber(string modulesName)
		{
			if (string.IsNullOrEmpty(modulesName))
			{
				return "";
			}
			return InfoConfig.GetString("copyright_numbers['" + modulesName.Replace("'", "\\'") + "']");
		}

		/// <summary>Opens WeChat through its URL scheme.</summary>
		public static bool OpenWeChat()
		{
			Application.OpenURL("weixin://");
			return true;
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}
	}
}
