using System.Reflection;
using System.Windows.Controls;
using System.Linq;

namespace CalsaVel.Vegas.QuickStartLibrary
{
	public static class TextBlockExtension
    {
        /// <summary>
        /// Reads TextBlock's non-public LineCount through reflection; if the property is not found,
        /// lineCountProperty is null and GetValue throws.
        /// </summary>
        public static int GetLineCount(this TextBlock tb)
        {
            var lineCountProperty = GetPrivatePropertyInfo(typeof(TextBlock), "LineCount");
            return (int)lineCountProperty.GetValue(tb);
        }

        private static PropertyInfo GetPrivatePropertyInfo(System.Type type, string propertyName)
        {
            // Scans the non-public instance properties each call; nothing is cached.
            PropertyInfo[] propertiesInfo = type.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);
            return propertiesInfo
              .FirstOrDefault(propInfo => propInfo.Name == propertyName);
        }
    }
}
