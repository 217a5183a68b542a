/*
 * Supplies the localized tooltip texts for the explorer item buttons, each looked up through
 * Vegas.LRZ with a fixed key on every read rather than cached.
 */
namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ExplorerToolTip
    {
        public static string Add
        {
            get { return Vegas.LRZ("UnifiedExplorer.Menu.AddToTimeline"); }
        }
        public static string Play
        {
            get { return Vegas.LRZ("UnifiedExplorer.Menu.Play"); }
        }
        public static string Trim
        {
            get { return Vegas.LRZ("UnifiedExplorer.Menu.Trim"); }
        }
        public static string More
        {
            get { return Vegas.LRZ("UnifiedExplorer.Menu.More"); }
        }
    }
}
