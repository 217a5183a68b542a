/*
 * Turns a stream rotation value into its combo box label, and in the multi-value form marks that
 * label as detected when it matches a second bound value. Convert returns the multi-selection text
 * for a multiselect value and otherwise switches on the value unboxed as uint; the multi-value
 * Convert calls it for the first value and adds the suffix. Neither ConvertBack restores a
 * rotation: one returns an empty string, the other throws NotSupportedException.
 */
using System;
using System.Globalization;
using CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [System.Windows.Data.ValueConversion(typeof(uint), typeof(string), ParameterType = typeof(uint))]
    internal class RotationLabelConverter : System.Windows.Data.IValueConverter, System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Convert the MediaRotation value into the correct comboBox selection label.
        /// Detect and add the detected string to the selection label to highlight detection.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // Non-multiselect input must unbox as uint, so a null or other boxed type throws at
            // this cast.
            switch ((uint)value)
            {
                case (uint)MediaStreamRotation.Rotate0:
                    return Localization.VisualPage.Rotation0;

                case (uint)MediaStreamRotation.Rotate90:
                    return Localization.VisualPage.Rotation90;

                case (uint)MediaStreamRotation.Rotate180:
                    return Localization.VisualPage.Rotation180;

                case (uint)MediaStreamRotation.Rotate270:
                    return Localization.VisualPage.Rotation270;

                // A rotation outside the four listed values shows as an empty label and never gets
                // the detected suffix.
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
            // Binding must supply exactly two values; otherwise null is returned.
            if (values.Length != 2)
            {
                return null;
            }

            var comboBoxText = (string)Convert(values[0], targetType, parameter, culture);

            // Example: values[0] = values[1] = Rotate90 yields the 90-degree label followed by
            // Detected; the short-circuit order keeps the multiselect marker and empty labels from
            // reaching the uint casts.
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
