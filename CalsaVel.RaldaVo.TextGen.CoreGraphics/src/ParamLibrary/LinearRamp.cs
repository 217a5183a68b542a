/*
 * Evaluator that moves linearly from InitialValue toward Target times Level as dt advances.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
using CorePrimitives;

  public class LinearRamp : Evaluator
  {
    double target;

    public LinearRamp(double target)
    {
      this.target = target;
    }

    public LinearRamp()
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

    public override string ToString()
    {
      return "Linear Ramp";
    }

    public override double EvaluateInner(double dt)
    {
      // At dt 0 this returns InitialValue and at dt 1 it returns target * Level; with initial 2,
      // target 4, Level 1 and dt 0.5 it gives 3.
      return InitialValue + (target * Level - InitialValue) * dt;
    }

  }
}
