/*
 * Maps a scan-type code, compared as an int against the ScanTypes members, to a localized label,
 * and returns an empty string for unknown codes. The multi-value form appends the localized
 * Detected suffix only when the label is non-empty and both values are equal. The multiselect
 * marker string returns the multi-selection label before any cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CalsaVel.Vegas.MediaProperties.Localization;
using VideoPageLabels = CalsaVel.Vegas.MediaProperties.Localization.VideoPage;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(string), ParameterType = typeof(int))]
    internal class ScanTypeLabelConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // Unboxes to int, which is the type VideoPage stores in ScanType. Undefined maps to
            // the ScanDefault label rather than to an empty one.
            switch ((int)value)
            {
                case (int)ScanTypes.Undefined:
                    return VideoPageLabels.ScanDefault;
                case (int)ScanTypes.Progressive:
                    return VideoPageLabels.ScanProgressive;
                case (int)ScanTypes.TopFieldFirst:
                    return VideoPageLabels.ScanTopFieldFirst;
                case (int)ScanTypes.BottomFieldFirst:
                    return VideoPageLabels.ScanBottomFieldFirst;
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
            // Any count other than two yields null.
            if (values.Length != 2)
            {
                return null;
            }

            string label = (string)Convert(values[0], targetType, parameter, culture);

            // Example: values {(int)Progressive, (int)Progressive} give ScanProgressive plus
            // Detected. An unknown code such as 99 gives an empty label and no suffix.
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
