/*
 * Loads the ColorGradingTools assembly through ModuleLoader on a fresh host and checks the one
 * command it registers. It also checks how that command's menu check follows the docked panel.
 * NewHost links a new HostEngine and Vegas object to each other for every test.
 */
using System;
using System.Linq;
using CalsaVel.Vegas;
using ColorGradingTools;
using Host;
using Host.Engine;
using Xunit;

namespace ColorGradingTools.Tests
{
    public class ModuleTests
    {
        private static Vegas NewHost()
        {
            var engine = new HostEngine();
            var vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            return vegas;
        }

        [Fact]
        public void Module_registers_the_hidden_view_command()
        {
            var loader = new ModuleLoader(NewHost());
            loader.LoadModules(typeof(ColorGradingToolsModule).Assembly);
            CustomCommand command = loader.Find("ColorGradingToolsCommand");

            Assert.Empty(loader.Errors);
            Assert.Single(loader.Commands);
            Assert.Equal(CommandCategory.View, command.Category);
            Assert.False(command.CanAddToMenu);
            Assert.False(command.CanAddToToolbar);
        }

        [Fact]
        public void Menu_check_follows_the_loaded_panel_found_by_its_title()
        {
            Vegas vegas = NewHost();
            var loader = new ModuleLoader(vegas);
            loader.LoadModules(typeof(ColorGradingToolsModule).Assembly);
            CustomCommand command = loader.Find("ColorGradingToolsCommand");

            // RaiseMenuPopup is what refreshes Checked. It stays false until a panel with the
            // localized title is loaded, and turns true after LoadDockView.
            command.RaiseMenuPopup();
            Assert.False(command.Checked);

            // the panel is loaded under its title (DockableControl instance name)
            vegas.LoadDockView(new DockableControl(Vegas.LRZ("ColorGradingTools.Title")));
            command.RaiseMenuPopup();
            Assert.True(command.Checked);
        }
    }
}
