/*
 * Evaluator giving a damped cosine swing scaled by Level, whose envelope amplitude * exp(-10 *
 * damping * dt) shrinks as dt grows.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using System;
  using CalsaVel.RaldaVo.TextGen.CorePrimitives;

  public class Oscillator : Evaluator
  {
    double frequency = 8;

    [DisplayAttribute ("_Frequency", 0)]
    [Number(0, 32, 8)]
    public double Frequency
    {
      get { return frequency; }
      set { frequency = value; }
    }

    double amplitude = 0.7;

    [DisplayAttribute ("_Amplitude", 0)]
    [Number(-1, 1, 1)]
    public double Amplitude
    {
      get { return amplitude; }
      set { amplitude = value; }
    }

    double damping = 0.4;

    [DisplayAttribute ("_Damping", 0)]
    [Number(0, 1, 0.5)]
    public double Damping
    {
      get { return damping; }
      set { damping = value; }
    }

    public Oscillator() { }

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(Oscillator), "_Oscillator");
    }

    public override double EvaluateInner(double dt)
    {
      // Damping 0.4 gives gamma = exp(-4 dt), about 0.018 at dt 1.
      double gamma = Math.Exp(-damping * 10 * dt);
      double _x1 = amplitude * gamma * Math.Cos(2 * Math.PI * frequency * dt);
      double _x0 = amplitude * gamma;

      // Subtracting the envelope makes the result 0 at dt 0 and at every full cycle, dipping to -2
      // * amplitude * gamma at half cycles; for a positive amplitude it never rises above 0.
      return (_x1 - _x0) * Level;
    }
  }
}
