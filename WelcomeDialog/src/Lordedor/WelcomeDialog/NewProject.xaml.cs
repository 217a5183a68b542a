/*
 * Lets the user choose a use case, a resolution and a frame rate for a new project, then hands
 * them to NewProjectController. The control is its own DataContext and raises PropertyChanged for
 * CurrentResolutions and CurrentFrameRates, so bindings refresh when the checked use-case button
 * or the frame-rate type changes. On construction it restores the selection indices loaded from
 * the controller, then derives both current lists from whatever ended up selected. When the
 * controller raises ProjectCreated, the current indices are saved back for the next load.
 */
using CalsaVel.Vegas.WelcomeDialog;
using CalsaVel.Vegas.WelcomeDialog.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Lordedor.WelcomeDialog
{
    /// <summary>
    /// Interaktionslogik für NewProject.xaml
    /// </summary>
    public partial class NewProject : UserControl, INotifyPropertyChanged
    {
        private NewProjectController m_newProjectController;

        public NewProjectPage Localization { get; } = new NewProjectPage();

        /// <summary>
        /// Backing fields for CurrentResolutions and CurrentFrameRates; assigning them directly
        /// skips PropertyChanged, so bindings would not refresh.
        /// </summary>
        public Resolutions m_currentResolutions;
        public FrameRates m_currentFrameRates;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling setter's name, for example "CurrentResolutions",
        /// so setters call this without arguments.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public NewProject(NewProjectController newProjectController)
        {
            m_newProjectController = newProjectController;
            // Saves the selection indices each time the controller raises ProjectCreated, so a
            // later RestoreProjectSettings starts from the last used choices.
            m_newProjectController.ProjectCreated += (unused) =>
            {
                SaveCurrentProjectSettings();
            };

            this.DataContext = this;

            InitializeComponent();

            // Must follow InitializeComponent because it writes to the named radio buttons and
            // combo boxes; the two calls after it then read the selection that results, either
            // restored or the XAML default.
            RestoreProjectSettings();
            InitializeInitialUseCase();
            UpdateCurrentFrameRateType();
        }

        public UseCases UseCases => ProjectPresets.UseCases;

        public Resolutions CurrentResolutions
        {
            get => m_currentResolutions;
            set
            {
                // Assigning an equal value raises no notification.
                if (m_currentResolutions != value)
                {
                    m_currentResolutions = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private Collection<RadioButton> UseCaseRadioButtons
        {
            get
            {
                // A new collection is built on every access, and its order defines what
                // UseCaseIndex means in saved settings, so reordering it would make stored indices
                // pick a different format.
                return new Collection<RadioButton>()
                {
                    WidescreenFormat,
                    PortraitFormat,
                    SquareFormat,
                    FullscreenFormat,
                    ScopeFormat
                };
            }
        }

        public FrameRateTypes FrameRateTypes => ProjectPresets.FrameRateTypes;
        public FrameRates CurrentFrameRates
        {
            get => m_currentFrameRates;
            set
            {
                if (m_currentFrameRates != value)
                {
                    m_currentFrameRates = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private void InitializeInitialUseCase()
        {
            // Requires a checked use-case button: with none, GetSelectedUseCaseIndex returns -1
            // and the collection indexer throws.
            CurrentResolutions = (UseCaseRadioButtons[GetSelectedUseCaseIndex()].DataContext as Resolutions);
        }

        private int GetSelectedUseCaseIndex()
        {
            // IsChecked is a nullable bool; GetValueOrDefault treats null as unchecked, and the
            // first checked button wins.
            RadioButton selected = UseCaseRadioButtons.FirstOrDefault(item => item.IsChecked.GetValueOrDefault());
            if (selected != null)
            {
                return UseCaseRadioButtons.IndexOf(selected);
            }
            else
            {
                return -1;
            }
        }

        private void RestoreProjectSettings()
        {
            // -1 marks a missing setting, matching what GetSelectedUseCaseIndex and an unselected
            // ComboBox report.
            Func<int, bool> isSettingAvailable = (int index) => { return index != -1; };
            NewProjectSettings settings = m_newProjectController.LoadProjectSettings();
            // Only -1 is filtered out, so any other stored index must still fit the current button
            // and item lists.
            if (isSettingAvailable(settings.UseCaseIndex))
                UseCaseRadioButtons[settings.UseCaseIndex].IsChecked = true;
            if (isSettingAvailable(settings.ResolutionIndex))
                ResolutionComboBox.SelectedIndex = settings.ResolutionIndex;
            if (isSettingAvailable(settings.FrameRateTypeIndex))
                FrameRateTypeComboBox.SelectedIndex = settings.FrameRateTypeIndex;
            if (isSettingAvailable(settings.FrameRateIndex))
                FrameRateComboBox.SelectedIndex = settings.FrameRateIndex;
        }

        private void SaveCurrentProjectSettings()
        {
            // Stores positions rather than values, so a restore reproduces the same choices only
            // while the lists keep their order; -1 is stored for anything left unselected.
            NewProjectSettings settings = new NewProjectSettings()
            {
                UseCaseIndex = GetSelectedUseCaseIndex(),
                ResolutionIndex = ResolutionComboBox.SelectedIndex,
                FrameRateTypeIndex = FrameRateTypeComboBox.SelectedIndex,
                FrameRateIndex = FrameRateComboBox.SelectedIndex
            };
            m_newProjectController.SaveProjectSettings(settings);
        }

        private void UpdateCurrentFrameRateType()
        {
            // Each frame-rate type item is an element whose DataContext holds its FrameRates list;
            // a selected item is required here.
            CurrentFrameRates = (FrameRateTypeComboBox.SelectedItem as FrameworkElement).DataContext as FrameRates;
        }

        private void UseCase_Checked(object sender, RoutedEventArgs e)
        {
            CurrentResolutions = (sender as FrameworkElement).DataContext as Resolutions;
        }

        private void FramerateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCurrentFrameRateType();
        }

        private void CreateProject_Click(object sender, RoutedEventArgs e)
        {
            // Resolution and frame-rate entries are ComboBoxItems whose Content is the Resolution
            // or FrameRate object, and both combo boxes need a selection when the button is
            // clicked.
            Resolution resolution = (ResolutionComboBox.SelectedItem as ComboBoxItem).Content as Resolution;
            FrameRate frameRate = (FrameRateComboBox.SelectedItem as ComboBoxItem).Content as FrameRate;
            ProjectProperties properties = new ProjectProperties() { FrameRate = frameRate, Resolution = resolution };
            m_newProjectController.TriggerCreateNewProject(properties);
        }

        private void AdvancedSettings_Click(object sender, RoutedEventArgs e)
        {
            m_newProjectController.TriggerAdvancedProject();
        }
    }
}
