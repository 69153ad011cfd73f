// Stand-in for the Lorvino web services: starts BackendServer on 127.0.0.1 at the port given on the command line (default 5080).
using System;
using System.Globalization;
using System.Threading;

namespace Lorvino.Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5080;
            var stopped = new ManualResetEvent(false);
            using (var server = new BackendServer(port))
            {
                server.Start();
                Console.WriteLine($"Lorvino backend stand-in listening on {server.BaseUrl} (Ctrl+C stops it)");
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                stopped.WaitOne();
            }

            return 0;
        }
    }
}
