namespace CalsaVel.RaldaVo.DeviceExp
{
    using CalsaVel.Vegas;

    // This is a class that contains functions for manipulating RulerFormats
    public class XDCAMRulerFormat
    {
        // We don't want anything initializing us
        private XDCAMRulerFormat()
        {
        }

        // Convert from a string to a RulerFormat
        public static RulerFormat FromString(string str)
        {
            // Names are matched exactly; any unlisted name returns None.
            RulerFormat format = RulerFormat.None;

            switch (str)
            {

                case "smpte-24":
                    format = RulerFormat.Time24;
                    break;

                case "smpte-25":
                    format = RulerFormat.Time25;
                    break;

                case "smpte-30":
                    format = RulerFormat.Time30;
                    break;

                case "smpte-30-drop":
                    format = RulerFormat.Time30Drop;
                    break;

                // These have no matching RulerFormat here, so they return None.
                case "smpte-50":
                case "smpte-60":
                case "smpte-60-drop":
                    break;

                default:
                    format = RulerFormat.None;
                    break;
            }

            return format;
        }
    }
}
