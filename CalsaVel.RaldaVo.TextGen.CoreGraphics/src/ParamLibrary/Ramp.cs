/*
 * Evaluator moving from InitialValue to Target times Level along one of four curves chosen by
 * RampShape. For each of the four named shapes, dt 0 gives the initial value and dt 1 gives the
 * destination, so the shapes differ only in how they pass between the two.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using System;
  using CalsaVel.RaldaVo.TextGen.CorePrimitives;

  public class Ramp : Evaluator
  {
    double target;

    public enum Shape
    {
      [DisplayAttribute ("_Linear", 0)]
      Linear,
      [DisplayAttribute ("_Fast", 1)]
      Fast,
      [DisplayAttribute ("_Slow", 2)]
      Slow,
      [DisplayAttribute ("_Smooth", 3)]
      Smooth
    }

    /// <summary>
    /// Defaults to Linear, the enum member with value 0, when the parameterless constructor is
    /// used.
    /// </summary>
    Shape shape;

    public Ramp(double target, Shape shape)
    {
      this.target = target;
      this.shape = shape;
    }

    public Ramp()
    {

    }

    public double Target
    {
      get
      {
        return target;
      }
      set
      {
        target = value;
      }
    }

    [DisplayAttribute ("_Shape", 0)]
    public Shape RampShape
    {
      get { return shape; }
      set { shape = value; }
    }

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(Ramp), "_Ramp");
    }

    public override double EvaluateInner(double dt)
    {
      double dest = target * Level;
      double initial = InitialValue;
      double diff = dest - initial;
      switch (shape)
      {
        case Shape.Linear:
          {
            return initial + diff * dt;
          }
        // Eases in: at dt 0.5 only a quarter of diff has been covered.
        case Shape.Slow:
          {
            return initial + diff * dt * dt;
          }
        // Eases out: at dt 0.5 three quarters of diff have been covered.
        case Shape.Fast:
          {
            return initial + diff * (1 - (1 - dt) * (1 - dt));
          }
        // Uses the weights 2t³ - 3t² + 1 and 3t² - 2t³, which have zero slope at both ends; at dt
        // 0.5 each weight is 0.5, giving the midpoint.
        case Shape.Smooth:
          {
            double t1 = dt * dt * 3;
            double t2 = dt * dt * dt * 2;
            return (t2 - t1 + 1) * initial + (-t2 + t1) * dest;
          }
        default:
          {
            // Reached only for a Shape value outside the four named members.
            throw new NotImplementedException("Ramp shape");
          }
      }
    }
  }
}
