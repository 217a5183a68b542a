/*
 * Wraps a renderer as a list entry that carries its capability flags and an observable collection
 * of PlateItem templates. One constructor copies every flag from a Renderer. The other builds an
 * entry with no renderer and takes its flags from the name prefix. Templates are found by Guid
 * through a linear scan.
 */
using CalsaVel.Vegas.RenderAs.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace CalsaVel.Vegas.RenderAs
{
  public class RenderItem : RenderItemBase
  {
    private Renderer m_renderer;

    public Renderer Renderer
    {
      get { return m_renderer; }
      set { m_renderer = value; }
    }

    private bool m_supportsAudio;

    public bool SupportsAudio
    {
      get { return m_supportsAudio; }
    }

    private bool m_supportsVideo;

    public bool SupportsVideo
    {
      get { return m_supportsVideo; }
    }

    private ObservableCollection<PlateItem> m_Templates = new ObservableCollection<PlateItem>();

    public ObservableCollection<PlateItem> Templates
    {
      get { return m_Templates; }
    }

    /// <summary>
    /// Renderer stays null here. Audio is always on, while video and multichannel follow the name
    /// prefix, so "Video A" gives video true and multichannel false. The name must not be null.
    /// </summary>
    public RenderItem(String name, Guid id)
      :
          base(name, id, new string[1] { "*.test" })
    {
      m_supportsAudio = true;
      m_supportsVideo = name.StartsWith("Video");

      m_canEditTemplates = false;
      m_hasAboutBox = false;
                        
      m_supportsMultichannel = name.StartsWith("Audio");
    }

    /// <summary>
    /// The renderer must not be null, because its members are already read for the base call.
    /// </summary>
    public RenderItem(Renderer renderer)
      : base(renderer.Name, renderer.ClassID, renderer.FileExtensions)
    {
      Renderer = renderer;
      m_supportsAudio = renderer.SupportsAudio;
      m_supportsVideo = renderer.SupportsVideo;

      m_canEditTemplates = renderer.CanEditTemplates;
      m_hasAboutBox = renderer.HasAboutBox;
      m_supportsMarkers = renderer.SupportsMarkers;
      m_supportsLinkedProject = renderer.SupportsLinkedProject;
      m_supportsMultichannel = renderer.SupportsMultichannel;
    }
    
    /// <summary>
    /// Returns the first template whose Guid matches, or null when none does.
    /// </summary>
    public PlateItem FindPlate(Guid plateID)
    {
      foreach (PlateItem plateItem in m_Templates)
      {
        if (plateItem.Guid == plateID)
          return plateItem;
      }
      return null;
    }

    /// <summary>
    /// Builds a fresh list in collection order each call, so editing it leaves Templates unchanged.
    /// </summary>
    public List<Guid> GetTemplateGuidList()
    {
      List<Guid> list = new List<Guid>();
      foreach (PlateItem plateItem in m_Templates)
      {
        list.Add(plateItem.Guid);
      }
      return list;
    }

  }
}
