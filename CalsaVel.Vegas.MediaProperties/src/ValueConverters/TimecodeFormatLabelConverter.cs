/*
 * Looks up a localized label for a timecode-format code in TimecodePage.TimecodeFormatLabels. It
 * returns the multi-selection label for the multiselect marker string and an empty string for
 * codes not in the table. Only the single-value interface is implemented.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(string), ParameterType = typeof(int))]
    internal class TimecodeFormatLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // The value must be a boxed int; a boxed uint or double would fail to unbox.
            if (!TimecodePage.TimecodeFormatLabels.ContainsKey((int)value))
            {
                return string.Empty;
            }

            return TimecodePage.TimecodeFormatLabels[(int)value];
        }

        public object ConvertBack(object value, Type targetType, object objectparameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
