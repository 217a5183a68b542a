/*
 * One-way converter that returns true for a non-zero int and false for zero or any non-int value,
 * including null; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class NotZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                var i = (int)value;
                return (i != 0);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
