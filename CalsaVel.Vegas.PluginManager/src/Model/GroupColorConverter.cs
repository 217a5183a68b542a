/*
 * Maps plugin group names to brushes for WPF binding. The converter hands strings to GroupColors
 * and gives every other value the grey fallback brush. GroupColors first checks a static cache
 * seeded with fixed grey entries. Otherwise it hashes the name with MD5, folds four hash bytes
 * into a palette index, and caches the result so later lookups for the same name skip hashing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
using CalsaVel.Vegas.PluginManager.Localization;

namespace CalsaVel.Vegas.PluginManager.Model
{
    /// <summary>
    /// Retrieves a color for a plugin group.
    /// Uses MD5 to map between strings and colors.
    /// Also used for back conversion, but always returns null.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Brush))]
    public class GroupColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value fails the cast and falls through to the fallback, which
            // also keeps null out of the dictionary lookup.
            string group = value as string;
            if (group != null)
            {
                return GroupColors.GetColorForGroup(group);
            }
            
            return GroupColors.GetFallbackColor();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    static class GroupColors
    {
        private static Brush ObsoleteGroupColor = new SolidColorBrush(Color.FromRgb(120, 120, 120));
        private static Brush[] Palette = new Brush[]
        {
            new SolidColorBrush(Color.FromRgb( 92, 128, 180 )),
            new SolidColorBrush(Color.FromRgb( 144, 92, 180 )),
            new SolidColorBrush(Color.FromRgb( 180, 92, 92 )),
            new SolidColorBrush(Color.FromRgb( 180, 164, 92 )),
            new SolidColorBrush(Color.FromRgb( 92, 180, 92 )),
            new SolidColorBrush(Color.FromRgb( 92, 164, 180 )),
            new SolidColorBrush(Color.FromRgb( 128, 92, 180 )),
            new SolidColorBrush(Color.FromRgb( 180, 92, 144 )),
            new SolidColorBrush(Color.FromRgb( 180, 128, 92 )),
            new SolidColorBrush(Color.FromRgb( 128, 180, 92 )),
            new SolidColorBrush(Color.FromRgb( 92, 180, 128 )),
        };

        /// <summary>
        /// These group names always get the grey brush instead of a hashed palette color.
        /// </summary>
        private static Dictionary<string, Brush> ExplicitGroupColorMapping = new Dictionary<string, Brush>()
        {
            {"BCC Obsolete", ObsoleteGroupColor},
            {"Vegas", ObsoleteGroupColor},
            {PluginType.Uncategorized, ObsoleteGroupColor}
        };

        /// <summary>
        /// Copies the explicit mappings, so those names bypass hashing. Static initializers run in
        /// declaration order, so the brushes above already exist at this point.
        /// </summary>
        private static Dictionary<string, Brush> GroupColorMappingCache =
            new Dictionary<string, Brush>(ExplicitGroupColorMapping);

        private static byte[] CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // ASCII encoding turns any non-ASCII character into '?' before hashing.
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);
                return hash;
            }
        }

        /// <summary>
        /// Reads bytes 12 to 15 as a little-endian unsigned value; the shifted parts never overlap,
        /// so the sum cannot overflow. Example: bytes 12..15 = 12, 0, 0, 0 give 12, and 12 % 11 = 1
        /// selects the second palette brush.
        /// </summary>
        private static uint GetColorIndexFromMD5(byte[] md5)
        {
            // Combine the last 4 bytes of the MD5 into an index into the palette
            uint a = (uint)md5[15] << 24;
            uint b = (uint)md5[14] << 16;
            uint c = (uint)md5[13] << 8;
            uint d = (uint)md5[12];

            return (a + b + c + d) % (uint)Palette.Length;
        }

        public static Brush GetColorForGroup(string groupName)
        {
            if (GroupColorMappingCache.TryGetValue(groupName, out Brush cachedResult))
            {
                return cachedResult;
            }
            
            byte[] md5 = CreateMD5(groupName);
            uint colorIndex = GetColorIndexFromMD5(md5);
            // Add cannot meet a duplicate key here because the lookup above has just failed for
            // this name.
            GroupColorMappingCache.Add(groupName, Palette[colorIndex]);

            return Palette[colorIndex];
        }

        public static Brush GetFallbackColor() => ObsoleteGroupColor;
    }
    
    
}
