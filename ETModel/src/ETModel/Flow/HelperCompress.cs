using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace ETModel
{
	/// <summary>
	/// Unpacks the resource archives the update flow downloads.
	/// </summary>
	public static class HelperCompress
	{
		/// <summary>
		/// Extracts every entry of the zip file into outDir (created when missing), keeping the
		/// archive's folders and overwriting files of the same name. progress gets (entries done,
		/// entry count, entry name) after every n-th entry and after the last one (n below 1
		/// counts as 1); it runs on the calling thread. An entry that would land outside outDir
		/// stops the extraction. Returns false, after logging, when anything fails.
		/// </summary>
		public static bool GZipDecompress(string zipPath, string outDir, int n, Action<long, long, string> progress)
		{
			try
			{
				if (n < 1)
				{
					n = 1;
				}
				string root = Path.GetFullPath(outDir);
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					root += Path.DirectorySeparatorChar;
				}
				Directory.CreateDirectory(root);

				using (ZipFile zipFile = new ZipFile(zipPath))
				{
					long total = zipFile.Count;
					long current = 0;
					byte[] buffer = new byte[81920];
					foreach (ZipEntry entry in zipFile)
					{
						string target = Path.GetFullPath(Path.Combine(root, entry.Name));
						if (!target.StartsWith(root, StringComparison.Ordinal) && target + Path.DirectorySeparatorChar != root)
						{
							throw new IOException("Zip entry is outside of target directory: " + entry.Name);
						}

						if (entry.IsDirectory)
						{
							Directory.CreateDirectory(target);
						}
						else if (entry.IsFile)
						{
							Directory.CreateDirectory(Path.GetDirectoryName(target));
							using (Stream input = zipFile.GetInputStream(entry))
							using (FileStream output = File.Create(target))
							{
								StreamUtils.Copy(input, output, buffer);
							}
						}

						current++;
						if (progress != null && (current % n == 0 || current == total))
						{
							progress(current, total, entry.Name);
						}
					}
				}
				return true;
			}
			catch (Exception e)
			{
				Log.Exp("GZipDecompress (" + zipPath + " -> " + outDir + ") exp:", e);
				return false;
			}
		}
	}
}
