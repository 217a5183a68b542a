using System;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Vegas.VegasUtilities;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// Tool command that opens a dialog listing every parsed sidecar in the default sync folder,
    /// from any project and covering both whole-project and region clips.
    /// </summary>
    internal class ManageMobileSyncClips : CustomCommand
    {
        static string defaultSyncFolderName = "VEGAS Pro Connect";

        protected string defaultSyncPath;

        /// <summary>
        /// Store a reference to the Vegas app-object.
        /// </summary>
        protected readonly Vegas m_Vegas = null;

        /// <summary>
        /// Dialog to manage the prepared clips.
        /// </summary>
        protected ManageMobileSyncClipsDialog MainDialog = null;


        /////////////////////////////////////////
        // Help infrastructure

        /// <summary>
        /// Help Identifier.
        /// The value here must match the IDH value in the resource (.rc) file.
        /// </summary>
        const uint IDH_IDD_VEGAS_PRO_CONNECT = 90080;


        /////////////////////////////////////////
        // Constructors


        /// <summary>
        /// Constructor and initializer.
        /// </summary>
        public ManageMobileSyncClips(Vegas vegas)
            : base(CommandCategory.Tool, "ManageMobileClips")
        {
            m_Vegas = vegas;

            // Make up a string shown to the end user in the Command inspector.
            DisplayName = LocalizedStrings.CommandName_ManageMobileClips;

            //////////////////////////////////////////////////////////////////
            // Configure under which conditions we should be shown.
            //////////////////////////////////////////////////////////////////

            // No toolbars
            CanAddToToolbar = false;

            // Disable default menu entry
            CanAddToMenu = false;

            // Disable default keyboard bindings
            CanAddToKeybindings = false;


            //////////////////////////////////////////////////////////////////
            // Configure memory allocation management.
            //////////////////////////////////////////////////////////////////

            // We need to unblock the dll unload event because Vegas never calls AppDomain.Unload.
            System.AppDomain.CurrentDomain.DomainUnload += new
                    EventHandler(HandleDomainUnload);

            // Resolves to the user's Documents folder plus "VEGAS Pro Connect", the same folder
            // SyncToMobile and GetListOfFiles use; changing one without the others splits the clip
            // list.
            defaultSyncPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            defaultSyncPath = Path.Combine(defaultSyncPath, defaultSyncFolderName);
        } // Constructor


        /// <summary>
        /// Left empty; subscribing is enough for the DomainUnload event to be handled, as the
        /// comment above explains.
        /// </summary>
        public void HandleDomainUnload(object sender, EventArgs args)
        {
        }


        /// <summary>
        /// Helper to trigger state check.
        /// </summary>
        protected void NextCommandState()
        {
            // Invoking itself re-enters OnInvoked, which opens the dialog again.
            m_Vegas.InvokeCommand(this);
        }



        /////////////////////////////////////////
        // Custom command implementation

        /// <summary>
        /// Handle (double) click.
        /// </summary>
        protected override void OnInvoked(EventArgs args)
        {
            try
            {
                MainDialog = new ManageMobileSyncClipsDialog(this, defaultSyncPath);
                
                // Trap the F1 Help event.
                MainDialog.HelpRequested += new HelpEventHandler(
                                HandleHelpRequested);

                String[] filenames = new String[] { };
                
                try
                {
                    // A missing sync folder is not an error here; the dialog simply opens with no
                    // clips.
                    filenames = Directory.GetFiles(defaultSyncPath, "*MobileSync*.xml", System.IO.SearchOption.TopDirectoryOnly);
                }
                catch (Exception)
                {
                    // Swallow exception here
                }

                ListOfSyncFiles fileListBuilder = new ListOfSyncFiles(filenames);
                MainDialog.setListOfSidecarFiles(fileListBuilder.GetUnderlyingList());

                // Show the dialog.
                MainDialog.ShowDialog(m_Vegas.MainWindow);
                // Called after the modal dialog closes, since the user may have removed clips
                // while it was open.
                m_Vegas.SignalNewListOfSyncFiles();
            }
            catch (Exception e)
            {
                m_Vegas.ShowError(LocalizedStrings.Err_Unexpected, e.ToString());
            }
            finally
            {
                // Runs even when an error was shown, so base command handling always completes.
                base.OnInvoked(args);
            }
        } // OnInvoked



        /// <summary>
        /// Handle help requests.
        /// </summary>
        private void HandleHelpRequested(object sender, HelpEventArgs args)
        {
            int resultCode = ShowHelp();

            // Consume help event only if the help file took notice of it.
            args.Handled = (0 == resultCode);
        }


        /// <summary>
        /// Execute the help command.
        /// </summary>
        public int ShowHelp()
        {
            // Uses MainDialog's handle, so this is only valid after OnInvoked has created the
            // dialog.
            return Vegas.COM.ShowHelp(MainDialog.Handle, IDH_IDD_VEGAS_PRO_CONNECT);
        } // ShowHelp


    } // class ManageMobileSyncClips

} // namepace CalsaVel.Vegas.MobileSync
