using System.IO;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    internal static class Globals
    {
        /// <summary>
        /// Thumbnail cache folder beside the local database.
        /// </summary>
        public static string ThumbnailCachePath => Path.Combine(ConfigSettings.Instance.LocalDbFolder, "ThumbnailCache");
    }
}
