/*
 * Holds the SDK's settings in one shared instance. Each value comes from appSettings when the key
 * is present, otherwise from a built-in default.
 */
using System;
using System.Configuration;
using System.IO;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    /// <summary>
    /// SDK settings, read from the host's appSettings ("HubApiHostName", "HubLocalDbFolder",
    /// "HubDeliveryEnvironment") and settable at run time.
    /// </summary>
    public class ConfigSettings
    {
        public static ConfigSettings Instance { get; } = new ConfigSettings();

        /// <summary>
        /// The initializers run once, when Instance is created. Setting the property later changes
        /// the address for API clients built afterwards.
        /// </summary>
        public string ApiHostName { get; set; } = ConfigurationManager.AppSettings["HubApiHostName"] ?? "http://127.0.0.1:5180";

        public string LocalDbFolder { get; set; } = ConfigurationManager.AppSettings["HubLocalDbFolder"]
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Belrinor", "Hub");

        public string DeliveryEnvironment { get; set; } = ConfigurationManager.AppSettings["HubDeliveryEnvironment"] ?? "production";

        public string GetDeliveryEnvironmentName()
        {
            return DeliveryEnvironment;
        }
    }
}
