/*
 * Produces layered one-dimensional gradient noise scaled by Level. Setting Seed fills a 1024-entry
 * table of random values in [-1, 1) and a shuffled permutation of indices, and the constructor
 * sets Seed to 42 so both tables are filled before evaluation. EvaluateInner calls PerlinNoise,
 * which sums Noise over the rounded Octaves count, doubling the input and halving the weight for
 * each layer. Noise picks the two lattice points around its input through the permutation and
 * blends their contributions with SmoothCurve.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
  using System;
  using CalsaVel.RaldaVo.TextGen.CorePrimitives;

  public class NoiseEvaluator : Evaluator
  {
    double seed;
    double frequency = 10;

    [DisplayAttribute ("_Frequency", 1)]
    [Number(0, 100, 0)]
    public double Frequency
    {
      get { return frequency; }
      set { frequency = value; }
    }

    double octaves = 3;

    [DisplayAttribute ("_Detail", 1)]
    [Number(1, 8, 1, Quantum = 1, DecimalDigits = 0)]
    public double Octaves
    {
      get { return octaves; }
      set { octaves = value; }
    }

    const int SampleSize = 1024;

    [DisplayAttribute ("_Random_seed", 2)]
    [Number(1, SampleSize, 1, Quantum = 1, DecimalDigits = 0)]
    public double Seed
    {
      get { return seed; }
      set
      {
        // The tables are rebuilt only when the seed actually changes, and both come from one
        // Random seeded with the truncated seed, so a given seed always yields the same samples
        // and permutation.
        if (seed != value)
        {
          seed = value;
          Random r = new Random((int) seed);
          for (int i = 0 ; i < SampleSize ; ++i)
          {
            randIndices[i] = i;
            samples[i] = (r.NextDouble() - 0.5) * 2;
          }

          // Shuffle
          for (int i = 0 ; i < SampleSize ; ++i)
          {
            int tmp = randIndices[i];
            // Each slot is swapped with a randomly chosen slot, so randIndices stays a permutation
            // of 0 to 1023.
            int target = r.Next() % SampleSize;
            randIndices[i] = randIndices[target];
            randIndices[target] = tmp;
          }
        }
      }
    }

    public NoiseEvaluator()
    {
      Seed = 42;
    }

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(NoiseEvaluator), "_Noise");
    }

    double[] samples = new double[SampleSize];
    int[] randIndices = new int[SampleSize];

    public override double EvaluateInner(double dt)
    {
      return PerlinNoise(dt) * Level;
    }

    // A curve that approaches zero and one with zero derivative,
    // but has a smooth in-between transition.
    double SmoothCurve(double val)
    {
      // With val 0.5 this gives 0.5, and with val 0.25 it gives 0.15625.
      return val * val * (3 - 2 * val);
    }

    double PerlinNoise(double dt)
    {
      // Detail 3 gives three layers with weights 1, 0.5 and 0.25 at inputs scaled by frequency,
      // twice frequency and four times frequency.
      int iterations = (int)Math.Round(octaves);
      double _frequency = frequency;
      double amplitude = 1;
      double t = 0;

      dt *= _frequency;

      for (int i = 0 ; i < iterations ; ++i)
      {
        t += Noise(dt) * amplitude;

        dt *= 2;
        amplitude /= 2;
      }
      return t;
    }

    double Noise(double val)
    {
      double t = val;
      int iFloor = (int)t;

      // Masking with 1023 wraps the lattice index into the table because 1024 is a power of two;
      // an index of 1025 becomes 1.
      int i0 = iFloor & (SampleSize - 1);
      int i1 = (i0 + 1) & (SampleSize - 1);

      t -= iFloor;
      double t1 = t - 1;

      // Each sample acts as a slope, so a lattice point contributes zero at its own position and
      // Noise returns 0 at every integer input.
      double c0 = t * samples[randIndices[i0]];
      double c1 = t1 * samples[randIndices[i1]];

      double smoothedT = SmoothCurve(t);

      return c0 + smoothedT * (c1 - c0);
    }
  }
}
