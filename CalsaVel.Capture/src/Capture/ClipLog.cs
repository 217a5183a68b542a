namespace Capture
{
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using CalsaVel.RaldaVo;
using CalsaVel.Capture;

  /// <summary>
  /// The clip log file types: an XML clip list, or comma or tab delimited text with a header line
  /// naming the columns.
  /// </summary>
  public static class ClipLogFormats
  {
    public static Extension[] Extensions
    {
      get
      {
        return new Extension[] {
          new Extension(RC.LRZ("Clip Log (XML)"), ".xml"),
          new Extension(RC.LRZ("Clip Log (comma delimited)"), ".csv"),
          new Extension(RC.LRZ("Clip Log (tab delimited)"), ".txt") };
      }
    }

    /// <summary>
    /// A file dialog filter with one entry per type ("text (*.xml)|*.xml|...").
    /// </summary>
    public static string Filter(Extension[] exts)
    {
      string[] parts = new string[exts.Length];
      for (int i = 0; i < exts.Length; ++i)
        parts[i] = String.Format("{0} (*{1})|*{1}", exts[i].DisplayText, exts[i].Ext);
      return String.Join("|", parts);
    }

    /// <summary>
    /// The 1-based filter index of the extension, 1 when it is not one of them.
    /// </summary>
    public static int IndexOf(Extension[] exts, string ext)
    {
      for (int i = 0; i < exts.Length; ++i)
        if (String.Equals(exts[i].Ext, ext, StringComparison.OrdinalIgnoreCase))
          return i + 1;
      return 1;
    }

    public static readonly string[] Columns = { "Name", "Tape", "In", "Out", "Length", "Rating", "Comment", "Path" };
  }

  /// <summary>
  /// Saves the panel's clip log to a file the user picks.
  /// </summary>
  public class ClipLogExporter
  {
    private readonly CalsaVel.Capture.Capture myApp;

    public ClipLogExporter(CalsaVel.Capture.Capture app)
    {
      myApp = app;
    }

    public DialogResult ExportClipLog()
    {
      Extension[] exts = ClipLogFormats.Extensions;
      int index = ClipLogFormats.IndexOf(exts, myApp.CapSettings.LastClipLogFileType);
      string file = myApp.GetNewClipLogFile(ref index, ClipLogFormats.Filter(exts));
      if (String.IsNullOrEmpty(file))
        return DialogResult.Cancel;
      try
      {
        // Brings the settings' clip list up to date with the panel's log.
        myApp.GetProjectSettings();
        // A name without one of the types' extensions gets the one of the type chosen in the dialog.
        string ext = Path.GetExtension(file);
        if (!String.Equals(exts[ClipLogFormats.IndexOf(exts, ext) - 1].Ext, ext, StringComparison.OrdinalIgnoreCase))
        {
          ext = exts[Math.Max(1, Math.Min(index, exts.Length)) - 1].Ext;
          file += ext;
        }
        Export(file, ext, myApp.CapSettings.Clips);
        myApp.CapSettings.LastClipLogFile = file;
        myApp.CapSettings.LastClipLogFileType = ext;
        return DialogResult.OK;
      }
      catch (Exception e)
      {
        myApp.ErrMsg(e);
        return DialogResult.Cancel;
      }
    }

    /// <summary>
    /// Writes the clips as an XML clip list (".xml") or as delimited text.
    /// </summary>
    public void Export(string file, string ext, ArrayList clips)
    {
      if (String.Equals(ext, ".xml", StringComparison.OrdinalIgnoreCase))
      {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("ClipLog");
        doc.AppendChild(root);
        new XmlClipListSerializer(myApp.Controller).ToXml(doc, root, clips);
        doc.Save(file);
        return;
      }
      DelimitedTextFileWriter writer = new DelimitedTextFileWriter(String.Equals(ext, ".csv", StringComparison.OrdinalIgnoreCase)
        ? DelimitedTextFileWriter.ExportType.CommaDelimited : DelimitedTextFileWriter.ExportType.TabDelimited);
      foreach (string column in ClipLogFormats.Columns)
        writer.AppendItemToLine(column);
      writer.NewLine();
      foreach (Clip clip in clips)
      {
        foreach (string item in new string[] { clip.ShortName, clip.TapeName, clip.InString, clip.OutString, clip.LengthString, clip.Rating, clip.Comment, clip.FilePath })
          writer.AppendItemToLine(item);
        writer.NewLine();
      }
      writer.WriteFile(file);
    }
  }

  /// <summary>
  /// Reads a clip log file the user picks and merges its clips into the panel's log.
  /// </summary>
  public class ClipLogImporter
  {
    private readonly CalsaVel.Capture.Capture myApp;

    public ClipLogImporter(CalsaVel.Capture.Capture app)
    {
      myApp = app;
    }

    public void ImportClipLog()
    {
      Extension[] exts = ClipLogFormats.Extensions;
      int index = ClipLogFormats.IndexOf(exts, myApp.CapSettings.LastClipLogFileType);
      string file = myApp.GetClipLogFileToOpen(ref index, ClipLogFormats.Filter(exts));
      if (String.IsNullOrEmpty(file))
        return;
      try
      {
        ArrayList clips = Import(file);
        myApp.GetProjectSettings();
        Clip.MergeLists(myApp.CapSettings.Clips, clips);
        myApp.RefreshClipLogView(true);
        myApp.CapSettings.LastClipLogFile = file;
        myApp.CapSettings.LastClipLogFileType = Path.GetExtension(file);
      }
      catch (Exception e)
      {
        myApp.ErrMsg(e);
      }
    }

    /// <summary>
    /// Reads at most ImportClipMax clips from an XML clip list or a delimited file (its first line
    /// names the columns; the delimiter is a tab when the first line holds one).
    /// </summary>
    public ArrayList Import(string file)
    {
      int max = myApp.CapSettings.ImportClipMax;
      ArrayList clips;
      if (String.Equals(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        clips = (ArrayList)new XmlClipListSerializer(myApp.Controller).FromXml(doc.DocumentElement);
      }
      else
      {
        clips = new ArrayList();
        string[] lines = File.ReadAllLines(file);
        if (lines.Length == 0)
          return clips;
        char delimiter = lines[0].IndexOf('\t') >= 0 ? '\t' : ',';
        string[] header = lines[0].Split(delimiter);
        SMPTEType type = (myApp.CurrentTimecode != null) ? myApp.CurrentTimecode.Type() : SMPTEType.NTSC;
        for (int i = 1; i < lines.Length; ++i)
        {
          string[] items = lines[i].Split(delimiter);
          if (items.Length < 2)
            continue;
          Clip clip = new Clip(myApp.Controller);
          for (int c = 0; c < header.Length && c < items.Length; ++c)
          {
            switch (header[c])
            {
              case "Tape": clip.TapeName = items[c]; break;
              case "In": clip.In = myApp.Controller.CreateTimecode(type, items[c]); break;
              case "Out": clip.Out = myApp.Controller.CreateTimecode(type, items[c]); break;
              case "Rating": clip.Rating = items[c]; break;
              case "Comment": clip.Comment = items[c]; break;
              case "Path": clip.FilePath = items[c]; break;
            }
          }
          clips.Add(clip);
        }
      }
      if (clips.Count > max)
        clips.RemoveRange(max, clips.Count - max);
      return clips;
    }
  }
}
