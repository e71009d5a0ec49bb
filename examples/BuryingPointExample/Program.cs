// Starts the collector stand-in on loopback, connects BuryingPoint's SocketManager to it,
// reports the launch record and one event record, prints what the collector decoded, and closes.
using System;
using System.Threading;
using BuryingPoint;
using BuryingPoint.JsonMsg;
using BuryingPoint.Network;
using Stubs.Collector;

class Program
{
    static int Main()
    {
        using (CollectorServer collector = new CollectorServer())
        {
            collector.Start();
            // The launch record is set before Connect, and no Send comes before the first wait, so
            // Connect is expected to report it by itself.
            Common.LaunchInfoBRMsg = new BuryingPointReq("launch", "00-11-22-33-44-55", 1, "Pixel 3", "Android 10", 0, "127.0.0.1", "1.0.0", "{\"first\":1}");
            SocketManager.Instance.Connect("127.0.0.1", collector.Port);
            if (!WaitFor(() => collector.Records.Count >= 1))
            {
                Console.WriteLine("no launch record arrived");
                return 1;
            }
            SocketManager.Instance.Send(new BuryingPointReq("button_click", "00-11-22-33-44-55", 1, "Pixel 3", "Android 10", 42, "127.0.0.1", "1.0.0", "{\"button\":\"start\"}"), 6, 18);
            // The result is ignored here; the count check on return decides the outcome.
            WaitFor(() => collector.Records.Count >= 2);
            Console.WriteLine("the collector decoded {0} records:", collector.Records.Count);
            foreach (CollectorRecord record in collector.Records)
            {
                Console.WriteLine("  " + record);
            }
            SocketManager.Instance.Close();
            // Gives Close time to take effect before IsConnected is read.
            Thread.Sleep(200);
            Console.WriteLine("closed; connected = {0}", SocketManager.Instance.IsConnected);
            bool sent = SocketManager.Instance.Send(new BuryingPointReq("after_close", "", 0, "", "", 0, "", "", ""), 6, 18);
            // The exit code does not depend on this result.
            Console.WriteLine("send after close: {0}", sent ? "sent" : "refused");
            // Exits 0 only with exactly two records, so a record from the after-close Send fails
            // the run.
            return collector.Records.Count == 2 ? 0 : 1;
        }
    }

    /// <summary>
    /// Polls up to 100 times, 50 ms apart (about 5 s), then checks once more and returns whether
    /// the condition held.
    /// </summary>
    static bool WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); ++i)
        {
            Thread.Sleep(50);
        }
        return done();
    }
}
