/*
 * Lists recent and backup projects supplied by OpenProjectController and sends the user's choice
 * back to it, either a specific project or a request to browse for one. The control is its own
 * DataContext, and its list properties read through to the controller on every access.
 */
using CalsaVel.Vegas.WelcomeDialog;
using CalsaVel.Vegas.WelcomeDialog.Localization;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Lordedor.WelcomeDialog
{
    /// <summary>
    /// Interaktionslogik für OpenProject.xaml
    /// </summary>
    public partial class OpenProject : UserControl
    {
        private OpenProjectController m_openProjectController;
        public OpenProjectPage Localization { get; } = new OpenProjectPage();

        public OpenProject(OpenProjectController openProjectController)
        {
            m_openProjectController = openProjectController;
            this.DataContext = this;
            InitializeComponent();
        }

        public ObservableCollection<ProjectInformation> RecentProjects => m_openProjectController.RecentProjects;

        public ObservableCollection<ProjectInformation> BackupProjects => m_openProjectController.BackupProjects;

        /// <summary>
        /// Computed from the controller's backup list on each read; this class raises no
        /// PropertyChanged for it.
        /// </summary>
        public bool HasBackupProjects => (BackupProjects.Count > 0);

        private void TriggerOpenProjectBrowser(object sender, RoutedEventArgs e)
        {
            m_openProjectController.TriggerOpenProject();
        }

        private void TriggerOpenProject(object sender, RoutedEventArgs e)
        {
            // Each project entry carries its ProjectInformation as DataContext; this handler opens
            // that project, while TriggerOpenProjectBrowser uses the overload without an argument.
            ProjectInformation openProjectProperties = (sender as FrameworkElement).DataContext as ProjectInformation;
            m_openProjectController.TriggerOpenProject(openProjectProperties);
        }
    }
}
