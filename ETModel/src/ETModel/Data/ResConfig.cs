using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// A resource set as listed on the CDN (common/common.json, game/game.json): its files by name.
	/// </summary>
	public class ResConfig
	{
		public int Id;

		/// <summary>URL template of each file, with tokens such as {$PREFIX}, {$PATHNAME} and {$NAME}.</summary>
		public string Url;

		public int ResVersion;

		public Dictionary<string, FileVersionInfo> FileInfoDict = new Dictionary<string, FileVersionInfo>();
	}
}
