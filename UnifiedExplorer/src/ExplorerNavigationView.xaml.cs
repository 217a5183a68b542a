namespace CalsaVel.Vegas.UnifiedExplorer
{
	/// <summary>
	/// Interaction logic for ExplorerNavigation.xaml
	/// </summary>
	public partial class ExplorerNavigationView : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// Dispose does the same work as Quit, so calling both runs the shutdown twice.
			Quit();
		}
	}
}
