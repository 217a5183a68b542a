/*
 * Host module entry point. InitializeModule keeps the host reference and reads the media-info
 * preload preference, and GetCustomCommands registers one command. Invoking that command activates
 * the explorer dock view, or creates and loads a new one when none is open.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class UnifiedExplorerHolder : ICustomCommandModule
    {
        internal Vegas myVegas;
        internal UnifiedExplorerView hdv;

        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
            InitializeMediaInfo();
        }

        private void InitializeMediaInfo()
        {
            ExplorerItem.IsMediaInfoPreloadEnabled = myVegas.GetPreference(TPreferenceBOOLType.PreloadMediaInfoAtStartup);
        }

        /// <summary>
        /// The finalizer disposes the view this module created, if there is one.
        /// </summary>
        ~UnifiedExplorerHolder()
        {
            if (hdv != null)
                hdv.Dispose();
        }

        private CustomCommand mOpenUnifiedExplorerGuiCommand = new CustomCommand(CommandCategory.None, "UnifiedExplorerCommand");

        public System.Collections.ICollection GetCustomCommands()
        {
            mOpenUnifiedExplorerGuiCommand.DisplayName = Vegas.LRZ("UnifiedExplorerGui.Title");
            mOpenUnifiedExplorerGuiCommand.Invoked += HandleInvoked;
            mOpenUnifiedExplorerGuiCommand.CanAddToMenu = false;

            return new CustomCommand[] { mOpenUnifiedExplorerGuiCommand };
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            // A false result from ActivateDockView means no such view is open, so a new one is
            // built. Construction or loading errors are logged instead of propagating.
            if (!myVegas.ActivateDockView("UnifiedExplorerGui"))
            {
                try
                {
                    hdv = new UnifiedExplorerView();
                    myVegas.LoadDockView(hdv);
                }
                catch (Exception e)
                {
                    myVegas.LogEvent(@"UnifiedExplorerView Init Failed: " + e.ToString());
                }
            }
        }

        private void HandleMenuPopup(object sender, EventArgs args)
        {
            // Checked reflects whether the dock view currently exists.
            mOpenUnifiedExplorerGuiCommand.Checked = myVegas.FindDockView("UnifiedExplorerGui");
        }
    }
}
