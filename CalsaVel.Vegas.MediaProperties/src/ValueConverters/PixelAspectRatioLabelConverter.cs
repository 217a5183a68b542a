/*
 * Names a pixel aspect ratio by exact comparison with six ratios written as integer fractions, and
 * falls back to the user-defined label. The multi-value form passes the second value through
 * UserPixelAspectRatioConverter, which keeps those six ratios and turns any other number into 0.
 * It appends the localized Detected suffix when that result equals the first value. The
 * multiselect marker string is caught before any cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CalsaVel.Vegas.MediaProperties.Localization;
using VisualPageLabels = CalsaVel.Vegas.MediaProperties.Localization.VisualPage;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(string), ParameterType = typeof(double))]
    public class PixelAspectRatioLabelConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// The same instance is reused across multi-value calls; the shown converter keeps no
        /// fields.
        /// </summary>
        UserPixelAspectRatioConverter _userPixelAspectRatioConverter = new UserPixelAspectRatioConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // The value must be a boxed double. In each constant below the cast applies to the
            // numerator, so 40/44 is divided in double; written without the cast it would be
            // integer division giving 0.
            double pixelAspectRatio = (double) value;

            if (pixelAspectRatio == (double)1)
            {
                return VisualPageLabels.PixelAspectRatioSquare;
            }

            if (pixelAspectRatio == (double)4/3)
            {
                return VisualPageLabels.PixelAspectRatioHDV1080;
            }

            if (pixelAspectRatio == (double)40/44)
            {
                return VisualPageLabels.PixelAspectRatioDVNTSC;
            }

            if (pixelAspectRatio == (double)40/33)
            {
                return VisualPageLabels.PixelAspectRatioDVNTSC16_9;
            }

            if (pixelAspectRatio == (double)59/54)
            {
                return VisualPageLabels.PixelAspectRatioDVPAL;
            }

            if (pixelAspectRatio ==(double)118/81)
            {
                return VisualPageLabels.PixelAspectRatioDVPAL16_9;
            }

            // Every ratio not matched exactly above reaches this label.
            return VisualPageLabels.PixelAspectRatioUserDefined;
        }

        public object ConvertBack(object value, Type targetType, object objectparameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
            {
                return null;
            }

            string label = (string)Convert(values[0], targetType, parameter, culture);

            // Example: values {4d/3d, 4d/3d} give PixelAspectRatioHDV1080 plus Detected. The
            // user-defined test stops a first value of 0 from matching the 0 returned for any
            // unlisted ratio.
            if (!ValueConverterHelper.IsMultiselect(values[0]) && 
                label != VisualPageLabels.PixelAspectRatioUserDefined &&
                (double)_userPixelAspectRatioConverter.Convert(values[1], targetType, parameter, culture) == (double)values[0])
            {
                label += Localization.MediaProperties.Detected;
            }

            return label;
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
