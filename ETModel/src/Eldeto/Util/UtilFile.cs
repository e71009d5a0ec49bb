using System.IO;

namespace Eldeto.Util
{
	/// <summary>
	/// File helpers.
	/// </summary>
	public static class UtilFile
	{
		/// <summary>
		/// Deletes every file in dir and its subfolders, keeping the folders; a missing dir is left alone.
		/// </summary>
		public static void DeleteAllFilesOfDirectory(string dir)
		{
			if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			{
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}
		}
	}
}
