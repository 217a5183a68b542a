/*
 * Evaluator giving one full sine cycle over dt 0 to 1, shifted by Phase as a fraction of a cycle
 * and scaled by Level.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using System;
  using CalsaVel.RaldaVo.TextGen.CorePrimitives;

  public class SineEvaluator : Evaluator
  {
    double phase;

    [DisplayAttribute ("_Phase", 1)]
    [Number(0, 1, 0, DisplayScaler = 100)]
    public double Phase
    {
      get { return phase; }
      set { phase = value; }
    }

    public SineEvaluator(double phase)
    {
      this.phase = phase;
    }

    public SineEvaluator() { }

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(SineEvaluator), "_Sine");
    }

    public override double EvaluateInner(double dt)
    {
      // This local holds 2π and hides the field, which is therefore read through this.phase below.
      double phase = 2 * Math.PI;

      // Phase 0.25 turns the curve into a cosine, so dt 0 returns Level.
      return Math.Sin(phase * (dt + this.phase)) * Level;
    }
  }
}
