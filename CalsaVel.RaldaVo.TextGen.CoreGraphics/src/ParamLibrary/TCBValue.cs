/*
 * Keyframe value carrying tension, continuity and bias, stored as XML attributes, used to
 * interpolate a spline segment between two keys. Evaluate takes the neighbouring values d0 and d3
 * around keys c1 and c2, builds an outgoing tangent at c1 and an incoming tangent at c2 from their
 * parameters, rescales both for key spacing with n0, n and n1, and blends with cubic Hermite
 * weights at progress. Clone copies all four fields.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using System;
  using System.Xml.Serialization;

  public class TCBValue : ICloneable
  {
    double value;

    [XmlAttribute("value")]
    public double Value
    {
      get { return value; }
      set { this.value = value; }
    }
    
    double tension;
    [XmlAttribute("t")]
    [CorePrimitives.DisplayAttribute ("_Tension", 0)]
    [CorePrimitives.Number(-1, 1, 0)]
    public double Tension
    {
      get { return tension; }
      set { tension = value; }
    }

    double continuity;
    [XmlAttribute("c")]
    [CorePrimitives.DisplayAttribute ("_Continuity", 1)]
    [CorePrimitives.Number(-1, 1, 0)]
    public double Continuity
    {
      get { return continuity; }
      set { continuity = value; }
    }

    double bias;
    [XmlAttribute("b")]
    [CorePrimitives.DisplayAttribute ("_Bias", 2)]
    [CorePrimitives.Number(-1, 1, 0)]
    public double Bias
    {
      get { return bias; }
      set { bias = value; }
    }

    public TCBValue()
    {
      this.value = 0;
      this.tension = 0;
      this.continuity = 0;
      this.bias = 0;
    }

    public TCBValue(double val, double tension, double continuity, double bias)
    {
      this.value = val;
      this.tension = tension;
      this.continuity = continuity;
      this.bias = bias;
    }

    public static double Evaluate(
      double d0,
      TCBValue c1, TCBValue c2,
      double d3, double progress,
      double n0, double n, double n1)
    {
      // Outgoing tangent at c1, mixing the chords c1 - d0 and c2 - c1; with all three parameters 0
      // it becomes (c2 - d0) / 2.
      double d__ = (1 - c1.tension) * (1 + c1.continuity) * (1 + c1.bias) / 2 * (c1.value - d0)
        + (1 - c1.tension) * (1 - c1.continuity) * (1 - c1.bias) / 2 * (c2.value - c1.value);
      // Adjusts for uneven spacing; with n0 equal to n the factor is 1, and if n0 + n is 0 the
      // division yields an infinity or NaN.
      d__ *= 2 * n / (n0 + n);

      // Incoming tangent at c2, built from c2 - c1 and d3 - c2 with the continuity signs reversed
      // relative to c1.
      double v__ = (1 - c2.tension) * (1 - c2.continuity) * (1 + c2.bias) / 2 * (c2.value - c1.value)
       + (1 - c2.tension) * (1 + c2.continuity) * (1 - c2.bias) / 2 * (d3 - c2.value);
      v__ *= 2 * n / (n1 + n);

      // Interpolate
      double t = progress;
      double t0101 = t * progress;
      double t0102 = t * t0101;
      // Hermite weights for the two values and two tangents; progress 0 returns c1.Value and
      // progress 1 returns c2.Value, since the tangent weights vanish at both ends.
      double t0222 = 2 * t0102 - 3 * t0101 + 1;
      double t0322 = -2 * t0102 + 3 * t0101;
      double t0432 = 1 * t0102 - 2 * t0101 + t;
      double t0532 = 1 * t0102 - 1 * t0101;

      return
        t0222 * c1.Value + t0322 * c2.Value + t0432 * d__ + t0532 * v__;
    }

    public TCBValue Clone()
    {
      return new TCBValue(value, tension, continuity, bias);
    }

    /// <summary>
    /// The interface method forwards to the typed Clone, so both return an equal, separate
    /// TCBValue.
    /// </summary>
    object ICloneable.Clone()
    {
      return Clone();
    }
  }
}
