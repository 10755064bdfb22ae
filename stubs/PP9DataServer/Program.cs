// Stands in for the PP9 data server program (the ProPricer 9 data center and data server, not in the repository):
// hosts the data center and the data server sessions on ServerName/ServerPort until it is stopped.
using System;
using System.Threading;

namespace PP9DataServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = DataServerSettings.Load();
            using (var host = DataServerHost.Open(settings))
            {
                Console.WriteLine("PP9 data server on {0}:{1}: {2}", settings.ServerName, settings.ServerPort, string.Join(", ", settings.DataServerNames));

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
