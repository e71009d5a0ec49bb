using System;
using System.Linq;
using Stubs.Collector;

namespace UnityHost
{
	/// <summary>
	/// Plays Unity's part for the client scripts: starts the CDN and collector stand-ins, adds
	/// Init to the scene, passes on the platform SDK's location message, runs frames until the
	/// downloaded Lua entry has run (or a timeout), quits, and prints what happened.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			using (Host host = new Host())
			{
				host.MakeScene();
				host.StartInit();
				// The platform SDK reports the device's location once Init has made PlatformHandle.
				Host.RunUntil(() => UnityEngine.GameObject.Find("PlatformHandle") != null, 5);
				UnityEngine.GameObject.Find("PlatformHandle")?.SendMessage("OnLocation", "{\"city\":\"local\"}");
				bool ran = Host.RunUntil(() => host.Collector.Records.Any(r => r.EventId == "lua_entry_run"), 30);
				UnityEngine.Player.Quit();
				Host.RunUntil(() => false, 0.5f);
				Console.WriteLine("files downloaded from the CDN:");
				foreach (string path in host.Cdn.Requests)
				{
					Console.WriteLine("  " + path);
				}
				Console.WriteLine("records at the collector:");
				foreach (CollectorRecord record in host.Collector.Records)
				{
					Console.WriteLine("  " + record);
				}
				Console.WriteLine(ran ? "the Lua entry ran" : "the Lua entry did not run");
				return ran ? 0 : 1;
			}
		}
	}
}
