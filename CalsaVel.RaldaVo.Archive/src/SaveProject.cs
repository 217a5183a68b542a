using System;
using System.Collections.Generic;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive {

    /// <summary>
    /// Tracks the projects to save, removed media, metadata files to fix and .veg files copied by
    /// custom code. Dispose releases each project's undo block and working copy.
    /// </summary>
    public class ProjectMediaRenamer : MediaRenamer<Replacement>, IDisposable {

        // IDisposable implementation. 
        public void Dispose() {
            foreach (SaveProject project in projects) {
                try {
                    // Vegas will keep it around forever, gobbling up RAM, 
                    // if we don't abort the undo record.   
                    //
                    // Note: I wonder if this indicates that we should be re-using 
                    // the same project we're working on, rather than making a copy? 
                    // It makes it break if you're editing the current project, because 
                    // there'd be two undo records for it . . . 
                    if (project.undo != null) {
                        // The undo block is disposed before the project it was opened on. Each
                        // release is in its own try, so one failure doesn't stop the rest from
                        // being released.
                        project.undo.Dispose();
                        project.undo = null;
                    }
                } catch (Exception) { }

                try {
                    if (project.project != null) {
                        // This should plug a leak, which easy to cause errors by 
                        // trying to archive the same project multiple times, or 
                        // which otherwise faults while inside our project swap dance. 
                        project.project.Dispose();
                        project.project = null;
                    }
                } catch (Exception) { }
            }  //  foreach project 
        }  // Dispose() 

        public HashSet<string> RemovedMedia {
            get {
                return removedMedia;
            }
        }  // RemovedMedia 

        public List<MetadataFile> MetadataFiles {
            get {
                return metadataFilesToFix;
            }
        }  // MetadataFiles 

        public SaveProject RegisterRootProject(Project rootProject, string oldFileName, string newFileName) {
            foreach (SaveProject sp in projects) {
                // Projects are keyed by old path; registering the same path again throws.
                if (sp.oldPath == oldFileName) throw new ApplicationException("Attempt to add the same project twice");
            }

            SaveProject ret = new SaveProject() {
                oldPath = oldFileName,
                newPath = newFileName,
                origProject = rootProject,
            };
            projects.Add(ret);
            return ret;
        }  // RegisterRootProject() 

        public SaveProject RegisterNestedProject(NestedProject nested) {
            foreach (SaveProject sp in projects) {
                if (sp.oldPath == nested.FilePath) throw new ApplicationException("Attempt to add the same nested project twice");
            }

            // Nested projects have no new path of their own.
            SaveProject ret = new SaveProject() {
                oldPath = nested.FilePath,
                newPath = null,
                nestedMedia = nested,
            };
            projects.Add(ret);

            // Custom-copy the .veg files, because just subbing in extracted ones into Vegas's copy machinery 
            // seems to result in occasional Vegas crashes (which I assume mean memory corruption). 
            customCopyFiles.Add(ret.oldPath);

            return ret;
        }  // RegisterNestedProject() 

        public void RegisterMetadataFile(MetadataFile metadataFile) {
            metadataFilesToFix.Add(metadataFile);
        }  // RegisterMetadataFile() 

        public SaveProject FindProjectForPath(string path) {
            foreach (SaveProject project in projects) {
                if (project.oldPath == path) return project;
            }
            return null;
        }  // FindProjectForPath() 

        public bool IsCustomCopyFile(string path) {
            return customCopyFiles.Contains(path);
        }  // IsCustomCopyFile() 

        public void MarkChildProject(SaveProject parent, SaveProject child) {
            // A child with the same old path is added only once.
            foreach (SaveProject ielt in parent.children) {
                if (ielt.oldPath == child.oldPath) return;
            }
            parent.children.Add(child);
        }  // MarkChildProject() 

        // Depth-first; children are listed before their parents. 
        public SaveProject[] SortProjectGraph() {
            List<SaveProject> ret = new List<SaveProject>();
            HashSet<string> seen = new HashSet<string>();
            foreach (SaveProject root in projects) {
                SortProjectGraph_One(ret, seen, root);
            }
            return ret.ToArray();
        }  // SortProjectGraph() 

        private void SortProjectGraph_One(List<SaveProject> ret, HashSet<string> seen, SaveProject sp) {
            // The seen set keeps a project shared by several parents from being listed twice, and
            // stops a cycle from recursing forever. Example: A with child B, B with child C gives
            // C, B, A.
            if (seen.Add(sp.oldPath)) {
                foreach(SaveProject child in sp.children) SortProjectGraph_One(ret, seen, child);
                ret.Add(sp);
            }
        }  // SortProjectGraph_One() 

        public void LogResults(ArchiveLogger logger) {
            if (removedMedia.Count > 0) {
                logger.AddLogEntry("Removed unused media from the project:");
                foreach (string removed in removedMedia) {
                    logger.AddLogEntry("    removed " + removed);
                }
            }

            if (customCopyFiles.Count > 0) {
                // I blame bad programming 
                logger.AddLogEntry("Unexpectedly failed to copy file: " + string.Join(", ", customCopyFiles));
            }

            foreach (SaveProject project in projects) {
                if (!project.saved) {
                    // I blame Vegas 
                    logger.AddLogEntry("Unexpectedly failed to save project: " + project.oldPath);
                }
            }

            // Each replacement must have applied set once it is done, or it is logged here as a
            // failure.
            foreach (MediaFileGroup<Replacement> g in this.Groups) {
                if (!g.UserData.applied) {
                    // I blame Vegas 
                    logger.AddLogEntry("Unexpectedly failed to replace media in project: " +
                        g.UserData.oldPath);
                }
            }
        }  //  LogResults() 

        public void MarkCustomCopyFileDone(string path) {
            customCopyFiles.Remove(path);
        }  // MarkCustomCopyFileDone() 

        // members 

        private List<MetadataFile> metadataFilesToFix = new List<MetadataFile>();
        private HashSet<string> removedMedia = new HashSet<string>();
        private List<SaveProject> projects = new List<SaveProject>();
        private HashSet<string> customCopyFiles = new HashSet<string>();
    }  // class ProjectMediaRenamer 
    
    public class MetadataFile {
        public MetadataFile(string oldMetaPath, string oldMediaPath) {
            OldMetaPath = oldMetaPath;
            OldMediaPath = oldMediaPath;
        }  // MetadataFile() 

        public string OldMetaPath { get; private set; }
        public string OldMediaPath { get; private set; }
    }  // class  
    
    public class Replacement {
        internal Project project;
        internal string oldPath;
        internal Media oldMedia;
        internal SaveProject subSaveProject;
        internal bool applied;

        public Replacement(Project project, string oldPath, Media oldMedia) : this(project, oldPath, oldMedia, null) { }

        public Replacement(Project project, string oldPath, Media oldMedia, SaveProject subSaveProject) {
            this.project = project;
            this.oldPath = oldPath;
            this.oldMedia = oldMedia;
            this.subSaveProject = subSaveProject;
        }  // constructor 
    }  // class Replacement 

    /// <summary>
    /// One project to save. project is the working copy and undo is its open undo block. saved must
    /// be set true, or LogResults reports a failure.
    /// </summary>
    public class SaveProject {
        public string oldPath;
        public string newPath;
        public Project origProject;
        public NestedProject nestedMedia;
        public Project project;
        public UndoBlock undo;

        public List<SaveProject> children = new List<SaveProject>();

        public bool saved = false;
    }  // class SaveProject 
}  // namespace 
