namespace ETModel
{
	/// <summary>
	/// Paths of downloaded game files.
	/// </summary>
	public static class PathManager
	{
		/// <summary>
		/// The package of a Lua game as BundleDownloaderComponent.CheckOneLuaGameAB downloads it:
		/// "&lt;engname&gt;.zip" in AppHotfixLuaGamePath(engName), the name lower-cased.
		/// </summary>
		public static string GetAssetBundlePathForGame(string engName)
		{
			return PathHelper.AppHotfixLuaGamePath(engName) + engName.ToLower() + ".zip";
		}
	}
}
