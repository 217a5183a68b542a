/*
 * Wizard page reached from the project page when media is to be included; it is skipped when the
 * chosen archive type cannot include media. Before moving on to the summary page, it scans the
 * project's media pool for offline files and asks the user to confirm. A yes is kept for the life
 * of the page, so later Next presses go straight through.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveDialogMediaPage.xaml
    /// </summary>
    public partial class ArchiveDialogMediaPage : WizardBase
    {
        private bool m_offlineConfirmed;

        public ArchiveDialogMediaPage(ArchiveChoices dataContext)
            : base(dataContext)
        {
            InitializeComponent();
        }

        protected override WizardBase GetNextPage()
        {
            return new ArchiveDialogSummaryPage(Choices);
        }

        protected override bool ShouldSkip()
        {
            // A null archive type never causes a skip.
            return Choices.ArchiveType != null && !Choices.ArchiveType.CanIncludeMedia;
        }

        protected override void GoForward()
        {
            // The scan needs a project. With none, or with media excluded, the page moves on at
            // once.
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
                    // media is excluded. For example, one unused offline item with
                    // ExcludeUnusedMedia set gives no prompt.
                    String title = LocalizedStrings.DialogTitle_OfflineFiles;

                    String text = LocalizedStrings.DialogText_OfflineFilesInPool;
                    // The timeline text wins whenever any used item is offline.
                    if (offlineInProject > 0)
                    {
                        text = LocalizedStrings.DialogText_OfflineFilesInTimeline;
                    }

                    if (Vegas.VegasUtilities.InformationDialog.ShowDialogYesNo(title, text))
                    {
                        m_offlineConfirmed = true;
                    }
                    else
                    {
                        // Answering no stays on this page.
                        return;
                    }
                }
            }

            Forward();
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            Back();
        }

        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            GoForward();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }
    }
}
