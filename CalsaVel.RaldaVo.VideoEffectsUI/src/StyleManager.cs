using System.Drawing;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
	/// <summary>
	/// The colours the host's style gives the library's popups.
	/// </summary>
	public class StyleManager
	{
		public Color BackColor = Skins.Skins.Colors.Background;
		public Color ForeColor = Skins.Skins.Colors.ButtonText;
	}
}
