/*
 * Loads the project notes assembly the way the host does and expects no errors, and exactly one
 * command, in the View category, found under the name ProjectNotesCommand.
 */
using CalsaVel.Vegas;
using Host;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.ProjectNotes.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void Module_registers_the_project_notes_view_command()
        {
            var engine = new HostEngine();
            engine.Vegas = new Vegas(engine.COM);
            var loader = new ModuleLoader(engine.Vegas);
            loader.LoadModules(typeof(ProjectNotesModule).Assembly);

            Assert.Empty(loader.Errors);
            Assert.Equal(CommandCategory.View, Assert.Single(loader.Commands).Category);
            Assert.NotNull(loader.Find("ProjectNotesCommand"));
        }
    }
}
