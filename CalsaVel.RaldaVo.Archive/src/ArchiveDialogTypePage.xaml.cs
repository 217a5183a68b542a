/*
 * First page of the archive wizard, where an archive type is picked from the registered types.
 * Types exposes the registry's values for the markup, and the chosen type is read from the shared
 * ArchiveChoices. Moving forward is allowed only once a type is chosen, and the chosen type's
 * InitialConform receives the choices before Forward runs. The next page is a new
 * ArchiveDialogSinglePage on each request, going back is disabled, and the skin brushes are built
 * the same way as on the summary page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveDialogTypePage.xaml
    /// </summary>
    public partial class ArchiveDialogTypePage : WizardBase
    {
        public ArchiveDialogTypePage(ArchiveChoices dataContext)
            : base(dataContext)
        {
            InitializeComponent();
            // Called after InitializeComponent, so these brush entries are added to the resources
            // the markup loaded, or replace entries there that have the same key.
            SetupSkins();
        }

        /// <summary>
        /// Reads ArchiveTypeRegistry.Instance.Values on every get, so the markup sees whatever the
        /// registry exposes at that moment.
        /// </summary>
        public System.Collections.Generic.ICollection<IArchiveType> Types
        {
            get { return ArchiveTypeRegistry.Instance.Values; }
        }

        /// <summary>
        /// Creates a new ArchiveDialogSinglePage each time it is called, passing the same
        /// ArchiveChoices and false as its second argument.
        /// </summary>
        protected override WizardBase GetNextPage()
        {
            return new ArchiveDialogSinglePage(Choices, false);
        }

        /// <summary>
        /// Back is never offered from this page.
        /// </summary>
        protected override bool CanGoBack()
        {
            return false;
        }

        /// <summary>
        /// InitialConform runs before Forward, so the chosen type has already adjusted the shared
        /// choices when the wizard moves on. The null check stops a null dereference if this is
        /// reached without a selection, whether or not the base consults CanGoForward first.
        /// </summary>
        protected override void GoForward()
        {
            if (Choices.ArchiveType != null)
            {
                Choices.ArchiveType.InitialConform(Choices);
            }
            Forward();
        }

        /// <summary>
        /// Returns false whenever no type is chosen, whatever the base rules say; once a type is
        /// chosen, the base decides.
        /// </summary>
        protected override bool CanGoForward()
        {
            if (Choices.ArchiveType == null)
            {
                return false;
            }

            return base.CanGoForward();
        }

        /// <summary>
        /// Repeats the steps of GoForward directly instead of calling it, and does not consult
        /// CanGoForward, so with no type chosen it still calls Forward and skips only
        /// InitialConform.
        /// </summary>
        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            if (Choices.ArchiveType != null)
            {
                Choices.ArchiveType.InitialConform(Choices);
            }
            Forward();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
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

        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public void SetupSkins()
        {
            // The skin colours ControlDarkDark, ControlDark, ControlLight and ControlLightLight
            // map to ColorBG, ColorD, ColorM and ColorL, in that order.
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
            Resources["HoverColor"] = ColorHover;
            Resources["FocusColor"] = ColorFocus;
            Resources["TextColor"] = ColorText;
            Resources["TextColorGrey"] = ColorTextGrey;

            // scrollbars
            Resources["ScrollbarColor"] = ColorL;  // Grip
            Resources["ScrollbarHoverColor"] = ColorHover;
            // The background and foreground scrollbar keys both hold the one ColorD brush.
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
