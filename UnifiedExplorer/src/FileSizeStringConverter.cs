/*
 * Turns a byte count into a size label: empty when negative, whole bytes below 1024, whole KB
 * rounded up below 1,048,576, and two-decimal MB or GB above that.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [ValueConversion(typeof(long), typeof(string))]
    public class FileSizeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var size = (long)value;

            if (size < 0) return String.Empty;
            if (size < 1024) return String.Format(culture, "{0} B", size);
            // Adding 1023 before dividing rounds up, so 1025 bytes shows as 2 KB.
            if (size < 1048576) return String.Format(culture, "{0} KB", (size + 1023) / 1024);
            if (size < 1073741824) return String.Format(culture, "{0:0.00} MB", (double)size / 1048576);
            return String.Format(culture, "{0:0.00} GB", (double)size / 1073741824);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
