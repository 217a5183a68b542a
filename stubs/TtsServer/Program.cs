// Stand-in for the local text-to-speech service: serves TtsService on 127.0.0.1.
// TtsServer.exe [port] [token=catalogue.json]   (catalogue in protobuf JSON form)
using System;
using System.IO;
using System.Threading;
using Google.Protobuf;
using Grpc.Core;
using TTS;

namespace TtsServer
{
    public static class Program
    {
        /// <summary>
        /// Starts the service on 127.0.0.1 (port 0 = any free port) and returns the server.
        /// </summary>
        public static Server Start(TtsService service, int port)
        {
            var server = new Server
            {
                Services = { TextToSpeech.BindService(service) },
                Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
            };
            server.Start();
            return server;
        }

        public static void Main(string[] args)
        {
            var service = new TtsService();
            for (int i = 1; i < args.Length; i++)
            {
                int eq = args[i].IndexOf('=');
                service.Accounts[args[i].Substring(0, eq)] = JsonParser.Default.Parse<ElevenLabsCatalogResponse>(File.ReadAllText(args[i].Substring(eq + 1)));
            }
            Server server = Start(service, args.Length > 0 ? int.Parse(args[0]) : 50051);
            foreach (ServerPort p in server.Ports)
                Console.WriteLine("TTS stand-in listening on 127.0.0.1:" + p.BoundPort + " (Ctrl+C ends)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
