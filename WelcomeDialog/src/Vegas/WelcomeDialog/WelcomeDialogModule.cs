/*
 * Adds a host command that opens a modal welcome window with tabs for creating a project, opening
 * a project and getting started, and reports the user's choices to analytics. HandleInvoked calls
 * CreateWelcomeDialog, which builds one VegasWrapper shared by three controllers.
 * NewProjectController and OpenProjectController raise events when a project is created or opened.
 * The module routes those events to WelcomeDialogController.TriggerFinished, whose Finished event
 * closes the window, and also to Analytics, which forwards each event to Vegas.COM.VATrack.
 * ProjectPresets supplies the resolution and frame-rate tables, and VegasWrapper maps every host
 * call and preference behind IVegasWrapper. InitializeModule must run before the command is
 * invoked, because m_vegas is read when the dialog is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalsaVel.Vegas;
using System.Windows;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using CalsaVel.Lordedor.WelcomeDialog;

#pragma warning disable 649

namespace CalsaVel.Vegas.WelcomeDialog
{
    public class WelcomeDialogModule : ICustomCommandModule
    {
        /// <summary>
        /// Set by InitializeModule and dereferenced by HandleInvoked and CreateWelcomeDialog, so
        /// the command only works after initialization.
        /// </summary>
        internal Vegas m_vegas;

        public void InitializeModule(Vegas vegas)
        {
            m_vegas = vegas;
            // Switches the current culture to the application's culture, so culture-dependent text
            // such as ProjectInformation.DateString follows the host's setting.
            System.Globalization.CultureInfo.CurrentCulture = m_vegas.AppCultureInfo;
        }

        public ICollection GetCustomCommands()
        {
            // The display name comes from a localized lookup, and the command is marked as not
            // addable to menus; the rest of its setup is done in the field initializer.
            mOpenWelcomeDialogGuiCommand.DisplayName = Vegas.LRZ("WelcomeDialog.Title");
            mOpenWelcomeDialogGuiCommand.Invoked += HandleInvoked;
            mOpenWelcomeDialogGuiCommand.CanAddToMenu = false;
            return new CustomCommand[] { mOpenWelcomeDialogGuiCommand };
        }

        /// <summary>
        /// Each read constructs a new resource dictionary and runs InitializeComponent again, so
        /// CreateWelcomeDialog's three reads create three separate instances.
        /// </summary>
        private TabIcons TabIcons
        {
            get { return new TabIcons(); }
        }

        static void ConnectTracking(WelcomeDialogController welcomeDialogController)
        {
            // Finished already has CheckShowOnStartupChanged and the window's Close attached, so
            // TrackSetShowOnStartUp, when it fires, is sent before TrackCloseDialog.
            welcomeDialogController.Finished += Analytics.TrackCloseDialog;
            welcomeDialogController.ShowOnStartUpChanged += Analytics.TrackSetShowOnStartUp;
        }

        static void ConnectTracking (NewProjectController newProjectController)
        {
            // A lambda is used because ProjectCreated carries the chosen properties; it records
            // the creation first and then the resolution and frame rate as two separate events.
            newProjectController.ProjectCreated += (properties) =>
            {
                Analytics.TrackCreateProject();
                Analytics.TrackSetProjectProperties(properties);
            };
            newProjectController.AdvancedProjectCreated += Analytics.TrackAvancedSettings;
        }

        static void ConnectTracking(OpenProjectController openProjectController)
        {
            openProjectController.RecentProjectOpened += Analytics.TrackOpenRecentProject;
            openProjectController.BackupProjectOpened += Analytics.TrackOpenBackupProject;
            openProjectController.ProjectBrowserOpened += Analytics.TrackOpenProjectBrowser;
        }

        /// <summary>
        /// Builds the window and wires the events so that any successful create or open action
        /// finishes the dialog before the analytics handlers run.
        /// </summary>
        WelcomeDialog CreateWelcomeDialog()
        {
            var vegasWrapper = new VegasWrapper(m_vegas);
            var welcomeDialogController = new WelcomeDialogController(vegasWrapper);
            var welcomeDialog = new WelcomeDialog(welcomeDialogController);

            var newProjectController = new NewProjectController(vegasWrapper);
            // The properties argument is discarded, because TriggerFinished takes no parameters.
            newProjectController.ProjectCreated += (unused) =>
            {
                welcomeDialogController.TriggerFinished();
            };
            newProjectController.AdvancedProjectCreated += welcomeDialogController.TriggerFinished;


            // The constructor fills RecentProjects right away, which queries preferences and
            // checks the file system while the dialog is being built.
            var OpenProjectController = new OpenProjectController(vegasWrapper);
            OpenProjectController.RecentProjectOpened += welcomeDialogController.TriggerFinished;
            OpenProjectController.BackupProjectOpened += welcomeDialogController.TriggerFinished;
            OpenProjectController.ProjectBrowserOpened += welcomeDialogController.TriggerFinished;

            // Tracking is attached after the finishing handlers, so for each controller event the
            // dialog closes first and the analytics call follows.
            ConnectTracking(welcomeDialogController);
            ConnectTracking(newProjectController);
            ConnectTracking(OpenProjectController);

            // The tabs are added in the order New Project, Open Project, Getting Started, and each
            // content page receives its own controller.
            welcomeDialog.TabPages.Add(new VegasControls.TabPage { Title = Localization.NewProjectPage.Title, Icon = TabIcons.NewProject, ContentPage = new NewProject(newProjectController) });
            welcomeDialog.TabPages.Add(new VegasControls.TabPage { Title = Localization.OpenProjectPage.Title, Icon = TabIcons.OpenProject, ContentPage = new OpenProject(OpenProjectController) });
            welcomeDialog.TabPages.Add(new VegasControls.TabPage { Title = Localization.GettingStartedPage.Title, Icon = TabIcons.Tutorials, ContentPage = new GettingStarted() });

            return welcomeDialog;
        }

        /// <summary>
        /// The owner is set through WindowInteropHelper to the host's main window handle, so the
        /// modal window belongs to the host. ShowDialog blocks until Finished calls Close. Any
        /// exception during building or showing is logged with its message and is not passed on to
        /// the host.
        /// </summary>
        private void HandleInvoked(System.Object sender, EventArgs args)
        {
            try
            {
                var dialog = CreateWelcomeDialog();
                var helper = new WindowInteropHelper(dialog);
                helper.Owner = m_vegas.MainWindow.Handle;
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                m_vegas.LogEvent("OpenWelcomeScreenCmd Init Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Created with category Other and the name "WelcomeDialog"; GetCustomCommands then sets
        /// the display name, the handler and the menu flag.
        /// </summary>
        private CustomCommand mOpenWelcomeDialogGuiCommand = new CustomCommand(CommandCategory.Other,
            "WelcomeDialog");
    }

    /// <summary>
    /// Every event goes through Track, which sends the fixed category "WelcomeDialog", an action, a
    /// value and an empty fourth argument to Vegas.COM.VATrack.
    /// </summary>
    public static class Analytics
    {
        public static void Track(string action, string value)
        {
            Vegas.COM.VATrack(trackingCategory, action, value, "");
        }

        public static void TrackCreateProject()
        {
            Track("CreateProject", "");
        }

        public static void TrackAvancedSettings()
        {
            Track("AdvancedSettings", "");
        }

        public static void TrackOpenRecentProject()
        {
            Track("OpenRecentProject", "");
        }

        public static void TrackOpenBackupProject()
        {
            Track("OpenBackupProject", "");
        }

        public static void TrackOpenProjectBrowser()
        {
            Track("OpenProjectBrowser", "");
        }

        public static void TrackSetResolution(Resolution resolution)
        {
            // Uses Resolution's W and H format codes with the fixed culture, so 1920 by 1080 is
            // sent as "1920 x 1080".
            Track("SetResolution", string.Format(culture, "{0:W} x {0:H}", resolution));
        }

        public static void TrackSetFrameRate(FrameRate frameRate)
        {
            // "G" gives the frame rate to three decimals, so 24000/1001 is sent as "23.976".
            Track("SetFrameRate", string.Format(culture, "{0:G}", frameRate));
        }

        public static void TrackSetProjectProperties(ProjectProperties projectProperties)
        {
            TrackSetResolution(projectProperties.Resolution);
            TrackSetFrameRate(projectProperties.FrameRate);
        }

        public static void TrackSetShowOnStartUp(bool showOnStartUp)
        {
            // Formats the bool with the en-US culture, so the value sent is "True" or "False".
            Track("SetShowOnStartUp", string.Format(culture, "{0}", showOnStartUp));
        }

        public static void TrackCloseDialog()
        {
            Track("CloseDialog", "");
        }

        public static void TrackOpenWebLink(string linkID)
        {
            Track("OpenWebLink", linkID);
        }

        /// <summary>
        /// A fixed en-US culture keeps tracked values independent of the culture set in
        /// InitializeModule; for example, 23.976 never becomes "23,976".
        /// </summary>
        static System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
        static string trackingCategory = "WelcomeDialog";
    }

    /// <summary>
    /// Holds four plain integer indexes that are saved to and loaded from host preferences exactly
    /// as given, without range checks.
    /// </summary>
    public class NewProjectSettings
    {
        public int UseCaseIndex { get; set; }
        public int ResolutionIndex { get; set; }
        public int FrameRateTypeIndex { get; set; }
        public int FrameRateIndex { get; set; }
    }

    public class NewProjectController
    {
        IVegasWrapper m_vegasWrapper;
        public event Action<ProjectProperties> ProjectCreated;
        public event Action AdvancedProjectCreated;

        public NewProjectController(IVegasWrapper vegasWrapper)
        {
            m_vegasWrapper = vegasWrapper;
        }

        /// <summary>
        /// Applies width, height and frame rate to the current project while the undo-block check
        /// is suppressed. The finally block turns suppression off even if a setter throws, and that
        /// exception still reaches TriggerCreateNewProject, which then skips ProjectCreated.
        /// </summary>
        private void SetupProject(ProjectProperties properties)
        {
            try
            {
                m_vegasWrapper.SuppressUndoBlockCheck(true);
                m_vegasWrapper.ProjectVideoWidth = properties.Resolution.Width;
                m_vegasWrapper.ProjectVideoHeight = properties.Resolution.Height;
                // The double from FrameRate.FPS is passed on as is; 30000/1001 gives about
                // 29.97003.
                m_vegasWrapper.ProjectVideoFrameRate = properties.FrameRate.FPS;
            }
            finally
            {
                m_vegasWrapper.SuppressUndoBlockCheck(false);
            }
        }

        /// <summary>
        /// Each index is written to its own integer preference; LoadProjectSettings reads back the
        /// same four preferences.
        /// </summary>
        public void SaveProjectSettings(NewProjectSettings settings)
        {
            m_vegasWrapper.PrefWelcomeDialogNewProjectUseCaseIndex = settings.UseCaseIndex;
            m_vegasWrapper.PrefWelcomeDialogNewProjectResolutionIndex = settings.ResolutionIndex;
            m_vegasWrapper.PrefWelcomeDialogNewProjectFrameRateTypeIndex = settings.FrameRateTypeIndex;
            m_vegasWrapper.PrefWelcomeDialogNewProjectFrameRateIndex = settings.FrameRateIndex;
        }

        public NewProjectSettings LoadProjectSettings()
        {
            return new NewProjectSettings
            {
                UseCaseIndex = m_vegasWrapper.PrefWelcomeDialogNewProjectUseCaseIndex,
                ResolutionIndex = m_vegasWrapper.PrefWelcomeDialogNewProjectResolutionIndex,
                FrameRateTypeIndex = m_vegasWrapper.PrefWelcomeDialogNewProjectFrameRateTypeIndex,
                FrameRateIndex = m_vegasWrapper.PrefWelcomeDialogNewProjectFrameRateIndex
            };
        }

        /// <summary>
        /// When the host's NewProject returns false, nothing is applied, no event is raised and the
        /// dialog stays open.
        /// </summary>
        public void TriggerCreateNewProject(ProjectProperties properties)
        {
            if (m_vegasWrapper.NewProject())
            {
                SetupProject(properties);
                ProjectCreated?.Invoke(properties);
            }
        }

        /// <summary>
        /// The host command is posted and AdvancedProjectCreated is raised right after, without
        /// checking any result, so this path always finishes the dialog.
        /// </summary>
        public void TriggerAdvancedProject()
        {
            m_vegasWrapper.OpenAdvancedProjectSettings();
            AdvancedProjectCreated?.Invoke();
        }
    }

    /// <summary>
    /// Wraps a FileInfo for binding, and every display property is read from it on demand.
    /// </summary>
    public class ProjectInformation
    {
        public ProjectInformation(string filePath)
        {
            FileInfo = new FileInfo(filePath);
        }

        public FileInfo FileInfo { get; set; }

        public DateTime DateLastModified => FileInfo.LastWriteTime;
        /// <summary>
        /// "F" is the full date and time pattern of the current culture, which InitializeModule
        /// sets to the application's culture.
        /// </summary>
        public string DateString => string.Format("{0:F}", DateLastModified);
        public string FullFilePath => FileInfo.FullName;

        public string Name => FileInfo.Name;
        public string Location => FileInfo.DirectoryName;
    }

    public class OpenProjectController
    {
        IVegasWrapper m_vegasWrapper;
        /// <summary>
        /// Observable collections let bound lists follow Add calls. RecentProjects is filled once,
        /// in the constructor.
        /// </summary>
        public ObservableCollection<ProjectInformation> RecentProjects { get; } = new ObservableCollection<ProjectInformation>();
        public ObservableCollection<ProjectInformation> BackupProjects { get; } = new ObservableCollection<ProjectInformation>();

        public event Action RecentProjectOpened;
        public event Action BackupProjectOpened;
        public event Action ProjectBrowserOpened;

        public OpenProjectController(IVegasWrapper vegasWrapper)
        {
            m_vegasWrapper = vegasWrapper;
            FillRecentProjects();
        }

        /// <summary>
        /// OpenProject(path) returns false when the host threw; in that case no event fires and the
        /// dialog stays open.
        /// </summary>
        public void TriggerOpenProject(ProjectInformation projectInfo)
        {
            if (m_vegasWrapper.OpenProject(projectInfo.FullFilePath))
            {
                TriggerProjectOpened(projectInfo);
            }
        }

        /// <summary>
        /// Returns true only when the host's file dialog reports OK, and only then is
        /// ProjectBrowserOpened raised.
        /// </summary>
        public void TriggerOpenProject()
        {
            if (m_vegasWrapper.OpenProject())
            {
                ProjectBrowserOpened?.Invoke();
            }
        }

        /// <summary>
        /// Reads recent-file slots 0 through PrefQuickfileMaxFiles minus 1 and skips empty or
        /// nonexistent paths, keeping slot order. For example, with a maximum of 9 and existing
        /// files only in slots 0, 1 and 4, the list holds three items.
        /// </summary>
        void FillRecentProjects()
        {
            var recentProjectsMax = m_vegasWrapper.PrefQuickfileMaxFiles;
            for (int i = 0; i < recentProjectsMax; i++)
            {
                var recentProjectPath = m_vegasWrapper.GetRecentProjectPath(i);
                if (!string.IsNullOrEmpty(recentProjectPath) && m_vegasWrapper.FileExists(recentProjectPath))
                {
                    RecentProjects.Add(new ProjectInformation(recentProjectPath));
                }
            }
        }

        /// <summary>
        /// Contains uses default reference equality, because ProjectInformation does not override
        /// Equals. An item matches only if it is the same instance stored in the collection. Both
        /// checks run, so an item found in both lists raises both events.
        /// </summary>
        void TriggerProjectOpened(ProjectInformation projectInfo)
        {
            if (RecentProjects.Contains(projectInfo))
            {
                RecentProjectOpened?.Invoke();
            }
            if (BackupProjects.Contains(projectInfo))
            {
                BackupProjectOpened?.Invoke();
            }
        }
    }

    public class Resolutions
    {
        public Resolution HD { get; set; }
        public Resolution FullHD { get; set; }
        public Resolution UltraHD { get; set; }
    }

    public class FrameRates
    {
        public FrameRate FPS24p { get; set; }
        public FrameRate FPS25p { get; set; }
        public FrameRate FPS30p { get; set; }
        public FrameRate FPS48p { get; set; }
        public FrameRate FPS50p { get; set; }
        public FrameRate FPS60p { get; set; }
        public FrameRate FPS120p { get; set; }
    }

    public class UseCases
    {
        public Resolutions Widescreen { get; set; }
        public Resolutions Fullscreen { get; set; }
        public Resolutions Portrait { get; set; }
        public Resolutions Square { get; set; }
        public Resolutions Scope { get; set; }
    }

    public class FrameRateTypes
    {
        public FrameRates Full { get; set; }
        public FrameRates Drop { get; set; }
    }

    /// <summary>
    /// Each property getter builds a new object graph, so changes made to a returned instance never
    /// affect later reads.
    /// </summary>
    public static class ProjectPresets
    {
        public static UseCases UseCases
        {
            get
            {
                // Widescreen is 16:9, Fullscreen is 4:3, Portrait swaps the widescreen sizes,
                // Square is 1:1, and Scope is about 2.39:1; for example, 2048 / 858 ≈ 2.387.
                return new UseCases
                {
                    Widescreen = new Resolutions
                    {
                        HD = new Resolution(1280, 720),
                        FullHD = new Resolution(1920, 1080),
                        UltraHD = new Resolution(3840, 2160)
                    },
                    Fullscreen = new Resolutions
                    {
                        HD = new Resolution(1280, 960),
                        FullHD = new Resolution(1920, 1440),
                        UltraHD = new Resolution(4096, 3072)
                    },
                    Portrait = new Resolutions
                    {
                        HD = new Resolution(720, 1280),
                        FullHD = new Resolution(1080, 1920),
                        UltraHD = new Resolution(2160, 3840)
                    },
                    Square = new Resolutions
                    {
                        HD = new Resolution(720, 720),
                        FullHD = new Resolution(1080, 1080),
                        UltraHD = new Resolution(2160, 2160)
                    },
                    Scope = new Resolutions
                    {
                        HD = new Resolution(1280, 536),
                        FullHD = new Resolution(2048, 858),
                        UltraHD = new Resolution(4096, 1716)
                    }
                };
            }
        }

        public static FrameRateTypes FrameRateTypes
        {
            get
            {
                // Full rates divide by 1000 and are exact, such as 60000/1000 = 60. Drop rates
                // divide by 1001, such as 60000/1001 ≈ 59.94.
                return new FrameRateTypes
                {
                    Full = new FrameRates
                    {
                        FPS24p = new FrameRate(24000, 1000),
                        FPS25p = new FrameRate(25000, 1000),
                        FPS30p = new FrameRate(30000, 1000),
                        FPS48p = new FrameRate(48000, 1000),
                        FPS50p = new FrameRate(50000, 1000),
                        FPS60p = new FrameRate(60000, 1000),
                        FPS120p = new FrameRate(120000, 1000)
                    },
                    Drop = new FrameRates
                    {
                        FPS24p = new FrameRate(24000, 1001),
                        FPS25p = new FrameRate(25000, 1001),
                        FPS30p = new FrameRate(30000, 1001),
                        FPS48p = new FrameRate(48000, 1001),
                        FPS50p = new FrameRate(50000, 1001),
                        FPS60p = new FrameRate(60000, 1001),
                        FPS120p = new FrameRate(120000, 1001)
                    }
                };
            }
        }
    }

    public class Resolution : IFormattable
    {
        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// A null or empty format becomes "G", and a null provider becomes the current culture.
        /// Codes are matched without regard to case, and any other code throws FormatException. "G"
        /// calls back into this method through string.Format with "W" and "H", which gives "1280 x
        /// 720".
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "G"; // G - format for General resolution string
            if (formatProvider == null) formatProvider = System.Globalization.CultureInfo.CurrentCulture;

            switch (format.ToUpperInvariant())
            {
                case "G":
                    return string.Format(formatProvider, "{0:W} x {0:H}", this);
                case "W":
                    return Width.ToString("G", formatProvider);
                case "H":
                    return Height.ToString("G", formatProvider);
                default:
                    throw new FormatException(string.Format("The {0} format string is not supported.", format));
            }
        }
    }

    public class FrameRate : IFormattable
    {
        public FrameRate(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public int Numerator { get; }
        public int Denominator { get; }

        /// <summary>
        /// Floating-point division, so a zero denominator gives infinity or NaN rather than an
        /// exception.
        /// </summary>
        public double FPS => (double)Numerator / Denominator;

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "G"; // G or F - format for frames per second
            if (formatProvider == null) formatProvider = System.Globalization.CultureInfo.CurrentCulture;

            switch (format.ToUpperInvariant())
            {
                case "G":
                case "F":
                    // "G" and "F" are the same here: three fixed decimals, so 25000/1000 gives
                    // "25.000" and 24000/1001 gives "23.976".
                    return FPS.ToString("F3", formatProvider);
                case "N":
                    return Numerator.ToString("G", formatProvider);
                case "D":
                    return Denominator.ToString("G", formatProvider);
                default:
                    throw new FormatException(string.Format("The {0} format string is not supported.", format));
            }
        }
    }

    public class ProjectProperties
    {
        public Resolution Resolution { get; set; }
        public FrameRate FrameRate { get; set; }
    }

    /// <summary>
    /// Implements IVegasWrapper over the host object. Each Pref property reads or writes one typed
    /// preference key, and the project video properties act on whatever project is current at the
    /// time.
    /// </summary>
    public class VegasWrapper : IVegasWrapper
    {
        /// <summary>
        /// The command id that OpenAdvancedProjectSettings posts through
        /// Vegas.COM.PostFrameCommand.
        /// </summary>
        const Int32 NEW_PROJECT_PROPERTIES = 32129;


        Vegas m_vegas;

        public VegasWrapper(Vegas vegas)
        {
            m_vegas = vegas;
        }

        public bool PrefAlwaysShowWelcomeScreen
        {
            get => m_vegas.GetPreference(TPreferenceBOOLType.DialogControlsDisplayShowOnStartup);
            set => m_vegas.SetPreference(TPreferenceBOOLType.DialogControlsDisplayShowOnStartup, value);
        }

        public int PrefWelcomeDialogNewProjectUseCaseIndex
        {
            get => m_vegas.GetPreference(TPreferenceIntType.WelcomeDialogNewProjectUseCaseIndex);
            set => m_vegas.SetPreference(TPreferenceIntType.WelcomeDialogNewProjectUseCaseIndex, value);
        }

        public int PrefWelcomeDialogNewProjectResolutionIndex
        {
            get => m_vegas.GetPreference(TPreferenceIntType.WelcomeDialogNewProjectResolutionIndex);
            set => m_vegas.SetPreference(TPreferenceIntType.WelcomeDialogNewProjectResolutionIndex, value);
        }

        public int PrefWelcomeDialogNewProjectFrameRateTypeIndex
        {
            get => m_vegas.GetPreference(TPreferenceIntType.WelcomeDialogNewProjectFrameRateTypeIndex);
            set => m_vegas.SetPreference(TPreferenceIntType.WelcomeDialogNewProjectFrameRateTypeIndex, value);
        }

        public int PrefWelcomeDialogNewProjectFrameRateIndex
        {
            get => m_vegas.GetPreference(TPreferenceIntType.WelcomeDialogNewProjectFrameRateIndex);
            set => m_vegas.SetPreference(TPreferenceIntType.WelcomeDialogNewProjectFrameRateIndex, value);
        }

        public uint PrefQuickfileMaxFiles
        {
            get => m_vegas.GetPreference(TPreferenceUnsignedIntType.QuickfileMaxFiles);
            set => m_vegas.SetPreference(TPreferenceUnsignedIntType.QuickfileMaxFiles, value);
        }

        /// <summary>
        /// Reads and writes go to m_vegas.Project at the moment of the call, so after NewProject
        /// succeeds they apply to the new project.
        /// </summary>
        public int ProjectVideoWidth
        {
            get => m_vegas.Project.Video.Width;
            set => m_vegas.Project.Video.Width = value;
        }

        public int ProjectVideoHeight
        {
            get => m_vegas.Project.Video.Height;
            set => m_vegas.Project.Video.Height = value;
        }

        public double ProjectVideoFrameRate
        {
            get => m_vegas.Project.Video.FrameRate;
            set => m_vegas.Project.Video.FrameRate = value;
        }

        public bool IsTrialMode => m_vegas.IsTrialMode;

        public bool IsDemoMode => m_vegas.IsDemoMode;

        public bool NewProject()
        {
            return m_vegas.NewProject();
        }

        public void OpenAdvancedProjectSettings()
        {
            Vegas.COM.PostFrameCommand(NEW_PROJECT_PROPERTIES);
        }

        /// <summary>
        /// Catches every exception thrown by the function and returns the given fallback value
        /// instead.
        /// </summary>
        T TryExecute<T>(Func<T> function, T resultOnFail)
        {
            try
            {
                return function.Invoke();
            }
            catch
            {
                return resultOnFail;
            }
        }

        public bool OpenProject()
        {
            // Abort is the fallback, so an exception from the file dialog counts as not opened,
            // the same as a cancel.
            var result = TryExecute(m_vegas.OpenFileDialog, System.Windows.Forms.DialogResult.Abort);
            return result == System.Windows.Forms.DialogResult.OK;
        }

        public bool OpenProject(string projectPath)
        {
            // Returns true once OpenFile returns without throwing; the host gives no other success
            // signal here.
            return TryExecute(() => { m_vegas.OpenFile(projectPath); return true; }, false);
        }

        public string GetRecentProjectPath(int index)
        {
            return m_vegas.GetRecentProjectPath(index);
        }

        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// The flag is passed straight to Vegas.COM; true suppresses the check and false restores
        /// it.
        /// </summary>
        public void SuppressUndoBlockCheck(bool undoBlockCheck)
        {
            Vegas.COM.SuppressUndoBlockCheck(undoBlockCheck);
        }
    }

    /// <summary>
    /// Holds the show-on-startup preference and the Finished event that closes the window; every
    /// create, open, close-button and Escape path ends here.
    /// </summary>
    public class WelcomeDialogController
    {
        IVegasWrapper m_vegasWrapper;
        bool m_initialShowOnStartUp;

        public event Action Finished;
        public event Action<bool> ShowOnStartUpChanged;

        public WelcomeDialogController(IVegasWrapper vegasWrapper)
        {
            m_vegasWrapper = vegasWrapper;
            // A snapshot is taken before the user can change anything. The constructor subscribes
            // CheckShowOnStartupChanged before any other handler can, so it runs first on
            // Finished.
            m_initialShowOnStartUp = ShowOnStartUp;
            Finished += CheckShowOnStartupChanged;
        }

        public bool ShowOnStartUp
        {
            get { return m_vegasWrapper.PrefAlwaysShowWelcomeScreen; }
            set { m_vegasWrapper.PrefAlwaysShowWelcomeScreen = value; }
        }

        /// <summary>
        /// The buy button is shown in trial or demo mode, and demo mode does not allow turning off
        /// show-at-start.
        /// </summary>
        public bool ShowBuyButton => m_vegasWrapper.IsTrialMode || m_vegasWrapper.IsDemoMode;

        public bool DisableShowAtStartAllowed => !m_vegasWrapper.IsDemoMode;

        public void TriggerFinished()
        {
            Finished?.Invoke();
        }

        void CheckShowOnStartupChanged()
        {
            // Only the net change is compared. For example, a starting value of true unchecked
            // once raises the event with false, but unchecking and checking again raises nothing.
            if (m_initialShowOnStartUp != ShowOnStartUp)
            {
                ShowOnStartUpChanged?.Invoke(ShowOnStartUp);
            }
        }
    }

    /// <summary>
    /// Interaction logic for Logo.xaml
    /// </summary>
    public partial class Logo : System.Windows.Controls.UserControl
    {
        public Logo()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaction logic for TabIcons.xaml
    /// </summary>
    public partial class TabIcons : ResourceDictionary
    {
        /// <summary>
        /// The DataTemplate properties look up resources by key, and the `as` cast yields null if
        /// an entry is missing or is not a DataTemplate.
        /// </summary>
        public TabIcons()
        {
            InitializeComponent();
        }

        public DataTemplate NewProject => this["ic_welcome_new"] as DataTemplate;

        public DataTemplate OpenProject => this["ic_welcome_open"] as DataTemplate;

        public DataTemplate Tutorials => this["ic_welcome_start"] as DataTemplate;

        public DataTemplate WhatsNew => this["ic_welcome_insight"] as DataTemplate;
    }

    /// <summary>
    /// Interaction logic for WelcomeDialog.xaml
    /// </summary>
    public partial class WelcomeDialog : Window
    {
        WelcomeDialogController m_welcomeDialogController;

        public Localization.WelcomeDialog Localization { get; } = new Localization.WelcomeDialog();

        /// <summary>
        /// DataContext is set to the window itself before InitializeComponent, so XAML bindings use
        /// this window's properties. Subscribing Close makes every Finished end ShowDialog.
        /// </summary>
        public WelcomeDialog(WelcomeDialogController controller)
        {
            m_welcomeDialogController = controller;
            DataContext = this;
            InitializeComponent();
            m_welcomeDialogController.Finished += Close;
        }

        /// <summary>
        /// Exposes the TabView's own collection, so pages added here appear directly as tabs;
        /// TabView only exists after InitializeComponent.
        /// </summary>
        public ObservableCollection<VegasControls.TabPage> TabPages => TabView.Tabs;

        public bool ShowBuyButton
        {
            get
            {
                return m_welcomeDialogController.ShowBuyButton;
            }
        }

        public bool DisableShowAtStartAllowed
        {
            get
            {
                return m_welcomeDialogController.DisableShowAtStartAllowed;
            }
        }

        /// <summary>
        /// Writes go straight to the host preference, so a change is stored even before the dialog
        /// closes.
        /// </summary>
        public bool ShowOnStartUp
        {
            get { return m_welcomeDialogController.ShowOnStartUp; }
            set { m_welcomeDialogController.ShowOnStartUp = value; }
        }

        /// <summary>
        /// A routed-event handler for XAML buttons; it finishes the dialog through the controller,
        /// so the close is also tracked.
        /// </summary>
        public void TriggerFinished(object sender, RoutedEventArgs e)
        {
            m_welcomeDialogController.TriggerFinished();
        }

        /// <summary>
        /// Escape goes through the same finishing path as the close button, including the
        /// CloseDialog tracking and the show-on-startup check.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                m_welcomeDialogController.TriggerFinished();
            }
        }

        /// <summary>
        /// Opens the homepage link, and any exception is swallowed without logging, so the dialog
        /// stays usable.
        /// </summary>
        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CalsaVel.Lordedor.WelcomeDialog.GettingStartedContent.WebLinks.LordedorHomepage.OpenLink();
            }
            catch (Exception)
            {
                // no log if error
            }
        }
    }
}
