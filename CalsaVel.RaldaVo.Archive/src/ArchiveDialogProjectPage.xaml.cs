/*
 * Wizard page holding the target project file name and the include options. It goes on to the
 * media page when media is included, or to the summary page otherwise. SetupSkins paints the
 * controls with brushes built from the skin colors, and the Loaded handler asks the hosting
 * ArchiveDialog to reapply its size. GoForward runs its checks in order and stops at the first
 * failure after showing a message. An overwrite answer, from the prompt or from the browse dialog,
 * is remembered by path in m_overwriteConfirmed.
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
using TextBox = System.Windows.Controls.TextBox;
using Label = System.Windows.Controls.Label;



namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveDialogProjectPage.xaml
    /// </summary>

    public partial class ArchiveDialogProjectPage : WizardBase
    {
        /// <summary>
        /// Path the user already agreed to overwrite; any other path asks again.
        /// </summary>
        private string m_overwriteConfirmed;

        public ArchiveDialogProjectPage(ArchiveChoices dataContext)
            : base(dataContext)
        {
            InitializeComponent();
            SetupSkins();
            this.Loaded += ArchiveDialogProjectPage_Loaded;
            // Puts the caret at the end of the prefilled name, with nothing selected.
            FileTextBox.Select(FileTextBox.Text.Length, 0);
        }

        private void ArchiveDialogProjectPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Null when the page is not hosted in an ArchiveDialog, and then nothing is resized.
            ArchiveDialog archiveDialog = Window.GetWindow(this) as ArchiveDialog;
            if (archiveDialog != null)
            {
                archiveDialog.ApplyFcpXmlDialogSize();
            }
        }

        /// <summary>
        /// Copies alpha, red, green and blue unchanged to turn a skin color into a WPF color.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(
                c.A, c.R, c.G, c.B);
        }


        public System.Windows.Media.Brush NormalColor { get; set; }
        public System.Windows.Media.Brush TextColor { get; set; }

        private void SetupSkins()
        {


            NormalColor = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLight));
            TextColor = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.WindowText));

            Button blah = BrowseProjectFileButton;
            TextBox bleh = FileTextBox;
            CheckBox blih = IncludeNestedCheckBox;
            // One brush is shared by all these controls' backgrounds, and another by their
            // foregrounds below.
            blih.Background = bleh.Background = blah.Background = IncludeMediaCheckBox.Background = IncludeProxyCheckBox.Background = NormalColor;
            Label buuh = ProjectFileLabel;
            Button bouh = BrowseProjectFileButton;
            TextBox bauh = FileTextBox;
            bauh.Foreground = bouh.Foreground = buuh.Foreground = blih.Foreground = IncludeMediaCheckBox.Foreground = IncludeProxyCheckBox.Foreground = TextColor;

        }


        protected override WizardBase GetNextPage()
        {
            if (Choices.IncludeMedia)
            {
                return new ArchiveDialogMediaPage(Choices);
            }

            return new ArchiveDialogSummaryPage(Choices);
        }

        protected override bool CanGoForward()
        {
            // Next stays disabled until a file name is entered.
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
        /// file-name characters in its last segment, and is not an existing folder. Splitting on
        /// the invalid characters gives one part only when none occur: C:\x\a*b.veg has the file
        /// name a*b.veg, which splits into a and b.veg, so it is rejected.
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
                // Asks once per path: after a yes, pressing Next again with the same name skips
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

            // All checks passed, so the wizard moves on to the page chosen by GetNextPage.
            Forward();
        }

        private void BrowseProjectFileButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.SaveFileDialog dlg
                = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.Title = LocalizedStrings.Title_SelectProjectFile;

                // An empty box or invalid path characters would make these path calls throw.
                if (!String.IsNullOrWhiteSpace(Choices.ProjectFile) &&
                    Choices.ProjectFile.IndexOfAny(Path.GetInvalidPathChars()) < 0)
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(Choices.ProjectFile);
                    dlg.FileName = Path.GetFileName(Choices.ProjectFile);
                }
                dlg.OverwritePrompt = true;

                // capture extension
                String ext = Choices.ArchiveType != null ? Choices.ArchiveType.ProjectFileExtension : null;
                // With an extension such as .veg, the filter becomes the type's title followed by
                // |*.veg, and a name typed without an extension gets .veg added.
                if (ext != null)
                {
                    dlg.AddExtension = true;
                    dlg.DefaultExt = ext;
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
