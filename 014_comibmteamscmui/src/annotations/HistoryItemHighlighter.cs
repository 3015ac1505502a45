using System;
using System.Collections.Generic;

using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.historyview;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.annotations
{
    class HistoryItemHighlighter : IMarkerClickCallbackHandler
    {
        /// <summary>
        /// The input that was used to produce the annotation model
        /// </summary>
        private FileItemWrapper annotationInput;
        public HistoryItemHighlighter(FileItemWrapper wrapper)
        {
            this.annotationInput = wrapper;
        }

        /// <summary>
        /// This is initialized once, when the highlighter is created.
        /// </summary>
        private IHistoryViewPackage historyViewPackage = JazzSccProvider.Instance;

        /// <summary>
        /// Selects the history row whose change set matches the clicked annotation marker.
        /// </summary>
        public void HandleCallBack(IMarkerElement source)
        {
            // do nothing if we don't have any input to the annotation manager
            if (annotationInput == null)
            {
                return;
            }

            // Get the changeset clicked on
            if (source != null)
            {
                HistoryView historyView = historyViewPackage.GetHistoryView();

                IHistoryInput currentInput = historyView != null ? historyView.GetCurrentInput() : null;

                // HistoryView hasn't been populated or its input doesn't match
                // the input for the current annotation model, just return.
                if (!ShouldHandle(historyView))
                {
                    // Also returns when the view is missing, so historyView is non-null after this
                    // check.
                    return;
                }

                // Get the HistoryRow and display that
                List<HistoryViewItem> rows = historyView.GetAllItems();

                // cycle through the rows, find the index of the changeset that we wan't to highlight
                int i = 0;
                foreach (HistoryViewItem row in rows)
                {
                    // Only the first matching row is selected.
                    if (source.GetElementId().Equals(row.MergeEntry.ChangeSetItemId))
                    {
                        historyView.SelectSingleRow(row);
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Determines when the HistoryViewCallbackHandler should execute an action when called
        /// </summary>
        /// <returns> true if the input that was used to produce the annotation model is the same as the current input for the history view and the history view has been initialized.  false otherwise</returns>
        private bool ShouldHandle(HistoryView historyView)
        {
            if (historyView == null)
                return false;

            // if a annotation peer window is the active page it's the result of a do annotation
            // so we don't want to handle
            if (!historyView.GetActiveViewPageId().Equals("com.ibm.team.scm.ui.historyview.list"))
            {
                return false;
            }

            IHistoryInput input = historyView.GetCurrentInput();
            if (input is ChangeSetsFromFile)
            {
                ChangeSetsFromFile changeSetFromFile = input as ChangeSetsFromFile;
                // Only history built from a file item can be matched against the annotated file.
                if (changeSetFromFile.Wrapper == null || !(changeSetFromFile.Wrapper is FileItemWrapper))
                    return false;

                return AreEqual(this.annotationInput, changeSetFromFile.Wrapper as FileItemWrapper);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if the file items specified are equal, using null checks.
        /// </summary>
        /// <param name="file1">The input file</param>
        /// <param name="file2">The window input file</param>
        private bool AreEqual(FileItemWrapper file1, FileItemWrapper file2)
        {
            // Items match by FileItemId, so two separate wrapper instances for the same file count
            // as equal.
            return (file1 != null && file2 != null && file1.FileItemId.Equals(file2.FileItemId));
        }
    }
}
