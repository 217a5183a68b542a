/*
 * Turns a color-range code into a localized label: 0, 1 and 2 give the homogeneous, limited and
 * full labels, and anything else gives an empty string. The multi-value Convert appends the
 * localized Detected suffix when both values are equal. The multiselect marker string bypasses the
 * switch and gives the multi-selection label.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CalsaVel.Vegas.MediaProperties.Localization;
using VideoPageLabels = CalsaVel.Vegas.MediaProperties.Localization.VideoPage;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(typeof(object), typeof(string), ParameterType = typeof(uint))]
    internal class ColorRangeLabelConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }
            else
            {
                // The unbox requires a boxed uint, which is the type VideoPage stores in
                // ColorRange; a boxed int would throw InvalidCastException.
                switch ((uint)value)
                {
                    case 0:
                        return VideoPageLabels.ColorRangeHomogeneous;
                    case 1:
                        return VideoPageLabels.ColorRangeLimited;
                    case 2:
                        return VideoPageLabels.ColorRangeFull;
                    default:
                        return string.Empty;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object objectparameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than two yields null.
            if (values.Length != 2)
            {
                return null;
            }

            string label = (string)Convert(values[0], targetType, parameter, culture);

            // Example: values {2u, 2u} give ColorRangeFull plus Detected, while {2u, 1u} give
            // ColorRangeFull alone.
            if (!ValueConverterHelper.IsMultiselect(values[0]) && (uint)values[0] == (uint)values[1])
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
