using System;

namespace STTClient.Model
{
    /// <summary>
    /// This is the product information that helps in Analytics tracking data.
    /// </summary>
    public class ProductConfig
    {
        /// <summary>
        /// Gets the version of the major release of your product.
        /// </summary>
        /// <value>
        /// The version of the major release of your product.
        /// </value>
        public string MajorVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Gets The version of the minor release of your product.
        /// </summary>
        /// <value>
        /// The version of the minor release of your product.
        /// </value>
        public string MinorVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the version of the patch release of your product.
        /// </summary>
        /// <value>
        /// The version of the patch release of your product.
        /// </value>
        public string PatchVersion { get; private set; } = string.Empty;

        public ProductConfig(CalsaVel.Vegas.Vegas vegas)
        {
            // These starting values are always overwritten, because GetVersionInfo must assign its
            // out arguments.
            uint major = 1;
            uint minor = 2;
            uint patch = 3;
            vegas.GetVersionInfo(out major, out minor, out patch);
            // Converting a uint always gives digits, so these strings are never empty and pass the
            // version checks in SpeechRecognizer.
            MajorVersion = Convert.ToString(major);
            MinorVersion = Convert.ToString(minor);
            PatchVersion = Convert.ToString(patch);
        }
    }
}
