using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Eldeto.Util
{
	/// <summary>
	/// MD5 digests.
	/// </summary>
	public static class UtilMD5
	{
		/// <summary>The MD5 of the file at path as 32 lower-case hex digits.</summary>
		public static string FileMD5(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(stream);
				StringBuilder sb = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					sb.Append(b.ToString("x2"));
				}
				return sb.ToString();
			}
		}
	}
}
