/*
 * Divides the count by 10,000,000 to get seconds and formats it as whole hours:minutes:seconds,
 * dropping the fraction; negatives give an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [ValueConversion(typeof(long), typeof(string))]
    public class NanoTimeStringConverter : IValueConverter
    {
        private const double NanosPerSecond = 10000000;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var nanoseconds = (long)value;

            if (nanoseconds < 0)
                return String.Empty;

            var totalSeconds = nanoseconds / NanosPerSecond;

            int seconds = (int)totalSeconds;
            int minutes = seconds / 60;
            int hours = minutes / 60;

            // For 36,610,000,000: 3661 seconds, 61 minutes and 1 hour, giving "01:01:01"; hours do
            // not wrap.
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes - hours * 60, seconds % 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
