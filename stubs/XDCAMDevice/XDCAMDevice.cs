// Stands in for: the XDCAM professional-disc device and its access layer. In file access mode a folder is
// the mounted disc (clips in <disc>/Clip/Cnnnn.MXF; the disc is write-protected when that folder is
// read-only); in FTP mode the same layout is reached over FTP at the device's address ("host" or "host:port",
// port 21 by default; stubs/XDCAMFtpServer serves a folder so), and no answer is a NoConnectException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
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

        private const string ClipFolder = "Clip";

        private readonly string myDiscPath;
        private readonly Uri myFtpRoot;

        private XDCAMDevice(string discPath, Uri ftpRoot)
        {
            myDiscPath = discPath;
            myFtpRoot = ftpRoot;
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
                return new XDCAMDevice(path, null);
            }
            try
            {
                XDCAMDevice device = new XDCAMDevice(null, new Uri("ftp://" + ipAddress + "/"));
                device.Ftp(String.Empty, WebRequestMethods.Ftp.PrintWorkingDirectory).Close();
                return device;
            }
            catch (Exception e)
            {
                throw new NoConnectException("No device at " + ipAddress, e);
            }
        }

        /// <summary>Runs one FTP command on a path below the disc's root.</summary>
        private FtpWebResponse Ftp(string path, string method, string sourceFile = null)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(myFtpRoot, path));
            request.Method = method;
            request.Timeout = 2000;
            if (sourceFile != null)
            {
                using (Stream source = File.OpenRead(sourceFile), upload = request.GetRequestStream())
                    source.CopyTo(upload);
            }
            return (FtpWebResponse)request.GetResponse();
        }

        private string ClipPath
        {
            get { return Path.Combine(myDiscPath, ClipFolder); }
        }

        /// <summary>Over FTP a write-protected disc shows when the clip is refused.</summary>
        public bool IsReadOnly
        {
            get { return myFtpRoot == null && Directory.Exists(ClipPath) && (File.GetAttributes(ClipPath) & FileAttributes.ReadOnly) != 0; }
        }

        /// <summary>The names of the files in the disc's clip folder; none when it has no clip folder.</summary>
        private IEnumerable<string> ClipFileNames()
        {
            if (myFtpRoot == null)
            {
                if (!Directory.Exists(ClipPath))
                    return new string[0];
                return Array.ConvertAll(Directory.GetFiles(ClipPath), file => Path.GetFileName(file));
            }
            List<string> names = new List<string>();
            try
            {
                using (FtpWebResponse response = Ftp(ClipFolder + "/", WebRequestMethods.Ftp.ListDirectory))
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        names.Add(Path.GetFileName(line));
                }
            }
            catch (WebException e) when ((e.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
            }
            return names;
        }

        /// <summary>The name the next clip written to the disc gets: C0001.MXF, then one past the highest number.</summary>
        public string GetNextClipFileName()
        {
            int last = 0;
            foreach (string file in ClipFileNames())
            {
                Match m = Regex.Match(file, @"^C(\d{4})\.MXF$", RegexOptions.IgnoreCase);
                if (m.Success)
                    last = Math.Max(last, int.Parse(m.Groups[1].Value));
            }
            return String.Format("C{0:D4}.MXF", last + 1);
        }

        /// <summary>Writes a file to the disc as the named clip.</summary>
        public void PutClip(string sourceFile, string clipFileName)
        {
            if (IsReadOnly)
                throw new ReadOnlyException("The disc is write-protected.");
            if (myFtpRoot == null)
            {
                Directory.CreateDirectory(ClipPath);
                File.Copy(sourceFile, Path.Combine(ClipPath, clipFileName), false);
                return;
            }
            try
            {
                Ftp(ClipFolder, WebRequestMethods.Ftp.MakeDirectory).Close();
            }
            catch (WebException e) when ((e.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                // the disc has its clip folder
            }
            Ftp(ClipFolder + "/" + clipFileName, WebRequestMethods.Ftp.UploadFile, sourceFile).Close();
        }
    }
}
