namespace ETModel
{
	/// <summary>
	/// One downloadable file: its name, MD5 and size, and where it comes from and goes to.
	/// </summary>
	public class FileVersionInfo
	{
		public string File;

		public string MD5;

		public long Size;

		public bool IsZip;

		/// <summary>A failed download of this file is skipped instead of stopping the update.</summary>
		public bool CanIgnore;

		public string Url;

		/// <summary>Folder the file is written to.</summary>
		public string ToPath;

		public override string ToString()
		{
			return string.Format("File: {0}, MD5: {1}, Size: {2}, IsZip: {3}, CanIgnore: {4}, Url: {5}, ToPath: {6}",
				File, MD5, Size, IsZip, CanIgnore, Url, ToPath);
		}
	}
}
