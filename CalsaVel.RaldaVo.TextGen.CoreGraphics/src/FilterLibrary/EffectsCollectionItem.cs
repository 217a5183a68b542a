/*
 * Stores a StandardFilter with a description as a collection entry that XmlSerializer can read and
 * write. The entry exposes the filter as its inner item, and copies carry their own clone of the
 * filter.
 */
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
  public class EffectsCollectionItem : CollectionItem, IPostDeserialize
  {
    private StandardFilter filter;

    public EffectsCollectionItem() { }

    public EffectsCollectionItem(StandardFilter filter, string description)
    {
      this.filter = filter;
      Description = description;
    }

    [XmlElement("filter", IsNullable=true)]
    public StandardFilter Filter
    {
      get { return filter; }
      set { filter = value; }
    }

    public override object InnerItem
    {
      get { return filter; }
    }

    /// <summary>
    /// Requires a non-null filter. The copy keeps the same description.
    /// </summary>
    public override object Clone()
    {
      return new EffectsCollectionItem(filter.Clone(), Description);
    }

    public void PostDeserialize()
    {
      var test = filter;
    }
  }
}
