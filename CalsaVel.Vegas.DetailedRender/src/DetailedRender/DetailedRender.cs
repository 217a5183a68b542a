/*
 * A WPF user control that takes its colors from the host's skin and scales its top divider line to
 * the host's UI scale. The constructor stores the host, loads the markup, then applies skins and
 * strings in that order. A static helper looks up localized text under this control's key prefix.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Skins;
using System.Windows.Threading;

namespace CalsaVel.Vegas.DetailedRender
{
    /// <summary>
    /// Interaction logic for GenericWPF.xaml
    /// </summary>
    public partial class DetailedRender : UserControl
    {
        /// <summary>
        /// Host object; SetupSkins reads its UI scale factor, so it is assigned before SetupSkins
        /// runs.
        /// </summary>
        private Vegas myVegas;

        public Brush NormalColor { get; set; }

        public Brush HoverColor { get; set; }

        public Brush PressColor { get; set; }

        public Brush TextColor { get; set; }

        public Brush SelectedColor { get; set; }

        public Brush HighlightTextColor { get; set; }

        public Brush GrayTextColor { get; set; }

        public Brush BorderLineColor { get; set; }

        public Brush BackgroundColor { get; set; }

        public DetailedRender(Vegas vegas)
        {
            myVegas = vegas;

            // Must come before SetupSkins, which sets properties on m_topLine, an element created
            // by the markup load.
            InitializeComponent();

            SetupSkins();
            SetupStrings();
        }

        /// <summary>
        /// Copies alpha, red, green and blue unchanged, so ARGB(255,30,30,30) maps to the same WPF
        /// color.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        private void SetupSkins()
        {
            BackgroundColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
            NormalColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
            HoverColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            PressColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
            TextColor = new SolidColorBrush(GetWPFColor(Skins.Colors.WindowText));
            SelectedColor = new SolidColorBrush(GetWPFColor(Skins.Colors.Highlight));
            HighlightTextColor = new SolidColorBrush(GetWPFColor(Skins.Colors.HighlightText));
            GrayTextColor = new SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));
            // The divider takes the skin's Background color, not the lighter color used for this
            // control's own background.
            BorderLineColor = new SolidColorBrush(GetWPFColor(Skins.Colors.Background));

            this.Background = BackgroundColor;
            m_topLine.Fill = BorderLineColor;
            // Height is the reciprocal of the host's UI scale factor, so a larger factor gives a
            // thinner line.
            m_topLine.Height = 1 / myVegas.UIScaleFactor();
        }

        /// <summary>
        /// Adds the "DetailedRender." prefix before passing the key to the host lookup, so "Title"
        /// is looked up as "DetailedRender.Title".
        /// </summary>
        public static string LRZ(string id)
        {
            return Vegas.LRZ(String.Format("DetailedRender.{0}", id));
        }

        private void SetupStrings()
        {
        }
    }
}
