namespace ETModel
{
	/// <summary>
	/// The games' version record that VersionManager holds (VersionManager.GameInfo).
	/// </summary>
	public class GameFileVersionInfo
	{
	}
}
