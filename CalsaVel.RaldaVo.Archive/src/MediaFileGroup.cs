/************************************************************************/  
/* Class for grouping source media paths and their destination paths. 
/* 
/* Also perform checks on whether the resulting mapping is valid, and  
/* support filename pattern replacements (e.g. numbered image sequences). 
/* 
/************************************************************************/

using System;
using System.Collections.Generic;
using System.IO;

namespace CalsaVel.RaldaVo.Archive {
    // Represents multiple groups destined for the same src and dest, 
    // e.g. a still with multiple "takes". 
    internal class SuperGroup<T> {
        /// <summary>
        /// Throws if there are no groups, since it reads the first group's index; setting it
        /// changes the index on every group.
        /// </summary>
        internal int Index {
            get {
                // Sort of arbitrary, but probably better than throwing an exception? 
                return groups[0].Index;
            }
            set {
                foreach (MediaFileGroup<T> group in groups) {
                    group.Index = value;
                }
            }
        }  // Index 

        // Make all the groups share a single namer -- specifically, one which will 
        // work with all of them -- if possible. 
        // 
        // This is called when we're changing the indexes of multiple takes of the same still media, 
        // and they need to share a naming convention for the resulting image sequence so that they  
        // work nicely together. 
        internal void FixNamers() {
            // Tries each group's namer as a seed, in list order, and the first one every group
            // accepts becomes shared by all of them. If no seed is accepted by everyone, each
            // group keeps its own namer.
            int numGroups = groups.Count;
            if (numGroups <= 1) return;   // nothing to fix 

            for (int iSeed = 0; iSeed < numGroups; iSeed++) {
                MediaFileGroup<T> seedGroup = groups[iSeed];

                bool seedOk = true;
                for (int iOther = 0; iOther < numGroups; iOther++) {
                    if (!groups[iOther].CanAcceptNamer(seedGroup.FileNamer)) {
                        seedOk = false;
                        break;
                    }
                }

                if (seedOk) {
                    for (int iOther = 0; iOther < numGroups; iOther++) {
                        groups[iOther].FileNamer = seedGroup.FileNamer;
                    }
                    return;
                }
            }

            // hope that they're ok anyway 
        }  //  FixNamers() 

        // just used by assert-like checks for testing 
        internal bool Overlaps(SuperGroup<T> other) {
            // True when any source path in this SuperGroup also appears in a group of the other
            // one.
            HashSet<string> theirSrcs = new HashSet<string>();
            foreach (MediaFileGroup<T> otherGroup in groups) {
                theirSrcs.UnionWith(otherGroup.Paths.Keys);
            }

            foreach (MediaFileGroup<T> group in other.groups) {
                if (theirSrcs.Overlaps(group.Paths.Keys)) return true;
            }

            return false;
        }  // Overlaps() 

        // used for asserting that we don't have orphan sequences 
        internal bool HasDestOverlap(HashSet<string> dests) {
            foreach (MediaFileGroup<T> group in groups) {
                if (dests.Overlaps(group.Paths.Values)) return true;
            }
            return false; 
        }  //  HasDestOverlap() 

        /// <summary>
        /// False if any group is invalid; a SuperGroup with no groups counts as valid.
        /// </summary>
        public bool IsValid {
            get {
                foreach (MediaFileGroup<T> group in groups) {
                    if (!group.isValid) return false;
                }
                return true;
            }
        }  // IsValid 

        internal List<MediaFileGroup<T>> groups = new List<MediaFileGroup<T>>();
    }  // class SuperGroup 

    /// <summary>
    /// Maps each source path to a destination built by the current namer and the shared index.
    /// Paths and validity are cached, and the cache is dropped whenever a file is added or the
    /// index or namer changes.
    /// </summary>
    public class MediaFileGroup<T> {
        private readonly T userData;
        private readonly FileExists fileExistsDelegate;
        private readonly IFileNamer origFileNamer;   // Always use this one for basic checks, since these never change. 
        private IFileNamer currentFileNamer;         // May be updated on a SuperGroup by SuperGroup basis. 

        internal MediaFileGroup(FileExists fileExists, IFileNamer fileNamer, T userData) {
            this.userData = userData;
            fileExistsDelegate = fileExists;
            origFileNamer = fileNamer;
            currentFileNamer = fileNamer;
        }  // MediaFileGroup() 

        private List<MediaFileName> files = new List<MediaFileName>();
        private HashSet<string> srcFiles = new HashSet<string>();

        public void Add(string srcPath, string destPath) {
            string destDir = System.IO.Path.GetDirectoryName(destPath);
            string destBaseNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(destPath);
            string destExt = System.IO.Path.GetExtension(destPath);
            Add(new MediaFileName(srcPath, destDir, destBaseNameWithoutExt, destExt));
        }  // Add() 

