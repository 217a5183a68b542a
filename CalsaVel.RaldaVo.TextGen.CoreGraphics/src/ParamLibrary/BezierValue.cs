using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;


namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
    /// <summary>
    /// A representation of a bezier control point
    /// </summary>
    public class BezierValue : ICloneable
    {

        private double value;
        private double leftControl;
        private double rightControl;

        /// <summary>
        /// The control point value
        /// </summary>
        [XmlAttribute("value")]
        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }


        /// <summary>
        /// The left control point value
        /// </summary>
        [DisplayAttribute("_Left", 0)]
        [NumberAttribute(-16, 16, 0)]
        [XmlAttribute("left")]
        public double LeftControl
        {
            get { return leftControl; }
            set { leftControl = value; }
        }


        /// <summary>
        /// The right control point value
        /// </summary>
        [DisplayAttribute("_Right", 0)]
        [NumberAttribute(-16, 16, 0)]
        [XmlAttribute("right")]
        public double RightControl
        {
            get { return rightControl; }
            set { rightControl = value; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="val">The value for the point</param>
        /// <param name="left">The left control point</param>
        /// <param name="right">The right control point</param>
        public BezierValue(double val, double left, double right)
        {
            this.value = val;
            this.leftControl = left;
            this.rightControl = right;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public BezierValue()
        {
            this.value = 0.0;
            this.leftControl = 0.0;
            this.rightControl = 0.0;
        }


        /// <summary>
        /// Clone 
        /// </summary>
        /// <returns>A deep copy</returns>
        public BezierValue Clone()
        {
            return new BezierValue(value, leftControl, rightControl);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Cubic Bezier evaluator
        /// </summary>
        public static double Evaluate(double c0, double c1, double c2, double c3, double t)
        {
            //(1 - t, 3)(p0) + 3t(1 - t, 2)(p1) + 3t^2(1 - t)(p2) + t^3(p3)
            double oneMinusT = (1.0 - t);
            double oneMinusTSquared = oneMinusT * oneMinusT;
            double oneMinusTCubed = oneMinusTSquared * oneMinusT;
            double tSquared = t * t;
            double tCubed = tSquared * t;

            // Bernstein form: t = 0 gives exactly c0 and t = 1 gives exactly c3; c1 and c2 pull
            // the curve but are not passed through. t outside 0-1 extrapolates rather than clamps.
            return oneMinusTCubed * c0 +
                (3.0 * t) * (oneMinusTSquared * c1) +
                (3.0 * tSquared) * oneMinusT * c2 +
                tCubed * c3;
        }


        /// <summary>
        /// Quadratic Bezier evaluator
        /// </summary>
        public static double EvaluateQuad(double c0, double c1, double c2, double t)
        {
            //(1 - t, 2)(p0) + 2t(1 - t)(p1) + t^2(p2)
            double oneMinusT = (1.0 - t);
            double oneMinusTSquared = oneMinusT * oneMinusT;
            double tSquared = t * t;

            // t = 0 gives c0 and t = 1 gives c2, and t = 0.5 gives 0.25*c0 + 0.5*c1 + 0.25*c2.
            return oneMinusTSquared * c0 +
                (2.0 * t) * (oneMinusT * c1) +
                tSquared * c2;
        }


        /// <summary>
        /// Split function from de Casteljau's algorithm
        /// </summary>
        private static void split(double f000, double f001, double f011, double f111, double t, out double f00t, out double f01t, out double f11t, out double f0tt, out double f1tt, out double fttt)
        {
            double oneMinusT = 1.0 - t;

            /*
             * At t = 0, we have:       f000 ---------- f00t ---------- f001
             * 
             *                                  f0tt
             * 
             * At t = 1, we have:       f001 ---------- f01t ---------- f011
             */
            f00t = oneMinusT * f000 + t * f001;
            f01t = oneMinusT * f001 + t * f011;
            f11t = oneMinusT * f011 + t * f111;

            /*
             * At t = 0, we have:       f00t -------- f0tt -------- f01t
             * 
             *                                  fttt
             * 
             * At t = 1, we have:       f01t --------- f1tt -------- f11t
             */
            f0tt = oneMinusT * f00t + t * f01t;
            f1tt = oneMinusT * f01t + t * f11t;

            /*
             * At t = 0, we have:       f0tt (just left) fttt (just right) f1tt
             */
            fttt = oneMinusT * f0tt + t * f1tt;
        }


        /// <summary>
        /// Split a bezier segment into two segments, using de Casteljau's algorithm
        /// </summary>
        /// <param name="bz0">first point</param>
        /// <param name="bz1">second point</param>
        /// <param name="t">split time.</param>
        /// <returns>New BezierValue at time t</returns>
        public static BezierValue Split(BezierValue bz0, BezierValue bz1, double t)
        {
            double f00t, f01t, f11t, f0tt, f1tt, fttt;
            // Controls are treated as absolute curve values, not offsets from Value, so the same
            // holds for the values written back.
            split(bz0.Value, bz0.RightControl, bz1.LeftControl, bz1.Value, t, out f00t, out f01t, out f11t, out f0tt, out f1tt, out fttt);

            // Mutates both inputs: the outer handles shrink toward the split so the two new
            // segments together trace the original curve. Calling Split twice on the same pair
            // does not give the same result.
            bz0.RightControl = f00t;
            bz1.LeftControl = f11t;

            // The new point's own handles are the inner second-level values, so it sits on the
            // curve at t with a smooth tangent.
            return new BezierValue(fttt, f0tt, f1tt);
        }

    }

    /// <summary>
    /// A local Evaluator, encapsulated
    /// </summary>
    [XmlInclude(typeof(ConstantEvaluator))]
    [XmlInclude(typeof(Curve))]
    [XmlInclude(typeof(GradientEvaluator))]
    [XmlInclude(typeof(LinearRamp))]
    [XmlInclude(typeof(NoiseEvaluator))]
    [XmlInclude(typeof(Oscillator))]
    [XmlInclude(typeof(ParabolicEvaluator))]
    [XmlInclude(typeof(PulseEvaluator))]
    [XmlInclude(typeof(Ramp))]
    [XmlInclude(typeof(SawToothEvaluator))]
    [XmlInclude(typeof(SegmentEvaluator))]
    [XmlInclude(typeof(SineEvaluator))]
    [XmlInclude(typeof(Spline))]
    public class Evaluator : ICloneable
    {
        /// <summary>
        /// Tolerance for comparing positions
        /// </summary>
        public const double PositionEpsilon = 1e-09;

        /// <summary>
        /// Constructor for an Evaluator
        /// </summary>
        public Evaluator()
        {
        }


        /// <summary>
        /// Clone control points in a class deriving from class Evaluator.
        /// </summary>
        public Evaluator Clone()
        {
            return (Evaluator)SerializerCache.CloneUsingXmlSerialization(this);
        }


        object ICloneable.Clone()
        {
            return Clone();
        }


        /// <summary>
        /// Return the description.  Useful for some derived Evaluators, such 
        /// as Curve.
        /// </summary>
        public virtual string Description
        {
            get { return this.ToString(); }
        }


        // Base class parameters

        private double innerOffset = 0.0;
        /// <summary>
        /// The parametric inner curve offset
        /// </summary>
        [DisplayAttribute("_Inner_offset", 20)]
        [NumberAttribute(0, 1, 0, DisplayScaler = 100)]
        [XmlAttribute("inneroffset")]
        public double InnerOffset
        {
            get { return innerOffset; }
            set { innerOffset = value; }
        }


        private bool autoSubtract = false;
        /// <summary>
        /// Automatically subtract the evaluator's initial value making the evaluation
        /// relative to the first control point
        /// </summary>
        [DisplayAttribute("_Auto_offset", 21)]
        [XmlAttribute("autosubtract")]
        public bool AutoSubtract
        {
            get { return autoSubtract; }
            set { autoSubtract = value; }
        }


        private double loops = 1;
        /// <summary>
        /// number of loops
        /// </summary>
        [DisplayAttribute("_Loops", 22)]
        [NumberAttribute(1, 20, 0)]
        [XmlAttribute("loops")]
        public double Loops
        {
            get { return loops; }
            set { loops = value; }
        }


        private double loopDecay = 1;
        /// <summary>
        /// decay factor applied to each successive loop
        /// </summary>
        [DisplayAttribute("_Loop_decay", 23)]
        [NumberAttribute(0.1, 1, 1)]
        [XmlAttribute("loopdecay")]
        public double LoopDecay
        {
            get { return loopDecay; }
            set { loopDecay = value; }
        }


        private double steps = 0;
        /// <summary>
        /// number of steps
        /// </summary>
        [DisplayAttribute("_Steps", 24)]
        [NumberAttribute(0, 20, 0, Quantum = 1, DecimalDigits = 0)]
        [XmlAttribute("steps")]
        public double Steps
        {
            get { return steps; }
            set { steps = value; }
        }


        private double offset = 0;
        /// <summary>
        /// The curve time offset
        /// </summary>
        [DisplayAttribute("_Global_offset", 25)]
        [NumberAttribute(0, 1, 0, DisplayScaler = 100)]
        [XmlAttribute("offset")]
        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }


        private bool continuous = false;
        /// <summary>
        /// Whether the loops repeat infinitely, or stop at the end Positions.
        /// </summary>
        [DisplayAttribute("_Continuous", 26)]
        [XmlAttribute("continuous")]
        public bool Continuous
        {
            get { return continuous; }
            set { continuous = value; }
        }

        /// <summary>
        /// Fast-evaluate a range of positions
        /// </summary>
        /// <param name="dt0">The starting t value</param>
        /// <param name="dt1">The ending t value</param>
        /// <param name="count">The number of values to evaluate</param>
        /// <returns></returns>
        public double[] EvaluateRange(double dt0, double dt1, int count)
        {
            // count of 0 or less returns null rather than an empty array.
            if (count > 0)
            {
                double[] ret = new double[count];
                if (count == 1)
                {
                    ret[0] = this.Evaluate(dt0);
                }
                else
                {
                    // Both ends are included. Example: 0 to 1 with count 5 samples 0, 0.25, 0.5,
                    // 0.75, 1.
                    double delta = dt1 - dt0;
                    for (int i = 0; i < count; i++)
                    {
                        var t = dt0 + delta * i / (count - 1);
                        ret[i] = this.Evaluate(t);
                    }
                }

                return ret; //early exit
            }

            return null;
        }

        private double _Evaluate(double dt)
        {
            // Multiplies the final output, so decay shrinks the value as well as the loop length.
            double loopScaler = 1.0;

            // With a single loop and no offsets, dt is neither wrapped nor clamped here and
            // reaches EvaluateInner unchanged.
            if (this.loops > 1 || this.offset > 0 || this.innerOffset > 0)
            {
                // Decay close enough to 1 is treated as none and takes the uniform loop path
                // below.
                if (this.loopDecay < 0.9999999)
                {
                    const int MAX_LOOP_ITERATIONS = 32;

                    // Loop lengths shrink geometrically. Example: loops 2, decay 0.5 gives lengths
                    // 0.5, 0.25, 0.125 starting at 0, 0.5, 0.75; dt 0.6 falls in the second loop,
                    // maps to 0.4 inside it, with scaler 0.5.
                    double loopIncrement = 1.0 / this.loops;
                    double loopStart = 0;

                    dt = dt + offset + (innerOffset * loopIncrement);

                    // The iteration cap and the length floor below both bound the search when dt
                    // lies past every loop.
                    for (int i = 0; i < MAX_LOOP_ITERATIONS; i++)
                    {
                        if (dt >= loopStart && dt < loopStart + loopIncrement)
                        {
                            dt = (dt - loopStart) / loopIncrement;
                            break;
                        }

                        loopStart += loopIncrement;
                        loopScaler *= this.loopDecay;
                        loopIncrement *= this.loopDecay;

                        if (loopIncrement < 0.000001)
                        {
                            dt = 1.0;
                            break;
                        }
                    }
                }
                else
                {
                    // Uniform loops: each loop spans 1/loops of the input. Example: loops 2, dt
                    // 0.7 gives 1.4, which the modulo below turns into 0.4.
                    dt = (dt + this.offset) * this.loops + this.innerOffset;

                    if (!this.continuous)
                    {
                        // Without Continuous, the scaled time cannot run past the last loop.
                        dt = Math.Min(dt, this.loops);
                    }
                }

                dt %= 1.0;
            }

            // compute steps
            if (steps > 0)
            {
                double fineness = 1d / this.steps;
                // Snaps to the nearest of steps + 1 levels. Example: steps 4, dt 0.3 gives 0.25.
                // Math.Round rounds halves to even, so 0.125 snaps to 0, not 0.25.
                dt = Math.Round(dt / fineness) * fineness;
            }

            return this.EvaluateInner(dt) * loopScaler;
        }


        /// <summary>
        /// Evaluate this evaluator
        /// </summary>
        /// <param name="dt">Time 0-1.0-</param>
        /// <returns></returns>
        public double Evaluate(double dt)
        {
            double result = this._Evaluate(dt);
            if (this.autoSubtract)
            {
                // Re-runs the full pipeline at 0, including offsets, loops and steps, so the
                // result is relative to the transformed start value, not to the first raw control
                // point.
                result -= this._Evaluate(0);
            }
            return result;
        }


        /// <summary>
        /// For Bezier, Spline, and Segment evaluators only.
        /// Compute the position of the first subsegment control point, which 
        /// equals the second control point.
        /// </summary>
        public virtual bool GetControlPointPosition(double start, double end, ref double position)
        {
            return false;
        }


        /// <summary>
        /// Inner evaluator routines
        /// </summary>
        /// <param name="dt">Time 0-1</param>
        /// <returns></returns>
        public virtual double EvaluateInner(double dt)
        {
            // Base output is the InitialValue sentinel for any dt; derived evaluators override
            // this.
            return this.initialValue;
        }


        private double level = 1.0;
        /// <summary>
        /// The scaler (0-1) to scale the evaluated level
        /// </summary>
        [XmlIgnore]
        public double Level
        {
            get { return this.level; }
            set { this.level = value; }
        }


        /// <summary>
        /// Not serialized, so it is not saved with the evaluator and is not restored from XML.
        /// </summary>
        private double initialValue = -9.999999999999998e+14;
        /// <summary>
        /// The value to output if unspecified
        /// </summary>
        [XmlIgnore]
        public virtual double InitialValue
        {
            get { return initialValue; }
            set { initialValue = value; }
        }


        /// <summary>
        /// Get a segment from a sorted list
        /// </summary>
        /// <param name="sortedList">The sorted list of values</param>
        /// <param name="dt">dt input value</param>
        /// <param name="ixNext">(Out) The segment index after the ixCurrent</param>
        /// <param name="progress">(Out) The progress along the way</param>
        /// <returns>The current segment index, or -1 if the list is empty</returns>
        public static int GetSegment<T>(SortedList<double, T> sortedList, double dt, out int ixNext, out double progress)
        {
            int ixCurrent = -1;
            ixNext = -1;
            progress = 0;

            int count = sortedList.Count;

            // Looks for the first key strictly greater than dt, so dt equal to a key starts that
            // key's segment with progress 0.
            for (int i = 0; i < count; i++)
            {
                double look = sortedList.Keys[i];
                if (look > dt)
                {
                    // dt before the first key holds the first value: index 0 with no next segment.
                    if (i == 0)
                    {
                        ixCurrent = i;
                        break;
                    }

                    double previous = sortedList.Keys[i - 1];

                    if (previous == look)
                    {
                        ixCurrent = i;
                    }
                    else
                    {
                        ixCurrent = i - 1;
                        ixNext = i;
                    }

                    // Fraction across the segment. Example: keys 0, 0.5, 1 and dt 0.75 give
                    // current 1, next 2, progress 0.5.
                    progress = (dt - previous) / (look - previous);
                    break;
                }
            }

            // dt at or after the last key holds the last value; an empty list leaves count - 1,
            // which is -1.
            if (ixCurrent < 0)
            {
                ixCurrent = count - 1;
            }

            return ixCurrent;
        }
    }

    /// <summary>
    /// A Gradient evaluator
    /// </summary>
    public class GradientEvaluator : Evaluator
    {
        private SortedList<double, double> sortedList = new SortedList<double, double>(2);


        /// <summary>
        /// Constructor
        /// </summary>
        public GradientEvaluator()
        {
        }


        /// <summary>
        /// Get a string to represent this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Gradient";
        }


        /// <summary>
        /// Add a new list value
        /// </summary>
        /// <param name="dt">Time, 0-1</param>
        /// <param name="val">Value</param>
        public void AddValue(double dt, double val)
        {
            // SortedList keeps keys ordered for GetSegment and throws on a duplicate time.
            sortedList.Add(dt, val);
        }


        /// <summary>
        /// evaluate
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public override double EvaluateInner(double dt)
        {
            double progress;
            int ixNext;

            int ixCurrent = Evaluator.GetSegment<double>(this.sortedList, dt, out ixNext, out progress);

            if (ixCurrent >= 0)
            {
                double current = this.sortedList.Values[ixCurrent];
                // Before the first key or from the last key on, the value is held flat instead of
                // extrapolated.
                if (ixNext < 0)
                {
                    return current;
                }

                double next = this.sortedList.Values[ixNext];

                return current + ((next - current) * progress);
            }

            // An empty gradient outputs 0.
            return 0;
        }
    }
}
