/*
 * Turns a color range value into its combo box label, and in the multi-value form appends the
 * localized detected marker when that value equals a second bound value. The single-value Convert
 * handles the multi-selection marker first and only then unboxes the value as uint; the
 * multi-value Convert reuses it to build the text. Binding back is not served: the single
 * ConvertBack returns an empty string and the multi-value ConvertBack throws.
 */
using System;
using System.Globalization;
using CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [System.Windows.Data.ValueConversion(typeof(uint), typeof(string), ParameterType = typeof(uint))]
    internal class ColorRangeLabelConverter : System.Windows.Data.IValueConverter, System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Convert the MediaColorRange value into the correct comboBox selection label.
        /// Detect and add the detected string to the selection label to highlight detection.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // Any value that is not the multi-selection marker must unbox as uint, or this cast
            // throws.
            switch ((uint)value)
            {
                case (uint)MediaColorRange.Undefined:
                    return Localization.VideoPage.ColorRangeUndefined;

                case (uint)MediaColorRange.Limited:
                    return Localization.VideoPage.ColorRangeLimited;

                case (uint)MediaColorRange.Full:
                    return Localization.VideoPage.ColorRangeFull;

                // Unknown values give an empty string, which the multi-value Convert also uses to
                // skip the detected marker.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object objectparameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two inputs are expected; any other count yields null instead of a label.
            if (values.Length != 2)
            {
                return null;
            }

            var comboBoxText = (string)Convert(values[0], targetType, parameter, culture);

            // Example: values[0] and values[1] both Full gives the Full label plus Detected; the
            // multiselect test runs first so the marker object is never cast, and values[1] must
            // also unbox as uint.
            if (!ValueConverterHelper.IsMultiselect(values[0]) && !string.IsNullOrEmpty(comboBoxText) && (uint)values[0] == (uint)values[1])
            {
                comboBoxText += Localization.MediaProperties.Detected;
            }
            
            return comboBoxText;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
