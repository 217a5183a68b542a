/*
 * Starts a file drag-and-drop from explorer items and decides when a drag begins. Selected items
 * become a FileDrop data object holding their locations. Before the drag starts, subscribers to
 * ShowDragWarnings may show warnings and so cancel it. During the drag, a temporary
 * QueryContinueDrag handler keeps the drag alive while a mouse button is held and cancels it on
 * Escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

using CalsaVel.RaldaVo.FileExplorer;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Passed to ShowDragWarnings handlers; a handler sets DidShowWarnings to true to stop the
    /// drag.
    /// </summary>
    public class ShowDragWarningsArgs
    {
        public IList<string> FileList { get; set; }
        public bool DidShowWarnings { get; set; }

        public ShowDragWarningsArgs()
        {

        }

        public ShowDragWarningsArgs(IList<string> filelist)
        {
            this.FileList = filelist;
        }
    }

    public class ExplorerDragAndDrop
    {
        /// <summary>
        /// Drag 'n Drop
        /// </summary>
        public delegate void ShowDragWarningsEventHandler(object sender, ShowDragWarningsArgs args);

        /// <summary>
        /// Drag 'n Drop: Warning
        /// </summary>
        public event ShowDragWarningsEventHandler ShowDragWarnings;


        /// <summary>
        /// With no subscribers this returns false and the drag goes ahead.
        /// </summary>
        public bool QueryShowDragWarnings(IList<string> fileList)
        {
            ShowDragWarningsArgs args = new ShowDragWarningsArgs(fileList);

            if (ShowDragWarnings == null)
            {
                return false;
            }

            ShowDragWarnings(this, args);
            return args.DidShowWarnings;
        }
        /// <summary>
        /// True once either axis passes the system minimum. With a minimum of 4, a diff of (3, 5)
        /// counts as outside because of Y.
        /// </summary>
        public bool OutsideDragDistance(Vector diff)
        {
            return (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance);
        }
        /// <summary>
        /// previousPoint must also come from Mouse.GetPosition(null), so that both points share one
        /// coordinate space.
        /// </summary>
        public bool OutsideDragDistance(Point previousPoint)
        {
            var pos = Mouse.GetPosition(null);
            var diff = previousPoint - pos;

            return OutsideDragDistance(diff);
        }
        #region Event handling
        private void QueryContinueDragHandler(object source, QueryContinueDragEventArgs e)
        {
            e.Handled = true;

            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                return;
            }
            // Drop is the default. It is kept only when neither button is still held, so releasing
            // the last button completes the drop.
            e.Action = DragAction.Drop;
            if ((e.KeyStates & DragDropKeyStates.LeftMouseButton) != 0)
            {
                e.Action = DragAction.Continue;
                return;
            }

            if ((e.KeyStates & DragDropKeyStates.RightMouseButton) != 0)
            {
                e.Action = DragAction.Continue;
                return;
            }
        }
        #endregion

        public void DoDragAndDrop(System.Windows.DependencyObject element, List<ExplorerItem> selectedItems)
        {
            List<string> files = new List<string>();
            foreach (var item in selectedItems)
            {
                // Items without a location are skipped; if none remain, the list overload does
                // nothing.
                if (!string.IsNullOrEmpty(item.Location))
                {
                    files.Add(item.Location);
                }
            }
            DoDragAndDrop(element, files);
        }
        public void DoDragAndDrop(System.Windows.DependencyObject element, List<string> files)
        {
            // DoDragDrop blocks until the drag ends, so the handler added before it is removed
            // right after. Exceptions are caught and logged rather than rethrown, so the removal
            // also runs after a failed drag.
            if (files.Count > 0 && QueryShowDragWarnings(files) == false)
            {
                var FormatID = System.Windows.DataFormats.FileDrop;
                var data = new DataObject(FormatID, files.ToArray());

                DragDrop.AddQueryContinueDragHandler(element, QueryContinueDragHandler);
                try
                {
                    DragDrop.DoDragDrop(element, data, DragDropEffects.Copy);
                }
                catch (COMException ex)
                {
                    // Only the low 24 bits of the HRESULT are compared, to single out the case
                    // where the target rejects the format.
                    if ((ex.ErrorCode & 0xFFFFFF) == 262244)
                    {
                        // Target doesn't support the drop type
                        Logger.Log("drop aborted due to COMException, target rejected the drop format");
                    }
                    else
                    {
                        // Other error
                        Logger.Log("drop aborted due to COMException, HRESULT=%d", ex.ErrorCode);
                    }
                }
                catch (Exception)
                {
                    Logger.Log("drop aborted");
                }
                DragDrop.RemoveQueryContinueDragHandler(element, QueryContinueDragHandler);
            }
        }
    }
}
