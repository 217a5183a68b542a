/*
 * Checks the formatting helpers the detailed render window uses for sizes, durations and
 * timestamps. The constructor switches the thread to the invariant culture, and Dispose restores
 * the saved one, so decimal points and date patterns stay fixed while a fact runs. Units is passed
 * to FormatBytes as its unit lookup and turns a key such as Units.Kilobytes into the pattern "{0}
 * Kilobytes".
 */
using System;
using System.Globalization;
using System.Threading;
using CalsaVel.Vegas.DetailedRenderLibrary;
using Xunit;

namespace CalsaVel.Vegas.DetailedRender.Tests
{
    /// <summary>The render statistics as the detailed render window shows them.</summary>
    public class FormatUtilitiesTests : IDisposable
    {
        private readonly CultureInfo myCulture = Thread.CurrentThread.CurrentCulture;

        public FormatUtilitiesTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = myCulture;
        }

        private static string Units(string key)
        {
            return "{0} " + key.Substring("Units.".Length);
        }

        [Fact]
        public void BytesTakeTheLargestUnitReached()
        {
            Assert.Equal("0 Kilobytes", FormatUtilities.FormatBytes(0, 1, Units));
            // Zero still reports in kilobytes, and 1536 / 1024 gives 1.5 with one decimal.
            Assert.Equal("1.5 Kilobytes", FormatUtilities.FormatBytes(1536, 1, Units));
            // 1048575 bytes is one byte short of a megabyte, so kilobytes are kept: 1048575 / 1024
            // is 1023.999..., which rounds to 1024 with zero decimals instead of switching unit.
            Assert.Equal("1024 Kilobytes", FormatUtilities.FormatBytes(1024 * 1024 - 1, 0, Units));
            Assert.Equal("1 Megabytes", FormatUtilities.FormatBytes(1024 * 1024, 1, Units));
            // 1610612736 is 1.5 × 1024³.
            Assert.Equal("1.5 Gigabytes", FormatUtilities.FormatBytes(1610612736, 1, Units));
        }

        [Fact]
        public void TimesShowADayFieldPast24Hours()
        {
            Assert.Equal("23:00:00.00", FormatUtilities.FormatTimeSpan(TimeSpan.FromHours(23)));
            // 26.5 hours is 1 day, 2 hours and 30 minutes, so a leading day field appears; under
            // 24 hours only hours, minutes and seconds with two fractional digits are shown.
            Assert.Equal("01:02:30:00.00", FormatUtilities.FormatTimeSpan(TimeSpan.FromHours(26.5)));
            // RoundToDecimal keeps two decimals: 3.456 rounds to 3.46, and 2 is padded to 2.00.
            Assert.Equal("3.46", FormatUtilities.RoundToDecimal(3.456));
            Assert.Equal("2.00", FormatUtilities.RoundToDecimal(2));
        }

        [Fact]
        public void ADateShowsTheTimeOnlyOnTheSameDay()
        {
            DateTime now = new DateTime(2024, 5, 10, 18, 0, 0);
            // On the same day as now the long time pattern "T" is used; the day before and the
            // same day of the previous month both use the general pattern "g".
            Assert.Equal(new DateTime(2024, 5, 10, 9, 30, 5).ToString("T"), FormatUtilities.FormatDateTime(new DateTime(2024, 5, 10, 9, 30, 5), now));
            Assert.Equal(new DateTime(2024, 5, 9, 9, 30, 0).ToString("g"), FormatUtilities.FormatDateTime(new DateTime(2024, 5, 9, 9, 30, 0), now));
            Assert.Equal(new DateTime(2024, 4, 10, 9, 30, 0).ToString("g"), FormatUtilities.FormatDateTime(new DateTime(2024, 4, 10, 9, 30, 0), now));
        }
    }
}
