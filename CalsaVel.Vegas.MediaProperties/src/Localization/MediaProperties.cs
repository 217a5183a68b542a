/*
 * Holds dialog-wide localized strings such as button texts, selection states and the detected
 * marker, each read once under MediaProperties plus the property name.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public static class MediaProperties
    {
        /// <summary>
        /// Being internal, it can be called from elsewhere in the assembly; passing a name builds
        /// MediaProperties.&lt;name&gt;, while omitting it uses the calling member's name.
        /// </summary>
        internal static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.{name}", (CultureInfo)null);
        }

        public static string Title { get; } = Localize();

        public static string OkButtonText { get; } = Localize();

        public static string CancelButtonText { get; } = Localize();

        public static string CloseButtonText { get; } = Localize();

        public static string MediaFileLabel { get; } = Localize();

        public static string NoSelection { get; } = Localize();

        public static string MultiSelection { get; } = Localize();

        public static string Help { get; } = Localize();

        public static string CopyToClipboard { get; } = Localize();

        public static string SaveProfile { get; } = Localize();

        /// <summary>
        /// The label converters append this to a combo box entry whose value equals the second
        /// bound value.
        /// </summary>
        public static string Detected { get; } = Localize();
    }
}
