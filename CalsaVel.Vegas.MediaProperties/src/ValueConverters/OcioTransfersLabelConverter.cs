/*
 * Looks up a localized label for a transfer code in VisualPage.OcioTransfersLabels. In its
 * multi-value form it appends the localized Detected suffix when the code equals the second value
 * passed in. The multiselect marker string short-circuits to the multi-selection label, and codes
 * missing from the table give an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(string), ParameterType = typeof(int))]
    internal class OcioTransfersLabelConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // The keys are int, so value must be a boxed int; a boxed uint would fail to unbox.
            if (!VisualPage.OcioTransfersLabels.ContainsKey((int)value))
            {
                return string.Empty;
            }

            return VisualPage.OcioTransfersLabels[(int)value];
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

            // Example: values {2, 2} give the table's label for 2 plus Detected. Both values must
            // be boxed int.
            if (!ValueConverterHelper.IsMultiselect(values[0]) && (int)values[0] == (int)values[1])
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
