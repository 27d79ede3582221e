// Stand-in of the remote Evdetec server: a console host for StandInServer (see StandInServer.cs).
using System;
using System.Threading;

namespace Evdetec.Server
{
    /// <summary>
    /// Starts the stand-in server on 127.0.0.1 (port from the command line, 5443 by default) and
    /// runs it until Enter or Ctrl+C.
    /// </summary>
    public static class Program
    {
        public const int DefaultPort = 5443;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            if (args.Length > 0 && !Int32.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: EvdetecServer.exe [port]");
                return 1;
            }

            using (var server = new StandInServer(port))
            {
                server.Start();
                Console.WriteLine("Evdetec stand-in server listening on 127.0.0.1:{0} (TLS). Press Enter or Ctrl+C to stop.", server.Port);

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                                          {
                                              e.Cancel = true;
                                              stop.Set();
                                          };
                new Thread(() =>
                           {
                               // No console input (stdin at its end): only Ctrl+C stops it.
                               if (Console.ReadLine() != null)
                               {
                                   stop.Set();
                               }
                           }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
            return 0;
        }
    }
}
