/*
 * Declares what the dialog needs from the host application: persisted preferences, the current
 * project's video width, height and frame rate, trial and demo flags, and calls that create or
 * open projects, read recent project paths and check files.
 */
namespace CalsaVel.Vegas.WelcomeDialog
{
    public interface IVegasWrapper
    {
        bool PrefAlwaysShowWelcomeScreen { get; set; }

        int PrefWelcomeDialogNewProjectUseCaseIndex { get; set; }
        int PrefWelcomeDialogNewProjectResolutionIndex { get; set; }
        int PrefWelcomeDialogNewProjectFrameRateTypeIndex { get; set; }
        int PrefWelcomeDialogNewProjectFrameRateIndex { get; set; }

        /// <summary>
        /// Declared unsigned, unlike the int index preferences above, so no implementation can be
        /// given a negative count.
        /// </summary>
        uint PrefQuickfileMaxFiles { get; set; }

        int ProjectVideoWidth { get; set; }
        int ProjectVideoHeight { get; set; }
        double ProjectVideoFrameRate { get; set; }

        bool IsTrialMode { get; }
        bool IsDemoMode { get; }

        bool NewProject();
        void OpenAdvancedProjectSettings();

        bool OpenProject();
        bool OpenProject(string projectPath);

        string GetRecentProjectPath(int index);

        bool FileExists(string filePath);
        void SuppressUndoBlockCheck(bool undoBlockCheck);
    }
}
