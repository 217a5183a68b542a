// Stand-in for the stock-media web service: starts it from the command line.
// StockMediaServer.exe [http://127.0.0.1:5190/] [catalog.json]
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace StockMediaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:5190/";
            // With no catalog file, every search finds nothing, unlike the real service's stock.
            StockCatalog catalog = args.Length > 1 ? JsonConvert.DeserializeObject<StockCatalog>(File.ReadAllText(args[1])) : new StockCatalog();
            using (StockMediaService service = new StockMediaService(address, catalog))
            {
                service.Start();
                Console.WriteLine("Stock-media stand-in listening on " + address + " (Ctrl+C ends)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
