/*
 * Evaluator producing a step: StartValue times Level before the Transition point, then EndValue
 * times Level from that point on.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using CalsaVel.RaldaVo.TextGen.CorePrimitives;

  public class PulseEvaluator : Evaluator
  {
    double startValue = 1.0;

    [DisplayAttribute ("_Start_value", 0)]
    [Number(-1, 1, 1)]
    public double StartValue
    {
      get { return startValue; }
      set { startValue = value; }
    }

    /// <summary>
    /// endValue starts at 0, so with the defaults the pulse drops from Level to 0.
    /// </summary>
    double endValue;
    [DisplayAttribute ("_End_value", 0)]
    [Number(-1, 1, 1)]
    public double EndValue
    {
      get { return endValue; }
      set { endValue = value; }
    }

    double transition = 0.5;

    [DisplayAttribute ("_Transition_point", 0)]
    [Number(0, 1, 0.5)]
    public double Transition
    {
      get { return transition; }
      set { transition = value; }
    }

    public PulseEvaluator() { }

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(PulseEvaluator), "_Pulse");
    }

    public override double EvaluateInner(double dt)
    {
      // The strict comparison puts a dt equal to transition on the end side; with the defaults 1,
      // 0 and 0.5, dt 0.5 returns 0.
      if (dt < transition)
      {
        return startValue * Level;
      }
      else
      {
        return endValue * Level;
      }
    }
  }
}
