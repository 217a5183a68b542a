using System.Collections.Generic;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
    /// <summary>
    /// Keyed Bezier curve: between two keys the cubic runs from the first value through the first
    /// key's right control and the second key's left control (absolute values) to the second value.
    /// </summary>
    public class Curve : Evaluator
    {
        private SortedList<double, BezierValue> sortedList = new SortedList<double, BezierValue>();

        public void AddValue(double dt, BezierValue value)
        {
            sortedList.Add(dt, value);
        }

        public override double EvaluateInner(double dt)
        {
            double progress;
            int ixNext;
            int ixCurrent = Evaluator.GetSegment<BezierValue>(this.sortedList, dt, out ixNext, out progress);
            if (ixCurrent < 0)
                return 0;
            BezierValue current = this.sortedList.Values[ixCurrent];
            if (ixNext < 0)
                return current.Value;
            BezierValue next = this.sortedList.Values[ixNext];
            return BezierValue.Evaluate(current.Value, current.RightControl, next.LeftControl, next.Value, progress);
        }
    }

    // Evaluator kinds named by Evaluator's XmlInclude list only.

    public class SegmentEvaluator : Evaluator
    {
    }

    public class Spline : Evaluator
    {
    }
}
