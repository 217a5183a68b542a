using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.GPCLibrary;
using System.Windows;

namespace GPCHolder
{
    /// <summary>
    /// Registers one View-menu command that opens the pane, or brings it to the front when it is
    /// already open.
    /// </summary>
    public class GPCHolderModule : ICustomCommandModule
    {

        protected Vegas myVegas;
        private CustomCommand myViewCommand = new CustomCommand(CommandCategory.View, "GPCPaneCommand");

        /// <summary>
        /// Save the host Vegas instance
        /// </summary>
        /// <param name="vegas"></param>
        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
        }

        /// <summary>
        /// Return an array of your custom commands, each represented by a CustomCommand object.
        /// </summary>
        /// <returns>Array of CustomCommand objects</returns>
        public System.Collections.ICollection GetCustomCommands()
        {
            myViewCommand.DisplayName = "GPCPane";
            // Handlers are added on every call, so calling this more than once would run each
            // handler once per registration.
            myViewCommand.Invoked += new EventHandler(HandleInvoked);
            myViewCommand.MenuPopup += new System.EventHandler(HandleMenuPopup);
            myViewCommand.CanAddToToolbar = false;
            // With all three flags false the command is offered through none of toolbars, menus or
            // keybindings.
            myViewCommand.CanAddToMenu = false;
            myViewCommand.CanAddToKeybindings = false;

            CustomCommand[] commands = new CustomCommand[1];
            commands[0] = myViewCommand;
            return commands;

        }

        /// <summary>
        /// Invoke the command or display the dockable control.
        /// </summary>
        private void HandleInvoked(object sender, EventArgs args)
        {
            // The name passed here and to FindDockView must stay in step, or the pane is opened a
            // second time and the check mark is never shown.
            if (!myVegas.ActivateDockView(Vegas.LRZ("GuidedVideoCreator.Title")))
            {
                GPCHolderView gpcRemix = new GPCHolderView();
                myVegas.LoadDockView(gpcRemix);
            }
        }

        /// <summary>
        /// Update the checked state of the menu item in the View menu.
        /// </summary>
        private void HandleMenuPopup(object sender, System.EventArgs args)
        {
            // Refreshed each time the menu opens, so the check mark tracks whether the pane is
            // currently open.
            myViewCommand.Checked = myVegas.FindDockView(Vegas.LRZ("GuidedVideoCreator.Title"));
        }
    }
}
