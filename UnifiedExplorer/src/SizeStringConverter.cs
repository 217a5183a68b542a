/*
 * Formats a WPF Size as "width x height", for example "1920 x 1080", using the current culture
 * instead of the culture argument. Null or any negative dimension gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [ValueConversion(typeof(System.Windows.Size), typeof(string))]
    public class SizeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return String.Empty;

            var size = (Size)value;

            if ((size.Width < 0) || (size.Height < 0))
                return String.Empty;

            return string.Format("{0} x {1}", size.Width, size.Height);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
