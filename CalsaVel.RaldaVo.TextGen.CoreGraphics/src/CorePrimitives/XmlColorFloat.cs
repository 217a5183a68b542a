/*
 * Holds a colour as four float channels that XmlSerializer writes as the attributes a, r, g and b.
 * FromArgb builds one either from 0..1 floats, stored as given, or from 0..255 integers scaled
 * into that range.
 */
namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// An ARGB colour of floats, 0..1 a channel, that serializes as XML attributes.
    /// </summary>
    public class XmlColorFloat
    {
        [System.Xml.Serialization.XmlAttribute("a")]
        public float Alpha;
        [System.Xml.Serialization.XmlAttribute("r")]
        public float Red;
        [System.Xml.Serialization.XmlAttribute("g")]
        public float Green;
        [System.Xml.Serialization.XmlAttribute("b")]
        public float Blue;

        /// <summary>Channels 0..1.</summary>
        public static XmlColorFloat FromArgb(float alpha, float red, float green, float blue)
        {
            return new XmlColorFloat { Alpha = alpha, Red = red, Green = green, Blue = blue };
        }

        /// <summary>Channels 0..255.</summary>
        public static XmlColorFloat FromArgb(int alpha, int red, int green, int blue)
        {
            // Each integer is divided by 255 with no clamping, so 255 gives 1 and 128 gives about
            // 0.502.
            return FromArgb(alpha / 255f, red / 255f, green / 255f, blue / 255f);
        }
    }
}
