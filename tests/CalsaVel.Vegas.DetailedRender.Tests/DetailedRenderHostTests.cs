/*
 * Tests the host's side of the detailed render pane with two facts, each building its own
 * HostEngine and Vegas object. One imports a clip into a temporary folder, starts an MP4 render,
 * and cancels it from the progress event. It then waits on an event that RenderFinished signals.
 * The other loads the library's assembly through ModuleLoader and expects its module type as a
 * load error rather than a command. The constructor creates the folder and Dispose deletes it
 * recursively.
 */
using System;
using System.IO;
using System.Threading;
using CalsaVel.Vegas.DetailedRenderLibrary;
using Host;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.DetailedRender.Tests
{
    /// <summary>The host's part of the detailed render pane: loading its module, and the cancel its confirm dialog (WPF) asks for.</summary>
    public class DetailedRenderHostTests : IDisposable
    {
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "003-" + Guid.NewGuid().ToString("N"));

        public DetailedRenderHostTests()
        {
            Directory.CreateDirectory(myDir);
        }

        public void Dispose()
        {
            Directory.Delete(myDir, true);
        }

        [Fact]
        public void CancelProgMan_StopsTheRunningRender()
        {
            HostEngine engine = new HostEngine();
            Vegas vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            string media = Path.Combine(myDir, "clip.mp4");
            File.WriteAllBytes(media, new byte[100]);
            engine.ImportFile(media, true, false);
            RenderArgs args = new RenderArgs(vegas.Project) { OutputFile = Path.Combine(myDir, "out.mp4") };
            args.RenderTemplate = vegas.Renderers.FindByClassID(Renderer.CLSID_CSfMCMP4RenderFileClass_2).Templates[0];

            RenderStatus finished = RenderStatus.Unknown;
            ManualResetEvent done = new ManualResetEvent(false);
            // Cancelling on the first progress callback stops the render before it completes, and
            // the test expects no output file at all afterwards.
            vegas.RenderProgress += (s, a) => Vegas.COM.CancelProgMan();
            // The status is stored before the event is set, so once WaitOne returns true the value
            // read from finished is the final one.
            vegas.RenderFinished += (s, a) => { finished = a.Status; done.Set(); };
            // BeginRender returns Rendering at once rather than blocking, which is why completion
            // is awaited through the event with a ten-second limit.
            Assert.Equal(RenderStatus.Rendering, vegas.BeginRender(args));

            Assert.True(done.WaitOne(10000));
            Assert.Equal(RenderStatus.Canceled, finished);
            Assert.False(File.Exists(args.OutputFile));
        }

        [Fact]
        public void ModuleLoader_ReportsTheModuleThatCannotLoad()
        {
            HostEngine engine = new HostEngine();
            ModuleLoader loader = new ModuleLoader(new Vegas(engine.COM));
            loader.LoadModules(typeof(FormatUtilities).Assembly);

            // under Mono the module's WPF-typed field cannot load: the host says so instead of leaving it out silently
            Assert.Empty(loader.Commands);
            Assert.Single(loader.Errors, e => e.StartsWith("CalsaVel.Vegas.DetailedRenderLibrary.DetailedRenderHolderModule: "));
        }
    }
}
