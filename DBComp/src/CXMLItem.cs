/*
 * Reads text and attribute values from XML nodes and converts them to strings, numbers or byte
 * arrays. Most getters first copy the node's InnerText into the shared m_pString through
 * GetTextValue and then parse that string. GetAttributeValue overwrites the same field, so
 * GetString returns whatever the last call stored. Parse failures surface as .NET exceptions,
 * except in GetDigitString, which maps them to a mux error.
 */
using System;
using System.Xml;
using MuxBase;

internal class CXMLItem : CMuxBase
{
    private int m_iNum;
    private String m_pString;
    private XmlNodeList m_pNodeList;
    private XmlNodeType m_NodeType;
    private XmlNode m_pChild;

    // construct (destruct) : public //
    public CXMLItem(ErrorDelegate pED, WarningDelegate pWD) : base(pED, pWD)
	{
		m_iNum		 = 0;
		m_pString	 = null;
		m_pNodeList	 = null;
		m_pChild	 = null;
	}



    // method : public
    public void	GetString(XmlNode pNode, ref String ppString)
	{
		if (GetTextValue(pNode))
		{
			ppString = m_pString;
		}
	}

    public String GetString()
	{
		return m_pString;
	}

    public void	GetDigitString(XmlNode pNode, ref String ppString)
	{
		if (GetTextValue(pNode))
		{
			try
			{
				// The conversion only checks the text: ppString is set when the text parses as a
				// decimal UInt32, and a failure is raised as a mux error instead.
				UInt32 uiValue = System.Convert.ToUInt32(m_pString);
				ppString = m_pString;
			}
			catch (MuxApplicationException mae)
			{
				throw mae;
			}
			catch (System.Exception e)
			{
				MuxCommon.MuxStatusCode	  nStatus;
				if (e.GetType() == typeof(FormatException))	
				{
					nStatus = MuxCommon.MuxStatusCode.MUX_ST_IMF_INTERNAL_ERROR;
				}
				else if (e.GetType() == typeof(XmlException))
				{
					nStatus = MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER;
				}
				else
				{
					nStatus = MuxCommon.MuxStatusCode.MUX_ST_IMF_INTERNAL_ERROR;
				}
				ThrowMuxErr((MuxCommon.MuxStatusCode)nStatus, e.Message);		
			}
		}
	}

    public void	GetByte(XmlNode pNode, ref byte pVal)
	{
		if (GetTextValue(pNode))
		{
			pVal = System.Convert.ToByte(m_pString);
		}
	}

    public void	GetUInt(XmlNode pNode, ref UInt16 pVal)
	{
		if (GetTextValue(pNode))
		{
			pVal = System.Convert.ToUInt16(m_pString);
		}
	}

    public void	GetBoolean(XmlNode pNode, ref bool pVal)
	{
		 // XmlConvert accepts only "true", "false", "1" or "0", and throws FormatException for any
		 // other text.
		 pVal = XmlConvert.ToBoolean(pNode.InnerText);
	}

    public void	GetHexBinary(XmlNode pNode, ref byte pVal)
	{
		if (GetTextValue(pNode))
		{
			// Only the first two hex characters count, so "1F7A" gives 0x1F.
			pVal = (byte)System.Convert.ToUInt32(m_pString.Substring(0, 2), 16);
		}
	}

    public void	GetHexBinary(XmlNode pNode, ref byte[] pBuff)
    {
        if (GetTextValue(pNode))
        {
            int i;

            // For odd-length text the last character is dropped, so "ABC" gives one byte, 0xAB.
            int iOctetCount = m_pString.Length >> 1;

            pBuff = new byte[iOctetCount];
            for (i = 0; i < iOctetCount; i++)
            {
                pBuff[i] = (byte)System.Convert.ToUInt32(m_pString.Substring(i << 1, 2), 16);
            }
        }
    }

    public void GetReservedForWordAllign(XmlNode pNode, ref UInt16 pVal)
	{
		if (GetTextValue(pNode))
		{
			// The whole text is read as hex and cut to 16 bits, so "12345" becomes 0x2345.
			pVal = (UInt16)System.Convert.ToUInt32(m_pString, 16);
		}
    }
    

	public void	GetReservedForFutureUse(XmlNode pNode, ref UInt64 pVal)
	{
		if (GetTextValue(pNode))
		{
			int iCount = m_pString.Length;
			// For odd-length text the last hex digit is dropped, so "12345" parses as "1234",
			// giving 0x1234.
			if ((iCount & 1) != 0)
			{
				iCount --;
			}
			pVal = System.Convert.ToUInt64(m_pString.Substring(0, iCount), 16);
		}
	}

   	public void	GetReservedForFutureUse(XmlNode pNode, ref UInt32 pVal)
	{
		if (GetTextValue(pNode))
		{
			int iCount = m_pString.Length;
			if ((iCount & 1) != 0)
			{
				iCount --;
			}
			pVal = System.Convert.ToUInt32(m_pString.Substring(0, iCount), 16);
		}
	}

    public void GetReservedForFutureUse(XmlNode pNode, ref UInt16 pVal)
    {
        if (GetTextValue(pNode))
        {
            int iCount = m_pString.Length;
            if ((iCount & 1) != 0)
            {
                iCount--;
            }
            pVal = System.Convert.ToUInt16(m_pString.Substring(0, iCount), 16);
        }
    }

	public void	GetReservedForFutureUse(XmlNode pNode, ref byte pVal)
	{
		if (GetTextValue(pNode))
		{
			int iCount = m_pString.Length;
			if ((iCount & 1) != 0)
			{
				iCount --;
			}
			pVal = System.Convert.ToByte(m_pString.Substring(0, iCount),16);
		}
	}

	public void	GetReservedForFutureUse(XmlNode pNode, ref byte[] pBuff)
	{
		GetHexBinary(pNode, ref pBuff);
	}

	public void GetPaddingWord(XmlNode pNode, ref UInt16 pPaddingWord)
	{
		if (GetTextValue(pNode))
		{
			// The first two hex digits form the high byte and the next two the low byte, so "1A2B"
			// gives 0x1A2B.
			pPaddingWord = (UInt16)System.Convert.ToUInt32(m_pString.Substring(0, 2), 16);
			pPaddingWord = (UInt16)(System.Convert.ToUInt32(m_pString.Substring(2, 2), 16) | (pPaddingWord << 8));
		}	
	}


    /// <summary>
    /// Puts the attribute text into the string that GetString returns (null when the attribute
    /// is missing) and, when it is a decimal number, into piVal.
    /// </summary>
    public void GetAttributeValue(XmlNode pNode, String pAttrName, ref int piVal)
    {
        XmlAttribute pAttr = (pNode.Attributes != null) ? pNode.Attributes[pAttrName] : null;
        m_pString = (pAttr != null) ? pAttr.Value : null;
        int iVal;
        // When the attribute is missing or not a decimal int, piVal keeps the caller's value, but
        // m_pString still holds the raw text or null. search_NodeAndAttr and CwdxParse read that
        // text through GetString.
        if (m_pString != null && int.TryParse(m_pString, out iVal))
        {
            piVal = iVal;
        }
    }

    // method : private //
    private uint get_DecToInt()
    {
        uint iValue;
        if (m_pString != null)
        {
            iValue = System.Convert.ToUInt32(m_pString); 
        }
        else
        {
            iValue = 0;
        }
        return iValue;
    }

    private bool GetTextValue(XmlNode pNode)
	{
        // The result is true in every case, so the callers' conditions never skip parsing.
        m_pString = pNode.InnerText;
        return true;
	}
}
