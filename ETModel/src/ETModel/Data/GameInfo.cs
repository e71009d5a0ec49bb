namespace ETModel
{
	/// <summary>
	/// A Lua game package: its English name (also its folder and zip name), version, URL template and size.
	/// </summary>
	public class GameInfo
	{
		public string EngName;

		public int Version;

		public string Url;

		public long Size;
	}
}
