using System;
using System.Collections.Generic;

namespace CalsaVel.RaldaVo.Archive {
    public delegate void StepsCompletedHandler();

    /// <summary>
    /// Runs the queued stages in order through the progress display's dispatcher. Each stage gets a
    /// share of the 0–100 bar weighted by its ApproximatePercent.
    /// </summary>
    public class Steps {
        private readonly Vegas.Vegas m_vegas;
        private readonly IProgressDisplay m_progress;
        private readonly ArchiveLogger m_logger;
        private readonly ArchiveChoices m_choices;
        private readonly object m_lock = new object(); 

        private bool m_isCancelled = false;
        private bool m_isDone = false;
        private double m_stagePctStart = 0.0;
        private double m_stagePctEnd = 0.0;
        private double m_totalWork = 0.0;

        // For tracking steps of a particular type on the queue. 
        private int m_numSteps = 0;
        private int m_numStepsDone = 0;
        private Step m_curAsyncStep = null;

        private string m_lastLabel = LocalizedStrings.Label_Progress_Generic;
        private Queue<SinglethreadStep> m_continuations = new Queue<SinglethreadStep>();
        private ProjectMediaRenamer m_namer = new ProjectMediaRenamer();
        private Queue<Stage> m_stages = new Queue<Stage>(); 

        public Steps(
            Vegas.Vegas vegas, IProgressDisplay progress, ArchiveChoices choices, ArchiveLogger logger
        ) {
            m_vegas = vegas;
            m_progress = progress;
            m_choices = choices;
            m_logger = logger;
            // Cancelling from the display only sets a flag; work stops at the next IsCancelled
            // check.
            m_progress.Cancelled += new CancelledHandler(this.Cancel);
        }  //  constructor 

        public event StepsCompletedHandler Completed;

        public ArchiveLogger Logger {
            get {
                return m_logger; 
            }
        }  // Logger 

        public ArchiveChoices Choices {
            get {
                return m_choices; 
            }
        }  // Choices 

        public ProjectMediaRenamer Namer {
            get {
                return m_namer;
            }
        }  // Namer 

        public Vegas.Vegas Vegas {
            get {
                return m_vegas;
            }
        }  // Vegas 

        public void AddStage(Stage stage) {
            if (stage.Step == null) throw new ApplicationException("All stages must have a step");
            m_stages.Enqueue(new Stage(stage)); 
        }  // AddStage() 

        public void Queue(MultithreadStep step) {
            lock (m_lock) {
                // Counted as soon as it is queued, so the stage's fraction done already includes
                // it before it starts.
                ++m_numSteps;
            }
            step.SetSteps = this;

            step.Worker.StatusBegin += delegate(Object s, EventArgs e) {
                lock (m_lock) {
                    // Recorded so IsCancelled can notice a cancel raised by the worker itself.
                    m_curAsyncStep = step;
                    AnnounceProgress(step);
                }
            };

            step.Worker.StatusUpdate += delegate(Object s, EventArgs e) {
                lock (m_lock) {
                    AnnounceProgress(step);
                }
            };

            step.Worker.StatusEnd += delegate(Object s, EventArgs e) {
                lock (m_lock) {
                    AnnounceProgress(step);
                    ++m_numStepsDone;
                    m_curAsyncStep = null;
                }
            };

            // The worker starts in parallel right away; NextStep waits for it with WaitForIdle
            // before running the next single-thread step.
            m_vegas.QueueProgressWorker(step.Worker);
        }  // Queue() overload 

        public void Queue(SinglethreadStep step) {
            lock (m_lock) {
                ++m_numSteps;
                // Single-thread steps run later, one at a time and first in first out, from
                // NextStep.
                m_continuations.Enqueue(step);
            }
            step.SetSteps = this;

            step.StatusBegin += delegate(Object s, EventArgs e) {
                lock (m_lock) {
                    AnnounceProgress(step);
                }
            };

            step.StatusUpdate += delegate(Object s, EventArgs e) {
                lock (m_lock) {
                    AnnounceProgress(step);
                }
            };

            step.StatusEnd += delegate(Object s, EventArgs e) {
                lock (m_lock) {
                    AnnounceProgress(step);
                    ++m_numStepsDone;
                }
            };
        }  // Queue() overload 

        /// <summary>
        /// Example: a stage spans 20–50 with 3 steps, 1 done and the current one at 50%. The span
        /// is 30, the completed part is 20+10=30, the sliver is 10, and the total is 30+5=35.
        /// </summary>
        private void AnnounceProgress(Step curStep) {
            // Sum of step percents within this stage. 
            double overallPct = m_stagePctEnd - m_stagePctStart;

            // Fraction steps completed within this stage. 
            double stepFractionCompleted = m_numSteps == 0 ? 0 : ((double)m_numStepsDone) / m_numSteps;

            // Percentage of the total work that the completed steps have done. 
            double stepCompletedPct = m_stagePctStart + (stepFractionCompleted * overallPct);

            // Percentage of total work that any one task would take 
            double sliverPct = (m_numSteps == 0 || m_numStepsDone == m_numSteps) ? 0 : ((overallPct) / m_numSteps);

            int curStepPct = 0; 
            if (curStep != null) {
                curStepPct = curStep.PercentComplete;

                string curLabel = curStep.ProgressText;
                if (curLabel != null) m_lastLabel = curLabel; 
            }

            int totalPct = (int)(stepCompletedPct + (
                 curStepPct <= 0 ? 0 :         // still computing progress, e.g. moving metadata 
                 curStepPct >= 100 ? sliverPct :   // done but not ended(?) 
                 sliverPct * curStepPct / 100.0                // in-flight 
            ));

            m_progress.SetProgress(totalPct, curStepPct, m_lastLabel);
        }  // AnnounceProgress() 

