/*
 * Carries out file and media operations for the explorer, mostly as static helpers over lists of
 * ExplorerItem. Copy and Cut only record the items in one shared static list and set a cut flag;
 * Paste later replays that list against a target as moves or copies. Delete and Paste start an
 * asynchronous operation on each item and call onFinished once, after every item has reported back
 * through a shared counter. The import helpers group their imports in one undo block and report
 * failed paths together; the other methods pass a location on to the host application or to Win32.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using CalsaVel.Vegas.VegasControls;

using CalsaVel.RaldaVo.FileExplorer; // Win32.OpenInExplorer/OpenInPlayer()
using CalsaVel.Vegas;
using CalsaVel.Vegas.VegasUtilities;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ExplorerActions
    {
        /// <summary>
        /// Shared clipboard for copy and cut; each Copy or Cut call replaces it rather than adding
        /// to it.
        /// </summary>
        static List<ExplorerItem> m_copyItems = new List<ExplorerItem>();

        /// <summary>
        /// Copies the files, then, when recursive, each subfolder through recursion. A missing
        /// source returns silently and creates nothing. CopyTo is called without an overwrite
        /// argument, so an existing target file raises IOException and stops the rest of the copy.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive = true)
        {
            // Get information about the source directory
            DirectoryInfo dir = new DirectoryInfo(sourceDir);

            // Check if the source directory exists
            if (!dir.Exists)
                return;

            // Cache directories before we start copying
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Create the destination directory
            Directory.CreateDirectory(destinationDir);

            // Get the files in the source directory and copy to the destination directory
            foreach (FileInfo file in dir.GetFiles())
            {
                string targetFilePath = System.IO.Path.Combine(destinationDir, file.Name);
                file.CopyTo(targetFilePath);
            }

            // If recursive and copying subdirectories, recursively call this method
            if (recursive)
            {
                // dirs was read before the destination was created, so a destination nested inside
                // the source is not copied into itself.
                foreach (DirectoryInfo subDir in dirs)
                {
                    string newDestinationDir = System.IO.Path.Combine(destinationDir, subDir.Name);
                    CopyDirectory(subDir.FullName, newDestinationDir, true);
                }
            }
        }
        /// <summary>
        /// An empty list returns at once and never calls onFinished. When silent is false a yes/no
        /// confirmation is shown, and a No answer cancels the whole delete.
        /// </summary>
        public static void DeleteFilesOrFolder(List<ExplorerItem> items, Action onFinished, bool silent = false)
        {
            if (items.Count == 0)
                return;

            if (!silent)
            {
                string message = Vegas.LRZ("UnifiedExplorer.MessageConfirmDelete");
                if (items.Count == 1)
                {
                    // With a single item, a file shows its Title and a folder shows its full
                    // Location.
                    message += string.Format("\r\n{0}", items.First().IsFile ? items.First().Title : items.First().Location);
                }
                if (InformationDialog.ShowDialogYesNo(ExplorerUserControl.Windows.Vegas.LongAppName, message) == false)
                {
                    return;
                }
            }

            int countItems = 0;
            // Each item's Delete must call this back exactly once. The Interlocked counter lets
            // the last callback, from any thread, fire onFinished: with 3 items the increments
            // return 1, 2 and 3, and only 3 equals Count.
            Action actionFinish = () =>
            {
                if (Interlocked.Increment(ref countItems) == items.Count)
                    onFinished.Invoke();
            };

            foreach (ExplorerItem item in items)
            {
                item.Delete(actionFinish);
            }
            return;
        }
        public static void CopyFilesOrFolder(List<ExplorerItem> items)
        {
            m_copyItems = items;
            IsCutAction = false;
        }
        /// <summary>
        /// Decides whether Paste moves or copies; Paste sets it back to false.
        /// </summary>
        public static bool IsCutAction { get; set; } = false;
        public static void CutFilesOrFolder(List<ExplorerItem> items)
        {
            m_copyItems = items;
            IsCutAction = true;
        }
        public static bool CanPaste
        {
            get
            {
                return m_copyItems.Count > 0;
            }
        }

        /// <summary>
        /// source ends as the parent of the last item in the list and stays null when there is
        /// nothing to paste; onFinished is not called in that case.
        /// </summary>
        public static void PasteFilesOrFolder(ExplorerItem target, out ExplorerItem source, Action onFinished)
        {
            source = null;

            if (CanPaste == false)
                return;

            int countItems = 0;
            Action actionFinish = () =>
            {
                // Finishes when the number of callbacks equals the clipboard's size, one callback
                // per pasted item.
                if (Interlocked.Increment(ref countItems) == m_copyItems.Count)
                    onFinished.Invoke();
            };

            foreach (var copyItem in m_copyItems)
            {
                if (IsCutAction)
                {
                    target.Move(copyItem, actionFinish);
                }
                else
                {
                    target.Copy(copyItem, actionFinish);
                }
                source = copyItem.Parent;
            }
            // Only the cut flag is cleared. The items stay on the clipboard, so CanPaste stays
            // true and another paste copies them.
            IsCutAction = false;
        }

        private static void ShowImportError(List<string> failedItems)
        {
            if (failedItems.Count > 0)
            {
                ExplorerUserControl.Windows.Vegas.ShowError(Vegas.LRZ("UnifiedExplorer.ImportErrorDetails"), string.Join("\r\n", failedItems.ToArray()));
            }
        }

        public static void AddToTimeline(List<ExplorerItem> items)
        {
            // One undo block wraps every import, so the whole batch undoes as one step. Folders
            // are filtered out. A failing file is recorded and the loop moves on, and all failures
            // are shown in one dialog at the end.
            using (new UndoBlock(ExplorerUserControl.Windows.Vegas.Project, Vegas.LRZ("UnifiedExplorer.ImportFile")))
            {
                List<string> toImport = items.Where(item => item.IsFile).Select(item => item.Location).ToList();
                List<string> failedItems = new List<string>();
                foreach(var item in toImport)
                {
                    try
                    {
                        ExplorerUserControl.Windows.Vegas.ImportFile(item);
                    }
                    catch
                    {
                        failedItems.Add(item);
                    }
                }
                ShowImportError(failedItems);
            }
        }

        /// <summary>
        /// Same flow as AddToTimeline; only the extra arguments passed to ImportFile differ.
        /// </summary>
        public static void AddToProject(List<ExplorerItem> items)
        {
            using (new UndoBlock(ExplorerUserControl.Windows.Vegas.Project, Vegas.LRZ("UnifiedExplorer.ImportFile")))
            {
                List<string> toImport = items.Where(item => item.IsFile).Select(item => item.Location).ToList();
                List<string> failedItems = new List<string>();
                foreach (var item in toImport)
                {
                    try
                    {
                        ExplorerUserControl.Windows.Vegas.ImportFile(item, true, false);
                    }
                    catch
                    {
                        failedItems.Add(item);
                    }
                }
                ShowImportError(failedItems);
            }
        }

        public static void OpenProject(ExplorerItem item)
        {
            ExplorerUserControl.Windows.Vegas.OpenProject(item.Location);
        }

        public static void OpenInExplorer(ExplorerItem item)
        {
            Win32.OpenInExplorer(item.Location);
        }
        public static void OpenProperties(List<ExplorerItem> items)
        {
            // Paths keep the order of the items list.
            string[] filePaths = new string[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                filePaths[i] = items[i].Location;
            }
            ExplorerUserControl.Windows.Vegas.FileUtilities.OpenProperties(filePaths);
        }
        public static void EditInVegas(ExplorerItem item)
        {
            ExplorerUserControl.Windows.Vegas.FileUtilities.EditInVegas(item.Location);
        }
        public static void OpenInTrimmer(ExplorerItem item)
        {
            ExplorerUserControl.Windows.Vegas.FileUtilities.OpenInTrimmer(item.Location);
        }
        public static void OpenInAudioEditor(ExplorerItem item)
        {
            ExplorerUserControl.Windows.Vegas.FileUtilities.OpenInAudioEditor(item.Location);
        }
        public static void OpenInPlayer(ExplorerItem item)
        {
            Win32.OpenInPlayer(item.Location);
        }
        public static void PreviewStart(ExplorerItem item)
        {
            ExplorerUserControl.Windows.Vegas.PreviewStart(item.Location);
        }
        public static void PreviewStop()
        {
            ExplorerUserControl.Windows.Vegas.PreviewStop();
        }
        /// <summary>
        /// The item does the work and reports completion through onFinished.
        /// </summary>
        public static void Create(ExplorerItem item, string name, Action onFinished )
        {
            item.Create(name, onFinished);
        }
    }
}
