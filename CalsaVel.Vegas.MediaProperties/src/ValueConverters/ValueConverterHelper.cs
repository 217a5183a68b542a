/*
 * Returns true only for a string exactly and case-sensitively equal to the multiselect marker;
 * null and non-strings give false.
 */
namespace CalsaVel.Vegas.MediaProperties.ValueConverters
{
    internal static class ValueConverterHelper
    {
        public static bool IsMultiselect(object value)
        {
            string stringValue = value as string;
            return (stringValue != null && stringValue == "multiselect");
        }
   }
}
