/*
 * Evaluator returning an arch scaled by Level that peaks at dt 0.5.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  public class ParabolicEvaluator : Evaluator
  {
    public ParabolicEvaluator() { }

    public override string ToString()
    {
      return CorePrimitives.ResManager.GetDisplayString(typeof(ParabolicEvaluator), "_Parabola");
    }

    public override double EvaluateInner(double dt)
    {
      if (dt < 0.5)
      {
        dt = 1 - dt * 2;
      }
      else
      {
        dt = (dt - 0.5) * 2;
      }
      // Both branches set dt to |2dt - 1|, so t equals 4dt(1 - dt): 0 at dt 0 and 1, and 1 at dt
      // 0.5.
      double t = 1 - dt * dt;

      return t * Level;
    }

  }
}
