/*
 * Turns a frame rate into a localized label by exact comparison with ten fixed rates, and falls
 * back to the user-defined label for any other number. The multi-value form first runs the second
 * value through UserFrameRateConverter, which snaps near-standard rates and turns nonstandard ones
 * into 0. It appends the localized Detected suffix when that result equals the first value. Both
 * forms handle the multiselect marker string before any cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CalsaVel.Vegas.MediaProperties.Localization;
using VideoPageLabels = CalsaVel.Vegas.MediaProperties.Localization.VideoPage;

namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    [ValueConversion(null, typeof(string), ParameterType = typeof(double))]
    public class FrameRateLabelConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// A single instance is reused for every multi-value call; the shown converter has no
        /// fields, so sharing it carries no state between calls.
        /// </summary>
        UserFrameRateConverter _userFrameRateConverter = new UserFrameRateConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValueConverterHelper.IsMultiselect(value))
            {
                return Localization.MediaProperties.MultiSelection;
            }

            // The value must be a boxed double. The checks below use exact equality, so a rate
            // such as 24.0000001 gets the user-defined label rather than the film one.
            double frameRate = (double)value;

            if (frameRate == 12)
            {
                return VideoPageLabels.FrameRateHalfFilm;
            }

            if (frameRate == 12.5)
            {
                return VideoPageLabels.FrameRateHalfPALSecam;
            }

            if (frameRate == 14.985014985014985)
            {
                return VideoPageLabels.FrameRateHalfNTSC;
            }

            if (frameRate == 15)
            {
                return VideoPageLabels.FrameRateVideoForWindows;
            }

            if (frameRate == 23.976023976023978)
            {
                return VideoPageLabels.FrameRateFilmIVTC;
            }

            if (frameRate == 24)
            {
                return VideoPageLabels.FrameRateFilm;
            }

            if (frameRate == 25)
            {
                return VideoPageLabels.FrameRatePALSecam;
            }

            if (frameRate == 29.97002997002997)
            {
                return VideoPageLabels.FrameRateNTSC;
            }

            if (frameRate == 50)
            {
                return VideoPageLabels.FrameRateDoublePALSecam;
            }
            
            if (frameRate == 59.94005994005994)
            {
                return VideoPageLabels.FrameRateDoubleNTSC;
            }

            // Every rate not matched above reaches this label.
            return VideoPageLabels.FrameRateUserDefined;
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

            // Example: values {25.0, 25.0} give FrameRatePALSecam plus Detected. The user-defined
            // test keeps a first value of 0 from matching the 0 that UserFrameRateConverter
            // returns for any nonstandard rate.
            if (!ValueConverterHelper.IsMultiselect(values[0]) && 
                values[1] != null && // Vegas can send a null value for current properties
                label != VideoPageLabels.FrameRateUserDefined &&
                (double)_userFrameRateConverter.Convert(values[1], targetType, parameter, culture) == (double)values[0])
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
