using System;
using System.IO;
using System.Threading;
using CalsaVel.Vegas.DetailedRenderLibrary;
using Host;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.DetailedRender.Tests
{
    /// <summary>The host's part of the detailed render pane: loading its module.</summary>
    public class DetailedRenderHostTests
    {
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
