/*
 * Static helpers that turn byte counts, times, durations, numbers and colors into display values
 * for the render window. The byte helper takes a lookup that supplies the localized unit format
 * strings.
 */
using System;
using System.Windows.Media;
using drawing = System.Drawing;

namespace CalsaVel.Vegas.DetailedRenderLibrary
{
    internal static class FormatUtilities
    {
        private const double BytesPerKilo = 1024.0;
        private const double BytesPerMeg = 1024 * 1024;
        /// <summary>
        /// 1024 * 1024 * 1024 is 1,073,741,824, which is within int range, so these constant
        /// products do not overflow before widening to double.
        /// </summary>
        private const double BytesPerGig = 1024 * 1024 * 1024;

        public static string FormatBytes(double bytes, int digits, Func<string, string> formatString)
        {
            // Picks the largest unit the value reaches: 1,536 bytes with 1 digit is below one
            // megabyte and formats 1.5 with the Units.Kilobytes string, while 5,242,880 bytes
            // formats 5 with Units.Megabytes.
            if (BytesPerMeg > bytes)
                return string.Format(formatString("Units.Kilobytes"), Math.Round(bytes / BytesPerKilo, digits));
            else if (BytesPerGig > bytes)
                return string.Format(formatString("Units.Megabytes"), Math.Round(bytes / BytesPerMeg, digits));
            else
                return string.Format(formatString("Units.Gigabytes"), Math.Round(bytes / BytesPerGig, digits));
        }

        public static string FormatDateTime(DateTime time, DateTime curTime)
        {
            try
            {
                // The full calendar date is compared. A matching date shows the long time ("T");
                // any other day shows the short date and time ("g").
                string format = (time.Date == curTime.Date) ? "T" : "g";
                return time.ToString(format);
            }
            catch (Exception)
            { }

            // Formatting errors are swallowed and yield an empty string.
            return string.Empty;
        }

        public static string FormatTimeSpan(TimeSpan time)
        {
            try
            {
                // Durations over 24 hours add a day field, so 26.5 hours shows as 01:02:30.00.
                string format = (time.TotalHours > 24) ? "dd\\:hh\\:mm\\:ss\\.ff" : "hh\\:mm\\:ss\\.ff";
                return time.ToString(format);
            }
            catch (Exception)
            { }

            return string.Empty;
        }
        public static string RoundToDecimal(double value)
        {
            // Always gives two decimals in the current culture, so 3.14159 becomes 3.14.
            return string.Format("{0:0.00}", value);
        }

        public static Color ConvertToWPFColor(drawing.Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
