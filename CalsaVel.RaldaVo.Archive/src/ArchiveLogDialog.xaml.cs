/*
 * Window that shows a block of caller-supplied text under a path label, with the title and the
 * close-button caption also supplied; the button just closes it.
 */
using System.Windows;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveLogDialog.xaml
    /// </summary>
    public partial class ArchiveLogDialog : Window
    {
        public ArchiveLogDialog(string title, string pathLabel, string text, string closeText)
        {
            InitializeComponent();
            Title = title;
            PathText.Text = pathLabel;
            // A null text is shown as empty.
            LogText.Text = text ?? string.Empty;
            CloseButton.Content = closeText;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
