/*
 * Static helpers shared by the networking code: endpoint and IP text parsing, bit tests,
 * bounds-checked array copies, conversion between strings and UTF-8 or code page 54936 byte
 * buffers, MD5 hex digests, and debug text for arrays and dictionaries. Byte sizes come from
 * sizeOf and SizeOfStruct, which read a _SIZE constant from Packer subclasses. StructToBytes and
 * BytesToStruct use these sizes together with Packer.Pack and Packer.CreateObject. Each decoding
 * helper passes its result through RemoveCharsUnused, so the text ends at the first NUL character.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;

namespace BuryingPoint
{
    class Utils
    {
        public static string GetIpFromREP(string ipport, int port = 7274)
        {
            string regExp = String.Format(@"^\[?([^]]*)]?:{0}$", port);
            Match m = Regex.Match(ipport, regExp);
            if (m.Success) {
                return m.Groups[1].Value;
            }
            return "";
        }
        //是否IPv6地址：统计分隔符的个数判断
        public static bool IsIPv6(string ip)
        {
            // Counts colons: an IPv4 address with a port has one, so only text with two or more
            // counts as IPv6.
            return Regex.Matches(ip, @":").Count > 1;
        }

        /// <summary>
        /// 比较一个形参intval的第index位是否为1
        /// </summary>
        /// <param name="intval"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool BitIs1(int intval, int index)
        {
            // Indexes outside 0..31 give false, so BitIs0 returns true for them.
            if (index < 0 || index >= 32)
            {
                return false;
            }

            // At index 31 the mask is int.MinValue, so the sign bit of a negative value tests as
            // 1.
            if ((intval & (1 << index)) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 比较一个形参intval的第index位是否为0
        /// </summary>
        /// <param name="intval"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool BitIs0(int intval, int index)
        {
            return !(BitIs1(intval, index));
        }

        /// <summary>
        /// 返回一个整形数的32位二进制字符串
        /// </summary>
        /// <param name="intval"></param>
        /// <returns></returns>
        public static string IntToBitString(int intval)
        {
            StringBuilder sb = new StringBuilder();

            // The hex form comes first, then the bits from bit 31 down to bit 0. For example, 5
            // gives "00000005(" followed by 29 zeros, then "101)".
            sb.AppendFormat("{0:X8}(", intval);

            int i = 32;

            while (i-- > 0)
            {
                sb.AppendFormat("{0}", (intval >> i) & 1);
            }
            sb.AppendFormat(")");

            return sb.ToString();
        }


        public static void ArrayCopy(System.Array sourceArray, System.Array destinationArray, int length)
        {
            // The length is clamped to 0 at the low end and to the shorter of the two arrays at
            // the high end, so the five-argument copy always accepts it.
            length = Math.Max(0, Math.Min(length, Math.Min(sourceArray.Length, destinationArray.Length)));
            ArrayCopy(sourceArray, 0, destinationArray, 0, length);
        }

        public static void ArrayCopy(System.Array sourceArray, System.Array destinationArray)
        {
            int length = Math.Min(sourceArray.Length, destinationArray.Length);
            ArrayCopy(sourceArray, 0, destinationArray, 0, length);
        }

        public static byte[] CreateByteArray(string src, bool lenFirst)
        {
            // srcUtf8 already ends with a 0 byte, so the prefix counts the terminator: "ab"
            // becomes [3, 'a', 'b', 0].
            byte[] srcUtf8 = Utf8StringToUtf8Bytes(src);

            byte[] data = null;
            int postion = 0;
            if (lenFirst)
            {
                data = new byte[srcUtf8.Length + 1];
                // The length is stored in one byte, so only its low 8 bits are kept.
                data[0] = (byte)srcUtf8.Length;
                postion = 1;
            }
            else
            {
                data = new byte[srcUtf8.Length];
            }

            ArrayCopy(srcUtf8, 0, data, postion, srcUtf8.Length);

            return data;
        }

        public static void ArrayCopy(string source, System.Array destinationArray)
        {
            // The terminating 0 is copied only if the destination has room for it.
            ArrayCopy(Utf8StringToUtf8Bytes(source), destinationArray);
        }

        public static int GetInt(byte[] data, ref int offset)
        {
            // Reads a little-endian int and moves offset forward by 4. For example, bytes 01 02 00
            // 00 give 513.
            return (data[offset++]) + (data[offset++] << 8) + (data[offset++] << 16) + (data[offset++] << 24);
        }

        // whithout offset
        public static int GetInt(byte[] data, int offset)
        {
            // offset is a copy here, so the caller's index does not move.
            return (data[offset++]) + (data[offset++] << 8) + (data[offset++] << 16) + (data[offset++] << 24);
        }

        public static void ArrayCopy(System.Array sourceArray, int sourceIndex, System.Array destinationArray, int destinationIndex, int length)
        {
            // A range that would run past the end of either array copies nothing and throws
            // nothing.
            if (sourceIndex + length > sourceArray.Length)
            {
                return;
            }
            if (destinationIndex + length > destinationArray.Length)
            {
                return;
            }

            Array.Copy(sourceArray, sourceIndex, destinationArray, destinationIndex, length);
        }


        /// <summary>
        ///  把 UTF-8 string 转换为 gbk 编码的byte[]。最大长度lenMax，如果text长度不够，则数组添0；如果超过最大长度，则截取。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lenMax"></param>
        /// <returns></returns>
        public static byte[] Utf8StringToGBKBytes(string text, int lenMax = 0)
        {
            // Anything from the first NUL onward is dropped before encoding.
            text = RemoveCharsUnused(text);

            byte[] retData = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("utf-8"),
                            System.Text.Encoding.GetEncoding(54936),
                            System.Text.Encoding.UTF8.GetBytes(text));

            // With lenMax 0 the result is exactly the encoded length. Otherwise it is a fixed-size
            // buffer: "abc" with lenMax 8 gives 3 bytes followed by 5 zeros. The cut counts bytes,
            // so it can fall inside a multi-byte character.
            byte[] retBytes = new byte[lenMax == 0 ? retData.Length : lenMax];

            int len = retData.Length < retBytes.Length ? retData.Length : retBytes.Length;

            System.Array.Copy(retData, retBytes, len);
            return retBytes;
        }

        public static byte[] Utf8StringToGBKBytes(string text, byte[] result)
        {
            text = RemoveCharsUnused(text);

            byte[] retData = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("utf-8"),
                System.Text.Encoding.GetEncoding(54936), System.Text.Encoding.UTF8.GetBytes(text));

            // The result is written into the caller's buffer. Bytes past the encoded length keep
            // their old contents, and the same array is returned.
            int len = retData.Length < result.Length ? retData.Length : result.Length;
            System.Array.Copy(retData, result, len);

            return result;
        }

        /// <summary>
        ///  把 UTF-8 string 转换为 gbk 编码的byte[]。最大长度maxLength，如果超过最大长度，则截取。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxLength"></param>
        /// <param name="reallen"></param>
        /// <returns></returns>
        public static byte[] Utf8StringToGBKBytes(string text, int maxLength, out int reallen)
        {
            text = RemoveCharsUnused(text);

            byte[] retData = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("utf-8"),
                System.Text.Encoding.GetEncoding(54936), System.Text.Encoding.UTF8.GetBytes(text));

            // When the text fits, the encoded array itself is returned and its length equals
            // reallen. Otherwise a new array of exactly maxLength bytes is returned.
            if (retData.Length <= maxLength)
            {
                reallen = retData.Length;
                return retData;
            }
            else
            {
                byte[] retBytes = new byte[maxLength];
                reallen = maxLength;

                System.Array.Copy(retData, retBytes, retBytes.Length);

                return retBytes;
            }
        }
        public static byte[] Utf8StringToGBKBytes(string text, ushort maxLength, out ushort reallen)
        {
            text = RemoveCharsUnused(text);

            byte[] retData = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("utf-8"),
                System.Text.Encoding.GetEncoding(54936), System.Text.Encoding.UTF8.GetBytes(text));

            // Same as the int overload, but the length limit and reallen are ushort.
            if (retData.Length <= maxLength)
            {
                reallen = (ushort)retData.Length;
                return retData;
            }
            else
            {
                byte[] retBytes = new byte[maxLength];
                reallen = maxLength;

                System.Array.Copy(retData, retBytes, retBytes.Length);

                return retBytes;
            }
        }

        // C# String 属于 C# Type, 默认以 Unicode-16 (UTF-16) 编码方式并且使用 0为结尾. 反之, C风格的string, 则"\0"结尾。
        public static byte[] Utf8StringToUtf8Bytes(string text)
        {
            // Null and empty text both give a single 0 byte, so the result always has at least one
            // byte and its last byte is 0.
            byte[] textUtf8 = new byte[0];
            if (!string.IsNullOrEmpty(text)) {
                textUtf8 = Encoding.UTF8.GetBytes(text);
            }
            byte[] utf8 = new byte[textUtf8.Length + 1]; // UTF-8 array with '\0'
            ArrayCopy(textUtf8, utf8);
            utf8[utf8.Length - 1] = 0; // Set the '\0'

            return utf8;
        }

        /// <summary>
        /// 把 UTF-8 Chars 转换为 UTF-8 string
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Utf8_BytesToString(byte[] data)
        {
            int len = data.Length;
            if (len <= 0)
            {
                return "";
            }
            // The caller's array is never modified. A 0 byte is added to a copy only when the last
            // byte is not already 0.
            byte[] copy = data;
            if (data[len - 1] != 0)
            {
                copy = new byte[len + 1];
                ArrayCopy(data, copy);
                copy[len] = 0;
            }
            return RemoveCharsUnused(Encoding.UTF8.GetString(copy));
        }

        public static string Utf8BytesToUtf8String(byte[] data)
        {
            if (data.Length == 0)
                return "";
            // This overwrites the caller's last byte with 0, so that byte never reaches the text:
            // the three bytes "abc" decode as "ab".
            data[data.Length - 1] = 0;
            return RemoveCharsUnused(System.Text.Encoding.UTF8.GetString(data));
        }

        public static string EncodedBytesToString(byte[] data, string codePageName = "utf-8") // "utf-8" || "gb2312"
        {
            if (data == null || data.Length == 0) {
                return "";
            }
            // Like Utf8BytesToUtf8String, this zeroes the caller's last byte. Null input is also
            // accepted here and gives "".
            data[data.Length - 1] = 0;
            return RemoveCharsUnused(Encoding.GetEncoding(codePageName).GetString(data));
        }

        public static string Utf8BytesToUtf8String(byte[] data, int index, int count)
        {
            // Only a zero-length array is checked; index and count are passed on to GetString as
            // given.
            if (data.Length == 0)
                return "";
            return RemoveCharsUnused(System.Text.Encoding.UTF8.GetString(data, index, count));
        }

        /// <summary>
        /// 除去编码值为0的干扰字符
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveCharsUnused(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            // The text is cut at the first NUL, so "ab\0cd" gives "ab". Null also gives "".
            int postion = text.IndexOf('\0');
            if (postion < 0)
            {
                return text;
            }
            return text.Remove(postion);
        }

        public static string GBKBytesToUtf8String(byte[] data)
        {
            if (data.Length == 0)
                return "";
            // The bytes are converted from code page 54936 to UTF-8 and then decoded.
            return RemoveCharsUnused(
                    System.Text.Encoding.UTF8.GetString(
                        System.Text.Encoding.Convert(
                            System.Text.Encoding.GetEncoding(54936),
                            System.Text.Encoding.GetEncoding("utf-8"), data)
                        )
                    );
        }

        public static string MD5Encrypt(string strText)
        {
            MD5 md5 = MD5.Create();
            byte[] result = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(strText));
            StringBuilder md5Str = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                // ToString("x") drops the leading zero of a byte, so PadLeft restores it. The
                // digest comes out as 32 lowercase hex characters.
                md5Str.Append(result[i].ToString("x").PadLeft(2, '0'));
            }
            return md5Str.ToString();
        }

        /// <summary>
        /// 把一个uint的ip转换为点分格式的ip（将一个uint的ip的4个字节都取出来，然后拼接成"xxx.xxx.xxx.xxx"的点分格式字符串）
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static string IpString(uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 0xff, (ip >> 16) & 0xff, (ip >> 8) & 0xff, ip & 0xff);
        }

        /// <summary>
        /// 把一个uint的ip转换为点分格式3位补齐的ip（将一个uint的ip的4个字节都取出来，然后拼接成"点分且每部分都按3个字符显示的格式字符串"）
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static string IpStringFormated(uint ip)
        {
            // Each part is right-aligned to width 3, so 0xC0A80001 gives "192.168.  0.  1".
            return string.Format("{0,3}.{1,3}.{2,3}.{3,3}", (ip >> 24) & 0xff, (ip >> 16) & 0xff, (ip >> 8) & 0xff, ip & 0xff);
        }

        /// <summary>
        /// 把一个点分格式的ip字符串转换为int的ip（将一个点分格式的ip字符串分割为4部分，然后取出每部分对应的数字，最后组合为为一个uint整体，注意左移位数）
        /// </summary>
        /// <param name="strIp"></param>
        /// <returns></returns>
        public static uint StringToIp(string strIp)
        {
            string[] ip = strIp.Split('.');
            // Text with fewer than four dot-separated parts gives 0, and parts after the fourth
            // are ignored. uint.Parse throws on a part that is not a number.
            if (ip.Length < 4) return 0;
            return (uint.Parse(ip[0]) << 24) | (uint.Parse(ip[1]) << 16) | (uint.Parse(ip[2]) << 8) | uint.Parse(ip[3]);
        }

        public static bool AllOk(bool[] ary)
        { 
            // A null array counts as not OK, but an empty array returns true.
            if(null==ary)
            {
                return false; 
            }
            bool ret = true;
            for (int i = 0; i < ary.Length;++i )
            {
                ret = ret && ary[i];
            }
            return ret;
        }

        // Replace System.Runtime.InteropServices.Marshal.SizeOf
        internal static int sizeOf<T>()
        {
            Type tType = typeof(T);
            // Only value types in a System namespace are sized by name. All other types go to
            // SizeOfStruct, which gives _SIZE for Packer subclasses and 0 for everything else.
            if (tType.Namespace != null && tType.IsValueType && tType.Namespace.Contains("System"))
            { // value type and system-level type.
                switch (tType.Name)
                {
                    case "bool": case "Char": case "Byte": case "SByte": case "Boolean":    //1
                        // this is 1, but C# returns 4
                        return 1;
                    case "Int16": case "UInt16": //2
                        return 2;
                    case "Int32": case "UInt32": case "Single": //4
                        return 4;
                    case "Int64": case "UInt64": case "Double": //8
                        return 8;
                    default:
                        // Other system value types fall back to 1.
                        return 1;
                }
            }
            else
            {
                return SizeOfStruct(typeof(T));
            }
        }

        private static int sizeOf<T>(T obj)
        {
            return Utils.sizeOf<T>();
        }

        public static int SizeOfStruct(object obj)
        {
            // Type.EmptyTypes picks the parameterless generic sizeOf rather than the sizeOf(T obj)
            // overload.
            if (obj is ValueType)
            {
                // A boxed value is sized as its own type: sizeOf<T> made for obj.GetType().
                return (int)typeof(Utils).GetMethod("sizeOf", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static, null, Type.EmptyTypes, null)
                    .MakeGenericMethod(obj.GetType()).Invoke(null, null);
            }
            // Reference objects are sized by their runtime type, so a non-Packer object gives 0.
            return SizeOfStruct(obj.GetType());
        }

        /// <summary>
        /// <para> Return the size of classes of 'Packer' type.</para>
        /// <para> Return 0 if 'tp' is not Packer's subclass.</para>
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        public static int SizeOfStruct(Type tp)
        {
            int ret = 0;
            // Packer itself is not its own subclass, so it gives 0.
            if (tp.IsSubclassOf(typeof(BuryingPoint.Network.Packer)))
            {
                // The subclass must declare a public constant named _SIZE. Its raw value is read
                // from metadata and unboxed as int, so the constant must be an int.
                ret = (int)tp.GetField("_SIZE").GetRawConstantValue();
                if (ret > 1024)
                {
                    ret = 1024; //for safe.
                }
            }
            return ret;
        }

        public static int CalculateEnumSize(Type tType)
        {
            int ret = 0;
            // Only enums backed by byte, short or int get a size (1, 2 or 4). Any other backing
            // type, and any non-enum type, gives 0.
            if (tType.IsSubclassOf(typeof(System.Enum)))
            {
                string underlyingType = System.Enum.GetUnderlyingType(tType).ToString();
                switch (underlyingType)
                {
                    case "System.Byte":
                        ret = 1;
                        break;
                    case "System.Int16":
                        ret = 2;
                        break;
                    case "System.Int32":
                        ret = 4;
                        break;
                    default:
                        break;
                }
            }
            return ret;
        }

        public static int CalculateEnumSize<T>()
        {
            return CalculateEnumSize(typeof(T));
        }

        /// <summary>
        /// 将object中的所有字节转换成byte[]数组 
        /// 可以不按顺序，但结构体中的结构体、类不行
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] StructToBytes(object obj)
        {
            Type _Type = obj.GetType();
            // A bool becomes a single byte, 1 or 0.
            if (obj is bool)
            {
                return new byte[1] { Convert.ToByte(obj) };
            }
            if (_Type.IsSubclassOf(typeof(Enum)))
            {
                int size = CalculateEnumSize(_Type);
                byte[] bytes= new byte[size];

                // Converted so enums backed by byte, short or int all work.
                int value = Convert.ToInt32(obj);

                for (int i = 0; i < size; ++i)
                {
                    // The enum value is written little-endian in the enum's width: a short-backed
                    // value of 0x0102 gives [02, 01].
                    bytes[i] = (byte)(value >> (8 * i));
                }
                return bytes;
            }
            if (obj is BuryingPoint.Network.Packer)
            {
                // A Packer produces its own bytes through Pack. Any other type returns null.
                return ((BuryingPoint.Network.Packer)obj).Pack();
            }
            return null;
        }

        /// <summary>
        /// 将一个object的byte[]转换成object
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Object BytesToStruct(byte[] bytes, Type type, int offset = 0)
        {
            // This is a thin wrapper around Packer.CreateObject, so it has the same _SIZE and
            // 1024-byte limits.
            return BuryingPoint.Network.Packer.CreateObject(type, bytes, offset);
        }

        public static int BytesToStruct(byte[] bytes, ref object obj, int offset = 0)
        {
            // obj must be non-null, since only its type is used. It is replaced by a new instance.
            obj = BytesToStruct(bytes, obj.GetType(), offset);
            // Returns the type's _SIZE, not a count of bytes actually read.
            return SizeOfStruct(obj.GetType());
        }

        #region 将数组转成字符串

        public static string ToString<T>(T[][] ary, bool hex = false)
        {
            // Overload resolution sends jagged arrays to the T[][] form of AryToString.
            return AryToString<T>(ary, hex);
        }

        public static string ToString<T>(T[] ary, bool hex = false)
        {
            return AryToString<T>(ary, hex);
        }

        /// <summary>
        /// 将二维数组转成字符串，以便输出调试信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ary"></param>
        /// <param name="hex">数据是否以十六进制显示</param>
        /// <returns></returns>
        public static string AryToString<T>(T[][] ary, bool hex = false)
        {
            if (ary == null)
            {
                // This string never goes through string.Format, so the doubled braces appear as
                // written.
                return "{{null}}";
            }
            else
            {
                string ln = Environment.NewLine;
                int nx = ary.GetLength(0);
                int ny = 0;
                const string Format = "0x{0:X}";

                string format = hex ? Format : " {0} ";

                StringBuilder sb = new StringBuilder(string.Format("[{0}]{{", nx));

                for (int i = 0; i < nx; ++i)
                {
                    ny = ary[i].Length;
                    sb.AppendFormat("{0}  [{1}]{{", ln, ny);

                    for (int j = 0; j < ny; ++j)
                    {
                        // Each cell is padded with spaces, so the row {1, 2} prints as "  [2]{ 1 ;
                        // 2 },".
                        sb.AppendFormat(j == 0 ? format : "; " + format, ary[i][j]);
                    }
                    sb.Append(@"},");
                }

                sb.Append(ln + "}");

                return sb.ToString();
            }
        }

        public static string AryToString<T>(T[,] ary, bool hex = false)
        {
            if (ary == null)
            {
                return "{{null}}";
            }
            else
            {
                string ln = Environment.NewLine;
                int nx = ary.GetLength(0);
                int ny = ary.GetLength(1);
                const string Format = "0x{0:X}";
                string format = hex ? Format : "{0}";

                StringBuilder sb = new StringBuilder(string.Format("[{0},{1}]{{", nx, ny));

                for (int i = 0; i < nx; ++i)
                {
                    sb.Append(ln + "  {");

                    for (int j = 0; j < ny; ++j)
                    {
                        // Each row prints as "  { 1, 2 },", all inside a "[rows,cols]{" header.
                        sb.AppendFormat(j == 0 ? " " + format : ", " + format, ary[i, j]);
                    }
                    sb.Append(@" },");
                }

                sb.Append(ln + "}");

                return sb.ToString();
            }
        }

        public static string AryToString<T>(T[] ary, bool hex = false)
        {
            if (ary == null)
            {
                return "{{null}}";
            }
            else
            {
                string format = hex ? "0x{0:X}" : "{0}";
                string split = ", ";
                // Value types print as "[2]{1, 2 }". Reference types use a leading space and "; "
                // between items instead.
                if (!typeof(T).IsValueType)
                {
                    format = " {0}";
                    split = "; ";
                }

                StringBuilder sb = new StringBuilder(string.Format("[{0}]{{", ary.Length));

                for (int j = 0; j < ary.Length; ++j)
                {
                    sb.AppendFormat(j == 0 ? format : split + format, ary[j]);
                }
                sb.Append(" }");

                return sb.ToString();
            }
        }

        public static string DictToString<K, V>(Dictionary<K, V> dict, bool hex = false)
        {
            int len = dict.Count;
            StringBuilder sb = new StringBuilder(string.Format("[{0}]{1}", len, hex ? "0x" : ""));
            sb.Append("{");

            // In hex mode, keys and values use X2: the pair 1:10 prints as "01:0A".
            string format = hex ? "{0:X2}:{1:X2}, " : "{0}:{1}, ";
            foreach (KeyValuePair<K, V> pair in dict)
            {
                sb.Append(string.Format(format, pair.Key, pair.Value));
            }

            // Drops the trailing ", "; an empty dictionary has none.
            if (len > 0)
            {
                sb.Remove(sb.ToString().Length - 2, 2);
            }

            sb.Append("}");

            return sb.ToString();
        }

        public static string IntsToString(int[] ints)
        {
            if (ints == null)
            {
                return "{{null}}";
            }
            StringBuilder sb = new StringBuilder(Environment.NewLine + string.Format("[{0}]{{", ints.Length));
            for (int i = 0; i < ints.Length; ++i)
            {
                // Each int is printed as 4-digit hex followed by a space, and the whole text sits
                // between newlines: {255} gives "[1]{00FF }".
                sb.AppendFormat("{0:X4} ", ints[i]);
            }
            sb.Append("}" + Environment.NewLine);

            return sb.ToString();
        }

        public static string BytesToString(byte[] bytes)
        {
            if (bytes == null)
            {
                return "{{null}}";
            }
            StringBuilder sb = new StringBuilder(Environment.NewLine + string.Format("[{0}]{{", bytes.Length));
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Each byte is printed as 2-digit hex followed by a space, between newlines.
                sb.AppendFormat("{0:X2} ", bytes[i]);
            }
            sb.Append("}" + Environment.NewLine);

            return sb.ToString();
        }

        #endregion 将数组转成字符串

        /// <summary>
        /// 字符串长度越过ListRow，截取一段，后面用...表达
        /// </summary>
        /// <param name="src"></param>
        /// <param name="cnt"></param>
        /// <param name="addDot"></param>
        /// <returns></returns>
        public static string GetSubStringWithDot(string src, int cnt = 16, bool addDot = true)
        {
            // A string of up to cnt characters is kept whole. A longer one keeps cnt - 3
            // characters so that with the "..." the result is cnt long, e.g. 20 characters at
            // cnt 16 give 13 plus "...".
            if (src.Length <= cnt)
            {
                return src;
            }
            else
            {
                // With addDot false the cut is still made at cnt - 3, so the result is three
                // characters shorter than cnt.
                return src.Substring(0, cnt - 3) + (addDot ? "..." : "");
            }
        }
    }
}
