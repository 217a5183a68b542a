/*
 * Hosts the archive wizard in a navigation window. The constructor loads saved settings into an
 * ArchiveChoices object and adjusts the proposed project file path. It then navigates to a
 * WizardStart that wraps either the single settings page, when an archive type is supplied, or the
 * type selection page. When the wizard ends, wizardReturn stores the folder of the chosen project
 * file as LastFolder and sets DialogResult. Once the native window exists, the title bar gains a
 * help button whose system command is routed to ShowHelp, which picks a help topic from the
 * archive type.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Navigation;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveDialog.xaml
    /// </summary>
    public partial class ArchiveDialog : NavigationWindow
    {
        /// <summary>
        /// Created once in the constructor and handed to every wizard page, which read and write
        /// the user's selections through it.
        /// </summary>
        private ArchiveChoices choices;

        public ArchiveChoices Choices
        {
            get { return choices; }
        }

        /// <summary>
        /// Win32 values: the extended style that shows the title-bar help button, the index for
        /// reading and writing extended styles, and the system command sent when that button is
        /// pressed.
        /// </summary>
        private const uint WS_EX_CONTEXTHELP = 0x00000400;
        private const int GWL_EXSTYLE = -20;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CONTEXTHELP = 0xF180;
        /// <summary>
        /// Help topic used by ShowHelp when the archive type supplies none.
        /// </summary>
        private const uint IDH_IDD_EXPORT_OTHER = 0x00015FE2;

        #region PInvoke

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        #endregion

        /// <summary>
        /// Chains to the main constructor with no project. Settings then come from the local
        /// application data folder, and the pages' same-project and offline-media checks do not
        /// run.
        /// </summary>
        public ArchiveDialog(String projectFileName, IArchiveType archiveType)
            : this(projectFileName, null, archiveType)
        {
        }

        public ArchiveDialog(String oldProjectFileName, Project project, IArchiveType archiveType)
        {

            // Default settings location. It is replaced below by the Vegas application data path
            // only when a project is given and the Vegas lookup succeeds.
            string settingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (project != null)
            {
                // Any failure to reach Vegas keeps the default folder.
                try
                {
                    Vegas.Vegas vegas = Vegas.DomainManager.VegasDomainManager.GetVegas();
                    settingsFolder = vegas.GetApplicationDataPath(System.Environment.SpecialFolder.LocalApplicationData);
                }
                catch (Exception) { }
            }

            string settingsFile = Path.Combine(settingsFolder, "VegasArchive.settings");
            XmlSettings settings = new XmlSettings(settingsFile);

            // A missing or unreadable settings file is ignored, so ArchiveChoices is built from
            // whatever the settings object holds after the failed load.
            try
            {
                settings.Load();
            }
            catch (Exception) { }

            this.choices = new ArchiveChoices(settings);
            this.choices.Project = project;

            // strip off the path of the proposed filename and use the path
            // of the set project file
            if (oldProjectFileName != null &&
                !"".Equals(oldProjectFileName))
            {
                // Example: if the stored choice is D:\Archive\old.veg and the proposed name is
                // C:\Work\Show.veg, the result is D:\Archive\Show.veg.
                this.choices.ProjectFile = Path.Combine(
                    Path.GetDirectoryName(
                    this.choices.ProjectFile),
                    Path.GetFileName(oldProjectFileName));
            }

            // If an archive type was supplied, use it
            if (archiveType != null)
            {
                // Set before InitialConform runs, so the implementor receives choices that already
                // carry this type.
                this.choices.ArchiveType = archiveType;

                // Give the interface implementor a chance to setup before going
                archiveType.InitialConform(this.choices);
            }

            // Hides the built-in navigation bar; the pages supply their own back, next and cancel
            // buttons.
            ShowsNavigationUI = false;
            InitializeComponent();
            // Runs after InitializeComponent so the markup's size values are in place before they
            // are widened.
            ApplyFcpXmlDialogSize();

            // If the archive type was given, skip type page
            WizardBase first;
            if (archiveType != null)
            {
                first = new ArchiveDialogSinglePage(this.choices);
            }
            else
            {
                first = new ArchiveDialogTypePage(this.choices);
            }

            WizardStart start = new WizardStart(this.choices, first);
            // wizardReturn runs when the wizard reports its result.
            start.End += new EndHandler(wizardReturn);
            Navigate(start);
        }

        /// <summary>
        /// Widens the window for the FCP XML options: a Width of 480 becomes 560, while a wider
        /// window keeps its width. Clearing Height and MinHeight lets the height follow the
        /// content. This runs in the constructor and again from the project and single pages'
        /// Loaded handlers, so the size follows the current choices.
        /// </summary>
        internal void ApplyFcpXmlDialogSize()
        {
            if (choices != null && choices.ShowFcpXmlOptions)
            {
                // Keep FCP XML dialog large enough so wrapped labels display fully.
                this.MinWidth = 560;

                Width = Math.Max(Width, MinWidth);
                MinHeight = 0;
                SizeToContent = SizeToContent.Height;
                ClearValue(HeightProperty);
            }
        }

        /// <summary>
        /// The native handle exists only once the source is initialized, so the help button style
        /// and the message hook are added here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            uint exstyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            exstyle |= WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, exstyle);

            HwndSource hWndSource = (HwndSource)HwndSource.FromVisual(this);
            hWndSource.AddHook(new HwndSourceHook(HelpHook));
        }

        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSCOMMAND)
            {
                // The system uses the low four bits of the command value, so they are masked off
                // before comparing.
                if (((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
                {
                    ShowHelp();
                    // Marks the message handled so the window's default handling of this command
                    // is skipped.
                    handled = true;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Uses the archive type's own help ID when it implements IArchiveTypeHelpProvider, and
        /// IDH_IDD_EXPORT_OTHER otherwise. Returns the result of the Vegas help call.
        /// </summary>
        public int ShowHelp()
        {
            uint helpId = IDH_IDD_EXPORT_OTHER;
            if (choices.ArchiveType != null)
            {
                if (choices.ArchiveType is IArchiveTypeHelpProvider helpProvider)
                {
                    helpId = helpProvider.HelpID;
                }
            }

            IntPtr handle = new WindowInteropHelper(this).Handle;
            return Vegas.Vegas.COM.ShowHelp(handle, helpId);
        }

        private void wizardReturn(object sender, Result result)
        {
            // update last used settings on Next-Finish
            if (result == Result.Finished)
            {
                // saving the last used settings is not essential, so failures are ignored
                try
                {
                    XmlSettings settings = choices.Settings;
                    // Settings are written only when they have a file to write to.
                    if (settings != null)
                    {
                        if (settings.SettingsFile != null)
                        {
                            settings.SetString("LastFolder", Path.GetDirectoryName(choices.ProjectFile));
                            settings.Save();
                        }
                    }
                }
                catch (Exception)
                {
                }

            }

            // A DialogResult already set is kept; otherwise Finished maps to true and any other
            // result to false. Setting it closes a window shown with ShowDialog.
            if (DialogResult == null)
                DialogResult = (result == Result.Finished);
        }
    }
}
