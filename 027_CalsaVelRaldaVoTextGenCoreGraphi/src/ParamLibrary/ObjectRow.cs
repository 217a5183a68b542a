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
    /// obj1 and t are unused here: a cloneable first value comes back as a copy, a value type as
    /// itself, so the row steps instead of blending.
    /// </summary>
    public virtual object Interpolate(object obj0, object obj1, double t)
    {
      // If these objects are cloneable, then we'll just return them without interpolation
      // to avoid an erroneous cast exception where somebody subclassed Row
      // but forgot to override Interpolate.
      if (obj0 is ICloneable)
      {
        ICloneable cloneable = (ICloneable) obj0;
        return cloneable.Clone();
      }
      else if (obj0.GetType().IsValueType)
      {
        return obj0;
      }
      else
      {
        throw new NotImplementedException("Reference type objects that aren't cloneable must implement a custom interpolator");
      }
    }

    /// <summary>
    /// Only obj0 needs IComparable; CompareTo then decides how a differently typed obj1 is handled.
    /// </summary>
    public virtual bool IsEquivalent(object obj0, object obj1)
    {
      if (obj0 is IComparable)
      {
        IComparable comparable = (IComparable) obj0;
        int cmp = comparable.CompareTo(obj1);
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
