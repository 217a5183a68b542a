/*
 * Checks the module's single command on a host built from a fresh engine. Loading the assembly
 * registers the command without errors, in the View category and kept out of keybindings. Its menu
 * check mark follows whether a dock view with the localized title is loaded, and it is updated
 * when the menu pops up.
 */
using System;
using System.Linq;
using CalsaVel.Vegas;
using GPCHolder;
using Host;
using Host.Engine;
using Xunit;

namespace GPCHolder.Tests
{
    public class ModuleTests
    {
        private static Vegas NewHost()
        {
            // The host is built over the engine's COM object and the engine gets a back-reference
            // to the host, so both links are set before the host is used.
            var engine = new HostEngine();
            var vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            return vegas;
        }

        [Fact]
        public void Module_registers_the_hidden_pane_command()
        {
            var loader = new ModuleLoader(NewHost());
            loader.LoadModules(typeof(GPCHolderModule).Assembly);
            CustomCommand command = loader.Find("GPCPaneCommand");

            Assert.Empty(loader.Errors);
            Assert.Single(loader.Commands);
            Assert.Equal(CommandCategory.View, command.Category);
            Assert.False(command.CanAddToKeybindings);
        }

        [Fact]
        public void Menu_check_follows_the_loaded_pane_found_by_its_title()
        {
            Vegas vegas = NewHost();
            var loader = new ModuleLoader(vegas);
            loader.LoadModules(typeof(GPCHolderModule).Assembly);
            CustomCommand command = loader.Find("GPCPaneCommand");

            command.RaiseMenuPopup();
            Assert.False(command.Checked);

            // The check is worked out again on popup, so raising it after loading the pane is what
            // turns it on.
            vegas.LoadDockView(new DockableControl(Vegas.LRZ("GuidedVideoCreator.Title")));
            command.RaiseMenuPopup();
            Assert.True(command.Checked);
        }
    }
}
