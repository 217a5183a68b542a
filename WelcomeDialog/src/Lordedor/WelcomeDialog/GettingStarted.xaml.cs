/*
 * Hosts the getting-started page and makes itself the binding source, so its XAML can reach the
 * Localization strings.
 */
using CalsaVel.Vegas.WelcomeDialog.Localization;
using System.Windows.Controls;

namespace CalsaVel.Lordedor.WelcomeDialog
{
    /// <summary>
    /// Interaktionslogik für GettingStarted.xaml
    /// </summary>
    public partial class GettingStarted : UserControl
    {
        public GettingStartedPage Localization { get; } = new GettingStartedPage();

        public GettingStarted()
        {
            // Set before InitializeComponent so bindings created from the XAML resolve against
            // this control.
            this.DataContext = this;
            InitializeComponent();
        }
    }
}
