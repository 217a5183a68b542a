// Stand-in for the XDCAM deck's FTP server: starts it from the command line.
// XDCAMFtpServer.exe <port> <disc folder>
using System;
using System.Threading;

namespace XDCAMFtpServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: XDCAMFtpServer.exe <port> <disc folder>");
                Environment.Exit(2);
            }
            using (DiscFtpServer server = new DiscFtpServer(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine("XDCAM FTP stand-in serving " + server.DiscFolder + " on ftp://127.0.0.1:" + args[0] + "/ (Ctrl+C ends)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
