using System;
using System.Text;
using System.Xml;

namespace DBComp.dBparse
{
    /// <summary>
    /// Class:CParseBase
    /// This is the namespace of the Base class for this system which reads list file
    /// dBparse provides methods to read list file and to set information which is read to each member variable. 
    /// </summary>
    abstract partial class CParseBase : MuxBase.CMuxBase
    {
        #region [ Public Type ]
        /// <summary>
        /// The numeric values are fixed integers, so code that stores or compares them depends on
        /// them staying as they are.
        /// </summary>
        public enum XmlFileKind
        {
            XMLFILE_CLPI = 4,
            XMLFILE_MPLS = 3,
            XMLFILE_MOBJ = 2,
            XMLFILE_INDX = 1,
            XMLFILE_UnDefined = 0,
        }
        #endregion

        #region [ Member Variables ]
        protected string m_pOutPath;
        protected CXMLItem m_pXMLItem;
        protected System.Xml.XmlNode m_pCurrNode;
        protected int[] m_iPID;
        protected int m_iCurrPID;
        protected System.Xml.XmlNode m_pTopNode;
        protected XmlFileKind m_XMLFileKind;
        private CNotice m_pMyNotify;
        #endregion

        /// <summary>
        /// Constructor:CParseBase
        /// Constructor for getting information such as file path from each child classs.
        /// </summary>
        /// <param name="CParseBase">CParseBase</param>
        /// <param name="pED">ErrorDelegateSpecific to CMuxBase</param>
        /// <param name="pWD">WarningDelegateSpecific to CMuxBase</param>
        public CParseBase(CParseBase pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pED, pWD)
		{
			m_pOutPath				= pBase.m_pOutPath;
			m_pMyNotify				= pBase.m_pMyNotify;
			m_pXMLItem				= pBase.m_pXMLItem;
			m_pCurrNode				= pBase.m_pCurrNode;
			m_iPID					= pBase.m_iPID;
			m_iCurrPID				= pBase.m_iCurrPID;
			m_pTopNode				= pBase.m_pTopNode;
			// The file kind is never inherited; each child has to set its own.
			m_XMLFileKind			= XmlFileKind.XMLFILE_UnDefined;
		}

        /// <summary>
        /// Constructor:CParseBase
        /// Constructor for getting information about path where stream is output. It occurs only the instance of dBparse class.
        /// </summary>
        /// <param name="pED">ErrorDelegateSpecific to CMuxBase</param>
        /// <param name="pWD">WarningDelegateSpecific to CMuxBase</param>
        public CParseBase(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pED, pWD)
        {
            // Only the root constructor creates the XML helper. Children built from it reuse this
            // single instance.
            m_pXMLItem = new CXMLItem(ErrDelegate, WngDelegate);
		}

        #region [ Method : public ]
        /// <summary>
        /// Method:Dispose
        /// Releases nothing of its own; the children call it on failure and when done.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method:Parse
        /// Read each of BDMV object list files.
        /// </summary>
        public virtual void Parse()
        {
            return;
        }
        #endregion

