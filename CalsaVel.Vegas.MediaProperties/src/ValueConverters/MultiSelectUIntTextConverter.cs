using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    /// <summary>
    /// Shows "multiselect" as the multi-selection label and passes a number through; back, text
    /// is parsed as a UInt32, the label gives "multiselect" again.
    /// </summary>
    [ValueConversion(null, typeof(string))]
    public class MultiSelectUIntTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (text == Localization.MediaProperties.MultiSelection)
            {
                return "multiselect";
            }
            if (uint.TryParse(text, NumberStyles.None, culture, out uint result))
            {
                return result;
            }
            return Binding.DoNothing;
        }
    }
}
