/*
 * Normalizes a frame rate to one of ten fixed rates or to 0. Rates near 23.976 and 29.97 are
 * replaced by the exact 1001-based quotients, listed rates pass through, and every other number
 * becomes 0. Null and strings, including the multiselect marker, are returned unchanged, and
 * ConvertBack returns its input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(double), ParameterType = typeof(double))]
    public class UserFrameRateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is string)
            {
                return value;
            }

            // Round frame rates of native media
            if (Math.Abs((double) value - 23.976) < 0.001)
            {
                value = 24000.0 / 1001.0;
            }
            
            if (Math.Abs((double) value - 29.97) < 0.001)
            {
                value = 30000.0 / 1001.0;
            }

            double frameRate = (double) value;

            // This is exact double equality with no tolerance, so an input of 59.94 does not match
            // the listed value and returns 0.
            if (frameRate != 12 &&
                frameRate != 12.5 &&
                frameRate != 14.985014985014985 &&
                frameRate != 15 &&
                frameRate != 23.976023976023978 &&
                frameRate != 24 &&
                frameRate != 25 &&
                frameRate != 29.97002997002997 &&
                frameRate != 50 &&
                frameRate != 59.94005994005994)
            {
                return 0d;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType,
            object objectparameter, CultureInfo culture)
        {
            return value;
        }
    }
}
