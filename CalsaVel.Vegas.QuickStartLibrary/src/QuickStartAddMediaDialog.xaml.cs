/*
 * Builds a window offering five media sources, each a control given an icon, a title and a
 * description in the constructor, then colours the window from the skin palette. Each source's
 * click handler posts one or two numeric frame commands through Vegas.COM and then closes the
 * window, while cancel only closes it. GetMaxTitleLength reports the longest of the five titles.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.Vegas.QuickStartLibrary
{
	public partial class QuickStartAddMediaDialog : Window
	{
        public QuickStartAddMediaDialog()
        {
            // Must run first, because it creates the named controls that the lines below assign
            // to.
            InitializeComponent();

            // Goes through LRZ, so "DialogTitle" is looked up as "QuickStart.DialogTitle".
            Title = QuickStartAddMediaDialog.LRZ("DialogTitle");

            // Icons are loaded from relative URIs under Resources, one per source control.
            m_addMedia.Image = new BitmapImage(new Uri("Resources/ic_32_project_media_2x.png", UriKind.Relative));
            m_addMedia.Title = LRZ("ProjMediaTitle");
            m_addMedia.Desc = LRZ("ProjMediaDesc");

            m_explorer.Image = new BitmapImage(new Uri("Resources/ic_32_explorer_2x.png", UriKind.Relative));
            m_explorer.Title = LRZ("ExplorerTitle");
            m_explorer.Desc = LRZ("ExplorerDesc");

            m_deviceExplorer.Image = new BitmapImage(new Uri("Resources/ic_32_device_explorer_2x.png", UriKind.Relative));
            m_deviceExplorer.Title = LRZ("DeviceExpTitle");
            m_deviceExplorer.Desc = LRZ("DeviceExpDesc");

            m_importDVD.Image = new BitmapImage(new Uri("Resources/ic_32_import_dvd_camcorder_2x.png", UriKind.Relative));
            m_importDVD.Title = LRZ("ImportDVDTitle");
            m_importDVD.Desc = LRZ("ImportDVDDesc");

            m_extractFromCD.Image = new BitmapImage(new Uri("Resources/ic_32_extract_audio_cd_2x.png", UriKind.Relative));
            m_extractFromCD.Title = LRZ("CDTitle");
            m_extractFromCD.Desc = LRZ("CDDesc");

            m_cancel.Content = LRZ("Button.cancel");

            // Runs last and touches only the window background, the three state brushes and the
            // cancel text colour.
            SetupSkins();
        }

        /// <summary>
        /// Adds the "QuickStart." prefix to the key before calling Vegas.LRZ with a null second
        /// argument. For example, "CDTitle" becomes "QuickStart.CDTitle".
        /// </summary>
        public static String LRZ(String id)
        {
            return Vegas.LRZ(String.Format("QuickStart.{0}", id), null);
        }

        /// <summary>
        /// Takes a running maximum from 0 over the five title lengths. For example, titles of 9,
        /// 14, 12, 10 and 7 characters return 14. A null Title throws here, so the constructor must
        /// have run first.
        /// </summary>
        public int GetMaxTitleLength()
        {
            int maxTitleLength = 0;

            maxTitleLength = Math.Max(maxTitleLength, m_addMedia.Title.Length);
            maxTitleLength = Math.Max(maxTitleLength, m_explorer.Title.Length);
            maxTitleLength = Math.Max(maxTitleLength, m_deviceExplorer.Title.Length);
            maxTitleLength = Math.Max(maxTitleLength, m_importDVD.Title.Length);
            maxTitleLength = Math.Max(maxTitleLength, m_extractFromCD.Title.Length);

            return maxTitleLength;
        }

        /// <summary>
        /// Copies alpha, red, green and blue one by one, because the skin palette supplies
        /// System.Drawing colours while WPF brushes need System.Windows.Media colours.
        /// </summary>
        private Color GetWPFColor(System.Drawing.Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Plain auto-properties with no change notification, assigned once in SetupSkins.
        /// </summary>
        public Brush NormalColor { get; set; }
		public Brush HoverColor { get; set; }
		public Brush PressColor { get; set; }

        private void SetupSkins()
        {
            // The background takes the lightest shade, and the normal, hover and press brushes
            // take progressively darker ones.
            this.Background = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
            this.NormalColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
            this.HoverColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            this.PressColor = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));

            m_cancel.Foreground = new SolidColorBrush(GetWPFColor(Skins.Colors.WindowText));
        }

		private void m_addMedia_Click(object sender, RoutedEventArgs e)
        {
            // Both commands are posted in this order before the window closes.
            Vegas.COM.PostFrameCommand(32863); // add files
            Vegas.COM.PostFrameCommand(33031); // use media
            this.Close();
        }

        /// <summary>
        /// Closes without posting any command.
        /// </summary>
        private void m_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

		private void m_explorer_Click(object sender, RoutedEventArgs e)
		{
            // Posts a single command and then closes, like the remaining source handlers.
            Vegas.COM.PostFrameCommand(33032); // explorer
            this.Close();
		}

		private void m_deviceExplorer_Click(object sender, RoutedEventArgs e)
		{
            Vegas.COM.PostFrameCommand(33033); // device explorer
            this.Close();
		}

		private void m_importDVD_Click(object sender, RoutedEventArgs e)
		{
            Vegas.COM.PostFrameCommand(32868); // dvd import
            this.Close();
		}

		private void m_extractFromCD_Click(object sender, RoutedEventArgs e)
		{
            Vegas.COM.PostFrameCommand(32619); // audio cd import
            this.Close();
		}
	}
}
