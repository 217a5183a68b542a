using System.Windows.Navigation;

namespace CalsaVel.RaldaVo.Archive
{
	//
	// this start page forwards to the first wizard page and reports the final result
	//
	public class WizardStart : WizardBase
	{
		/// <summary>
		/// Invisible entry page that hosts the wizard and reports how it ended.
		/// </summary>
		private WizardBase page1;

		public event EndHandler End;

		public WizardStart(ArchiveChoices choices, WizardBase page1) : base(choices)
		{
			this.page1 = page1;
		}

		protected override WizardBase GetNextPage()
		{
			return this.page1;
		}

		protected override void Start()
		{
			base.Start();
			// Kept alive so the journal holds this instance, which owns the End subscribers.
			this.KeepAlive = true;
			// Moves straight to the first real page as soon as navigation starts.
			Forward();
		}

		protected override void wizardPage_Return(object sender, ReturnEventArgs<Result> e)
		{
			// call end handlers
			if (End != null)
			{
				// Subscribers receive Finished or Canceled from whichever page ended the wizard.
				End(this, e.Result);
			}

			OnReturn(null);
		}
	}
}
