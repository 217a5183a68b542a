/*
 * Implements a Button that is its own DataContext, so bindings in its markup resolve against its
 * own Title, Desc and brush properties. Setting CondensedMode, ShowDesc or Image reruns
 * DoLineCheck, which picks one of three fixed layouts for the icon, title and description and sets
 * the button height. DoLineCheck also runs on Loaded, and again when IsEnabled changes after the
 * title has been recoloured.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using CalsaVel.RaldaVo.Skins;
using Button = System.Windows.Controls.Button;

namespace CalsaVel.Vegas.QuickStartLibrary
{
	public partial class QuickStartCodeButton : Button
	{
		/// <summary>
		/// Backing fields for the layout properties. showDesc starts true, so the description shows
		/// unless it is turned off.
		/// </summary>
		private bool condensedMode;
		private BitmapImage image;
		private bool showDesc = true;

        public QuickStartCodeButton()
        {
            InitializeComponent();

            this.DataContext = this;

            // Must follow InitializeComponent, because it assigns to m_title.
            SetupSkinning();
        }

        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        private void SetupSkinning()
        {
            this.HoverColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            this.NormalColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
            this.PressColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
            // Chooses the title colour from IsEnabled at construction. The IsEnabledChanged
            // handler repeats this choice later.
            m_title.Foreground = new SolidColorBrush(GetWPFColor(this.IsEnabled ? Skins.Colors.WindowText : Skins.Colors.GrayText));
            // DescColor and TitleColorDisabled receive the same brush instance.
            this.DescColor = this.TitleColorDisabled = new SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));
        }

		public string Title { get; set; }
		public string Desc { get; set; }

        public Brush NormalColor { get; set; }
		public Brush HoverColor { get; set; }
		public Brush PressColor { get; set; }
		public Brush TitleColorDisabled { get; set; }
		public Brush TitleColor { get; set; }

		public Brush DescColor { get; set; }
		/// <summary>
		/// The setter relayouts even when the value is unchanged.
		/// </summary>
		public bool CondensedMode
		{
			get { return this.condensedMode; }
			set
			{
				this.condensedMode = value;
				DoLineCheck();
			}
		}

		public bool ShowDesc
		{
			get { return this.showDesc; }
			set
			{
				this.showDesc = value;
				DoLineCheck();
			}
		}

		/// <summary>
		/// The setter only stores the image. DoLineCheck copies it to m_image in the two
		/// non-condensed layouts only, so in condensed mode m_image keeps its previous source.
		/// </summary>
		public BitmapImage Image
		{
			get { return this.image; }
			set
			{
				this.image = value;
				DoLineCheck();
			}
		}

		/// <summary>
		/// Condensed mode wins over everything else. Otherwise a description wrapping past two
		/// lines, while shown, gets the tighter layout, and anything else gets the standard layout.
		/// For example, with a three-line description and ShowDesc true the second branch applies,
		/// but with ShowDesc false the third branch applies whatever the line count.
		/// </summary>
		private void DoLineCheck()
		{
			if (this.condensedMode)
			{
				// Condensed layout: 32-pixel icon, 32-pixel button height and hidden description.
				this.m_image.Height = this.m_image.Width = 32;
				this.Height = 32;
				this.m_image.Margin = new Thickness(8, 0, 0, -32);
				this.m_desc.Visibility = Visibility.Hidden;

				this.m_title.Margin = new Thickness(55, 4, 0, -27);
			}
			else if (m_desc.GetLineCount() > 2 && this.showDesc)
			{
                // Three-line-plus layout: the title moves up to top -4 and the description starts
                // at 20, inside the same 62-pixel height.
                this.m_image.Source = this.image;
                this.m_image.Height = this.m_image.Width = 40;
                this.m_image.Margin = new Thickness(8, 5, 0, -50);
                this.Height = 62;
                this.m_desc.Visibility = Visibility.Visible;

				this.m_title.Margin = new Thickness(55, -4, 0, -22);
				this.m_desc.Margin = new Thickness(55, 20, 0, -61);
			}
			else
			{
                this.m_image.Source = this.image;
                this.m_image.Height = this.m_image.Width = 40;
                this.m_image.Margin = new Thickness(8, 5, 0, -50);
                this.Height = 62;
				// Standard layout: the description starts at 25, or, if hidden, the title drops to
				// top 13 to sit alone beside the icon.
				if (showDesc)
				{
					this.m_desc.Visibility = Visibility.Visible;

					this.m_title.Margin = new Thickness(55, 0, 0, -26);
					this.m_desc.Margin = new Thickness(55, 25, 0, -59);
				}
				else
				{
					this.m_desc.Visibility = Visibility.Hidden;

					this.m_title.Margin = new Thickness(55, 13, 0, -39);
				}
			}
		}

		/// <summary>
		/// Repeats the layout choice once loaded, after the owner has assigned Title, Desc and the
		/// other properties.
		/// </summary>
		private void m_buttonControl_Loaded(object sender, RoutedEventArgs e)
		{
			DoLineCheck();
		}

		private void m_buttonControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
            // Same colour rule as in SetupSkinning, followed by a relayout.
            m_title.Foreground = new SolidColorBrush(GetWPFColor(this.IsEnabled ? Skins.Colors.WindowText : Skins.Colors.GrayText));
		    DoLineCheck();
		}
    }
}
