// Stand-in for the XDCAM deck's FTP server: serves a folder as the disc on 127.0.0.1, with only the commands
// that the export's transfer uses (sign-in, PWD, CWD, TYPE, PASV, NLST, MKD, STOR, QUIT), any user and password.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace XDCAMFtpServer
{
    /// <summary>
    /// Any command not handled below, PORT included, gets 502, so NLST and STOR refuse with 550
    /// unless PASV came first; a standard FTP server would instead open the data connection to the
    /// client's own port.
    /// </summary>
    public class DiscFtpServer : IDisposable
    {
        private readonly TcpListener myListener;
        private readonly string myDisc;

        public DiscFtpServer(int port, string discFolder)
        {
            myDisc = Path.GetFullPath(discFolder);
            myListener = new TcpListener(IPAddress.Loopback, port);
        }

        public string DiscFolder
        {
            get { return myDisc; }
        }

        public void Start()
        {
            Directory.CreateDirectory(myDisc);
            myListener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            myListener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = myListener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>One control connection: a command a line, a reply a line.</summary>
        private void Serve(TcpClient client)
        {
            string cwd = "/";
            TcpListener passive = null;
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, new UTF8Encoding(false)))
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                try
                {
                    writer.WriteLine("220 XDCAM disc ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int space = line.IndexOf(' ');
                        string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                        string argument = space < 0 ? String.Empty : line.Substring(space + 1);
                        string local = LocalPath(cwd, argument);
                        switch (command)
                        {
                            case "USER": writer.WriteLine("331 Password please"); break;
                            case "PASS": writer.WriteLine("230 Signed in"); break;
                            // TYPE replies 200 whatever type is named, and STOR then copies the
                            // bytes as they arrive, so an ASCII-type upload keeps its line
                            // endings; a standard FTP server would convert them in that type.
                            case "TYPE": writer.WriteLine("200 Type set"); break;
                            case "PWD": writer.WriteLine("257 \"" + cwd + "\""); break;
                            case "CWD":
                                if (local != null && Directory.Exists(local))
                                {
                                    cwd = "/" + local.Substring(myDisc.Length).Replace(Path.DirectorySeparatorChar, '/').Trim('/');
                                    writer.WriteLine("250 Directory changed");
                                }
                                else
                                    writer.WriteLine("550 No such directory");
                                break;
                            case "MKD":
                                if (local == null || Directory.Exists(local) || File.Exists(local))
                                    writer.WriteLine("550 Cannot create " + argument);
                                else
                                {
                                    Directory.CreateDirectory(local);
                                    writer.WriteLine("257 \"" + argument + "\" created");
                                }
                                break;
                            case "PASV":
                                passive?.Stop();
                                passive = new TcpListener(IPAddress.Loopback, 0);
                                passive.Start();
                                int port = ((IPEndPoint)passive.LocalEndpoint).Port;
                                writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + (port >> 8) + "," + (port & 255) + ")");
                                break;
                            case "NLST":
                                if (local == null || !Directory.Exists(local) || passive == null)
                                {
                                    writer.WriteLine("550 No such directory");
                                    break;
                                }
                                Transfer(writer, ref passive, data =>
                                {
                                    byte[] names = Encoding.UTF8.GetBytes(String.Concat(Array.ConvertAll(Directory.GetFileSystemEntries(local), entry => Path.GetFileName(entry) + "\r\n")));
                                    data.Write(names, 0, names.Length);
                                });
                                break;
                            case "STOR":
                                if (local == null || !Directory.Exists(Path.GetDirectoryName(local)) || passive == null)
                                {
                                    writer.WriteLine("550 Cannot store " + argument);
                                    break;
                                }
                                FileStream file;
                                try
                                {
                                    file = File.Create(local);
                                }
                                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                                {
                                    // a write-protected disc
                                    writer.WriteLine("550 Cannot store " + argument);
                                    break;
                                }
                                using (file)
                                    Transfer(writer, ref passive, data => data.CopyTo(file));
                                break;
                            case "QUIT":
                                writer.WriteLine("221 Bye");
                                return;
                            default:
                                writer.WriteLine("502 Command not implemented");
                                break;
                        }
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
                finally
                {
                    if (passive != null)
                        passive.Stop();
                }
            }
        }

        /// <summary>Takes the data connection the client opens on the passive port, moves the data and closes it.</summary>
        private static void Transfer(StreamWriter writer, ref TcpListener passive, Action<NetworkStream> move)
        {
            writer.WriteLine("150 Opening data connection");
            using (TcpClient data = passive.AcceptTcpClient())
            using (NetworkStream stream = data.GetStream())
                move(stream);
            passive.Stop();
            passive = null;
            writer.WriteLine("226 Transfer complete");
        }

        /// <summary>The file or folder a path names on the disc, relative to the working folder; null outside the disc.</summary>
        private string LocalPath(string cwd, string path)
        {
            string combined = path.StartsWith("/") ? path : cwd.TrimEnd('/') + "/" + path;
            string local = Path.GetFullPath(Path.Combine(myDisc, combined.TrimStart('/')));
            if (local != myDisc && !local.StartsWith(myDisc + Path.DirectorySeparatorChar))
                return null;
            return local.TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
