namespace ETModel
{
	/// <summary>
	/// The app's version record: the remote Version.json, and the local copy kept encoded in
	/// persistentDataPath/Version.json.
	/// </summary>
	public class VersionInfo
	{
		/// <summary>Version name, as Application.version.</summary>
		public string Version;

		/// <summary>Version code of the app package (InfoConfig "version_code" on the local side).</summary>
		public int AppVersion;

		public bool ForceUpdate;

		/// <summary>Installed version codes below this one must update the app.</summary>
		public int MinCapableVersion;

		/// <summary>Text shown in the update dialog; "\n" may be written as a literal backslash-n.</summary>
		public string UpdateAppLog;

		/// <summary>Size of the app package in bytes.</summary>
		public long AppSize;

		/// <summary>Where the app package is downloaded from (the store page on iOS).</summary>
		public string Url;

		public ResConfig ResConfig;
	}
}
