/*
 * Logging categories are bit flags. A category counts as active when its bit is set in an integer
 * preference read from the host application.
 */
namespace CalsaVel.Vegas.UnifiedExplorer
{
    class AdvancedDebugOutput
    {
        public enum DebugType
        {
            None = 0,
            Measurement = 1 << 0,
            FileSystemWatcher = 1 << 1,
            All = 7,
        }

        static bool IsLoggingActiveFor(DebugType type)
        {
            return ((ExplorerUserControl.Windows.Vegas?.GetPreference(TPreferenceIntType.Features__UnifiedExplorerAdvancedLogg)) & (int)type) != 0;
        }

        public static void DebugLog(DebugType type, string text)
        {
            IsLoggingActiveFor(type);
        }
    }
}
