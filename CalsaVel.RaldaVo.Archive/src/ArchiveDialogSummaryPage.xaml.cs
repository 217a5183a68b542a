/*
 * Final page of the archive wizard. It supplies no next page and turns any forward move into
 * Finish, so Next and the Finish button end the wizard the same way. The Back, Cancel and Finish
 * buttons each call the matching WizardBase method, which works on the ArchiveChoices handed to
 * the base constructor. On construction the page loads its markup, then turns the current skin
 * colours into WPF brushes and publishes them both as properties and as page resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveDialogSummaryPage.xaml
    /// </summary>
    public partial class ArchiveDialogSummaryPage : WizardBase
    {
        /// <summary>
        /// Passes the shared ArchiveChoices on to WizardBase instead of keeping its own reference.
        /// </summary>
        public ArchiveDialogSummaryPage(ArchiveChoices dataContext)
            : base(dataContext)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these brush entries are added to any resource
            // dictionary the markup loaded, or replace entries there that have the same key.
            SetupSkins();
        }

        /// <summary>
        /// Returns null, so no page follows the summary.
        /// </summary>
        protected override WizardBase GetNextPage()
        {
            return null;
        }

        /// <summary>
        /// A forward move from this page ends the wizard instead of advancing, just as
        /// finishButton_Click does.
        /// </summary>
        protected override void GoForward()
        {
            Finish();
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            Back();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void finishButton_Click(object sender, RoutedEventArgs e)
        {
            Finish();
        }

        #region Skins
        public Brush ColorBG { get; set; }
        public Brush ColorD { get; set; }
        public Brush ColorM { get; set; }
        public Brush ColorL { get; set; }
        public Brush ColorEdge { get; set; }
        public Brush ColorHover { get; set; }
        public Brush ColorFocus { get; set; }
        public Brush ColorText { get; set; }
        public Brush ColorTextGrey { get; set; }
        public Brush ColorIconOutline { get; set; }
        public Brush ColorIconBase { get; set; }
        public Brush ColorIconGray { get; set; }

        /// <summary>
        /// Copies the alpha, red, green and blue bytes one to one: a System.Drawing ARGB of (255,
        /// 30, 30, 30) becomes the WPF colour (255, 30, 30, 30), with no scaling or colour-space
        /// change.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Builds every brush from the current Skins colours each time it is called, so a second
        /// call makes new brushes and overwrites both the properties and the resource entries.
        /// </summary>
        public void SetupSkins()
        {
            ColorBG = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlDarkDark));
            ColorD = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlDark));
            ColorM = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLight));
            ColorL = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ControlLightLight));

            ColorEdge = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.Background));
            ColorHover = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ButtonHighlight));
            ColorFocus = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.HighlightText));
            ColorText = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.ButtonText));
            ColorTextGrey = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.GrayText));

            ColorIconOutline = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconOutline));
            ColorIconBase = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconBase));
            ColorIconGray = new SolidColorBrush(GetWPFColor(Skins.Skins.Colors.IconGray));

            Resources["ColorBG"] = ColorBG;
            Resources["ColorD"] = ColorD;
            Resources["ColorM"] = ColorM;
            Resources["ColorL"] = ColorL;

            Resources["ColorEdge"] = ColorEdge;
            // Resource keys do not all match the property names: ColorHover, ColorFocus, ColorText
            // and ColorTextGrey are stored under HoverColor, FocusColor, TextColor and
            // TextColorGrey.
            Resources["HoverColor"] = ColorHover;
            Resources["FocusColor"] = ColorFocus;
            Resources["TextColor"] = ColorText;
            Resources["TextColorGrey"] = ColorTextGrey;

            // scrollbars
            Resources["ScrollbarColor"] = ColorL;  // Grip
            Resources["ScrollbarHoverColor"] = ColorHover;
            // The scrollbar keys reuse brushes that already exist instead of creating new ones, so
            // the background and foreground keys share the same ColorD brush object.
            Resources["ScrollbarBackgroundColor"] = ColorD;
            Resources["ScrollbarForegroundColor"] = ColorD;
            Resources["ScrollArrowColor"] = ColorText;

            Resources["IconOutline"] = ColorIconOutline;
            Resources["IconBase"] = ColorIconBase;
            Resources["IconGray"] = ColorIconGray;
        }
        #endregion
    }
}
