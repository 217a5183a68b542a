/*
 * Resolves pack URIs for images compiled into this assembly. The static constructor reads the key
 * names of the assembly's ".g" resource set for the current culture once. GetImageForPlugin builds
 * a path from the plugin's vendor and ID, checks it against those keys, and falls back to a
 * generic image when no key matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

using CalsaVel.Vegas.PluginManager.Model;

namespace CalsaVel.Vegas.PluginManager.Details
{
    internal static class Resources
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static HashSet<string> RessourceKeys { get; }

        static Resources()
        {
            RessourceKeys = LoadRessourceKeys().ToHashSet();
        }

        /// <summary>
        /// Lazy iterator: ToHashSet in the static constructor reads it to the end, which runs the
        /// finally block and releases the resource manager's resources.
        /// </summary>
        private static IEnumerable<string> LoadRessourceKeys()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var assemblyName = assembly.GetName().Name + ".g";
            var resourceManager = new ResourceManager(assemblyName, assembly);

            try
            {
                // The two true arguments create the set if needed and fall back to parent
                // cultures.
                var resourcesInfo = resourceManager.GetResourceSet(cultureInfo, true, true);

                foreach (DictionaryEntry item in resourcesInfo)
                {
                    yield return (string)item.Key;
                }
            }
            finally
            {
                resourceManager.ReleaseAllResources();
            }
        }

        public static Uri GetLocalRessource(string relativePath)
        {
            var assembly = typeof(Resources).Assembly.GetName().Name;
            return new Uri($"pack://application:,,,/{assembly};component/{relativePath}");
        }

        private static bool EmbeddedRessourceExists(string resourceName)
        {
            // The path is lowercased before lookup, so only keys stored in lowercase can match.
            return RessourceKeys.Contains(resourceName.ToLowerInvariant());
        }

        /// <summary>
        /// Returns the vendor field's name as the folder name. For any other vendor the null
        /// interpolates as an empty folder segment.
        /// </summary>
        private static string GetVendorPathPart(VendorInfo vendorInfo)
        {
            if (vendorInfo == Vendors.Vegas)
                return nameof(Vendors.Vegas);

            if (vendorInfo == Vendors.Continuum)
                return nameof(Vendors.Continuum);

            if (vendorInfo == Vendors.Sapphire)
                return nameof(Vendors.Sapphire);

            if (vendorInfo == Vendors.CrumplePop)
                return nameof(Vendors.CrumplePop);

            return null;
        }

        private static string GetFilename(PluginInfo pluginInfo)
        {
            // Example: an ID "{A:b.c-d}" becomes "A_b_c_d".
            return pluginInfo.ID.Trim('{', '}').Replace(':', '_').Replace('.', '_').Replace('-', '_');
        }

        public static Uri GetImageForPlugin(PluginInfo pluginInfo)
        {
            var vendorPathPart = GetVendorPathPart(pluginInfo.Vendor);
            var filename = GetFilename(pluginInfo);
            var resourcePath = $"Images/{vendorPathPart}/{filename}.png";
            
            if (EmbeddedRessourceExists(resourcePath))
                return GetLocalRessource(resourcePath);

            return GetLocalRessource("Images/generic.png");
        }

        public static Uri GetImageForEffectPreset()
        {
            return GetLocalRessource("Images/presetdefault.png");
        }
    }
}
