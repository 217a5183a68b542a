namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using System;
  using System.Xml.Serialization;

  using CorePrimitives;

  [XmlInclude(typeof(XmlColorFloat))]
  public class ObjectRow : IRow
  {
    bool lockFirstPoint;

    [XmlIgnore]
    public bool LockFirstPointAtOrigin
    {
      get
      {
        return lockFirstPoint;
      }
      protected set
      {
        lockFirstPoint = value;
      }
    }

    /// <summary>
    /// Keys are the times and values are the stored objects; the sorted list keeps them in time
    /// order.
    /// </summary>
    SerializableSortedList<double, object> points = new SerializableSortedList<double, object>();
    public SerializableSortedList<double, object> Points
    {
      get { return points; }
      set { points = value; }
    }

    /// <summary>
    /// The to value and t are unused here: a cloneable from value comes back as a copy, a value
    /// type as itself, so the row steps instead of blending.
    /// </summary>
    public virtual object Interpolate(object from, object to, double t)
    {
      // If these objects are cloneable, then we'll just return them without interpolation
      // to avoid an erroneous cast exception where somebody subclassed Row
      // but forgot to override Interpolate.
      if (from is ICloneable)
      {
        ICloneable cloneable = (ICloneable) from;
        return cloneable.Clone();
      }
      else if (from.GetType().IsValueType)
      {
        return from;
      }
      else
      {
        throw new NotImplementedException("Reference type objects that aren't cloneable must implement a custom interpolator");
      }
    }

    /// <summary>
    /// Only value needs IComparable; its CompareTo decides how an other of a different type is
    /// handled.
    /// </summary>
    public virtual bool IsEquivalent(object value, object other)
    {
      if (value is IComparable)
      {
        IComparable comparable = (IComparable) value;
        int cmp = comparable.CompareTo(other);
        return cmp == 0;
      }
      else
      {
        throw new NotImplementedException("Objects that aren't IComparable must implement a custom equivalence test");
      }
    }


    public ObjectRow() { }

    public ObjectRow(bool lockFirstPoint)
    {
      this.lockFirstPoint = lockFirstPoint;
    }
  }
}
