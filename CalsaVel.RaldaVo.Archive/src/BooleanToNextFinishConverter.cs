using System;
using System.Globalization;
using System.Windows.Data;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Labels the wizard's forward button: "Next" while more pages follow (true), "Finish" on the last page.
	/// </summary>
	public class BooleanToNextFinishConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value is bool && (bool)value) ? LocalizedStrings.Button_NextPage : LocalizedStrings.Button_Finish;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
