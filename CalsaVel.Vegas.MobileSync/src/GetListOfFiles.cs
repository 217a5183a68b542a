/*
 * Lists the "*MobileSync*.xml" files in the "VEGAS Pro Connect" folder under the Personal special
 * folder and passes their paths to ListOfSyncFiles, which loads them.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace CalsaVel.Vegas.MobileSync
{
    [GuidAttribute(Vegas.COM.GetListOfFiles)]
    internal class GetListOfFiles : IGetListOfFiles
    {
        private string m_syncDirectory;

        public GetListOfFiles()
        {
            m_syncDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            m_syncDirectory = Path.Combine(m_syncDirectory, "VEGAS Pro Connect");
        }


        public void Build(out IListOfSyncFiles listOfFilesCOM)
        {
            String[] filenames = new String[] { };

            try
            {
                // If the folder is missing or unreadable, the exception is dropped and the empty
                // array yields an empty list; subfolders are not searched.
                filenames = Directory.GetFiles(m_syncDirectory, "*MobileSync*.xml", System.IO.SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                // Swallow exception here
            }

            listOfFilesCOM = new ListOfSyncFiles(filenames);
        }


    }

}
