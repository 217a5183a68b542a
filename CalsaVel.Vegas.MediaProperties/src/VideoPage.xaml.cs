/*
 * Filters typed input in a numeric text box and accepts a keystroke only if the resulting text
 * parses as an int greater than zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties 
{
    /// <summary>
    /// Interaction logic for VideoPage.xaml
    /// </summary>
    public partial class VideoPage : VisualPage
    {
        private void NumericTextInput(object sender, TextCompositionEventArgs e)
        {
            int index = (sender as TextBox).CaretIndex;

            // Example: typing 0 after 12 gives 120, which is accepted. A lone 0, a minus sign, or
            // a number too large for an int is rejected.
            string text = (sender as TextBox).Text.Insert(index, e.Text);

            int val;
            if (Int32.TryParse(text, out val))
            {
                e.Handled = (val <= 0);
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
