// Stands in for: the host application's renderers (file-format plug-ins) and its render service behind
// IRendererEnumCOM / IRendererLoadCOM / IRenderTemplateCOM and IVegasCOM.Render: two MP4 renderers with their
// templates; a render writes the output file (a render list of the project's timeline over the render range).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class RendererData
    {
        public uint ID;
        public Guid ClassID;
        public string Name, Path, Extensions;
        public uint Flags;
        public List<TemplateData> Templates = new List<TemplateData>();
    }

    public class TemplateData : EngineObject
    {
        public uint RendererID, TemplateID;
        public Guid Guid;
        public string Name, Description;
        public int Width, Height, AudioChannels = 2;
        public double FrameRate;
        public long VideoDataRate;

        public void GetInfo(out uint rendererID, out uint templateID, out Guid templateGuid, out string name, out string description)
        {
            rendererID = RendererID;
            templateID = TemplateID;
            templateGuid = Guid;
            name = Name;
            description = Description;
        }

        public void GetVideoDataRate(out long bitsPerSecond) { bitsPerSecond = VideoDataRate; }
        public void GetAudioChannelCount(out int count) { count = AudioChannels; }
    }

    /// <summary>Event arguments of a render or upload status event.</summary>
    public class RenderStatusArgs : IRenderStatusEventArgs
    {
        public RenderStatusArgs(RenderStatus status, int percent, string error)
        {
            Status = status;
            PercentComplete = percent;
            ErrorMessage = error ?? "";
        }

        public RenderStatus Status { get; private set; }
        public int PercentComplete { get; private set; }
        public string ErrorMessage { get; private set; }
    }

    /// <summary>Event arguments carrying a message.</summary>
    public class MessageArgs : IMessageEventArgs
    {
        public MessageArgs(string message) { Message = message; }
        public string Message { get; private set; }
    }

    public class RenderEngine : EngineObject
    {
        public static readonly Guid Mp4ClassID = new Guid("4C184F1E-4D99-4353-9DE0-E49DA388CB63");
        public static readonly Guid HevcClassID = new Guid("95a8fdac-31fc-4cf6-bd7d-6fae2b99de83");
        public static readonly Guid MxfClassID = new Guid("F8B60F55-B934-43dd-AEDA-4ED67F17F6DB");
        // format flags of GetOptimizedTemplate, in the order of Renderer.GetOptimizedTemplate's parameters
        private const uint QualityHigh = 1, Wide = 2, HD = 4, Full1080 = 8, Portrait = 16, UHD = 32, HighFrameRate = 64, HDR = 128, HDR10 = 256;

        private readonly HostEngine myHost;
        public readonly List<RendererData> Renderers = new List<RendererData>();
        // set by Cancel: the running render stops at its next frame
        private volatile bool myCancel;

        public RenderEngine(HostEngine host)
        {
            myHost = host;
            RendererData mp4 = AddRenderer(Mp4ClassID, "MP4 (AVC/AAC)", "*.mp4");
            AddTemplate(mp4, "d1f39a4b-2820-47e0-b68e-292f9fe23eb7", "Internet 2160p", 3840, 2160, 40000000);
            AddTemplate(mp4, "6cc2a1b5-2487-456d-b40d-2aa00133e978", "Internet 1080p", 1920, 1080, 16000000);
            AddTemplate(mp4, "f0663afa-7e74-49d1-9dc6-122c62b01cb3", "Internet 720p", 1280, 720, 8000000);
            AddTemplate(mp4, "f076a673-aacf-4743-a52c-549eea90e1fb", "Internet 480p", 854, 480, 2500000);
            AddTemplate(mp4, "dc1a0cba-549e-4a91-925f-ba3319e9a130", "Internet 360p", 640, 360, 1000000);
            AddTemplate(mp4, "0d251c6e-6271-47ec-a8d3-cfb5b8ee0f4e", "Internet 480p 4:3", 640, 480, 2000000);
            AddTemplate(mp4, "ea337a6d-ed81-462f-9d52-0a87ab6f3055", "Internet 360p 4:3", 480, 360, 800000);
            AddTemplate(mp4, "d5609a60-2603-4dc0-aa56-f074ea361677", "Internet 720p portrait", 720, 1280, 8000000);
            AddTemplate(mp4, "ce0a0891-1433-43be-b4f0-ac87bed25f60", "Internet 480p portrait", 480, 854, 2500000);
            AddTemplate(mp4, "a481e9dd-d0a9-40d9-9a04-913307998340", "Internet 360p portrait", 360, 640, 1000000);
            AddTemplate(mp4, "abeef1f8-1683-4f63-878e-a609c3e97fe3", "Internet 480p 3:4 portrait", 480, 640, 2000000);
            AddTemplate(mp4, "81afaec6-e289-425e-b0ab-1854b762c3ef", "Internet 360p 3:4 portrait", 360, 480, 800000);
            AddTemplate(mp4, "5ccd6cd8-58e8-4dc7-987b-e2bd4d6993c7", "iPad/iPhone 4 Video", 1280, 720, 5000000);

            RendererData hevc = AddRenderer(HevcClassID, "MP4 (HEVC/AAC)", "*.mp4");
            AddTemplate(hevc, "9b43b62f-40cc-428b-a332-42ddf7a0783f", "HEVC HDR10 1080 25p", 1920, 1080, 20000000, 25);
            AddTemplate(hevc, "81ff051f-8f34-4360-b76e-ac0f214912f6", "HEVC HDR10 1080 59.94p", 1920, 1080, 20000000, 59.94);
            AddTemplate(hevc, "2fc3d43f-adf0-44a0-9c6d-d89d2c04c5c0", "HEVC HDR10 2160 50p", 3840, 2160, 60000000, 50);
            AddTemplate(hevc, "93409597-26af-4b95-842b-9bb3642ba13a", "HEVC HDR10 2160 59.94p", 3840, 2160, 60000000, 59.94);
            AddTemplate(hevc, "e2500f74-2ccc-40af-a33d-6979745fd775", "HEVC HLG 1080 25p", 1920, 1080, 20000000, 25);
            AddTemplate(hevc, "eaeeb1e6-f585-4342-83c5-a583b9e74a0a", "HEVC HLG 1080 59.94p", 1920, 1080, 20000000, 59.94);
            AddTemplate(hevc, "7e8aee6a-370a-4f32-8207-7c5caff08064", "HEVC HLG 2160 50p", 3840, 2160, 60000000, 50);
            AddTemplate(hevc, "bba60b72-9bf5-4db3-89c8-b36637753f9c", "HEVC HLG 2160 59.94p", 3840, 2160, 60000000, 59.94);

            // the disc device's MXF renderer (print to XDCAM disc): HD422 with two, two and four audio channels
            RendererData mxf = AddRenderer(MxfClassID, "MXF", "*.mxf");
            AddTemplate(mxf, "3c0e6a52-5b0d-4f6e-9d0a-1b7f2c8e4a01", "HD422 1", 1920, 1080, 50000000);
            AddTemplate(mxf, "3c0e6a52-5b0d-4f6e-9d0a-1b7f2c8e4a02", "HD422 2", 1920, 1080, 50000000);
            AddTemplate(mxf, "3c0e6a52-5b0d-4f6e-9d0a-1b7f2c8e4a03", "HD422 3", 1920, 1080, 50000000);
            mxf.Templates[2].AudioChannels = 4;
        }

        private RendererData AddRenderer(Guid classID, string name, string extensions)
        {
            RendererData r = new RendererData { ID = (uint)Renderers.Count + 1, ClassID = classID, Name = name,
                                                Path = "host:" + classID.ToString("N"), Extensions = extensions, Flags = 3 };
            Renderers.Add(r);
            return r;
        }

        private void AddTemplate(RendererData r, string guid, string name, int width, int height, long rate, double fps = 0)
        {
            r.Templates.Add(new TemplateData { RendererID = r.ID, TemplateID = (uint)(r.ID * 100 + r.Templates.Count + 1), Guid = new Guid(guid),
                                               Name = name, Description = name + ", " + width + "x" + height + ", " + rate / 1000000.0 + " Mbps",
                                               Width = width, Height = height, FrameRate = fps, VideoDataRate = rate });
        }

        private RendererData Renderer(uint rendererID)
        {
            RendererData r = Renderers.Find(x => x.ID == rendererID);
            if (r == null)
                throw new ArgumentException("no renderer " + rendererID);
            return r;
        }

        // ---- IRendererEnumCOM

        public int GetNextInfo(int index, out uint rendererID, out Guid classID, out string name, out string path, out uint flags)
        {
            bool valid = index >= 0 && index < Renderers.Count;
            RendererData r = valid ? Renderers[index] : null;
            rendererID = valid ? r.ID : 0;
            classID = valid ? r.ClassID : Guid.Empty;
            name = valid ? r.Name : null;
            path = valid ? r.Path : null;
            flags = valid ? r.Flags : 0;
            return valid ? 0 : 1;
        }

        public void Detach() { }

        // ---- IRendererLoadCOM

        public int LoadRenderer(Guid classID) { return Renderers.Exists(r => r.ClassID == classID) ? 0 : 1; }
        public void GetTemplateCount(uint rendererID, out int count) { count = Renderer(rendererID).Templates.Count; }

        public void GetTemplateCOM(uint rendererID, int index, out IRenderTemplateCOM templateCOM)
        {
            templateCOM = ComDispatch.Create<IRenderTemplateCOM>(Renderer(rendererID).Templates[index]);
        }

        public void GetFileExtensions(uint rendererID, out string extensions) { extensions = Renderer(rendererID).Extensions; }

        /// <summary>
        /// The template that fits the wanted format: the shape (wide, 4:3, portrait) picks a ladder of
        /// sizes, the project's size the step on it, and good (not best) quality one step lower.
        /// </summary>
        public void GetOptimizedTemplate(uint rendererID, uint formatFlags, double fps, out int index)
        {
            RendererData r = Renderer(rendererID);
            bool has(uint flag) => (formatFlags & flag) != 0;
            string[] ladder;
            int step;
            if (r.ClassID == HevcClassID)
            {
                string kind = has(HDR10) ? "HDR10" : "HLG";
                string size = has(UHD) ? "2160" : "1080";
                string rate = has(HighFrameRate) ? "59.94p" : (has(UHD) ? "50p" : "25p");
                ladder = new[] { "HEVC " + kind + " " + size + " " + rate };
                step = 0;
            }
            else if (has(Portrait))
            {
                ladder = has(Wide) ? new[] { "Internet 720p portrait", "Internet 480p portrait", "Internet 360p portrait" }
                                   : new[] { "Internet 480p 3:4 portrait", "Internet 360p 3:4 portrait" };
                step = has(Wide) && (has(HD) || has(Full1080)) ? 0 : (has(Wide) ? 1 : 0);
            }
            else if (!has(Wide))
            {
                ladder = new[] { "Internet 480p 4:3", "Internet 360p 4:3" };
                step = 0;
            }
            else
            {
                ladder = new[] { "Internet 2160p", "Internet 1080p", "Internet 720p", "Internet 480p", "Internet 360p" };
                step = has(UHD) ? 0 : has(Full1080) ? 1 : has(HD) ? 2 : 3;
            }
            if (!has(QualityHigh) && step + 1 < ladder.Length)
                step++;
            index = r.Templates.FindIndex(t => t.Name == ladder[step]);
        }

        // ---- render

        private TemplateData TemplateOf(IRenderArgs args)
        {
            IRenderTemplateCOM com;
            args.GetTemplateCOM(out com);
            if (com == null)
                return null;
            uint rendererID, templateID;
            Guid guid;
            string name, description;
            com.GetInfo(out rendererID, out templateID, out guid, out name, out description);
            return Renderer(rendererID).Templates.Find(t => t.TemplateID == templateID);
        }

        /// <summary>Renders synchronously; status tells how it ended.</summary>
        public int Render(IRenderArgs args, out RenderStatus status)
        {
            myCancel = false;
            string error;
            status = RenderFile(args, out error);
            return 0;
        }

        public int BeginRender(IRenderArgs args)
        {
            myCancel = false;
            Thread worker = new Thread(() => { string error; RenderFile(args, out error); });
            worker.IsBackground = true;
            worker.Start();
            return 0;
        }

        /// <summary>Stops the running render; its unfinished file is deleted.</summary>
        public void Cancel() { myCancel = true; }

        private RenderStatus RenderFile(IRenderArgs args, out string error)
        {
            error = null;
            myHost.Fire(VegasEventID.RenderStarted, new RenderStatusArgs(RenderStatus.Rendering, 0, null));
            RenderStatus status;
            try
            {
                status = WriteRender(args);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                status = RenderStatus.Failed;
            }
            myHost.LogEvent("Render " + args.OutputFile + ": " + status + (error == null ? "" : " (" + error + ")"));
            myHost.Fire(VegasEventID.RenderFinished, new RenderStatusArgs(status, status == RenderStatus.Complete ? 100 : 0, error));
            return status;
        }

        private RenderStatus WriteRender(IRenderArgs args)
        {
            TemplateData template = TemplateOf(args);
            if (template == null)
                throw new InvalidOperationException("no render template");
            string output = args.OutputFile;
            if (string.IsNullOrEmpty(output) || !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(output))))
                throw new DirectoryNotFoundException("output folder missing: " + output);

            ProjectData project = myHost.Project.Data;
            long start = 0, length = project.Length;
            if (args.UseSelection)
            {
                start = myHost.LoopStart;
                length = myHost.LoopLength;
            }
            else if (args.LengthNanos > 0)
            {
                start = args.StartNanos;
                length = args.LengthNanos;
            }
            if (length <= 0)
                return RenderStatus.NothingToDo;

            double fps = template.FrameRate > 0 ? template.FrameRate : project.FrameRate;
            StringBuilder list = new StringBuilder();
            list.AppendLine("HOST RENDER");
            list.AppendLine("Template: " + template.Name + " {" + template.Guid + "}");
            list.AppendLine(string.Format("Video: {0}x{1} {2:0.###} fps {3} bps", template.Width, template.Height, fps, template.VideoDataRate));
            list.AppendLine("Range: " + start + " +" + length);
            list.AppendLine("Stereo 3D: " + (args.Stereo3DModeOverride ?? project.Stereo3DMode));
            for (int t = 0; t < project.Tracks.Count; t++)
            {
                foreach (EventData e in project.Tracks[t].Events)
                {
                    if (e.Start + e.Length <= start || e.Start >= start + length)
                        continue;
                    string media = "";
                    if (e.ActiveTake >= 0 && e.ActiveTake < e.Takes.Count)
                    {
                        MediaData m = project.Media.Find(x => x.ID == e.Takes[e.ActiveTake].MediaID);
                        media = m == null ? "" : m.Path;
                    }
                    list.AppendLine(string.Format("Track {0} {1}: {2} +{3} {4}", t + 1, project.Tracks[t].Type, e.Start - start, e.Length, media));
                }
            }

            long frames = (long)Math.Ceiling(length * fps / ProjectEngine.UnitsPerSecond);
            using (StreamWriter w = new StreamWriter(output, false, Encoding.UTF8))
            {
                w.Write(list.ToString());
                // Each frame is written here as one line of text and no video or audio is encoded,
                // so the output is not a playable MP4 or MXF file as a real renderer's would be.
                for (long f = 0; f < frames && !myCancel; f++)
                {
                    w.WriteLine("Frame " + f);
                    if (f % Math.Max(1, frames / 20) == 0)
                        myHost.Fire(VegasEventID.RenderProgress, new RenderStatusArgs(RenderStatus.Rendering, (int)(100 * f / frames), null));
                }
            }
            if (!myCancel)
                return RenderStatus.Complete;
            File.Delete(output);
            return RenderStatus.Canceled;
        }
    }
}
