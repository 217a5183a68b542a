/*
 * Button strip for a wizard, whose state lives in four flags: first page, last page, only page and
 * ready for next. Each of the first three flags has a negated twin that reads and writes the same
 * field, and a change through either one raises PropertyChanged for both names, so bindings on
 * either side refresh together. The control makes itself its own DataContext, so its markup binds
 * straight to these properties and to the skin brushes built in SetupSkins.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
    /// <summary>
    /// Interaction logic for ArchiveWizardControls.xaml
    /// </summary>
    public partial class ArchiveWizardControls : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults are not first, not last, not the only page, and ready for next, so the three
        /// Not twins start out true.
        /// </summary>
        private bool isFirstPage = false;
        private bool isLastPage = false;
        private bool isOnlyPage = false;
        private bool isReadyForNext = true;

        public bool IsFirstPage
        {
            get { return isFirstPage; }
            set
            {
                if (isFirstPage != value)
                {
                    isFirstPage = value;
                    OnPropertyChanged("IsFirstPage", "IsNotFirstPage");
                }
            }
        }

        /// <summary>
        /// Example: with isFirstPage true, setting IsNotFirstPage to true flips the field to false
        /// and raises IsFirstPage, then IsNotFirstPage; setting it to false raises nothing, because
        /// the field already matches.
        /// </summary>
        public bool IsNotFirstPage
        {
            get { return !isFirstPage; }
            set
            {
                if (isFirstPage == value)
                {
                    isFirstPage = !value;
                    OnPropertyChanged("IsFirstPage", "IsNotFirstPage");
                }
            }
        }

        public bool IsLastPage
        {
            get { return isLastPage; }
            set
            {
                if (isLastPage != value)
                {
                    isLastPage = value;
                    OnPropertyChanged("IsLastPage", "IsNotLastPage");
                }
            }
        }

        /// <summary>
        /// Follows the same mirror rule as IsNotFirstPage, applied to isLastPage.
        /// </summary>
        public bool IsNotLastPage
        {
            get { return !isLastPage; }
            set
            {
                if (isLastPage == value)
                {
                    isLastPage = !value;
                    OnPropertyChanged("IsLastPage", "IsNotLastPage");
                }
            }
        }

        /// <summary>
        /// Stored apart from the first and last flags; nothing in this class keeps the three flags
        /// consistent with one another.
        /// </summary>
        public bool IsOnlyPage
        {
            get { return isOnlyPage; }
            set
            {
                if (isOnlyPage != value)
                {
                    isOnlyPage = value;
                    OnPropertyChanged("IsOnlyPage", "IsNotOnlyPage");
                }
            }
        }

        public bool IsNotOnlyPage
        {
            get { return !isOnlyPage; }
            set
            {
                if (isOnlyPage == value)
                {
                    isOnlyPage = !value;
                    OnPropertyChanged("IsOnlyPage", "IsNotOnlyPage");
                }
            }
        }

        /// <summary>
        /// Has no negated twin, so it raises only its own name.
        /// </summary>
        public bool IsReadyForNext
        {
            get { return isReadyForNext; }
            set
            {
                if (isReadyForNext != value)
                {
                    isReadyForNext = value;
                    OnPropertyChanged("IsReadyForNext");
                }
            }
        }

        public ArchiveWizardControls()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these brush entries are added to the resource
            // dictionary the markup loaded, or override entries there that have the same key.
            SetupSkins();
            // Set last, because the brush properties raise no change notification and must already
            // hold their values when this instance becomes the binding context. It also means
            // bindings inside the control ignore any DataContext it would otherwise inherit from
            // the page that hosts it.
            this.DataContext = this;
        }

        #region Skins
        public System.Windows.Media.Brush ColorBG { get; set; }
        public System.Windows.Media.Brush ColorD { get; set; }
        public System.Windows.Media.Brush ColorM { get; set; }
        public System.Windows.Media.Brush ColorL { get; set; }
        public System.Windows.Media.Brush ColorEdge { get; set; }
        public System.Windows.Media.Brush ColorHover { get; set; }
        public System.Windows.Media.Brush ColorFocus { get; set; }
        public System.Windows.Media.Brush ColorText { get; set; }
        public System.Windows.Media.Brush ColorTextGrey { get; set; }
        public System.Windows.Media.Brush ColorIconOutline { get; set; }
        public System.Windows.Media.Brush ColorIconBase { get; set; }
        public System.Windows.Media.Brush ColorIconGray { get; set; }

        /// <summary>
        /// Copies the four ARGB bytes of the skin's System.Drawing colour unchanged.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Maps skin colours to brushes and resource keys the same way the archive dialog pages do,
        /// including the HoverColor, FocusColor, TextColor and TextColorGrey keys that differ from
        /// the property names.
        /// </summary>
        public void SetupSkins()
        {
            ColorBG = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.ControlDarkDark));
            ColorD = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.ControlDark));
		    ColorM = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.ControlLight));
		    ColorL = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.ControlLightLight));

		    ColorEdge  = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.Background));
		    ColorHover = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.ButtonHighlight));
		    ColorFocus = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.HighlightText));
		    ColorText = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.ButtonText));
		    ColorTextGrey = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.GrayText));

            ColorIconOutline = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.IconOutline));
            ColorIconBase = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.IconBase));
            ColorIconGray = new System.Windows.Media.SolidColorBrush(GetWPFColor( Skins.Skins.Colors.IconGray));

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
            // The background and foreground scrollbar keys share the one ColorD brush.
            Resources["ScrollbarBackgroundColor"] = ColorD;
            Resources["ScrollbarForegroundColor"] = ColorD;
            Resources["ScrollArrowColor"] = ColorText;

            Resources["IconOutline"] = ColorIconOutline;
            Resources["IconBase"] = ColorIconBase;
            Resources["IconGray"] = ColorIconGray;
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler first, so a subscriber removed between the null check and the calls
        /// cannot lead to a call through null. With no subscribers nothing happens; otherwise one
        /// event is raised per name, in the order given, and an empty name list raises none.
        /// </summary>
        protected void OnPropertyChanged(params string[] propertyNames)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            if (ev != null)
            {
                foreach (string name in propertyNames)
                {
                    ev(this, new PropertyChangedEventArgs(name));
                }
            }
        }
        #endregion
    }
}
