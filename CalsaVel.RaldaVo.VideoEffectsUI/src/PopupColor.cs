/*
 * Lets the user edit a ColorValue through four sliders in a small form. Setting Value or
 * ColorSpace rewrites the sliders and labels from the stored colour, while updatingSliders
 * suppresses their events. A slider moved by the user rebuilds the colour from all four sliders,
 * converting from HSV when that space is chosen, then repaints the swatch and raises ValueChanged.
 * Show(owner, point) places the form, and OnDeactivate closes it unless it was built to stay open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
	public delegate void ColorValueChangedEventHandler(object from, ColorValue value);

	/// <summary>
	/// A borderless colour picker: one slider a channel (red, green, blue or hue, saturation,
	/// value, then alpha) over a swatch of the colour. Every slider move raises ValueChanged.
	/// Unless stayOpen, it closes as soon as it loses activation, like a drop-down.
	/// </summary>
	public class PopupColor : Form
	{
		/// <summary>
		/// Sliders run 0..1000, so each channel is held to steps of 0.001.
		/// </summary>
		private const int SliderMax = 1000;
		private readonly TrackBar[] sliders = new TrackBar[4];
		private readonly Label[] labels = new Label[4];
		private readonly Panel swatch = new Panel();
		private readonly bool stayOpen;
		private ColorSpace colorSpace = ColorSpace.RGBA;
		/// <summary>
		/// Starts as opaque black until Value is set.
		/// </summary>
		private ColorValue value = new ColorValue(0, 0, 0, 1);
		private bool updatingSliders;

		public event ColorValueChangedEventHandler ValueChanged;

		public PopupColor(bool stayOpen)
		{
			this.stayOpen = stayOpen;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			Text = String.Empty;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = Skins.Skins.Colors.Background;
			ForeColor = Skins.Skins.Colors.ButtonText;

			TableLayoutPanel table = new TableLayoutPanel();
			table.AutoSize = true;
			table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.ColumnCount = 2;
			table.Padding = new Padding(4);
			for (int i = 0; i < sliders.Length; i++) {
				labels[i] = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
				sliders[i] = new TrackBar { Minimum = 0, Maximum = SliderMax, TickStyle = TickStyle.None, Width = 160 };
				sliders[i].ValueChanged += Slider_ValueChanged;
				table.Controls.Add(labels[i]);
				table.Controls.Add(sliders[i]);
			}
			swatch.Size = new Size(160, 20);
			swatch.Paint += Swatch_Paint;
			table.Controls.Add(new Label());
			table.Controls.Add(swatch);
			Controls.Add(table);
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			// Fills the sliders from the default colour before the form is shown.
			UpdateSliders();
		}

		public bool ShowAlpha
		{
			get { return sliders[3].Visible; }
			// Hiding the alpha slider does not drop it: slider moves still read its position as
			// alpha.
			set { sliders[3].Visible = labels[3].Visible = value; }
		}

		public ColorSpace ColorSpace
		{
			get { return colorSpace; }
			set { colorSpace = value; UpdateSliders(); }
		}

		public ColorValue Value
		{
			get { return value; }
			set { this.value = value; UpdateSliders(); }
		}

		public void UpdateStyle(StyleManager manager)
		{
			if (manager == null) return;
			BackColor = manager.BackColor;
			ForeColor = manager.ForeColor;
		}

		/// <summary>Shows the picker with its top-left corner at a screen point.</summary>
		public void Show(Control owner, Point screenLocation)
		{
			Location = screenLocation;
			Form ownerForm = owner != null ? owner.FindForm() : null;
			if (ownerForm != null) Show(ownerForm); else Show();
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			if (!stayOpen && !IsDisposed) Close();
		}

		private void UpdateSliders()
		{
			// Only three channels come from the colour space; alpha is read from value.A in both
			// spaces.
			double[] channels = colorSpace == ColorSpace.HSVA ? ToHsv(value) : new double[] { value.R, value.G, value.B };
			string[] names = colorSpace == ColorSpace.HSVA ? new[] { "H", "S", "V", "A" } : new[] { "R", "G", "B", "A" };
			updatingSliders = true;
			try {
				for (int i = 0; i < sliders.Length; i++) {
					labels[i].Text = names[i];
					double channel = i < 3 ? channels[i] : value.A;
					// Each channel is clamped to 0..1 and scaled, so 0.4567 becomes slider
					// position 457.
					sliders[i].Value = (int)Math.Round(Math.Max(0, Math.Min(1, channel)) * SliderMax);
				}
			} finally {
				updatingSliders = false;
			}
			swatch.Invalidate();
		}

		private void Slider_ValueChanged(object sender, EventArgs e)
		{
			if (updatingSliders) return;
			double[] v = new double[4];
			for (int i = 0; i < v.Length; i++) v[i] = sliders[i].Value / (double)SliderMax;
			// In HSVA the sliders are read as hue, saturation and value, so the colour is rebuilt
			// from all of them, not just the one moved.
			value = colorSpace == ColorSpace.HSVA ? FromHsv(v[0], v[1], v[2], v[3]) : new ColorValue(v[0], v[1], v[2], v[3]);
			swatch.Invalidate();
			if (ValueChanged != null) ValueChanged(this, value);
		}

		private void Swatch_Paint(object sender, PaintEventArgs e)
		{
			using (Brush brush = DrawTools.CreateCheckboard(4, 4, value.ToColor())) {
				e.Graphics.FillRectangle(brush, swatch.ClientRectangle);
			}
		}

		/// <summary>Hue, saturation and value, each 0..1 (hue 1 is a full turn).</summary>
		private static double[] ToHsv(ColorValue c)
		{
			double max = Math.Max(c.R, Math.Max(c.G, c.B));
			double min = Math.Min(c.R, Math.Min(c.G, c.B));
			double delta = max - min;
			double h = 0;
			if (delta > 0) {
				// For R 1, G 0.5, B 0: max is 1 and delta is 1, so h = 0.5, then /6 gives 0.083; s
				// is 1 and v is 1.
				if (max == c.R) h = (c.G - c.B) / delta;
				else if (max == c.G) h = 2 + (c.B - c.R) / delta;
				else h = 4 + (c.R - c.G) / delta;
				h /= 6;
				// Magenta (1, 0, 1) gives -1/6 here, which wraps to 5/6.
				if (h < 0) h += 1;
			}
			return new double[] { h, max > 0 ? delta / max : 0, max };
		}

		private static ColorValue FromHsv(double h, double s, double v, double a)
		{
			// Hue 1 is folded to 0, so a full turn gives sector 0 rather than 6. Hue 0.083 gives
			// sector 0.5 and f 0.5, and with s and v at 1 it returns (1, 0.5, 0).
			double sector = (h >= 1 ? 0 : h) * 6;
			int i = (int)Math.Floor(sector);
			double f = sector - i;
			double p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
			switch (i) {
				case 0: return new ColorValue(v, t, p, a);
				case 1: return new ColorValue(q, v, p, a);
				case 2: return new ColorValue(p, v, t, a);
				case 3: return new ColorValue(p, q, v, a);
				case 4: return new ColorValue(t, p, v, a);
				default: return new ColorValue(v, p, q, a);
			}
		}
	}
}
