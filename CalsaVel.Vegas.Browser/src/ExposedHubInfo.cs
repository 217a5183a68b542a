using System;

namespace CalsaVel.Vegas.Browser
{
    /// <summary>
    /// Holds Hub-related information that can be exposed to the browser.
    /// </summary>
    public static class ExposedHubInfo
    {
        /// <summary>
        /// The product key for the current Hub session.
        /// </summary>
        public static string ProductKey = "";

        /// <summary>
        /// The URI for automatic Hub login.
        /// </summary>
        public static Uri AutoLoginUri = null;
    }
}
