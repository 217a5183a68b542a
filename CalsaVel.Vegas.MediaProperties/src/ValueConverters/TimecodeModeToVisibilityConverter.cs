/*
 * Maps a bool to WPF Visibility: true shows the element, false collapses it, and anything that is
 * not a bool hides it while keeping its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    public class TimecodeModeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool modeFileSelected = (bool)value;
                return modeFileSelected ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Hidden;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                Visibility visibility = (Visibility)value;
                // Only Visible maps back to true; Hidden, Collapsed and any non-Visibility input
                // all give false.
                return visibility == Visibility.Visible;
            }
            return false;
        }
    }
}