        private void Done() {
            lock (m_lock) {
                // Completed is raised at most once, even if both Abort and the last stage reach
                // this.
                if (m_isDone) return;  // Avoid race condition between canceling thread and main thread. 
                m_isDone = true; 
            }

            if (Completed != null) Completed();
        }  // Done() 

        public void Abort() {
            Cancel();

            // This case doesn't call the (once-Canceled) unwinding code, 
            // so close the panel here. 
            m_progress.Abort();
            Done(); 
        }  // Abort() 

        public void Cancel() {
            lock (m_lock) {
                m_isCancelled = true; 
            }
        }  // Cancel() 

        public bool IsCancelled() {
            Step curAsyncStep = null;

            lock (m_lock) {  // use partial lock to avoid protecting Abort(), which needs it! 
                if (m_isCancelled) return true;             // e.g. super fast user performs action 
                curAsyncStep = m_curAsyncStep;
            }

            // Can be racy; has to be done this way because if we're canceled, we need to kill our sub-step, 
            // and doing kill / cancel code inside the reentrant lock isn't great either.  (We usually 
            // get to the async step's Cancel() before the parallel step comparing it to "done" enough times 
            // and exiting out.) 
            if (curAsyncStep != null && curAsyncStep.Canceled) {
                Abort();    // Really shouldn't happen yet, but if we ever have a Job UI, that may make it work. 
                return true;
            }

            return false;
        }  // IsCancelled() 

        public void Begin() {
            // Set up percents given to us by our users 
            double totalApprox = 0.0;
            int count = 0;
            foreach (Stage stage in m_stages) {
                if (stage.ApproximatePercent <= 0.0) {
                    // "needs filling in" global stage or something 
                    ++count;
                }  else {
                    totalApprox += stage.ApproximatePercent;
                }
            }

            if (totalApprox == 0.0) {   // no percents given, all equal weight 
                foreach (Stage stage in m_stages) {
                    stage.ApproximatePercent = 1;
                }
                totalApprox = m_stages.Count; 
            } else if (count > 0) {     // some specified percents, "average" the rest 
                double perStage = totalApprox / (m_stages.Count - count); // can't be 0 or negative here 
                if (perStage <= 0) perStage = 1.0;  // super belt & braces 
                totalApprox += perStage * count; 
                foreach (Stage stage in m_stages) {
                    if (stage.ApproximatePercent <= 0) stage.ApproximatePercent = perStage; 
                }
            }

            // else, all have had their progress declared by our users, so just go with it 
            m_totalWork = totalApprox; 

            // Global args 
            m_stagePctStart = 0.0;
            m_stagePctEnd = 0.0;

            // This update is needed when we immediately advance to "done" in NextStage() below. 
            m_progress.Dispatch(NextStage); 
        }  // Begin() 

        private void NextStage() {
            try {
                if (m_stages.Count == 0) {
                    if (!IsCancelled()) m_progress.Finish();
                    Done(); 
                }  else {
                    Stage curStage = m_stages.Dequeue(); 

                    // The stage is already dequeued; when cancelled, the remaining stages are
                    // skipped the same way until the empty queue reaches Done().
                    if (IsCancelled()) {  // Avoid excess parallel processing 
                        m_progress.Dispatch(NextStage);
                        return;
                    }

                    // State for this stage; reset global progress state. 
                    m_numSteps = 0;
                    m_numStepsDone = 0;

                    // E.g. weight 1 out of a total of 4 takes 25% of the bar.
                    double stagePct = 100.0 * curStage.ApproximatePercent / m_totalWork;
                    m_stagePctStart = m_stagePctEnd;
                    m_stagePctEnd = m_stagePctStart + stagePct;

                    AnnounceProgress(null);

                    // Can't use plain sub stages b/c of the internal callback object 
                    Queue(curStage.Step);

                    // The stage's step sits on the continuation queue, so NextStep is what runs
                    // it.
                    m_progress.Dispatch(this.NextStep);
                }
            } catch (Exception e) {
                // All known error cases are dealt with before calling Queue(), but 
                // if we want to catch partial failures after this point, we'd need 
                // more global error handling to run at this point. 
                Logger.AddLogEntry("Unexpected problem: " + e.ToString());
                Abort();
            } 
        }  // NextStage() 

        private void NextStep() {
            try {
                // Any early return, empty queue or exception dispatches NextStage; only a step
                // that finishes dispatches NextStep again to take the next one.
                Action onerror = NextStage;

                try {
                    if (IsCancelled()) return;  // Avoid excess parallel processing 

                    // Synchronize with the parallel steps, which should take most of the time. 
                    m_vegas.WaitForIdle();
                    if (IsCancelled()) return;  // Avoid excess parallel processing 

                    // Dequeue the single thread step; if non-null, run it. 
                    SinglethreadStep step = null;
                    lock (m_lock) {
                        if (m_continuations.Count == 0) return; // No more steps. 
                        step = m_continuations.Dequeue();
                    }

                    step.Run();

                    onerror = this.NextStep;
                } finally {
                    m_progress.Dispatch(onerror);
                }
            } catch (Exception e) {
                // All known error cases are dealt with before calling Queue(), but 
                // if we want to catch partial failures after this point, we'd need 
                // more global error handling to run at this point. 
                Logger.AddLogEntry("Unexpected problem: " + e.ToString());
                Abort();
            } 
        }  // NextStep() 
    }  // class Steps 
}  // namespace CalsaVel.RaldaVo.Archive 
