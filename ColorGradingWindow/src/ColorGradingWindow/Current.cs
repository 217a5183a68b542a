/*
 * Holds process-wide mutable statics for the active drag object, line setting, axis lock and view
 * offset.
 */
namespace ColorGradingWindow
{
    public class Current
    {
        public static DragObject currentDragObject = DragObject.None;
        public static LineSetting currentLineSetting = LineSetting.Smooth;
        public static bool AxisLocked = false;
        public static double ViewOffset = 0;
    
    }
}
