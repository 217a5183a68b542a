// Stands in for: the XDCAM professional-disc device and its access layer. In file access mode a folder is
// the mounted disc (clips in <disc>/Clip/Cnnnn.MXF; the disc is write-protected when that folder is
// read-only); in FTP mode the device is reached over TCP at its address, and no answer is a NoConnectException.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace CalsaVel.RaldaVo.XDCAMExp
{
    /// <summary>The device could not be reached.</summary>
    public class NoConnectException : Exception
    {
        public NoConnectException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The disc in the device is write-protected.</summary>
    public class ReadOnlyException : Exception
    {
        public ReadOnlyException(string message) : base(message) { }
    }

    public class XDCAMDevice
    {
        public enum AccessMode
        {
            FileAccessMode,
            FtpAccessMode,
        }

        public const int FtpPort = 21;
        private const string ClipFolder = "Clip";

        private readonly string myDiscPath;

        private XDCAMDevice(string discPath)
        {
            myDiscPath = discPath;
        }

        /// <summary>
        /// Opens the device: the disc folder in file access mode, the device's FTP port otherwise.
        /// </summary>
        public static XDCAMDevice Connect(AccessMode mode, string path, string ipAddress)
        {
            if (mode == AccessMode.FileAccessMode)
            {
                if (String.IsNullOrEmpty(path) || !Directory.Exists(path))
                    throw new NoConnectException("No disc at " + path, null);
                return new XDCAMDevice(path);
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (!client.ConnectAsync(ipAddress, FtpPort).Wait(2000))
                        throw new SocketException((int)SocketError.TimedOut);
                }
            }
            catch (Exception e)
            {
                throw new NoConnectException("No device at " + ipAddress, e);
            }
            throw new NotSupportedException("This stand-in transfers in file access mode only.");
        }

        private string ClipPath
        {
            get { return Path.Combine(myDiscPath, ClipFolder); }
        }

        public bool IsReadOnly
        {
            get { return Directory.Exists(ClipPath) && (File.GetAttributes(ClipPath) & FileAttributes.ReadOnly) != 0; }
        }

        /// <summary>The name the next clip written to the disc gets: C0001.MXF, then one past the highest number.</summary>
        public string GetNextClipFileName()
        {
            int last = 0;
            if (Directory.Exists(ClipPath))
            {
                foreach (string file in Directory.GetFiles(ClipPath))
                {
                    Match m = Regex.Match(Path.GetFileName(file), @"^C(\d{4})\.MXF$", RegexOptions.IgnoreCase);
                    if (m.Success)
                        last = Math.Max(last, int.Parse(m.Groups[1].Value));
                }
            }
            return String.Format("C{0:D4}.MXF", last + 1);
        }

        /// <summary>Writes a file to the disc as the named clip.</summary>
        public void PutClip(string sourceFile, string clipFileName)
        {
            if (IsReadOnly)
                throw new ReadOnlyException("The disc is write-protected.");
            Directory.CreateDirectory(ClipPath);
            File.Copy(sourceFile, Path.Combine(ClipPath, clipFileName), false);
        }
    }
}
