namespace CalsaVel.Vegas.RenderAs.Properties
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The images of the render-as controls (the drop-down button's arrows), from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("CalsaVel.Vegas.RenderAs.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap ArrowDown
        {
            get { return (Bitmap)ResourceManager.GetObject("ArrowDown", Culture); }
        }

        internal static Bitmap arrowup
        {
            get { return (Bitmap)ResourceManager.GetObject("arrowup", Culture); }
        }
    }
}
