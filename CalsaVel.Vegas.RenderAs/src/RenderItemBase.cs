using System;

namespace CalsaVel.Vegas.RenderAs
{
  /// <summary>
  /// A render format as the render-as list shows it: its name, ID and file extensions, and what
  /// the format can do (set by the subclass from its renderer).
  /// </summary>
  public class RenderItemBase
  {
    protected bool m_canEditTemplates;
    protected bool m_hasAboutBox;
    protected bool m_supportsMarkers;
    protected bool m_supportsLinkedProject;
    protected bool m_supportsMultichannel;

    public RenderItemBase(string name, Guid id, string[] exts)
    {
      Name = name;
      ID = id;
      FileExtensions = exts;
    }

    public string Name { get; private set; }
    public Guid ID { get; private set; }
    public string[] FileExtensions { get; private set; }

    public bool CanEditTemplates { get { return m_canEditTemplates; } }
    public bool HasAboutBox { get { return m_hasAboutBox; } }
    public bool SupportsMarkers { get { return m_supportsMarkers; } }
    public bool SupportsLinkedProject { get { return m_supportsLinkedProject; } }
    public bool SupportsMultichannel { get { return m_supportsMultichannel; } }

    /// <summary>The lists show the format by its name.</summary>
    public override string ToString()
    {
      return Name;
    }
  }

  /// <summary>A render template of a format, named by its Guid.</summary>
  public class PlateItem
  {
    public PlateItem(string name, Guid guid)
    {
      Name = name;
      Guid = guid;
    }

    public string Name { get; private set; }
    public Guid Guid { get; private set; }

    public override string ToString()
    {
      return Name;
    }
  }
}
