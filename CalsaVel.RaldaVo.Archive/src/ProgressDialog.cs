/*
 * WPF window that shows archive progress and lets the user cancel, close, open the project's
 * folder or view the log. It is its own DataContext, so OverallProgress, CurrentProgress,
 * CurrentLabel and Done raise PropertyChanged for the XAML bindings, and the constructor wires
 * four routed commands to handlers. Callers update the properties, subscribe to Cancel, Finish and
 * ShowLog, and end a run with MarkFinished. Closing the window before Done counts as a cancel.
 * Brushes built from Skins.Skins.Colors are stored in the window's resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Interaction logic for ProgressDialog.xaml
	/// </summary>
	public partial class ProgressDialog : Window, INotifyPropertyChanged
	{
		// BEGIN Skins
		// BEGIN WPF
		public System.Windows.Media.Brush ColorBG { get; set; }
		public System.Windows.Media.Brush ColorD { get; set; }
		public System.Windows.Media.Brush ColorM { get; set; }
		public System.Windows.Media.Brush ColorL { get; set; }
		public System.Windows.Media.Brush ColorEdge { get; set; }
		public System.Windows.Media.Brush ColorHover { get; set; }
		public System.Windows.Media.Brush ColorFocus { get; set; }
		public System.Windows.Media.Brush ColorText { get; set; }
		public System.Windows.Media.Brush ColorTextGrey { get; set; }
		public System.Windows.Media.Brush ColorIconOutline { get; set; }
		public System.Windows.Media.Brush ColorIconBase { get; set; }
		public System.Windows.Media.Brush ColorIconGray { get; set; }

		/// <summary>
		/// Copies the alpha, red, green and blue bytes unchanged, turning a System.Drawing colour
		/// into the WPF colour that SolidColorBrush needs.
		/// </summary>
		private System.Windows.Media.Color GetWPFColor(System.Drawing.Color color)
		{
			return System.Windows.Media.Color.FromArgb(
				color.A,
				color.R,
				color.G,
				color.B);
		}

		/// <summary>
		/// Builds one brush per skin colour and stores it under a resource key; some keys differ
		/// from the property names (ColorHover goes in as HoverColor), and the scrollbar keys reuse
		/// brushes already made.
		/// </summary>
		public void SetupSkins()
		{
			// Background on edit element
			ColorBG = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlDarkDark));
			// Highlighted items, arrows
			ColorD = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlDark));
			// Drop-down Background
			ColorM = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLight));
			// Scrollbar
			ColorL = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLightLight));
			// Borders
			ColorEdge = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.Background));
			// Hover color
			ColorHover = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ButtonHighlight));
			// Selected color
			ColorFocus = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.HighlightText));
			// Text color
			ColorText = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ButtonText));
			// Text color (greyed)
			ColorTextGrey = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.GrayText));
			// Icon outline
			ColorIconOutline = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconOutline));
			// Icon base
			ColorIconBase = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconBase));
			// Icon greyed
			ColorIconGray = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconGray));

			this.Resources["ColorBG"] = ColorBG;
			this.Resources["ColorD"] = ColorD;
			this.Resources["ColorM"] = ColorM;
			this.Resources["ColorL"] = ColorL;
			this.Resources["ColorEdge"] = ColorEdge;
			this.Resources["HoverColor"] = ColorHover;
			this.Resources["FocusColor"] = ColorFocus;
			this.Resources["TextColor"] = ColorText;
			this.Resources["TextColorGrey"] = ColorTextGrey;
			this.Resources["ScrollbarColor"] = ColorL;
			this.Resources["ScrollbarHoverColor"] = ColorHover;
			this.Resources["ScrollbarBackgroundColor"] = ColorD;
			this.Resources["ScrollbarForegroundColor"] = ColorD;
			this.Resources["ScrollArrowColor"] = ColorText;
			this.Resources["IconOutline"] = ColorIconOutline;
			this.Resources["IconBase"] = ColorIconBase;
			this.Resources["IconGray"] = ColorIconGray;
		}
		// END WPF
		// END Skins

		public static ICommand CancelCmd = new RoutedUICommand();
		public static ICommand CloseCmd = new RoutedUICommand();
		public static ICommand OpenFolderCmd = new RoutedUICommand();
		public static ICommand ShowLogCmd = new RoutedUICommand();

		private ArchiveChoices choices;
		/// <summary>
		/// Set when the window closes before Done; with isFinished it makes MarkFinished and the
		/// close-time Cancel each run at most once.
		/// </summary>
		private bool isCancelled = false;
		private bool isFinished = false;
		private int overallProgress = 0;
		private int currentProgress = 0;
		private bool done;
		private string currentLabel = LocalizedStrings.Label_Progress_Current;

		public event CancelEventHandler Cancel;
		public event FinishEventHandler Finish;
		public event ShowLogEventHandler ShowLog;

		public ArchiveChoices Choices { get { return this.choices; } }

		public string ProgressTitle
		{
			// Uses only the file name of the project path, e.g. C:\work\demo.prj gives Archiving:
			// demo.prj.
			get
			{
				return string.Format("Archiving: {0}", System.IO.Path.GetFileName(choices.ProjectFile));
			}
		}

		public int OverallProgress
		{
			get
			{
				return overallProgress;
			}

			set
			{
				overallProgress = value;
				OnPropertyChanged("OverallProgress");
			}
		}

		public int CurrentProgress
		{
			get
			{
				return currentProgress;
			}

			set
			{
				currentProgress = value;
				OnPropertyChanged("CurrentProgress");
			}
		}

		public string CurrentLabel
		{
			get
			{
				return this.currentLabel;
			}

			set
			{
				this.currentLabel = value;
				OnPropertyChanged("CurrentLabel");
			}
		}

		public bool Done
		{
			get
			{
				return done;
			}

			// Setting true first forces both percentages to 100; any set, true or false, hides
			// both bars' glow, raises PropertyChanged, makes WPF re-query CanExecute (ShowLogCmd
			// depends on Done) and raises Finish.
			private set
			{
				if (value && CurrentProgress != 100)
					CurrentProgress = 100;

				if (value && OverallProgress != 100)
					OverallProgress = 100;

				done = value;

				ProgressBarHelper.ChangeProgressBarAnimationVisibility(overallProgressBar, false);
				ProgressBarHelper.ChangeProgressBarAnimationVisibility(currentProgressBar, false);

				OnPropertyChanged("Done");
				CommandManager.InvalidateRequerySuggested();

				if (Finish != null)
					Finish.Invoke();
			}
		}

		public void MarkFinished(bool succeeded)
		{
			// Ignored once it has run or after the user cancelled, so a late completion cannot
			// change a cancelled dialog; on failure the error dialog comes before Done is set and
			// Finish is raised.
			if (isFinished || isCancelled)
				return;

			isFinished = true;

			// Appends the done text to the overall label; a null Content becomes an empty string,
			// leaving just ... and the done text.
			overallProgressLabel.Content = overallProgressLabel.Content?.ToString() + "..." + LocalizedStrings.Label_OverallProgress_Done;
			currentProgressLabel.Content = LocalizedStrings.Label_OverallProgress_Done;

			if (!succeeded)
			{
				CalsaVel.Vegas.VegasUtilities.InformationDialog.ShowDialogOk(
					LocalizedStrings.DialogTitle_ArchiveFailed,
					LocalizedStrings.DialogText_ArchiveFailed);
			}
			
			Done = true;
		}

		public ProgressDialog(ArchiveChoices choices)
		{
			this.choices = choices;

			this.DataContext = this;

			// Cancel can execute only while a Cancel handler is subscribed; ShowLog only once Done
			// is true and a ShowLog handler exists.
			this.CommandBindings.Add(
				new CommandBinding(CancelCmd, CancelExecuted, (object t, CanExecuteRoutedEventArgs e) => { e.CanExecute = (Cancel != null); }));
			this.CommandBindings.Add(
				new CommandBinding(CloseCmd, CloseExecuted, (object t, CanExecuteRoutedEventArgs e) => { e.CanExecute = true; }));
			this.CommandBindings.Add(
				new CommandBinding(OpenFolderCmd, OpenFolderExecuted, (object t, CanExecuteRoutedEventArgs e) => { e.CanExecute = true; }));
			this.CommandBindings.Add(
				new CommandBinding(ShowLogCmd, ShowLogExecuted, (object t, CanExecuteRoutedEventArgs e) => { e.CanExecute = Done && (ShowLog != null); }));

			// A close before Done, from either button or the title bar, is treated as a cancel and
			// raises Cancel once; after Done, closing raises nothing.
			this.Closing += (s, e) =>
			{
				if (!Done && !isCancelled)
				{
					isCancelled = true;
					if (Cancel != null)
						Cancel.Invoke();
				}
			};

			InitializeComponent();

			// BEGIN Skins
			SetupSkins();
			// END Skins
		}

		private void CancelExecuted(object target, ExecutedRoutedEventArgs e)
		{
			// Only closes; the Closing handler then raises Cancel if the run is not yet done.
			Close();
		}

		private void CloseExecuted(object target, ExecutedRoutedEventArgs e)
		{
			Close();
		}

		private void OpenFolderExecuted(object target, ExecutedRoutedEventArgs e)
		{
			// Hands the project file's folder path to the shell, which opens that folder.
			System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(Choices.ProjectFile));
		}

		private void ShowLogExecuted(object target, ExecutedRoutedEventArgs e)
		{
			if (ShowLog != null)
				ShowLog.Invoke();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(params string[] propertyNames)
		{
			// Copies the delegate to a local first so a subscriber leaving between the null check
			// and the call cannot cause a null invocation; each name raises its own event.
			var handler = this.PropertyChanged;

			if (handler != null)
			{
				foreach (var propertyName in propertyNames)
				{
					handler(this, new PropertyChangedEventArgs(propertyName));
				}
			}
		}

		private void OverallProgressBar_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ProgressBar overallProgressBar = (ProgressBar)sender;

			// Swaps cancel for close once the bar reaches its Maximum, for example when Done sets
			// OverallProgress to 100 and the Maximum is 100; nothing here swaps back.
			if (overallProgressBar.Value >= overallProgressBar.Maximum)
			{
				cancelButton.Visibility = System.Windows.Visibility.Hidden;
				closeButton.Visibility = System.Windows.Visibility.Visible;
			}
		}
	}
}
