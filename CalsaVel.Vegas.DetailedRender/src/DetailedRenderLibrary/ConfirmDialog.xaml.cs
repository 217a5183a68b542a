/*
 * Shows a localized yes/no confirmation window; a Yes answer cancels the host's progress operation
 * and is reported through GetResult. The constructor builds the XAML content first, then fills the
 * button, label and title text through LRZ. It then converts the skin colors into window resources
 * that the markup can look up by key. The click handlers close the window and record the answer in
 * a shared result field, which Window_Close resets to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using Vegas = CalsaVel.Vegas.Vegas;
using CalsaVel.RaldaVo.Skins;
using drawing = System.Drawing;

namespace CalsaVel.Vegas.DetailedRenderLibrary
{
    /// <summary>
    /// Interaction logic for ConfirmDialog.xaml
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        private Vegas m_Vegas;
        private Window m_homeWin;
        /// <summary>
        /// Answer read by GetResult; it stays false unless YesClick runs to its end.
        /// </summary>
        private bool result;

        public ConfirmDialog(Vegas vegas, Window homeWin)
        {
            m_Vegas = vegas;
            m_homeWin = homeWin;
            this.InitializeComponent();
            this.SetupDialogStrings();
            this.SetupSkins();
        }

        /// <summary>
        /// Prefixes every id with the dialog's key namespace, so "Button.Yes" looks up
        /// "DetailedRenderDlg.Button.Yes"; the second argument to Vegas.LRZ is passed as null.
        /// </summary>
        public static string LRZ(string id)
        {
            return Vegas.LRZ(string.Format("DetailedRenderDlg.{0}", id), null);
        }

        public void SetupDialogStrings()
        {
            this.m_yesButton.Content = LRZ("Button.Yes");
            this.m_noButton.Content = LRZ("Button.No");
            this.m_descriptionLabel.Text = LRZ("ConfirmDialog.Alert");
            Title = LRZ("ConfirmDialog.Title");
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
        /// Copies alpha and the three color channels unchanged from a System.Drawing color into its
        /// WPF counterpart.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Each brush is built once from the skin palette as it stands during construction, so
        /// later palette changes do not reach an open dialog.
        /// </summary>
        private void SetupSkins()
        {
            ColorBG = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
            ColorD = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            ColorM = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
            ColorL = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
            ColorEdge = new SolidColorBrush(GetWPFColor(Skins.Colors.Background));
            ColorHover = new SolidColorBrush(GetWPFColor(Skins.Colors.ButtonHighlight));
            ColorFocus = new SolidColorBrush(GetWPFColor(Skins.Colors.HighlightText));
            ColorText = new SolidColorBrush(GetWPFColor(Skins.Colors.ButtonText));
            ColorTextGrey = new SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));
            ColorIconOutline = new SolidColorBrush(GetWPFColor(Skins.Colors.IconOutline));
            ColorIconBase = new SolidColorBrush(GetWPFColor(Skins.Colors.IconBase));
            ColorIconGray = new SolidColorBrush(GetWPFColor(Skins.Colors.IconGray));

            // Lookups use these resource keys rather than the property names, and several differ:
            // for example, ColorHover is stored as HoverColor and ColorText as TextColor.
            this.Resources["ColorBG"] = ColorBG;
            this.Resources["ColorD"] = ColorD;
            this.Resources["ColorM"] = ColorM;
            this.Resources["ColorL"] = ColorL;
            this.Resources["ColorEdge"] = ColorEdge;
            this.Resources["HoverColor"] = ColorHover;
            this.Resources["FocusColor"] = ColorFocus;
            this.Resources["TextColor"] = ColorText;
            this.Resources["TextColorGrey"] = ColorTextGrey;
            this.Resources["IconOutline"] = ColorIconOutline;
            this.Resources["IconBase"] = ColorIconBase;
            this.Resources["IconGray"] = ColorIconGray;
        }

        #endregion

        #region API

        public bool GetResult()
        {
            return result;
        }

        #endregion

        /// <summary>
        /// Result is set only after Close and CancelProgMan return, so a reset made by Window_Close
        /// while the window closes does not overwrite the Yes answer.
        /// </summary>
        private void YesClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            Vegas.COM.CancelProgMan();
            this.result = true;
        }

        private void NoClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the answer, so any close not followed by YesClick's assignment leaves GetResult
        /// returning false.
        /// </summary>
        private void Window_Close(object sender, EventArgs e)
        {
            this.result = false;
        }
    }
}
