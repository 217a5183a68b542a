using System;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

using NodeLib = CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using FilterLib = CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
  /// <summary>
  /// Base class for items held in a collection.
  /// </summary>
  [
    XmlInclude(typeof(NodeLibrary.MetaTextEffect)),
    XmlInclude(typeof(BlockCollectionItem)),
    XmlInclude(typeof(FilterLibrary.EffectsCollectionItem)),
    XmlInclude(typeof(GradientCollectionItem))
  ]
  public class CollectionItem : ICollectionItem, ICloneable
  {
    /// <summary>
    /// Starts empty rather than null so ToString and the description attribute have a value before
    /// one is set.
    /// </summary>
    private string description = string.Empty;
    private string filesource = string.Empty;

    /// <summary>
    /// Description or name of item.
    /// </summary>
    [XmlAttribute("description")]
    public string Description
    {
      get
      {
        return description;
      }
      set
      {
        description = value;
      }
    }

    /// <summary>
    /// Version of collection item.
    /// </summary>
		[XmlAttribute("version")]
    public virtual string Version 
    { 
      // Always reports "1.0" whatever was loaded, so every saved item carries this version.
      get 
      {
        return "1.0";
      }
      // Left empty so the XML serializer can read the version attribute without error; the loaded
      // value is dropped.
      set
      {
      }
    }

    /// <summary>
    /// The content
    /// </summary>
    [XmlIgnore]
    public virtual object InnerItem
    {
      get
      {
        // Subclasses must override this; reading it on the base class always throws.
        throw new Exception("The method or operation is not implemented.");
      }
    }

    /// <summary>
    /// Returns boolean stating whether the content object should be exposed as text.
    /// </summary>
    [XmlIgnore]
    public virtual bool ExposeAsText
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Returns the name of the file.
    /// </summary>
    public virtual string FileSource
    {
      get
      {
        return this.filesource;
      }
      // Not marked as an attribute, so it is written as a child element when saved.
      set
      {
        this.filesource = value;
      }
    }

    /// <summary>
    /// Create a copy of this CollectionItem
    /// </summary>
    /// <returns></returns>
    public virtual object Clone()
		{
			// Subclasses must override this; cloning a base CollectionItem always throws.
			throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// The string value of the item.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return description;
    }
  }
}
