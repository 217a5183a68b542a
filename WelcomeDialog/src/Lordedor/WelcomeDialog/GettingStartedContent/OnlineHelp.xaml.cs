/*
 * Shows the online help entries and opens the link that belongs to whichever button was clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Lordedor.WelcomeDialog.GettingStartedContent
{
    /// <summary>
    /// Interaktionslogik für OnlineHelp.xaml
    /// </summary>
    public partial class OnlineHelp : UserControl
    {
        public WebLinks Links { get; } = new WebLinks();

        public OnlineHelp()
        {
            this.DataContext = this;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button carries its WebLink as DataContext; OpenLink records the click by ID,
            // starts the URL and ignores any exception.
            WebLink webLink = (sender as Button).DataContext as WebLink;
            webLink.OpenLink();
        }
    }
}
