// 012: the remote TS muxer served the way its remoting host serves it and called the way a client calls it.
// A server application domain opens a TCP channel on 127.0.0.1, registers RemoteTSWapper as a client-activated
// type and shows the server's status events; the client creates the wrapper there, hands it its error, warning
// and connection-check delegates, and muxes each clip (an H.264 elementary stream) into an m2ts of its own.
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using MuxBase;
using MuxCommon;
using RemoteTS;
using TS_Wapper;

namespace Examples
{
    static class RemoteTSExample
    {
        public static bool Run(string folder, string clip1, string clip2)
        {
            AppDomain server = AppDomain.CreateDomain("RemoteTS server");
            // DoCallBack runs Serve inside the new domain and returns when Serve is done, so the
            // URL it stored with SetData can be read straight back.
            server.DoCallBack(Serve);
            string url = (string)server.GetData("url");
            Console.WriteLine("server at " + url);
            // The client domain needs a channel of its own so that the server can call back into
            // the Client object behind the three delegates.
            OpenChannel();

            Client client = new Client();
            ErrorDelegate onError = client.OnError;
            WarningDelegate onWarning = client.OnWarning;
            RemoteTSWapper.CanConnectionClose check = client.IsGone;
            // The UrlAttribute makes this a client-activated object created in the server domain
            // at url; the constructor receives the three delegates.
            RemoteTSWapper ts = (RemoteTSWapper)Activator.CreateInstance(typeof(RemoteTSWapper),
                new object[] { onError, onWarning, check }, new object[] { new UrlAttribute(url) });
            try
            {
                if (!ts.Initialize())
                {
                    Console.WriteLine("the server is busy with another client");
                    return false;
                }
                ts.SetExecPCNameAndPort(url, Environment.MachineName);
                string[] clips = { clip1, clip2 };
                for (int i = 0; i < clips.Length; i++)
                {
                    // Each clip gets its one-based index padded to five digits, so the second clip
                    // becomes 00002.m2ts, and its intermediate files go under imf\00002.m2ts in
                    // the folder.
                    string name = (i + 1).ToString("00000") + ".m2ts";
                    // Every clip runs the same sequence on the one wrapper: Clean, set the output
                    // with M2TS, add the stream with AddEs, attach it, then Create.
                    ts.Clean();
                    M2TSPram m2ts = new M2TSPram { TSPathName = Path.GetFullPath(Path.Combine(folder, name)), BaseIntermediateFileDir = Path.GetFullPath(Path.Combine(folder, "imf", name)) };
                    ts.M2TS(ref m2ts);
                    ts.AddEs(new AddEsPram { StreamType = StreamCodingType.SCT_MPEG4_VIDEO, VesFileName = Path.GetFullPath(clips[i]), Pid = 0x1011 });
                    AttachM2TSParam attach = new AttachM2TSParam { TSFileName = name };
                    ts.AttachM2ts(ref attach);
                    ts.Create();
                    StatusInfo info;
                    ProgressRetCode ret;
                    // Polls every 50 ms while the mux is still executing; any end code other than
                    // PRC_DONE returns false, so the clips after a failed one are not made.
                    while ((ret = ts.GetProgress(out info)) == ProgressRetCode.PRC_EXECUTE)
                        Thread.Sleep(50);
                    if (ret != ProgressRetCode.PRC_DONE)
                        return false;
                    // TSPathName is read from m2ts after it came back by ref from M2TS.
                    Console.WriteLine("{0} -> {1} ({2} bytes)", clips[i], m2ts.TSPathName, new FileInfo(m2ts.TSPathName).Length);
                }
                return true;
            }
            catch (MuxApplicationException e)
            {
                Console.WriteLine("error {0}: {1}", e.MuxErrorInfo.StatusNum, e.MuxErrorInfo.ResultTemplate1);
                return false;
            }
            finally
            {
                // The finally block also runs on the early returns; the wrapper is terminated
                // before its domain is unloaded, since unloading removes the domain the object
                // lives in.
                ts.Termination(5000);
                AppDomain.Unload(server);
            }
        }

        static IChannel OpenChannel()
        {
            Hashtable properties = new Hashtable { { "port", 0 }, { "bindTo", "127.0.0.1" }, { "name", "" } };
            TcpChannel channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(),
                new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            return channel;
        }

        /// <summary>The server's side, run in its own application domain.</summary>
        static void Serve()
        {
            TcpChannel channel = (TcpChannel)OpenChannel();
            RemotingConfiguration.RegisterActivatedServiceType(typeof(RemoteTSWapper));
            string last = null;
            // RtsEv is static and is subscribed in the server domain; a status line is printed
            // only when the status or clip name differs from the previous event.
            RemoteTSWapper.RtsEv += (sender, e) =>
            {
                string state = e.RSts + " " + e.clipName;
                if (state != last)
                    Console.WriteLine("server: {0} {1}", e.RSts, e.clipName);
                last = state;
            };
            // ChannelUris[0] carries the port the system actually assigned.
            AppDomain.CurrentDomain.SetData("url", ((ChannelDataStore)channel.ChannelData).ChannelUris[0]);
        }

        /// <summary>The client's side of the delegates the server calls back.</summary>
        class Client : MarshalByRefObject
        {
            /// <summary>
            /// These methods run in the client domain when the server invokes the delegates over
            /// the channel.
            /// </summary>
            public void OnError(StatusInfo error)
            {
                Console.WriteLine("error {0}: {1} {2}", error.StatusNum, error.ResultTemplate1, error.FileName);
            }

            public int OnWarning(StatusInfo warning)
            {
                Console.WriteLine("warning {0}: {1}", warning.StatusNum, warning.ResultTemplate1);
                return 0;
            }

            public bool IsGone()
            {
                // This client never reports itself gone.
                return false;
            }
        }
    }
}
