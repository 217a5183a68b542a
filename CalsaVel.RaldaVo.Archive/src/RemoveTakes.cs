/*
 * A single-thread step that goes through every event on every track of SaveProject.project and
 * removes each take that is not active. That project must already be set by the time DoWork runs.
 */
namespace CalsaVel.RaldaVo.Archive {
    public class RemoveTakes : SinglethreadStep {
        private SaveProject m_project; 

        public RemoveTakes(SaveProject sp) {
            m_project = sp;
            m_text = string.Format(LocalizedStrings.Label_Progress_RemovingMedia,
                System.IO.Path.GetFileName(sp.oldPath));
            DoWork += new Worker(this.RemoveTakes_DoWork);
        }  // constructor

        private void RemoveTakes_DoWork() {
            foreach (CalsaVel.Vegas.Track track in m_project.project.Tracks) {
                foreach (CalsaVel.Vegas.TrackEvent tce in track.Events) {
                    CalsaVel.Vegas.Takes takes = tce.Takes;
                    // The loop counts down from the last index, so removing a take does not shift
                    // the indexes of the takes still to visit.
                    for (int i = takes.Count - 1; i >= 0; i--) {
                        CalsaVel.Vegas.Take take = takes[i];
                        if (!take.IsActive) {
                            takes.Remove(take);
                        }
                    }
                }
            }
        }  // RemoveTakes_DoWork() 
    }  // class RemoveTakes 
}  // CalsaVel.RaldaVo.Archive 
