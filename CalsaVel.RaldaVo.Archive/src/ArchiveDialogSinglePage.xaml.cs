/*
 * Collects the archive project file and options on one page. On Finish it runs the same
 * project-file checks as the project page, followed by the offline-media confirmation of the media
 * page, and then ends the wizard with Finish. It either opens the wizard directly or follows the
 * type page; m_isFirstPage decides whether Back is allowed. SetupSkins converts skin colors to
 * brushes and publishes them as page resources. Each failed check shows a message and returns so
 * the user can correct the choice and press Finish again. Yes answers are kept in fields, so a
 * prompt is not repeated.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalsaVel.Vegas;
using Microsoft.Win32;
using CalsaVel.RaldaVo.Skins;
using Button = System.Windows.Controls.Button;


namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// The main Archive dialog interface.
    /// </summary>
    public partial class ArchiveDialogSinglePage : WizardBase
    {
        /// <summary>
        /// Path already accepted for overwrite, either by the prompt in GoForward or by the browse
        /// dialog.
        /// </summary>
        private string m_overwriteConfirmed;
        /// <summary>
        /// True after the user accepts offline media; later Finish presses skip the media scan.
        /// </summary>
        private bool m_offlineConfirmed;
        /// <summary>
        /// False when an earlier page leads here, so Back returns to it.
        /// </summary>
        private bool m_isFirstPage;

        /// <summary>
        /// Opens the wizard directly, so Back is disabled.
        /// </summary>
        public ArchiveDialogSinglePage(ArchiveChoices dataContext) : this(dataContext, true)
        {
        }

        public ArchiveDialogSinglePage(ArchiveChoices dataContext, bool isFirstPage)
            : base(dataContext)
        {
            InitializeComponent();
            SetupSkins();
            m_isFirstPage = isFirstPage;
            this.Loaded += ArchiveDialogSinglePage_Loaded;
            // No page follows this one: its forward button reads Finish.
            Controls.IsLastPage = true;
            // When another page leads here, the controls are told this is not the only page.
            if (!isFirstPage)
            {
                Controls.IsOnlyPage = false;
            }
            // Puts the caret at the end of the prefilled name, with nothing selected.
            FileTextBox.Select(FileTextBox.Text.Length, 0);
        }

        private void ArchiveDialogSinglePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Null when the page is not hosted in an ArchiveDialog, and then nothing is resized.
            ArchiveDialog archiveDialog = Window.GetWindow(this) as ArchiveDialog;
            if (archiveDialog != null)
            {
                archiveDialog.ApplyFcpXmlDialogSize();
            }
        }

        #region Skins

        /// <summary>
        /// Brushes built by SetupSkins. The names match the resource keys some of them are stored
        /// under, such as ColorBG and ColorD.
        /// </summary>
        public System.Windows.Media.Brush ColorBG { get; set; }
        public System.Windows.Media.Brush ColorD { get; set; }
        public System.Windows.Media.Brush ColorM { get; set; }
        public System.Windows.Media.Brush ColorL { get; set; }
        public System.Windows.Media.Brush ColorEdge { get; set; }
        public System.Windows.Media.Brush ColorHover { get; set; }
        public System.Windows.Media.Brush ColorFocus { get; set; }
        public System.Windows.Media.Brush ColorText { get; set; }
        public System.Windows.Media.Brush ColorTextGrey { get; set; }
        public System.Windows.Media.Brush ColorIconOutline { get; set; }
        public System.Windows.Media.Brush ColorIconBase { get; set; }
        public System.Windows.Media.Brush ColorIconGray { get; set; }

        /// <summary>
        /// Copies alpha, red, green and blue unchanged to turn a skin color into a WPF color.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(
                color.A, color.R, color.G, color.B);
        }
        /// <summary>
        /// Called from the constructor right after InitializeComponent. Builds one brush per skin
        /// color and stores it in the page's resources under fixed keys. Several keys share one
        /// brush: ColorD is both scrollbar background and foreground, and ColorHover serves both
        /// HoverColor and ScrollbarHoverColor.
        /// </summary>
        public void SetupSkins()
        {

            // skin coloring hookups
            this.ColorBG = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlDarkDark));
            this.ColorD = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlDark));
            this.ColorM = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLight));
            this.ColorL = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLightLight));
            this.ColorEdge = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.Background));
            this.ColorHover = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ButtonHighlight));
            this.ColorFocus = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.HighlightText));
            this.ColorText = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ButtonText));
            this.ColorTextGrey = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.GrayText));
            this.ColorIconOutline = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconOutline));
            this.ColorIconBase = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconBase));
            this.ColorIconGray = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconGray));



            //---------WPF Skin Hookups


            // UI Backgrounds
            this.Resources["ColorBG"] = ColorBG;
            this.Resources["ColorD"] = ColorD;
            this.Resources["ColorM"] = ColorM;
            this.Resources["ColorL"] = ColorL;
            this.Resources["ColorEdge"] = ColorEdge;

            //Button/Slider States
            this.Resources["HoverColor"] = ColorHover;
            this.Resources["FocusColor"] = ColorFocus;

            //Text formatting color
            this.Resources["TextColor"] = ColorText;
            this.Resources["TextColorGrey"] = ColorTextGrey;


            // Scrollbar and arrow keys reuse existing brushes rather than adding skin colors.
            this.Resources["ScrollbarColor"] = ColorL;
            this.Resources["ScrollbarHoverColor"] = ColorHover;
            this.Resources["ScrollbarBackgroundColor"] = ColorD;
            this.Resources["ScrollbarForegroundColor"] = ColorD;
            this.Resources["ScrollArrowColor"] = ColorText;


            this.Resources["IconOutline"] = ColorIconOutline;
            this.Resources["IconBase"] = ColorIconBase;
            this.Resources["IconGray"] = ColorIconGray;

        }

        #endregion Skins



        /// <summary>
        /// No page follows, so GoForward ends the wizard with Finish instead of Forward.
        /// </summary>
        protected override WizardBase GetNextPage()
        {
            return null;
        }

        /// <summary>
        /// As the first page there is nothing to go back to; after the type page, Back returns to it.
        /// </summary>
        protected override bool CanGoBack()
        {
            return !m_isFirstPage;
        }

        /// <summary>
        /// Finish stays disabled until an archive type is set and a file name entered.
        /// </summary>
        protected override bool CanGoForward()
        {
            if (Choices.ArchiveType == null)
            {
                return false;
            }

            if (Choices.ProjectFile == null)
            {
                return false;
            }

            if (Choices.ProjectFile == String.Empty)
            {
                return false;
            }

            return base.CanGoForward();
        }

        /// <summary>
        /// Accepts a path only if it is non-empty, has no invalid path characters, has no invalid
        /// file-name characters in its last segment, and is not an existing folder. C:\x\a*b.veg
        /// splits its file name into a and b.veg, two parts, so it is rejected.
        /// </summary>
        private bool IsValidFileName(String path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }

            // Path calls throw on invalid path characters, such as the quotes of a pasted "C:\a.veg".
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            String[] parts = Path.GetFileName(path).Split(Path.GetInvalidFileNameChars());
            if (1 != parts.Length)
            {
                return false;
            }

            if (Directory.Exists(path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each check below either passes or shows a message and returns. Declining a prompt also
        /// returns, so Finish is reached only when every check passes.
        /// </summary>
        protected override void GoForward()
        {
            // Archiving onto the open project's own file is refused.
            if (Choices.Project != null &&
                Choices.Project.FilePath == Choices.ProjectFile)
            {
                String text = String.Format(LocalizedStrings.DialogText_SameProjectFile, Choices.ProjectFile);
                String title = LocalizedStrings.DialogTitle_SameProjectFile;
                Vegas.VegasUtilities.InformationDialog.ShowDialogOk(title, text);
                return;
            }

            // Runs before File.Exists and GetDirectoryName below, which rely on a well-formed
            // path.
            if (!IsValidFileName(Choices.ProjectFile))
            {
                String text = String.Format(LocalizedStrings.DialogText_InvalidProjectFile, Choices.ProjectFile);
                String title = LocalizedStrings.DialogTitle_InvalidProjectFile;
                Vegas.VegasUtilities.InformationDialog.ShowDialogOk(title, text);
                return;
            }

            // confirm overwrite
            if (File.Exists(Choices.ProjectFile))
            {
                // Asks once per path: after a yes, pressing Finish again with the same name skips
                // the prompt.
                if (Choices.ProjectFile != m_overwriteConfirmed)
                {
                    String text = String.Format(LocalizedStrings.DialogText_OverwriteProjectFile, Choices.ProjectFile);
                    String title = LocalizedStrings.DialogTitle_OverwriteProjectFile;
                    if (Vegas.VegasUtilities.InformationDialog.ShowDialogYesNo(title, text))
                    {
                        m_overwriteConfirmed = Choices.ProjectFile;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // For a new file only its folder must exist; nothing is created here.
                String directory = Path.GetDirectoryName(Choices.ProjectFile);
                if (!Directory.Exists(directory))
                {
                    String text = String.Format(LocalizedStrings.DialogText_MissingProjectFolder, directory);
                    String title = LocalizedStrings.DialogTitle_MissingProjectFolder;
                    Vegas.VegasUtilities.InformationDialog.ShowDialogOk(title, text);
                    return;
                }
            }

            // The scan needs a project, and runs only when media is included and offline files
            // have not yet been accepted.
            if (Choices.IncludeMedia &&
                !m_offlineConfirmed &&
                Choices.Project != null)
            {
                // examine project to see if there are any offline media
                int offlineInPool = 0;
                int offlineInProject = 0;
                // offlineInPool counts every offline item, and offlineInProject counts those also
                // used at least once. Two offline items, one of them used, give 2 and 1.
                foreach (Media media in Choices.Project.MediaPool)
                {
                    if (media.IsOffline())
                    {
                        ++offlineInPool;
                        if (media.UseCount > 0)
                        {
                            ++offlineInProject;
                        }
                    }
                }

                // if media offline confirm that is OK
                if (offlineInProject > 0 ||
                    (offlineInPool > 0 && !Choices.ExcludeUnusedMedia))
                {
                    // A prompt appears for any used offline item, or for unused ones unless unused
                    // media is excluded. One unused offline item with ExcludeUnusedMedia set gives
                    // no prompt.
                    String title = LocalizedStrings.DialogTitle_OfflineFiles;

                    String text = LocalizedStrings.DialogText_OfflineFilesInPool;
                    if (offlineInProject > 0)
                    {
                        // The timeline text wins whenever any used item is offline.
                        text = LocalizedStrings.DialogText_OfflineFilesInTimeline;
                    }

                    if (Vegas.VegasUtilities.InformationDialog.ShowDialogYesNo(title, text))
                    {
                        m_offlineConfirmed = true;
                    }
                    else
                    {
                        // Answering no stays on this page, with the overwrite answer still
                        // remembered.
                        return;
                    }
                }
            }

            // All checks passed; this page ends the wizard, which leads to wizardReturn in the
            // dialog.
            Finish();
        }

        private void BrowseProjectFileButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.SaveFileDialog dlg
                = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.Title = LocalizedStrings.Title_SelectProjectFile;

                // Starts browsing from the folder and name of the current choice; an empty box or
                // invalid path characters would make these path calls throw.
                if (!String.IsNullOrWhiteSpace(Choices.ProjectFile) &&
                    Choices.ProjectFile.IndexOfAny(Path.GetInvalidPathChars()) < 0)
                {
                    // Only reached with a non-blank path free of invalid path characters, so these
                    // calls do not throw.
                    dlg.InitialDirectory = Path.GetDirectoryName(Choices.ProjectFile);
                    dlg.FileName = Path.GetFileName(Choices.ProjectFile);
                }
                dlg.OverwritePrompt = true;

                // capture extension
                String ext = Choices.ArchiveType != null ? Choices.ArchiveType.ProjectFileExtension : null;
                if (ext != null)
                {
                    dlg.AddExtension = true;
                    dlg.DefaultExt = ext;
                    // With an extension such as .veg, the filter becomes the type's title followed
                    // by |*.veg, and a name typed without an extension gets .veg added.
                    dlg.Filter = Choices.ArchiveType.LocalizedTitle + "|*" + ext;
                }

                // show dialog
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // confirmed overwrite in the dialog
                    m_overwriteConfirmed = dlg.FileName;
                    // Since m_overwriteConfirmed now holds this path, GoForward will not ask about
                    // overwriting it again.
                    Choices.ProjectFile = dlg.FileName;
                }
            }
        }

    }
}
