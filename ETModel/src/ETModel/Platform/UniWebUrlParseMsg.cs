using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// A web view URL taken apart: "app://pay/result?id=3" has Scheme "app", Path "pay/result" and
	/// Args {id: "3"}.
	/// </summary>
	public struct UniWebUrlParseMsg
	{
		public string Scheme;
		public string Path;
		public Dictionary<string, string> Args;
	}
}
