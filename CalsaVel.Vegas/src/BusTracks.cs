/*
 * Lists a project's bus tracks through the project COM object, fetching the count and a fresh
 * wrapper for each index on every call, while add, remove and index lookup are passed to the track
 * itself.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Media;

namespace CalsaVel.Vegas
{
  /// <summary>
  /// A list of bus tracks in a project.
  /// </summary>
  public class BusTracks : BaseList<BusTrack>
  {
    private readonly Project myProject;

    internal BusTracks(Project project)
    {
      myProject = project;
    }

    /// <summary>
    /// The number of items in the list.
    /// </summary>
    /// <returns></returns>
    protected override int GetCount()
    {
      int count = 0;
      myProject.GetCOM().GetBusTrackCount(BusType.All, out count);
      return count;
    }

    /// <summary>
    /// Gets the item at the specified index.
    /// </summary>
    protected override BusTrack GetItem(int index)
    {
      BusType type = BusType.Unknown;
      int id;
      // The reported bus type picks the wrapper: sub buses and unknown types become AudioBusTrack,
      // and a video bus gets its fixed video ID instead of the returned one.
      myProject.GetCOM().GetBusTrackID(index, out type, out id);
      switch(type)
      {
      case CalsaVel.Vegas.BusType.VideoBus: return new VideoBusTrack(myProject);
      case CalsaVel.Vegas.BusType.FXBus: return new AudioFXBusTrack(myProject, id);
      case CalsaVel.Vegas.BusType.SubBus:
      default: return new AudioBusTrack(myProject, id);
      }
    }

    protected override int BaseIndex(BusTrack item)
    {
      return item.Index;
    }

    protected override int BaseAdd(BusTrack item)
    {
      return item.AddSelf();
    }

    protected override bool BaseRemove(BusTrack item)
    {
      return item.RemoveSelf();
    }

    public override void Clear()
    {
      int count = Count;
      // Removes from the end down to index 2, so the first two entries remain; with 5 tracks,
      // indices 4, 3 and 2 are removed.
      for (int index = count - 1; 2 <= index; index--)
      {
        Remove(GetItem(index));
      }
    }
  }
}
