using System;
using System.Xml;
using MuxBase;
using System.Collections;
using DBComp.dBparse;

namespace DBComp.dBparse
{
    /// <summary>
    /// Class:CwdxParse
    /// The class that analyzes wdx.
    /// </summary>
    class CwdxParse : CParseBase
    {
        private CDBComp dbComp;
        byte m_ClipCount;
        //-----------

        #region	[ Constructor and Destructor ]
        /// <summary>
        /// Constructor:CwdxParse
        /// Constructor.
        /// </summary>
        /// <param name="db">Database compiler</param>
        /// <param name="pED">ErrorDelegate</param>
        /// <param name="pWD">WarningDelegate</param>
        public CwdxParse(CDBComp db, ErrorDelegate pED, WarningDelegate pWD) : base(pED, pWD)
        {
            bool bResult = false;

            try
            {
                this.dbComp = db;
                // This parser keeps no PID table, so chkPIDTable must not be called on m_iPID.
                this.m_iPID = null;

                bResult = true;
            }
            finally
            {
                // Dispose runs only if the try block stopped before setting bResult to true.
                if (bResult == false) Dispose();
            }
        }
        #endregion
        #region [ Method ]
        /// <summary>
        /// Method:ParseXML
        /// Reads the wdx element of pXmlFile (the document element or the first one below it) and
        /// writes one database file per child: IndexTableFile -> index.bdmv, MovieObjectFile ->
        /// MovieObject.bdmv, MoviePlayListFile id="n" -> PLAYLIST/nnnnn.mpls (only the ids in pID
        /// when it is given), CLIPDescriptorFile name="nnnnn" -> CLIPINF/nnnnn.clpi, all under
        /// pOutPath (the BDMV folder).
        /// </summary>
        /// <returns>true when every file was written, false when aborted</returns>
        public bool ParseXML(string pXmlFile, string pOutPath, int[] pID, CNotice pNotice)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pXmlFile);
                XmlNode pTop = doc.DocumentElement;
                if (pTop.LocalName != "wdx")
                {
                    pTop = pTop.SelectSingleNode(".//*[local-name()='wdx']");
                }
                if (pTop == null)
                {
                    ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_XML_OPEN, pXmlFile);
                }
                m_pTopNode = pTop;
                m_pOutPath = pOutPath;
                set_Notice(pNotice);
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(pOutPath, "PLAYLIST"));
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(pOutPath, "CLIPINF"));

                foreach (XmlNode pNode in pTop.ChildNodes)
                {
                    if (pNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    if (pNotice != null && pNotice.IsAborted())
                    {
                        return false;
                    }
                    m_pCurrNode = pNode;
                    int iID = 0;
                    switch (pNode.LocalName)
                    {
                        case "IndexTableFile":
                            m_XMLFileKind = XmlFileKind.XMLFILE_INDX;
                            CParseIndex pIndex = new CParseIndex(this, ErrDelegate, WngDelegate);
                            pIndex.Parse();
                            new CGenerateIndex(ErrDelegate, WngDelegate).Generate(ref pIndex.GetDBData(), System.IO.Path.Combine(pOutPath, "index.bdmv"));
                            break;
                        case "MovieObjectFile":
                            m_XMLFileKind = XmlFileKind.XMLFILE_MOBJ;
                            CParseMovieObject pMobj = new CParseMovieObject(this, ErrDelegate, WngDelegate);
                            pMobj.Parse();
                            new CGenerateMovieObject(ErrDelegate, WngDelegate).Generate(ref pMobj.GetDBData(), System.IO.Path.Combine(pOutPath, "MovieObject.bdmv"));
                            break;
                        case "MoviePlayListFile":
                            m_XMLFileKind = XmlFileKind.XMLFILE_MPLS;
                            m_pXMLItem.GetAttributeValue(pNode, "id", ref iID);
                            if (pID != null && pID.Length != 0 && !chkPIDTable(pID, iID))
                            {
                                break;
                            }
                            m_iCurrPID = iID;
                            CParseMoviePlayList pMpls = new CParseMoviePlayList(this, ErrDelegate, WngDelegate);
                            pMpls.Parse();
                            new CGenerateMoviePlayList(ErrDelegate, WngDelegate).Generate(ref pMpls.GetDBData(),
                                System.IO.Path.Combine(pOutPath, "PLAYLIST", iID.ToString("00000") + ".mpls"));
                            break;
                        case "CLIPDescriptorFile":
                            m_XMLFileKind = XmlFileKind.XMLFILE_CLPI;
                            m_pXMLItem.GetAttributeValue(pNode, "name", ref iID);
                            string pName = m_pXMLItem.GetString();
                            CParseClipDescriptor pClpi = new CParseClipDescriptor(this, ErrDelegate, WngDelegate);
                            pClpi.Parse();
                            new CGenerateClipInformation(this, ErrDelegate, WngDelegate).Generate(ref pClpi.GetDBData(),
                                System.IO.Path.Combine(pOutPath, "CLIPINF", pName + ".clpi"));
                            break;
                        default:
                            ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER, pNode.LocalName);
                            break;
                    }
                }
                return true;
            }
            catch (MuxApplicationException)
            {
                throw;
            }
            catch (XmlException e)
            {
                ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_XML_OPEN, e.Message);
            }
            catch (System.Exception e)
            {
                ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Method:GetArraySTime0ClipName
        /// Get the information table of 1st clip if the list file in which time_base 0 is 15bit length.
        /// </summary>
        /// <returns>List of information of 1st clip</returns>
        public ArrayList GetArraySTime0ClipName()
        {
            return dbComp.m_ArraySTime0ClipName;
        }
		
		/// <summary>
        /// Method:GetEpMapPlayLists
        /// Get the play list of EpMap file
        /// </summary>
        /// <returns>List of play list in EpMap file</returns>
        public CalPlayList[] GetEpMapPlayLists()
        {
            return dbComp.m_EpMapPlayLists;
        }

        /// <summary>
        /// Method: GetPL_MarkLists
        /// Get the play list of Mark file.
        /// </summary>
        /// <returns>List of play list in Mark file</returns>
        public ClipHashtable GetPL_MarkLists()
        {
            return this.dbComp.m_MarkLists;
        }
		
		/// <summary>
        /// Method:GetDbInformation_SeenFromClip
        /// Get the infromationtable on defined file path.
        /// </summary>
        /// <param name="ClipFileName">file information</param>
        /// <returns>List of clip information</returns>
        public DbInformation_SeenFromClip GetDbInformation_SeenFromClip(String ClipFileName)
        {
            // Exact, case-sensitive name match. The first matching clip wins, and null means none
            // matched.
            for (int i = 0; i < dbComp.m_Clip.Length; i++)
            {
                if (dbComp.m_Clip[i].ClipFileName.Equals(ClipFileName))
                {
                    return dbComp.m_Clip[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Method:GetDbInformation_SeenFromClip
        /// Get the infromationtable on whole of the defined file path.
        /// </summary>
        /// <returns>List of clip information</returns>
        public DbInformation_SeenFromClip[] GetDbInformation_SeenFromClip()
        {
            return dbComp.m_Clip;
        }

        /// <summary>
        /// Any schema validation message, warning or error alike, is turned into an
        /// invalid-parameter error that stops the run.
        /// </summary>
        public void ValidationCallBack(Object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER, args.Message);
        }

        /// <summary>
        /// A linear search; pidTable must not be null.
        /// </summary>
        private bool chkPIDTable(int[] pidTable, int key)
        {
            for (int i = 0, n = pidTable.Length; i < n; i++)
            {
                if (pidTable[i] == key)	return true;
            }
            return false
                ;
        }

        #endregion
    }
}
