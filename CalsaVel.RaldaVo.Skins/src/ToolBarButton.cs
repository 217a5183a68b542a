/*
 * Raises ButtonClick with the sender and arguments it is given. The skinned ToolBar calls
 * PerformButtonClick from its OnButtonClick.
 */
using System;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Summary description for ToolBarButton.
	/// </summary>
	public class ToolBarButton : System.Windows.Forms.ToolBarButton
	{
		public event EventHandler ButtonClick;

		internal void PerformButtonClick(object sender, EventArgs args)
		{
			if (ButtonClick!=null)
				ButtonClick(sender, args);
		}
	}
}