        #region [ Method : protected ]
        /// <summary>
        /// Returns the first direct child element whose local name matches. The search does not go
        /// deeper and ignores namespaces. A null argument or no match gives null.
        /// </summary>
        protected System.Xml.XmlNode search_Node(System.Xml.XmlNode pNode, string pTagName)
        {
            XmlNode pChildNode = null;
            bool bRet = true;

            if (pNode == null)
            {
                return null;
            }
            if (pTagName == null)
            {
                return null;
            }

            // The do/while(false) block only lets the code leave early with break; it runs once.
            do
            {
                if (!(pNode.HasChildNodes))
                {
                    break;
                }

                System.Xml.XmlNodeList pNodeList = pNode.ChildNodes;
                if (pNodeList == null)
                {
                    break;
                }
                for (int i = 0; i < pNodeList.Count; i++)
                {
                    pChildNode = pNodeList.Item(i);

                    if (pChildNode == null)
                    {
                        continue;
                    }

                    if (pChildNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    // bRet is always true, so this is a plain case-sensitive name comparison.
                    if (string.Equals(pTagName, pChildNode.LocalName) == bRet)
                    {
                        return pChildNode;
                    }
                }
            } while (false);

            return null;
        }

        /// <summary>
        /// Returns the first direct child element whose tag matches and whose attribute pAttrName
        /// has the text pText.
        /// </summary>
        protected System.Xml.XmlNode search_NodeAndAttr(System.Xml.XmlNode pNode, string pTagName, string pAttrName, string pText)
        {
            XmlNode pChildNode = null, pRetNode = null;
            bool	bRet = true;
            int		iAttrData = 0;

            if (pNode == null || pTagName == null || pAttrName == null)
            {
                return null;
            }
            if (!(pNode.HasChildNodes))
            {
                return null;
            }

            System.Xml.XmlNodeList pNodeList = pNode.ChildNodes;
            if (pNodeList == null)
            {
                return null;
            }
            for (int i = 0; i < pNodeList.Count; i ++)
            {
                pChildNode = pNodeList.Item(i);

                if (pChildNode == null)
                    continue;
                if (pChildNode.NodeType != System.Xml.XmlNodeType.Element)
                    continue;
                do
                {
                    if (string.Equals(pTagName, pChildNode.LocalName) != bRet)
                    {
                        break;
                    }
                    // The attribute text is read back through GetString, so this depends on
                    // GetAttributeValue leaving it in the shared helper's string. The int it fills
                    // in is not used.
                    m_pXMLItem.GetAttributeValue(pChildNode, pAttrName, ref iAttrData);
                    // string.Equals with two null strings is true, so a missing attribute matches
                    // a null pText.
                    if (string.Equals(m_pXMLItem.GetString(), pText) != bRet)
                    {
                        break;
                    }
                    pRetNode = pChildNode;
                } while (false);
                if (pRetNode != null)
                {
                    break;
                }
            }

            return pRetNode;
        }
        #endregion

        /// <summary>
        /// Method:set_Notice
        /// Set instance of notice method to member variables
        /// </summary>
        /// <param name="pNotice">instance of CNotice</param>
        public void set_Notice(CNotice pNotice)
        {
            m_pMyNotify = pNotice;
        }

        /// <summary>
        /// Method:isCodingTypeVideo
        /// Returns whether stream_coding_type of Primary Video Stream is valid.
        /// </summary>
        /// <param name="bType">Coding Type of Primary Video Stream</param>
        /// <returns>valid = true</returns>
        protected bool isCodingTypeVideo(byte bType)
		{
			switch (bType)
			{
				case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_AVC:
				case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_MPEG2:
				case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_VC1:
					return true;
			}
			return false;
		}

        /// <summary>
        /// Method:isCodingTypeAudio
        /// Returns whether stream_coding_type of Primary Audio Stream is valid.
        /// </summary>
        /// <param name="bType">Coding Type of Primary Audio Stream</param>
        /// <returns>valid = true</returns>
        protected bool isCodingTypeAudio(byte bType)
		{
			switch (bType)
			{
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_LPCM:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_AC_3:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Dolby_Digital_Plus_BitStreams_in_Secondary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS_HD:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Dolby_Lossless_BitStreams_in_Primary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS_HD_BitStreams_in_Primary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Dolby_Digital_Plus_BitStreams_in_Primary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS_HD_BitStreams_in_Secondary_Audio_Stream:
					return true;
			}
			return false;
        }

        /// <summary>
        /// Method:isCodingTypePG
        /// Returns whether stream_coding_type of PG Stream is valid.
        /// </summary>
        /// <param name="bType">Coding Type of PG Stream</param>
        /// <returns>valid = true</returns>
        protected bool isCodingTypePG(byte bType)
		{
            return (bType == (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Presentation_Graphics_Stream);
		}

        /// <summary>
        /// Method:isCodingTypeIG
        /// Returns whether stream_coding_type of IG Stream is valid.
        /// </summary>
        /// <param name="bType">Coding Type of IG Stream</param>
        /// <returns>valid = true</returns>
        protected bool isCodingTypeIG(byte bType)
		{
			return (bType == (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Interactive_Graphics_Stream);
		}

        /// <summary>
        /// Method:isCodingTypeTextST
        /// Returns whether stream_coding_type of Text-ST Stream is valid.
        /// </summary>
        /// <param name="bType">Coding Type of Text-ST Stream</param>
        /// <returns>valid = true</returns>
		protected bool isCodingTypeTextST(byte bType)
		{
			return (bType == (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Text_Subtitle_Stream);
		}

        /// <summary>
        /// Method:isValidStreamCodingType
        /// Returns whether stream_coding_type is valid.
        /// </summary>
        /// <param name="byVal">Stream Coding Type</param>
        /// <returns>valid = true</returns>
        protected bool isValidStreamCodingType(byte byVal)
		{
			switch (byVal)
			{
				//Video Type
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_AVC:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_MPEG2:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_VC1:

				//Audio Type
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_LPCM:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_AC_3:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Dolby_Digital_Plus_BitStreams_in_Secondary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS_HD:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Dolby_Lossless_BitStreams_in_Primary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS_HD_BitStreams_in_Primary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Dolby_Digital_Plus_BitStreams_in_Primary_Audio_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_DTS_HD_BitStreams_in_Secondary_Audio_Stream:

				//Subtitle Type
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Presentation_Graphics_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Interactive_Graphics_Stream:
                case (byte)CMuxDefine.StreamCodingType.Stream_Coding_Type_Text_Subtitle_Stream:

					return true;

				default:
					return false;
						
			}
			
		}
    }
}
