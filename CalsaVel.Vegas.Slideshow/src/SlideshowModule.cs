using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Reflection;
using CalsaVel.Vegas;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.Vegas.Slideshow
{
    public class SlideshowModule : ICustomCommandModule
    {
        protected Vegas myVegas;

        // This is called when the module is loaded and provides a reference
        // to the host application object.
        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
            TheCultureInfo = myVegas.AppCultureInfo;
        }

        // This is called once after the module is initialized and provides
        // the set of commands supported by this module.
        public ICollection GetCustomCommands()
        {
            CustomCommand[] myCommands = new CustomCommand[1];
            myCommands[0] = new SlideshowMediator(myVegas);
            return myCommands;
        }

       
        // to load the localized resources in this assembly
        internal static ResourceManager TheResourceManager =
            new ResourceManager("CalsaVel.Vegas.Slideshow.res.CalsaVel.Vegas.Slideshow",
                Assembly.GetExecutingAssembly());

        // to provide the localization for nonresource strings
        internal static CultureInfo TheCultureInfo = CultureInfo.CurrentUICulture;


        /// <summary>
        /// Looks up a localized string by key and falls back to the key itself, so callers never
        /// get null.
        /// </summary>
        public static String LRZ(string rezName)
        {
            string ss;
            // protect against things like reading the wrong culture file
            try
            {
                // TheCultureInfo is replaced with the host's culture when the module is
                // initialised.
                ss = TheResourceManager.GetString(rezName, TheCultureInfo);
            }
            catch (Exception)
            {
                ss = rezName;
            }
            if (ss == null)
            {
                SlideshowDebug.Print(String.Format("Could not find a string for {0} in TheResourceManager", rezName));
                ss = rezName;
            }
            return ss;
        }

        /// <summary>
        /// May return null when the resource is absent; the debug line prints a resource entry to
        /// add for it.
        /// </summary>
        internal static Image GetResourceImage(String rezName)
        {
            Image img = (Image)TheResourceManager.GetObject(rezName, TheCultureInfo);
            if (img == null)
            {
                SlideshowDebug.Print(String.Format("<data name=\"{0}\">{1}</data>", rezName, rezName));
            }
            return img;
        }

    }

}
