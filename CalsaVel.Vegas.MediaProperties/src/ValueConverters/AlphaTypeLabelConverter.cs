/*
 * Maps an alpha-type value to a localized label, and in its multi-value form adds the localized
 * Detected suffix when the shown value equals the second value passed in. The multiselect marker
 * string is checked before any cast, so a mixed selection shows the multi-selection label instead
 * of failing to unbox. Only Convert does real work: the single-value ConvertBack returns an empty
 * string and the multi-value ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CalsaVel.Vegas.MediaProperties.Localization;
using AlphaTypes = CalsaVel.Vegas.VideoAlphaType;
using VisualPageLabels = CalsaVel.Vegas.MediaProperties.Localization.VisualPage;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(string), ParameterType = typeof(int))]
    internal class AlphaTypeLabelConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // Each test unboxes to int, so value must be a boxed int. Any int outside the four
            // enum members falls through to an empty string.
            if((int)value == (int)AlphaTypes.Undefined)
            {
                return VisualPageLabels.AlphaUndefined;
            }
            
            if((int)value == (int)AlphaTypes.None)
            {
                return VisualPageLabels.AlphaNone;
            }

            if((int)value == (int)AlphaTypes.Straight)
            {
                return VisualPageLabels.AlphaStraight;
            }

            if((int)value == (int)AlphaTypes.Premultiplied)
            {
                return VisualPageLabels.AlphaPremultiplied;
            }
            
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object objectparameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than two yields null rather than a label.
            if (values.Length != 2)
            {
                return null;
            }

            string label = (string)Convert(values[0], targetType, parameter, culture);

            // Example: values {(int)Straight, (int)Straight} give AlphaStraight plus Detected. An
            // unknown value gives an empty label, which stays without the suffix.
            if (!ValueConverterHelper.IsMultiselect(values[0]) && !string.IsNullOrEmpty(label) && (int)values[0] == (int)values[1])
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
