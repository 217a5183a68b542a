/*
 * Reads the host application's version numbers and a stored product-key preference once, at
 * construction, and exposes them as read-only strings.
 */
using System;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class ProductInfo
    {
        public string MajorVersion { get; private set; } = string.Empty;
        public string MinorVersion { get; private set; } = string.Empty;
        public string PatchVersion { get; private set; } = string.Empty;
        public string ProductKey { get; private set; } = string.Empty;
        

        public ProductInfo(Vegas vegas)
        {
            // These starting values are never seen, because the out parameters are always
            // overwritten by GetVersionInfo before they are read.
            uint major = 1, minor = 2, patch = 3;
            vegas.GetVersionInfo(out major, out minor, out patch);
            MajorVersion = Convert.ToString(major);
            MinorVersion = Convert.ToString(minor);
            PatchVersion = Convert.ToString(patch);
            // The key is taken from the application's preferences rather than from the version
            // call.
            ProductKey = vegas.GetPreference(TPreferenceStringType.prefStr_MediaHubProductKey);
        }
    }
}
