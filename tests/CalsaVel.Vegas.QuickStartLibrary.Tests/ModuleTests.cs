/*
 * Loads the quick start assembly the way the host does and expects no errors, and exactly one
 * command, in the View category, found under the name QuickStartCommand.
 */
using CalsaVel.Vegas;
using Host;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.QuickStartLibrary.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void Module_registers_the_quick_start_view_command()
        {
            var engine = new HostEngine();
            engine.Vegas = new Vegas(engine.COM);
            var loader = new ModuleLoader(engine.Vegas);
            loader.LoadModules(typeof(QuickStartModule).Assembly);

            Assert.Empty(loader.Errors);
            Assert.Equal(CommandCategory.View, Assert.Single(loader.Commands).Category);
            Assert.NotNull(loader.Find("QuickStartCommand"));
        }
    }
}
