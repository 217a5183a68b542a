/*
 * Builds comma- or tab-separated rows in memory and writes them to a file in one go. Callers add
 * items with AppendItemToLine, end each row with NewLine, then call WriteFile, which also ends any
 * row still pending.
 */
namespace Capture
{
using System;
using System.IO;
using System.Text;
using System.Timers;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;

  public class DelimitedTextFileWriter
  {
    private System.Text.StringBuilder m_lineBuilder = new System.Text.StringBuilder();
    private System.Text.StringBuilder m_fileBuilder = new System.Text.StringBuilder();
    private char m_delimiterChar;

    public DelimitedTextFileWriter(DelimitedTextFileWriter.ExportType exportType)
    {   
      // The delimiter is fixed here for the writer's lifetime. Any value other than CommaDelimited
      // gives a tab.
      this.m_delimiterChar = (exportType == ExportType.CommaDelimited ? System.Convert.ToChar(",") : System.Convert.ToChar("\t"));
    }

    public virtual void WriteFile(string strFilePath)
    {
      if ((strFilePath == null) || strFilePath.Length == 0)
      {
        throw new System.ArgumentException("strFilePath is not valid.  The file path must be non-null and be longer than zero characters.");
      }

      // Ends the row in progress so it is included in the file.
      NewLine();

      System.IO.Stream fileStream = System.IO.File.Create(strFilePath);
      // UTF-16 little-endian. StreamWriter writes a byte order mark first, and File.Create
      // overwrites an existing file. Disposing the writer also closes the stream.
      System.Text.Encoding unicode = System.Text.Encoding.Unicode;
      using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fileStream, unicode))
      {
        writer.Write(this.m_fileBuilder.ToString());
      }
    }

    public void NewLine()
    {
      // An empty row is dropped, so calling NewLine twice adds no blank line.
      if (this.m_lineBuilder.Length > 0)
      {
        this.m_lineBuilder.Append(System.Environment.NewLine);
        this.m_fileBuilder.Append(this.m_lineBuilder.ToString());
      }
      this.m_lineBuilder = new System.Text.StringBuilder();
    }

    /// <summary>
    /// Every item is followed by the delimiter, including the last, so items "a" and "b" give
    /// "a,b,". Items are written exactly as given.
    /// </summary>
    public void AppendItemToLine(string itemName)
    {
      this.m_lineBuilder.Append(itemName);
      this.m_lineBuilder.Append(this.m_delimiterChar);
    }

    public enum ExportType
    {
      CommaDelimited = 0,
      TabDelimited = 1,
    }
  }
}
