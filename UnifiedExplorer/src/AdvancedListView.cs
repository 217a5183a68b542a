/*
 * Makes the inherited AnchorItem, the selection anchor of the list, a public property so that code
 * outside the list view can read and set it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class AdvancedListView : ListView
    {
        public new object AnchorItem
        {
            get { return base.AnchorItem; }
            set { base.AnchorItem = value; }
        }
    }
}
