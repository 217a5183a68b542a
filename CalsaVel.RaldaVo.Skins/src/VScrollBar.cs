using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Vertical scroll bar in the skin's face and text colors when custom colors are on.
	/// </summary>
	public class VScrollBar : System.Windows.Forms.VScrollBar
	{
		public VScrollBar()
		{
			if (Skins.UsingCustomColors)
			{
				base.BackColor = Skins.Colors.ButtonFace;
				base.ForeColor = Skins.Colors.ButtonText;
			}
		}
	}
}
