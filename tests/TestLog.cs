using System;
using System.Collections.Generic;
using System.Threading;
using BuryingPoint;

// The Unity stand-in, the game's singletons and SocketManager are one per process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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

        public static bool WaitFor(Func<bool> done, int milliseconds = 5000)
        {
            for (int waited = 0; waited < milliseconds && !done(); waited += 50)
            {
                Thread.Sleep(50);
            }
            return done();
        }
    }
}
