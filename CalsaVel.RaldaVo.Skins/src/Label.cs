using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Label in the skin's face and text colors when custom colors are on.
	/// </summary>
	public class Label : System.Windows.Forms.Label
	{
		public Label()
		{
			if (Skins.UsingCustomColors)
			{
				base.BackColor = Skins.Colors.ButtonFace;
				base.ForeColor = Skins.Colors.ButtonText;
			}
		}
	}
}
