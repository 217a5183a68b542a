using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.Vegas.Slideshow
{
    /// <summary>
    /// A simple extension to FlowLayoutPanel that prevents auto-scrolling behavior on child selection
    /// </summary>
    class NoAutoScrollFlowLayoutPanel : FlowLayoutPanel
    {
        /// <summary>
        /// The same applies whenever a child becomes active, such as a click on one that is only
        /// partly visible.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            // Returning the current location prevents the panel from
            // scrolling to the active control when the panel loses and regains focus
            return this.AutoScrollPosition;
        }
    }
}
