/*
 * Looks up editor display strings and embedded resource names in the assembly that defines a given
 * type.
 */
using System;
using System.Resources;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// Display strings and embedded resources of the assembly that holds a type.
    /// Display strings live in "&lt;assembly&gt;.Resources.DisplayStrings".
    /// </summary>
    public static class ResManager
    {
        public static string GetDisplayString(Type type, string key)
        {
            string text = null;
            try
            {
                // A missing resource file only raises MissingManifestResourceException here. A
                // missing key makes GetString return null, and either way the key itself is
                // returned.
                var rm = new ResourceManager(type.Assembly.GetName().Name + ".Resources.DisplayStrings", type.Assembly);
                text = rm.GetString(key);
            }
            catch (MissingManifestResourceException)
            {
            }
            return text ?? key;
        }

        public static string[] GetResourceNames(object owner)
        {
            return owner.GetType().Assembly.GetManifestResourceNames();
        }

        public static string ResourcePath(object owner, string name)
        {
            // Uses the owner type's namespace, not the assembly name, so the resource must be
            // embedded under that namespace.
            return owner.GetType().Namespace + "." + name;
        }
    }
}
