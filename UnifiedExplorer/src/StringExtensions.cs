namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// "key".LRZ(): the host's localized text of a string key.
    /// </summary>
    static class StringExtensions
    {
        public static string LRZ(this string key)
        {
            return Vegas.LRZ(key);
        }
    }
}
