/*
 * Base for wizard pages built on a WPF PageFunction. It binds the Back, Forward and Stop
 * navigation commands to overridable checks and actions, and blocks Forward while HasViolations is
 * true. Forward first lets the archive type conform the choices, then asks for the next page,
 * skipping pages that ask to be skipped. It subscribes to that page's Return, so a Finished or
 * Canceled result bubbles back through every earlier page. All pages share the ArchiveChoices
 * instance passed to them at construction.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace CalsaVel.RaldaVo.Archive
{
	//
	// this base class provides the Back and Forward buttons and key bindings
	//
	public abstract class WizardBase : System.Windows.Navigation.PageFunction<Result>, System.ComponentModel.INotifyPropertyChanged
	{
		private ArchiveChoices choices;

		public ArchiveChoices Choices
		{
			get
			{
				return choices;
			}
		}

		/// <summary>
		/// Pages set this to block Forward; its changes are turned into PropertyChanged so bindings
		/// on the page see them.
		/// </summary>
		public static readonly DependencyProperty hasViolationsProperty = DependencyProperty.Register("HasViolations", typeof(bool), typeof(WizardBase), new UIPropertyMetadata(false));

		public bool HasViolations
		{
			get { return (bool)GetValue(hasViolationsProperty); }
			set { SetValue(hasViolationsProperty, value); }
		}

		private readonly DependencyPropertyDescriptor hasViolationsPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(hasViolationsProperty, typeof(WizardBase));
		private EventHandler hasViolationsChangeHandler;

		public WizardBase(ArchiveChoices choices) : base()
		{
			this.choices = choices;
			// Bindings on the page resolve against the page itself.
			this.DataContext = this;
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, BackCmdExecuted, CanBackCmdExecute));
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, FwdCmdExecuted, CanFwdCmdExecute));
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseStop, CancelCmdExecuted, CanCancelCmdExecute));

			hasViolationsChangeHandler = new EventHandler(HasViolationsPropertyChanged);
			// Removing before adding leaves one subscription after repeated Loaded events;
			// Unloaded drops it so the descriptor stops referring to the page.
			this.Loaded += (s, e) =>
			{
				hasViolationsPropertyDescriptor.RemoveValueChanged(this, hasViolationsChangeHandler);
				hasViolationsPropertyDescriptor.AddValueChanged(this, hasViolationsChangeHandler);
			};
			this.Unloaded += (s, e) => hasViolationsPropertyDescriptor.RemoveValueChanged(this, hasViolationsChangeHandler);
		}

		~WizardBase()
		{
			hasViolationsPropertyDescriptor.RemoveValueChanged(this, hasViolationsChangeHandler);
		}

		private void HasViolationsPropertyChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("HasViolations");
		}

		#region Navigation Commands

		private void BackCmdExecuted(object target, ExecutedRoutedEventArgs e)
		{
			if (CanGoBack())
			{
				GoBack();
			}
		}

		private void CanBackCmdExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = CanGoBack();
		}

		private void FwdCmdExecuted(object target, ExecutedRoutedEventArgs e)
		{
			if (CanGoForward())
			{
				GoForward();
			}
		}

		private void CanFwdCmdExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = CanGoForward();
		}

		private void CancelCmdExecuted(object target, ExecutedRoutedEventArgs e)
		{
			Cancel();
		}

		private void CanCancelCmdExecute(object target, CanExecuteRoutedEventArgs e)
		{
			// Cancel is always enabled.
			e.CanExecute = true;
		}

		#endregion Navigation Commands

		#region Virtual Methods

		protected virtual bool CanGoBack()
		{
			return true;
		}

		protected virtual void GoBack()
		{
			Back();
		}

		protected virtual bool CanGoForward()
		{
			return !HasViolations;
		}

		protected virtual void GoForward()
		{
			Forward();
		}

		protected virtual bool ShouldSkip()
		{
			return false;
		}

		#endregion Virtual Methods

		#region Navigation Methods

		protected void Back()
		{
			// navigate back to the previous page
			this.NavigationService.GoBack();
		}

		protected void Forward()
		{
			// go to the next page
			if (choices.ArchiveType != null)
			{
				// Conform runs before the next page is built, so that page sees the adjusted
				// choices.
				choices.ArchiveType.Conform(choices);
			}

			WizardBase page = GetNextPage();
			// Skipped pages are stepped over through their own GetNextPage: with A, then B
			// (skipped), then C, navigation goes to C, and if the chain runs out the wizard
			// finishes.
			while (page != null && page.ShouldSkip())
			{
				page = page.GetNextPage();
			}
			
			if (page != null)
			{
				// Each next page's Return is re-raised on this page, chaining the result back to
				// the start page.
				page.Return += wizardPage_Return;

				this.NavigationService.Navigate(page);
			}
			else
			{
				// finished early
				Finish();
			}
		}

		protected void Cancel()
		{
			// cancel early, return canceled
			OnReturn(new ReturnEventArgs<Result>(Result.Canceled));
		}

		protected void Finish()
		{
			// finish, return finished
			OnReturn(new ReturnEventArgs<Result>(Result.Finished));
		}

		protected virtual void wizardPage_Return(object sender, ReturnEventArgs<Result> e)
		{
			// continue to return
			OnReturn(e);
		}

		abstract protected WizardBase GetNextPage();

		#endregion Navigation Methods

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(params string[] propertyNames)
		{
			PropertyChangedEventHandler e = PropertyChanged;
			if (e != null)
			{
				foreach (string propertyName in propertyNames)
				{
					e(this, new PropertyChangedEventArgs(propertyName));
				}
			}
		}
	}
}
