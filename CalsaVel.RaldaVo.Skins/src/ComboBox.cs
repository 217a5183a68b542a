using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Combo box in the skin's edit colors when custom colors are on.
	/// </summary>
	public class ComboBox : System.Windows.Forms.ComboBox
	{
		public ComboBox()
		{
			if (Skins.UsingCustomColors)
			{
				FlatStyle = FlatStyle.Flat;
				base.BackColor = Skins.Colors.ButtonHighlight;
				base.ForeColor = Skins.Colors.ButtonText;
			}
		}
	}
}
