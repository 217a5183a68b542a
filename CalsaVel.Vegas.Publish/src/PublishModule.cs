/*
 * Supplies the host with a single YouTube publishing command and a lookup for localized text.
 * InitializeModule must run before GetCustomCommands, because the command is built from the stored
 * Vegas instance.
 */
using System.Collections.Generic;
using System.Text;
using CalsaVel.Vegas;
using System.Windows.Forms;
using System.Net.Mail;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace CalsaVel.Vegas.Publish
{
    public class PublishModule : ICustomCommandModule
    {
        protected Vegas myVegas;

        #region [implements IModuleClass]

        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
            // Replaces the UI-culture default, so LRZ looks strings up in the host application's
            // culture.
            TheCultureInfo = myVegas.AppCultureInfo;
        }

        public ICollection GetCustomCommands()
        {
            CustomCommand[] commands = new CustomCommand[]
            {
                new PublishToYouTube(myVegas)
            };
            return commands;
        }

        #endregion
        
        #region [Resource Manager]

        internal static ResourceManager TheResourceManager = new ResourceManager("CalsaVel.Vegas.Publish",
                                                        Assembly.GetExecutingAssembly());
        internal static CultureInfo TheCultureInfo = CultureInfo.CurrentUICulture;

        public static string LRZ(string rezName)
        {
            string rezValue = TheResourceManager.GetString(rezName, TheCultureInfo);
            // A missing key falls back to its own name, e.g. LRZ("Title") returns "Title" when no
            // resource matches.
            if (rezValue == null)
                return rezName;
            else
                return rezValue;
        }

        #endregion

    }
}
