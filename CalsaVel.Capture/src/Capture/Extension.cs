/*
 * Holds a display text paired with a file extension; the constructor throws ArgumentException when
 * either is null or empty, and there are no setters, so both properties always return non-empty
 * strings.
 */
using System;

namespace Capture
{
  public class Extension
  {
    private string m_strDisplay;
    private string m_strExtension;

    public Extension( string strDisplayText, string strExtension)
    {
      if (strDisplayText == null || strDisplayText.Length == 0)
      {
        throw new System.ArgumentException("strDisplayText must be non-null and non-empty"); 
      }
      if (strExtension == null || strExtension.Length == 0)
      {
        throw new System.ArgumentException("strExtension must be non-null and non-empty");         
      }
      m_strDisplay   = strDisplayText;
      m_strExtension = strExtension;
    }

    public string DisplayText
    {
      get
      {
        return m_strDisplay;
      }
    }

    public string Ext
    {
      get
      {
        return m_strExtension;
      }
    }    
  }
}
