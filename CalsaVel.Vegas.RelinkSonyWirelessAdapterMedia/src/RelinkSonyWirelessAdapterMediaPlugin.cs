/*
 * Adds one command to the Vegas host that relinks proxy media in the project to the original MXF
 * files by matching UMIDs. The module keeps the host object from InitializeModule and passes it to
 * the command that GetCustomCommands creates. When run, the command gathers every media whose
 * custom data holds a proxy UMID and keys it by that UMID. It then keeps asking for a folder,
 * loads each MXF file found below it, and replaces each proxy whose UMID matches. All replacements
 * share one undo step, and dialogs report how many proxies are still left and how many were
 * relinked.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Tools;

namespace CalsaVel.Vegas.RelinkSonyWirelessAdapterMedia
{
    public class RelinkSonyWirelessAdapterMediaModule : ICustomCommandModule
    {
        /// <summary>
        /// Set by InitializeModule and read by GetCustomCommands, so initialization must come first
        /// or the command receives null.
        /// </summary>
        protected Vegas vegas;

        //
        // ICustomCommandModule interface
        //

        public void InitializeModule(Vegas vegas)
        {
            this.vegas = vegas;
        }

        public ICollection GetCustomCommands()
        {
            // Each call builds a new command instance, and each instance subscribes its own
            // DomainUnload handler.
            return new CustomCommand[] {
                new RelinkSonyWAMedia (vegas)
            };
        }
    }

    internal class RelinkSonyWAMedia : CustomCommand
    {
        protected readonly Vegas vegas;

        /// <summary>
        /// Custom data key under which a proxy media stores the UMID of its full-resolution
        /// original.
        /// </summary>
        private Guid ProxyUMIDCustomDataID = new Guid ("a420cccb-1d01-4081-94b7-b585302df8ad");

        public RelinkSonyWAMedia (Vegas vegas)
            : base (CommandCategory.AdvancedTools, "RelinkSonyWAMedia")
        {
            this.vegas = vegas;

            DisplayName = LocalizedStrings.CommandName_RelinkSonyWirelessAdapterMedia;
            // The command is hidden from toolbar, menus and keybindings.
            CanAddToToolbar = false;
            CanAddToMenu = false;
            CanAddToKeybindings = false;

            AppDomain.CurrentDomain.DomainUnload += new EventHandler (HandleDomainUnload);
        }

        // HandleDomainUnload: called when the Vegas application is exiting.
        public void HandleDomainUnload (object sender, EventArgs args)
        {
        }

        protected override void OnInvoked (EventArgs args)
        {
            try
            {
                MediaPool mp = vegas.Project.MediaPool;
                // Maps the original's UMID to its proxy media; Add throws on a duplicate UMID,
                // which ends the run through the catch below.
                Dictionary<UMID, Media> proxyMediaList = new Dictionary<UMID, Media> ();

                foreach (Media media in mp)
                {
                    UMID proxyUMID = GetProxyRelatedToUMID (media);
                    if (proxyUMID != null)
                    {
                        proxyMediaList.Add (proxyUMID, media);
                    }
                }

                if (proxyMediaList.Count == 0)
                {
                    CalsaVel.Vegas.VegasUtilities.InformationDialog.ShowDialogOk (DisplayName, LocalizedStrings.MessageBox_NoProxyMediaInProject);
                }
                else
                {
                    string msg = String.Format (LocalizedStrings.MessageBox_ProxyMediaInProject, proxyMediaList.Count);
                    msg += "\n\n" + LocalizedStrings.MessageBox_RelinkNow;
                    DialogResult result = CalsaVel.Vegas.VegasUtilities.InformationDialog.Show (msg, DisplayName, MessageBoxButtons.YesNo);

                    if (DialogResult.Yes == result)
                    {
                        int nbRelinked = 0;

                        // Groups every replacement and pool change into one undo entry, which is
                        // closed on break or exception as well.
                        using (new UndoBlock (vegas.Project, DisplayName))
                        {
                            // The empty start means no initial folder; later rounds reopen the
                            // dialog at the folder picked before.
                            string folderPath = "";
                        
                            // Stops once every proxy is matched, when the folder dialog is
                            // cancelled, or when the user answers No below.
                            while (proxyMediaList.Count > 0)
                            {
                                folderPath = ShowFolderBrowseDialog (LocalizedStrings.MessageBox_HiresSearchFolder, folderPath);
                                if (folderPath == null)
                                {
                                    break;
                                }

                                // Search for files in folder

                                List<string> rawFilesList = new List<string> (System.IO.Directory.GetFiles (folderPath, "*.mxf", System.IO.SearchOption.AllDirectories));
                                // Files come from the chosen folder and all its subfolders, so one
                                // pick can cover a whole card structure.
                                foreach (string filePath in rawFilesList)
                                {
                                    bool wasJustAdded = false;
                                    // Media already in the pool is reused; newly added media is
                                    // flagged so that a non-match can be removed again, leaving
                                    // the pool as it was.
                                    Media rawMedia = mp.Find (filePath);
                                    if (rawMedia == null)
                                    {
                                        rawMedia = mp.AddMedia (filePath);
                                        wasJustAdded = true;
                                    }

                                    Media proxyMedia = null;

                                    if (proxyMediaList.TryGetValue (rawMedia.GetUMID (), out proxyMedia))
                                    {
                                        // UMIDS matches: Relink
                                        proxyMedia.ReplaceWith (rawMedia);
                                        nbRelinked++;
                                        // Removing the entry stops a second file with the same
                                        // UMID from replacing the proxy again and lets the loop
                                        // end when the dictionary is empty.
                                        proxyMediaList.Remove (rawMedia.GetUMID ());
                                    }
                                    else
                                    {
                                        // UMIDs don't match: Remove from media pool
                                        if (wasJustAdded)
                                        {
                                            // Only files this run added are removed; media that
                                            // was already in the project stays.
                                            mp.Remove (filePath);
                                        }
                                    }
                                }

                                // nbRelinked adds up across rounds, e.g. 5 proxies with 3 matched
                                // in the first folder shows 2 remaining and 3 relinked.
                                if (proxyMediaList.Count > 0)
                                {
                                    msg = String.Format (LocalizedStrings.MessageBox_ProxyMediaInProject, proxyMediaList.Count);
                                    msg += "\n\n";
                                    msg += String.Format (LocalizedStrings.MessageBox_ProxyMediaRelinked, nbRelinked);
                                    msg += "\n\n";
                                    msg += LocalizedStrings.MessageBox_ContinueRelink;
                                    result = CalsaVel.Vegas.VegasUtilities.InformationDialog.Show (msg, DisplayName, MessageBoxButtons.YesNo);
                                    if (DialogResult.No == result)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // Zero when the first folder dialog was cancelled or when no file matched.
                        if (nbRelinked == 0)
                        {
                            CalsaVel.Vegas.VegasUtilities.InformationDialog.Show (LocalizedStrings.MessageBox_NoProxyMediaRelinked, DisplayName, MessageBoxButtons.OK);
                        }
                        else
                        {
                            msg = String.Format (LocalizedStrings.MessageBox_ProxyMediaInProject, proxyMediaList.Count);
                            msg += "\n\n";
                            msg += String.Format (LocalizedStrings.MessageBox_ProxyMediaRelinked, nbRelinked);
                            msg += "\n\n";
                            msg += LocalizedStrings.MessageBox_RelinkComplete;
                            CalsaVel.Vegas.VegasUtilities.InformationDialog.Show (msg, DisplayName, MessageBoxButtons.OK);
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Catches any failure, such as an unreadable folder or duplicate proxy UMIDs, and
                // shows its full text.
                vegas.ShowError (LocalizedStrings.Err_Unexpected, ex.ToString());
            }
            finally
            {
                // Runs on every path so the base command handling always happens.
                base.OnInvoked (args);
            }
        }

        private UMID GetProxyRelatedToUMID (Media media)
        {
            // Null when the media has no data under this key, and then null is returned.
            byte[] umidData = media.CustomData.GetBytes (ProxyUMIDCustomDataID);

            UMID proxyUMID = null;
            if (umidData != null)
            {
                try
                {
                    // Bytes that the UMID constructor rejects also yield null, so that media is
                    // treated as not being a proxy.
                    proxyUMID = new UMID (umidData);
                } catch (System.Exception)
                {
                    // Ignore
                    proxyUMID = null;
                }
            }
            return proxyUMID;
        }

        private string ShowFolderBrowseDialog (string title, string path)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog ();
            dialog.Description = title;
            // Only existing folders are searched, so creating a new one is not offered.
            dialog.ShowNewFolderButton = false;

            if (path.Length > 0)
            {
                dialog.SelectedPath = path;
            }
            
            // Stays null on cancel, which the caller's loop takes as the signal to stop.
            string resultPath = null;
            // Show the FolderBrowserDialog.
            if (DialogResult.OK == dialog.ShowDialog ())
            {
                resultPath = dialog.SelectedPath;
            }
            return resultPath;
        }
    }
}
