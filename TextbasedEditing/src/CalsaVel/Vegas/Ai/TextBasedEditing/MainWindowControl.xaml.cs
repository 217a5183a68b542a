using System.Windows.Controls;

namespace CalsaVel.Vegas.Ai.TextBasedEditing
{
    /// <summary>
    /// WPF content of TextBasedEditingView: holds the arrangers control with its three views.
    /// The view calls InitializeComponent after construction.
    /// </summary>
    public partial class MainWindowControl : UserControl
    {
        public Vegas Vegas { get; }

        public MainWindowControl(Vegas vegas)
        {
            Vegas = vegas;
        }
    }
}
