/*
 * Holds one stage's title, weight and single-thread step for Steps to run in order.
 */
namespace CalsaVel.RaldaVo.Archive {
    public class Stage {
        public Stage() { }

        public Stage(Stage other) {
            Title = other.Title;
            ApproximatePercent = other.ApproximatePercent;
            Step = other.Step;
        }

        public string Title { get; set; }

        /// <summary>
        /// A value of zero or below lets Begin fill in an average weight.
        /// </summary>
        public double ApproximatePercent { get; set; }

        public SinglethreadStep Step { get; set; }
    }  // class Stage 
}  // namespace 
