/*
 * Formats a millisecond count as hours:minutes:seconds with hundredths, using the current culture
 * rather than the culture argument. Null or negative input gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [ValueConversion(typeof(int), typeof(string))]
    public class MilliTimeStringConverter : IValueConverter
    {
        private const double MillisPerSecond = 1000;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return String.Empty;

            var milliseconds = (int)value;

            if (milliseconds < 0)
                return String.Empty;

            var totalSeconds = milliseconds / MillisPerSecond;

            int seconds = (int)totalSeconds;
            int minutes = seconds / 60;
            int hours = minutes / 60;

            // For 3,723,450 ms: totalSeconds is 3723.45, minutes 62, hours 1, and the remainder
            // 3723.45 - 3720 = 3.45, giving "01:02:03.45".
            return string.Format("{0:00}:{1:00}:{2:00.00}", hours, minutes % 60, totalSeconds - minutes * 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
