using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Tab control that, with custom colors on, draws its tabs in the skin colors and gives its
	/// pages the skin's face color.
	/// </summary>
	public class TabControl : System.Windows.Forms.TabControl
	{
		public TabControl()
		{
			if (Skins.UsingCustomColors)
				DrawMode = TabDrawMode.OwnerDrawFixed;
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			if (Skins.UsingCustomColors && e.Control is TabPage)
			{
				e.Control.BackColor = Skins.Colors.ButtonFace;
				e.Control.ForeColor = Skins.Colors.ButtonText;
			}
			base.OnControlAdded(e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (Skins.UsingCustomColors && e.Index >= 0 && e.Index < TabPages.Count)
			{
				bool selected = (e.Index == SelectedIndex);
				using (Brush b = new SolidBrush(selected ? Skins.Colors.ButtonFace : Skins.Colors.ControlDark))
					e.Graphics.FillRectangle(b, e.Bounds);
				TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds,
					selected ? Skins.Colors.ButtonText : Skins.Colors.WindowText,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
			}
			base.OnDrawItem(e);
		}
	}
}