        public void Add(string srcPath, string destDir, string destBaseNameWithExt) {
            string destExt = System.IO.Path.GetExtension(destBaseNameWithExt);
            // The extension is cut off the end, e.g. "clip.mov" gives base "clip" and ext ".mov";
            // with no extension the whole name is the base.
            string destBaseNameWithoutExt = destBaseNameWithExt.Substring(0, destBaseNameWithExt.Length - destExt.Length);
            Add(new MediaFileName(srcPath, destDir, destBaseNameWithoutExt, destExt));
        }  // Add() 

        public void Add(string srcPath, string destDir, string destBaseNameWithoutExt, string destExt) {
            Add(new MediaFileName(srcPath, destDir, destBaseNameWithoutExt, destExt));
        }

        internal void Add(MediaFileName file) {
            // Each source may appear only once, which Paths relies on since it keys its dictionary
            // by source.
            if (!srcFiles.Add(file.srcFile)) throw new ApplicationException("already has that source file");
            uncache();
            files.Add(file);
        }  // Add() 

        private void uncache() {
            cachedPaths = null;
            cachedIsValid = null;
        }  // uncache() 

        private Dictionary<string, string> cachedPaths = null;
        public bool? cachedIsValid = null;

        public T UserData {
            get {
                return userData;
            } 
        }  // UserData 

        private int index = 0;
        public int Index {
            get {
                return index;
            }
            set {
                if (index != value) {
                    uncache();
                    index = value;
                }
            }
        }  // Index 

        internal IFileNamer FileNamer {
            get {
                return currentFileNamer;
            }
            set {
                // Null restores the original namer. The cache is only dropped when the namer
                // really changes.
                IFileNamer namer = (value == null) ? origFileNamer : value;
                if (currentFileNamer != namer) {
                    uncache();
                    currentFileNamer = namer;
                }
            }
        }  // FileNamer 

        // A check run on the source groups in SuperGroups before allowing the updating of 
        // the FileNamers.  Rather than just overwriting willy-nilly, we want to make sure 
        // that those other FileNamers don't remap any of these sources to a different destination -- 
        // or, if they do, to do so in a way that's consistent with the way this 
        // FileNamer did it.  If so, it's fine to also update those groups to use 
        // the new FileNamer -- because it returns the results for all of the sources, 
        // and they don't conflict! 
        internal bool CanAcceptNamer(IFileNamer otherNamer) {
            // The original namer is always accepted without checking any files.
            if (origFileNamer != otherNamer) {
                // The destinations are made with otherNamer, since that's the one whose 
                // results we'd be using, and checked against the original namer. 
                foreach (MediaFileName file in files) {
                    string dest = otherNamer.MakeName(
                        file.destDir, file.destBaseName, index, file.destExt
                    );
                    // Checked against the original namer, so acceptance doesn't depend on
                    // whichever namer was assigned before.
                    if (!origFileNamer.CheckName(file.srcFile, dest)) return false;
                }
            }

            return true;
        }  // CanAcceptNamer() 

        /// <summary>
        /// Returns the cached dictionary itself, rebuilt only after the cache has been dropped.
        /// </summary>
        public Dictionary<string, string> Paths {  // src to dest 
            get {
                if (cachedPaths == null) {
                    cachedPaths = new Dictionary<string, string>();
                    foreach (MediaFileName file in files) {
                        cachedPaths.Add(file.srcFile, MakeDestPath(file));
                    }
                }
                return cachedPaths;
            }
        }  // Paths 

        public bool isValid {
            get {
                if (!cachedIsValid.HasValue) cachedIsValid = RawIsValid;
                return cachedIsValid.Value;
            }
        }

        /// <summary>
        /// Invalid if two sources map to the same destination, or a destination already exists and
        /// isn't its own source. An empty group is valid.
        /// </summary>
        private bool RawIsValid {
            get {
                HashSet<string> done = new HashSet<string>();
                foreach (MediaFileName file in files) {
                    string dest = MakeDestPath(file);

                    // Don't do anything if we're told to create multiple outputs with the same name. 
                    if (!done.Add(dest)) return false;

                    // Don't overwrite existing files unless we're just moving them... 
                    string src = file.srcFile;
                    if ((src != dest) && fileExistsDelegate(dest)) return false;
                }

                return true;
            }
        }  // RawIsValid 

        // This honors transforms done on the filename 
        private string MakeDestPath(MediaFileName f) {
            return currentFileNamer.MakeName(
                f.destDir, f.destBaseName, index, f.destExt
            );
        }  // MakeDestPath() 
    }  // class MediaFileGroup 

    /// <summary>
    /// One source plus its destination kept as separate parts, so a namer can rebuild the name for
    /// any index.
    /// </summary>
    internal class MediaFileName {
        internal string srcFile;
        internal string destDir;
        internal string destBaseName;
        internal string destExt;

        public MediaFileName(string srcFile, string destDir, string destBaseName, string destExt) {
            this.srcFile = srcFile;
            this.destDir = destDir;
            this.destBaseName = destBaseName;
            this.destExt = destExt;
        }  // MediaFileName() 
    }  // class MediaFileName 
}  // namespace  
