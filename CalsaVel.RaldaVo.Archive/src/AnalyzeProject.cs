using System;
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive {
    /// <summary>
    /// Registers the project, queues the cleanup and pool-analysis steps, then opens a working
    /// copy. RemoveTakes is a single-thread step, so it runs after this one returns, by which time
    /// OpenProject has set the project it reads.
    /// </summary>
    public class AnalyzeProject : SinglethreadStep {
        private readonly Project m_rootProject;
        private readonly string m_rootOldFile;
        private readonly string m_rootNewFile;
        private SaveProject m_nestedProject;

        private IFileNamer m_mediaFileNamer = DefaultFileNamers.Media;
        private IFileNamer m_imseqFileNamer = DefaultFileNamers.ImageSequence;

        private AnalyzeProject() {
            DoWork += new Worker(this.AnalyzeProject_DoWork);
        }  // constructor 

        public AnalyzeProject(Project rootProject, string newFile) : this() {
            m_rootProject = rootProject;
            m_rootOldFile = rootProject.FilePath;
            m_rootNewFile = newFile;
            m_text = String.Format(LocalizedStrings.Label_Progress_Analyzing, Path.GetFileName(m_rootOldFile));
        }  // constructor  

        public AnalyzeProject(SaveProject nestedProject) : this() {
            m_nestedProject = nestedProject;
            m_text = String.Format(LocalizedStrings.Label_Progress_Analyzing, Path.GetFileName(m_nestedProject.oldPath));
        }  // constructor  

        public IFileNamer MediaFileNamer { set { m_mediaFileNamer = value; } }
        public IFileNamer ImageSequenceFileNamer { set { m_imseqFileNamer = value; } }

        private void AnalyzeProject_DoWork() {
            SaveProject saveProj;
            // Registration is done under the namer's lock. Registering a root project whose path
            // is already present throws.
            lock (this.Steps.Namer) {
                // If this is the "root" project, insert it into the list of files 
                // to save.  If not, find the object to actually record 
                // the rename in our dealings with the parent project ... 
                if (m_rootProject != null) {
                    saveProj = this.Steps.Namer.RegisterRootProject(m_rootProject, m_rootOldFile, m_rootNewFile);
                }  else {
                    saveProj = m_nestedProject;
                }
            }

            // If cancelled here, nothing is queued and no project is opened.
            if (this.Steps.IsCancelled()) return;

            // Remove unused media if told to do so. 
            if (this.Steps.Choices.ExcludeUnusedMedia) {
                // Disable inactive takes
                this.Steps.Queue(new RemoveTakes(saveProj));

                // Purge any media that isn't in the project file tree. 
                this.Steps.Queue(new PurgePool(saveProj));
            }

            // Crush all media paths together into a big list. 
            this.Steps.Queue(new AnalyzeMediaPool(saveProj, m_mediaFileNamer, m_imseqFileNamer));

            if (this.Steps.IsCancelled()) return;
            OpenProject(saveProj);
        }  // AnalyzeProject_DoWork() 

        private void OpenProject(SaveProject saveProj) {
            // ProgressCallback updates our progress as we "solve" the project.  This 
            // is useful because sometimes it takes a while for pathological cases, so 
            // it's not just a pure loader like save. 
            IProgressCallback cb = new ProgmanCallback(this);

            // We can do this non-threaded because it's all known to be open media thanks to 
            // the tests above. 
            // 
            // This is the one which needed the most optimization to have reliable performance.  
            if (saveProj.origProject != null) {
                // A root project is cloned so edits go to the copy; a nested one is read from its
                // file. Dispose on ProjectMediaRenamer releases either.
                saveProj.project = saveProj.origProject.CloneProject(null, cb);
            } else {
                saveProj.project = saveProj.nestedMedia.ReadProject(cb);
            }

            // Tell it we're modifying it -- importantly, even if we don't change anything, because we may 
            // swap the media underneath it after opening it up, which would NOT work without swapping 
            // project references first. 
            saveProj.undo = new UndoBlock(saveProj.project, "Archiving Vegas project");
        }  // OpenProject() 

        // Class implementations 
        private class ProgmanCallback : IProgressCallback {
            private readonly AnalyzeProject step;

            internal ProgmanCallback(AnalyzeProject step) {
                this.step = step;
            }  // constructor 

            /// <summary>
            /// Forwards load progress while the step is running, so each call raises StatusUpdate.
            /// </summary>
            public void UpdatePercentComplete(int percentComplete) {
                step.UpdatePercent(percentComplete);
            }  // UpdatePercentComplete() 
        }  // class ProgmanCallback 
    }  // class AnalyzeProject 
}  // namespace CalsaVel.RaldaVo.Archive 
