using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.MediaProperties
{
    /// <summary>
    /// OK applies through the controller; the other button finishes without applying. OK is shown
    /// and the other button reads "Cancel" only while an editable page is present.
    /// </summary>
    public partial class DialogButtons : UserControl
    {
        private MediaPropertiesController _controller;

        public DialogButtons()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public void InjectController(MediaPropertiesController controller)
        {
            _controller = controller;
        }

        /// <summary>The pages are added after the window is built, so their kinds are read on Loaded.</summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Window.GetWindow(this) is MediaProperties mediaProperties)
            {
                OkButton.Visibility = mediaProperties.IsReadOnlyVisibility;
                CancelButton.Content = mediaProperties.DialogButtonText;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            _controller.TriggerApply();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            _controller.TriggerFinished();
        }
    }
}
