// Stands in for: the community upload service the host application talks to (video sharing sites). The
// "site" is a folder on this machine: the upload copies the file there in steps with its title, description
// and tags beside it, and raises the upload events (started, progress, status, finished) from its own thread.
using System;
using System.IO;
using System.Threading;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class UploadService
    {
        public static readonly string[] Communities = { "YouTube", "Vimeo" };

        private readonly HostEngine myHost;
        private Thread myWorker;
        private volatile bool myCancel;

        /// <summary>The folder that receives uploads, one sub-folder per community.</summary>
        public string OutboxFolder;
        /// <summary>Pause between two uploaded parts (the line's speed).</summary>
        public int StepDelayMilliseconds = 100;
        /// <summary>The last upload's outcome and the copy it made.</summary>
        public RenderStatus LastStatus = RenderStatus.Unknown;
        public string LastUploadedFile;

        public UploadService(HostEngine host)
        {
            myHost = host;
            OutboxFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), HostEngine.AppName, "Uploads");
        }

        public bool IsBusy { get { return myWorker != null && myWorker.IsAlive; } }

        public void Start(uint communityID, string file, string title, string description, string tags, bool isPrivate)
        {
            if (IsBusy)
                throw new InvalidOperationException("an upload is running");
            myCancel = false;
            myWorker = new Thread(() => Run(communityID, file, title, description, tags, isPrivate));
            myWorker.IsBackground = true;
            myWorker.Start();
        }

        /// <summary>Stops a running upload; returns when the service has reported its end.</summary>
        public void Cancel()
        {
            myCancel = true;
            Thread worker = myWorker;
            // The window thread keeps handling messages while it waits: the worker's last events touch the dialog.
            if (worker != null && worker != Thread.CurrentThread)
                while (!worker.Join(20))
                    System.Windows.Forms.Application.DoEvents();
        }

        public void Wait()
        {
            myWorker?.Join();
        }

        private void Status(string message)
        {
            myHost.Fire(VegasEventID.UploadStatus, new MessageArgs(message));
        }

        private void Finish(RenderStatus status, int percent, string error)
        {
            LastStatus = status;
            myHost.Fire(VegasEventID.UploadFinished, new RenderStatusArgs(status, percent, error));
        }

        private void Run(uint communityID, string file, string title, string description, string tags, bool isPrivate)
        {
            myHost.Fire(VegasEventID.UploadStarted, null);
            string target = null;
            try
            {
                if (communityID >= Communities.Length)
                    throw new ArgumentException("unknown community " + communityID);
                string community = Communities[communityID];
                Status("Connecting to " + community + "...");
                string folder = Path.Combine(OutboxFolder, community);
                Directory.CreateDirectory(folder);
                string name = string.Join("_", (string.IsNullOrEmpty(title) ? "video" : title).Split(Path.GetInvalidFileNameChars()));
                target = Path.Combine(folder, name + Path.GetExtension(file));
                for (int n = 2; File.Exists(target); n++)
                    target = Path.Combine(folder, name + " (" + n + ")" + Path.GetExtension(file));

                using (FileStream source = File.OpenRead(file))
                using (FileStream dest = File.Create(target))
                {
                    Status("Uploading " + Path.GetFileName(file) + " to " + community + "...");
                    long total = Math.Max(1, source.Length);
                    byte[] buffer = new byte[(int)Math.Min(1 << 20, total / 20 + 1)];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (myCancel)
                            break;
                        dest.Write(buffer, 0, read);
                        myHost.Fire(VegasEventID.UploadProgress, new RenderStatusArgs(RenderStatus.Rendering, (int)(100 * source.Position / total), null));
                        Thread.Sleep(StepDelayMilliseconds);
                    }
                }
                if (myCancel)
                {
                    File.Delete(target);
                    Status("Upload canceled.");
                    Finish(RenderStatus.Canceled, 0, null);
                    return;
                }
                File.WriteAllText(Path.ChangeExtension(target, ".txt"),
                    "Title: " + title + Environment.NewLine + "Description: " + description + Environment.NewLine +
                    "Tags: " + tags + Environment.NewLine + "Private: " + isPrivate + Environment.NewLine);
                LastUploadedFile = target;
                Status("Upload to " + community + " complete.");
                Finish(RenderStatus.Complete, 100, null);
            }
            catch (Exception ex)
            {
                if (target != null && File.Exists(target))
                    File.Delete(target);
                Status("Upload failed: " + ex.Message);
                Finish(RenderStatus.Failed, 0, ex.Message);
            }
        }
    }
}
