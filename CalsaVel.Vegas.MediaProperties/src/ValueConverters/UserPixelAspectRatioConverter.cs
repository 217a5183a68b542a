/*
 * Keeps a pixel aspect ratio only if it exactly equals one of six fixed ratios, and returns 0 for
 * any other number. Null and strings pass through unchanged, and ConvertBack returns its input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(double), ParameterType = typeof(double))]
    public class UserPixelAspectRatioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value is string)
            {
                return value;
            }

            // The value must be a boxed double. Example: 1.0 and 4d/3d are returned as given,
            // while 1.5 becomes 0 because no tolerance is applied.
            double pixelAspectRatio = (double) value;

            if (pixelAspectRatio != 1 &&
                pixelAspectRatio != 4d/3d &&
                pixelAspectRatio != 40d/44d &&
                pixelAspectRatio != 40d/33d &&
                pixelAspectRatio != 59d/54d &&
                pixelAspectRatio != 118d/81d)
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
