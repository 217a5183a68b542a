/*
 * Evaluator producing Count rising teeth, each climbing from 0 toward Level and dropping back.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using CalsaVel.RaldaVo.TextGen.CorePrimitives;

  public class SawToothEvaluator : Evaluator
  {
    double count = 1;

    [DisplayAttribute ("_Tooth_count", 0)]
    [Number(1, 20, 1, Quantum = 1, DecimalDigits = 0)]
    public double Count
    {
      get { return count; }
      set { count = value; }
    }

    public SawToothEvaluator() { }

    public SawToothEvaluator(int count)
    {
      this.count = count;
    }

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(SawToothEvaluator), "_Sawtooth");
    }

    public override double EvaluateInner(double dt)
    {
      // The remainder keeps the fractional part: with count 3 and dt 0.5, 1.5 % 1 gives 0.5, and
      // each tooth restarts at multiples of 1/count.
      double t = (dt * count) % 1;

      return t * Level;
    }
  }
}
