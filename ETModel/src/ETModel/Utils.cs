/*
 * Static helpers that build message-key strings from message ids and format large counts with 万/亿
 * units. They also produce hex MD5 digests, cut strings at the first NUL and open URLs. The two
 * public-IP lookups get the IP, address and city code either from a web request or from a platform
 * cache. Both lookups first take the local IPv4 address from IPManager, set address to "未知" and
 * set city code to empty, so any failure returns the local address with those defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using Network;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using Web;

namespace ETModel
{
    public static class Utils
    {
        public static string id2str(byte idMain, byte idSub, byte jsonIdMain = 0, byte jsonIdSub = 0)
        {
            // Ids are written as two-digit uppercase hex and the JSON ids as decimal, so id2str(1,
            // 0x2A) gives "msg_0x01_0x2A_0_0".
            return string.Format("msg_0x{0:X2}_0x{1:X2}_{2}_{3}", idMain, idSub, jsonIdMain, jsonIdSub);
        }

        /// <summary>
        /// Only the first MessageAttribute is read, and a type without one is keyed by its full
        /// type name. The JSON ids stay 0, so the key equals id2str(idMain, idSub) for the same
        /// ids.
        /// </summary>
        public static string id2str<T>()
        {
            object[] tAttr = typeof(T).GetCustomAttributes(typeof(MessageAttribute), false);

            if (tAttr.Length == 0)
            {
                return typeof(T).ToString();
            }

            MessageAttribute messageAttr = tAttr[0] as MessageAttribute;
            if (null == messageAttr)
            {
                return typeof(T).ToString();
            }

            return id2str(messageAttr.IdMain, messageAttr.IdSub);
        }

        /// <summary>
        /// Works like id2str&lt;T&gt; but also puts the JSON sub-ids into the key, so JSON messages
        /// that share main and sub ids still get distinct keys.
        /// </summary>
        public static string jsonId2str<T>()
        {
            object[] tAttr = typeof(T).GetCustomAttributes(typeof(JsonMessageAttribute), false);

            if (tAttr.Length == 0)
            {
                return typeof(T).ToString();
            }

            JsonMessageAttribute messageAttr = tAttr[0] as JsonMessageAttribute;
            if (null == messageAttr)
            {
                return typeof(T).ToString();
            }

            return id2str(messageAttr.IdMain, messageAttr.IdSub, messageAttr.idMainJson, messageAttr.idSubJson);
        }

        public static void OpenURL(string url)
        {

            Application.OpenURL(url);
        }

        public static string NumToString(long num)
        {
            // Any value below 10000 is returned as plain digits, including negatives.
            if (num < 10000)
            {
                return num.ToString();
            }

            if (num < 100000000)
            {
                // Divides by 100, truncates to an int and divides by 100 again to keep two
                // decimals of 万, so 123456 gives 12.34万. The math is in double, so a count just
                // under 100,000,000 is not rounded up to 10000万.
                string str = ((int)(num / 100.0) / 100.0).ToString();
                // The cap keeps at most six characters: 99999999 gives 999999.99, truncated to
                // 999999, then 9999.99, which is cut to "9999.9万".
                if (str.Length > 6)
                {
                    str = str.Substring(0, 6);
                }
                return str + "万";
            }

            // Two decimals of 亿 by truncation: 123456789 / 1000000.0 is 123.45, truncated to 123,
            // then 1.23亿.
            return ((int)(num / 1000000.0) / 100.0).ToString() + "亿";
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string strText)
        {
            byte[] bytes;
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(strText));
            }
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // "x" gives a single digit for bytes below 16, so PadLeft keeps two chars per
                // byte, for 32 lowercase hex chars in all.
                builder.Append(bytes[i].ToString("x").PadLeft(2, '0'));
            }
            return builder.ToString();
        }

        public static string RemoveCharsUnused(string text)
        {
            // Everything from the first NUL onward is dropped, and text without a NUL is returned
            // unchanged.
            int index = text.IndexOf('\0');
            if (index < 0)
                return text;
            return text.Remove(index);
        }





        /// <summary>
        /// Maps the lookup response's cip, cname and cid fields.
        /// </summary>
        private class PublicIpInfo
        {
            [JsonProperty(PropertyName = "cip")]
            public string ip;
            [JsonProperty(PropertyName = "cname")]
            public string address;
            [JsonProperty(PropertyName = "cid")]
            public string cityCode;

            public override string ToString()
            {
                return "ip:" + ip + ",cityCode:" + cityCode + ",address:" + address;
            }


        }






        public static string GetPublicIpInfo(out string address, out string cityCode)
        {
            string ip = IPManager.GetIP(ADDRESSFAM.IPv4);
            address = "未知";
            cityCode = "";
            using (WebClientPro myWebClient = new WebClientPro(3000))
            {
                try
                {
                    myWebClient.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    byte[] myDataBuffer = myWebClient.DownloadData("http://pv.sohu.com/cityjson?ie=utf-8");
                    string strWebData = System.Text.Encoding.UTF8.GetString(myDataBuffer);
                    myWebClient.Dispose();
                    Log.Info(strWebData);

                    // The response wraps a JSON object in other text, and only the span from the
                    // first '{' to the first '}' is parsed. If either brace is missing, Substring
                    // throws and the catch returns the local IP.
                    int i = strWebData.IndexOf('{');
                    int j = strWebData.IndexOf('}');
                    PublicIpInfo p = HelperJson.ToObject<PublicIpInfo>(strWebData.Substring(i, j - i + 1));

                    // If the parse yields no IP, the first dotted-quad found in the raw text is
                    // used instead, and address and city code keep their defaults.
                    if (p == null || string.IsNullOrEmpty(p.ip))
                    {
                        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(strWebData, @"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}");
                        if (!string.IsNullOrEmpty(m.Value))
                        {
                            ip = m.Value;
                        }

                        return ip;
                    }

                    Log.Info(p.ToString());
                    ip = p.ip;
                    address = p.address;
                    cityCode = p.cityCode;

                }
                catch (Exception ex)
                {
                    Log.Exp("GetPublicIpInfo exp:", ex);
                }
            }

            return ip;
        }

        private class PublicIpInfoPCOnline
        {
            public string ip;
            public string pro;
            public string proCode;
            public string city;
            public string cityCode;
            public string region;
            public string regionCode;
            public string addr;
            public string regionNames;
            public string err;
        }


        /// <summary>
        /// Same contract as GetPublicIpInfo, but reads cached JSON from HelperPlatform instead of
        /// the network.
        /// </summary>
        public static string GetPublicIpInfoPCOnline(out string address, out string cityCode)
        {
            string ip = IPManager.GetIP(ADDRESSFAM.IPv4);
            address = "未知";
            cityCode = "";
            try
            {
                string result = HelperPlatform.GetIpCache().Trim();
                Log.Info("GetPublicIpInfoPCOnline = " + result);

                if (string.IsNullOrEmpty(result))
                {
                    return ip;
                }

                PublicIpInfoPCOnline p = HelperJson.ToObject<PublicIpInfoPCOnline>(result);
                if (p == null)
                {
                    return ip;
                }

                // Only ip is checked for emptiness. addr and cityCode are copied as parsed, so
                // they may come back null.
                if (!string.IsNullOrEmpty(p.ip))
                {
                    ip = p.ip;
                }
                address = p.addr;
                cityCode = p.cityCode;
            }
            catch (Exception ex)
            {
                Log.Exp("GetPublicIpInfoPCOnline exp:", ex);
            }

            return ip;
        }

    }
}
