using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;


namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
    /// <summary>
    /// A Constant evaluator
    /// </summary>
    public class ConstantEvaluator : Evaluator
    {
        /// <summary>
        /// Starts at zero, so a parameterless instance outputs 0 until Value is set.
        /// </summary>
        private double val = 0.0;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConstantEvaluator(double val)
        {
            this.val = val;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConstantEvaluator()
            : this(0)
        {
        }

        /// <summary>
        /// The value to output
        /// </summary>
        public double Value
        {
            get { return val; }
            set { val = value; }
        }

        /// <summary>
        /// Get a string to represent this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Plain name, not the value; Description falls back to this through the base class.
            return "Constant";
        }

        /// <summary>
        /// evaluate
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public override double EvaluateInner(double dt)
        {
            // dt is ignored, but the base class still multiplies this by the loop decay scaler, so
            // loops after the first can output less than Value. With AutoSubtract on and no decay,
            // Evaluate always returns 0.
            return val;
        }
    }
}
