/*
 * Holds MobileSyncSidecarFile objects built from sidecar paths and joins their XML into one
 * string; a file that fails to load is logged and left out, so the list can be shorter than the
 * input.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CalsaVel.Vegas.MobileSync
{
    [GuidAttribute(Vegas.COM.ListOfSyncFiles)]
    internal class ListOfSyncFiles : IListOfSyncFiles
    {

        private List<MobileSyncSidecarFile> m_sidecarFiles;
        public ListOfSyncFiles()
        {
            m_sidecarFiles = new List<MobileSyncSidecarFile>();

        }

        public ListOfSyncFiles(String[] filenames)
        {
            m_sidecarFiles = new List<MobileSyncSidecarFile>();
            
            foreach (String f in filenames)
            {
                MobileSyncSidecarFile mssf = new MobileSyncSidecarFile(f);
                try
                {
                    // Add comes after the load, so a file is kept only if reading its XML
                    // succeeded.
                    mssf.initFromExistingXmlDocument();
                    m_sidecarFiles.Add(mssf);
                }
                catch (Exception e)
                {
                    // This could be normal - We might iterate over other XML sidecar file types (not "MobileSync..xml")
                    // but we might also have gotten a corrupted file
                    Console.WriteLine("Mobile GetListOfFiles Exception while parsing sidecar XML: {0}", e.ToString());
                }
            }
            
        }

        /// <summary>
        /// Unlike the array constructor, no XML is read here and no failing file is filtered out.
        /// </summary>
        public void Add(String filename)
        {
            m_sidecarFiles.Add(new MobileSyncSidecarFile(filename));
        }

        public void GetAsXML(out string xmlString)
        {
            // Entries are joined with no separator or enclosing element, and an empty list yields
            // "".
            xmlString = "";
            
            foreach( MobileSyncSidecarFile sf in m_sidecarFiles)
            {
                xmlString = xmlString + sf.GetAsXMLString();
            }

        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller that changes it changes this object.
        /// </summary>
        public List<MobileSyncSidecarFile> GetUnderlyingList()
        {
            return m_sidecarFiles;
        }

    }

}
