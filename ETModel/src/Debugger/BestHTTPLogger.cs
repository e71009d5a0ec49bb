using BestHTTP.Logger;

namespace Debugger
{
	/// <summary>
	/// BestHTTP's logger as Init installs it, with the level Init sets.
	/// </summary>
	public class BestHTTPLogger : ILogger
	{
		public Loglevels Level { get; set; } = Loglevels.Error;
	}
}
