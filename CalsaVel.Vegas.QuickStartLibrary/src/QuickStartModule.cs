using System;
using System.Collections;

namespace CalsaVel.Vegas.QuickStartLibrary
{
	/// <summary>
	/// Registers one View command that opens the quick start pane in a dock view, or brings it to the
	/// front when it is already open. The pane is created only when the command runs.
	/// </summary>
	public class QuickStartModule : ICustomCommandModule
	{
		private Vegas myVegas;
		private CustomCommand myViewCommand = new CustomCommand(CommandCategory.View, "QuickStartCommand");

		public void InitializeModule(Vegas vegas)
		{
			myVegas = vegas;
		}

		public ICollection GetCustomCommands()
		{
			myViewCommand.DisplayName = "QuickStart";
			myViewCommand.Invoked += HandleInvoked;
			return new CustomCommand[] { myViewCommand };
		}

		private void HandleInvoked(object sender, EventArgs args)
		{
			string title = Vegas.LRZ("QuickStart.Title");
			if (!myVegas.ActivateDockView(title))
			{
				DockableControlWPF view = new DockableControlWPF(title);
				view.SetWPFChild(new QuickStartPane(myVegas));
				myVegas.LoadDockView(view);
			}
		}
	}
}
