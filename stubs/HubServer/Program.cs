// Stand-in for the online asset hub: starts the hub web service stand-in from the command line.
// HubServer.exe [http://127.0.0.1:5180/] [data.json]
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace HubServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "http://127.0.0.1:5180/";
            var data = args.Length > 1 ? JsonConvert.DeserializeObject<HubData>(File.ReadAllText(args[1])) : new HubData();
            using (var service = new HubService(address, data))
            {
                service.Start();
                Console.WriteLine("Hub stand-in listening on " + address + " (Ctrl+C ends)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
