using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BuryingPoint;

// The Unity stand-in, the game's singletons and SocketManager are one per process. Destroying
// Init closes SocketManager for good, so the socket collection runs before the others.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("Tests.SocketFirst", "Tests")]

namespace Tests
{
    /// <summary>Keeps what BuryingPoint logs so that tests can read it.</summary>
    public sealed class TestLog : ILogger
    {
        private readonly List<string> lines = new List<string>();

        public List<string> Lines
        {
            get { lock (lines) { return new List<string>(lines); } }
        }

        public void Verbose(string content, params object[] args) { Add(content, args); }
        public void Info(string content, params object[] args) { Add(content, args); }
        public void Warning(string content, params object[] args) { Add(content, args); }
        public void Error(string content, params object[] args) { Add(content, args); }
        public void Exception(string content, Exception exp, params object[] args) { Add(content + " " + exp.Message, args); }

        private void Add(string content, object[] args)
        {
            string line = args == null || args.Length == 0 ? content : string.Format(content, args);
            lock (lines)
            {
                lines.Add(line);
            }
        }

        /// <summary>Runs an example program of the test output under mono and gives what it printed.</summary>
        public static string RunExample(string exe, out int exitCode)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", exe)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (Process example = Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                exitCode = example.ExitCode;
                return output;
            }
        }

        /// <summary>The game set up as Init.Start sets it up, with the scene's panel root.</summary>
        public static void StartGame(UnityHost.Host host)
        {
            object scene = global::ETModel.Game.Scene;
            global::ETModel.Game.Close();
            global::ETModel.Game.EventSystem.Add(global::ETModel.DLLType.Model, typeof(global::ETModel.Init).Assembly);
            global::ETModel.Game.Scene.AddComponent<global::ETModel.UIComponent>();
            global::ETModel.Game.Scene.AddComponent<global::ETModel.ResourcesComponent>();
            host.MakeScene();
        }

        public static bool WaitFor(Func<bool> done, int milliseconds = 5000)
        {
            for (int waited = 0; waited < milliseconds && !done(); waited += 50)
            {
                Thread.Sleep(50);
            }
            return done();
        }
    }

    public sealed class SocketFirst : Xunit.ITestCollectionOrderer
    {
        public IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName == "socket" ? 0 : 1);
        }
    }
}
