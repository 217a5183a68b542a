/*
 * Acts as the module entry point through which the host obtains the 3D monitor device, and holds
 * the localization state the rest of the module reads. SetCallback must run before GetDevices, LRZ
 * or GetRezBitmap, because it stores the host callback, creates the static resource manager and
 * derives the static culture from the host's language ID. GetDevices passes that same callback to
 * each new Monitor3D. LRZ and GetRezBitmap both resolve against that culture, and fall back to the
 * key or the neutral image name when there is no localized entry.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization; 
using System.Drawing;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;


namespace CalsaVel.Monitor3D
{
	public class DeviceModule : IHostedModule, IVideoDeviceModule
	{
		public DeviceModule()
		{
		}

        //--------------------------------------------------------------------------
        // SetCallback
        //--------------------------------------------------------------------------
        public void SetCallback(IVideoDeviceCallback callback)
        {
            myCallback = callback;
            RC = new System.Resources.ResourceManager("CalsaVel.Monitor3D", Assembly.GetExecutingAssembly());
            // The callback must also implement IHostApplication; if it does not, the as-cast
            // yields null and this call throws.
            int languageID = (myCallback as IHostApplication).GetLanguageID();
            // The language ID is taken as a culture identifier, so 1033, for example, resolves to
            // en-US.
            TheCultureInfo = System.Globalization.CultureInfo.GetCultureInfo(languageID);            
        }


		//--------------------------------------------------------------------
        // GetClassID
        //--------------------------------------------------------------------
        public void GetClassID(
			out Guid				classID
			)
		{
			classID					= new Guid("32552349-C8D6-4a57-B33E-E6E42ADD6761");
		}


		//--------------------------------------------------------------------
        // GetDevices
        //--------------------------------------------------------------------
        public void GetDevices(
			IObjectList				deviceList
			)
		{
			// Each call adds one new Monitor3D, and every instance shares this module's callback.
			deviceList.AddObject(new Monitor3D(myCallback));
		}

        /// <summary>
        /// Localized Resource retrieval accessor
        /// </summary>
        /// <param name="rezName">Resource key</param>
        /// <returns>String associated with key in the language associated with the host</returns>
        public static string LRZ(string rezName)
        {
            string resourceString = RC.GetString(rezName, TheCultureInfo);
            // A missing key returns the key text itself, so callers get something to show instead
            // of null.
            if (resourceString == null)
            {
                resourceString = rezName;
            }
            return resourceString;
        }

        //--------------------------------------------------------------
        // GetRezBitmap
        //--------------------------------------------------------------
        public static Bitmap GetRezBitmap(string rezName)
        {
            string root = System.IO.Path.GetFileNameWithoutExtension(rezName);
            string ext = System.IO.Path.GetExtension(rezName);
            string langExt = TheCultureInfo.Name;
            // Puts the culture name before the extension, so "logo.png" under en-US becomes
            // "logo.en-US.png". Any directory part is dropped here but kept in the fallback name.
            string rezLangName = string.Format("{0}.{1}{2}", root, langExt, ext);
            try
            {
                return new Bitmap(typeof(DeviceModule), rezLangName);
            }
            catch (System.ArgumentException)
            {
                // A missing localized image makes the Bitmap constructor throw ArgumentException,
                // so the neutral name is tried next. If that resource is missing too, the
                // exception propagates to the caller.
                return new Bitmap(typeof(DeviceModule), rezName);
            }
        }		

        //------------------------------------------------------------------------------
        // Members
        //------------------------------------------------------------------------------
        protected IVideoDeviceCallback myCallback;
        /// <summary>
        /// These are static and are overwritten by each SetCallback call, so the static helpers use
        /// the resources and culture of the most recent callback.
        /// </summary>
        public static System.Resources.ResourceManager RC = null;
        public static System.Globalization.CultureInfo TheCultureInfo;
    }
}
