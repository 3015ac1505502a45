/*
 * Opens a compare or merge editor for one selected tree item by converting the item to an artifact
 * and passing it to an operation runner that is built around a progress dialog owned by the parent
 * control. Compare chooses the artifact kind from the item type: patch change, local change, or
 * any other change. Merge expects a conflict artifact. Both paths stop early, with only a trace
 * message, when the item does not convert to the expected kind. When the item is not a file, they
 * show an information dialog instead of running. Errors thrown while starting go to the shared
 * exception handler, and errors reported after the run reach it through the completion callbacks.
 */
using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using System.Diagnostics;
using System.Windows;
using com.ibm.team.RTC.NET.diagnostic;


namespace com.ibm.team.filesystem.ui.core
{
    /// <summary>
    /// Opens Compare or Merge editor
    /// </summary>
    public class CompareEditorOperation
    {
        /// <summary>
        /// Owner of the progress dialogs and information messages; it is set once in the
        /// constructor and used by both Compare and Merge.
        /// </summary>
        private readonly DependencyObject parentControl;

        public CompareEditorOperation(DependencyObject parentControl)
        {
            this.parentControl = parentControl;
        }

        /// <summary>
        /// Executes the Operation in a different thread and shows Progress dialog
        /// </summary>
        /// <param name="treeitem"></param>
        public void Compare(TreeItem treeitem)
        {
            RTCTrace.Msg(TraceLevel.Info, "Executing CompareEditorOperation.Compare()...");
            // A new dialog and runner are created on each call, so every Compare gets its own
            // progress UI.
            IProgressViewer dialog = new ProgressMonitorDialog(parentControl, FilesystemUIResources.OpenCompareEditor);
            OperationRunner<PendingChangesArtifact, Object> runner = new OperationRunner<PendingChangesArtifact, Object>(dialog);
            try
            {
                // The item type decides which artifact class to expect and which field is passed
                // to IsFile; any type other than patch change or local change falls through to the
                // plain change artifact branch.
                if (treeitem.Type == TreeItemType.CHANGE_PATCH)
                {
                    PatchChangeArtifact patchChangeArtifact = treeitem.ToArtifact() as PatchChangeArtifact;
                    // A failed cast means the item does not match its declared type; the call ends
                    // after a warning trace and the user sees nothing.
                    if (patchChangeArtifact == null)
                    {
                        RTCTrace.Msg(TraceLevel.Warning, "CompareEditorOperation.Merge - TreeItem malformed.");
                        return;
                    }

                    // Non-file changes get an information message instead of a run.
                    if (!FilesystemClient.IsFile(patchChangeArtifact.change))
                    {
                        OnNonFileInput(FilesystemUIResources.OpenCompareEditor, FilesystemUIResources.CompareEditorOperation_OnNonFileInput);
                        return;
                    }
                    // The outcome of the run is delivered to OpenCompareCompleted rather than
                    // returned here.
                    runner.Run(OpenCompareEditor.ToCompare, patchChangeArtifact, OpenCompareCompleted);
                }
                else if (treeitem.Type == TreeItemType.LOCALCHANGE)
                {
                    LocalChangeArtifact localChangeArtifact = treeitem.ToArtifact() as LocalChangeArtifact;
                    if (localChangeArtifact == null)
                    {
                        RTCTrace.Msg(TraceLevel.Warning, "CompareEditorOperation.Compare - TreeItem malformed.");
                        return;
                    }

                    if (!FilesystemClient.IsFile(localChangeArtifact.localChange))
                    {
                        OnNonFileInput(FilesystemUIResources.OpenCompareEditor, FilesystemUIResources.CompareEditorOperation_OnNonFileInput);
                        return;
                    }
                    runner.Run(OpenCompareEditor.ToCompare, localChangeArtifact, OpenCompareCompleted);
                }
                else
                {
                    ChangeArtifact changeArtifact = treeitem.ToArtifact() as ChangeArtifact;
                    if (changeArtifact == null)
                    {
                        RTCTrace.Msg(TraceLevel.Warning, "CompareEditorOperation.Compare - TreeItem malformed.");
                        return;
                    }

                    if (!FilesystemClient.IsFile(changeArtifact.change))
                    {
                        OnNonFileInput(FilesystemUIResources.OpenCompareEditor, FilesystemUIResources.CompareEditorOperation_OnNonFileInput);
                        return;
                    }
                    runner.Run(OpenCompareEditor.ToCompare, changeArtifact, OpenCompareCompleted);
                }
            }
            catch (Exception ex)
            {
                // Catches errors raised while converting the item or starting the run, and reports
                // them with the compare-editor title and problem message.
                ExceptionHandler.Handle(FilesystemUIResources.OpenCompareEditor, FilesystemUIResources.ProblemOpeningCompareEditor, ex);
            }
        }

        /// <summary>
        /// Completion callback shared by all three compare branches; a successful run needs no
        /// further work here.
        /// </summary>
        private void OpenCompareCompleted(Object toOpen, Object result, bool isCancelled, Exception error)
        {
            // Cancellation is checked first, so a cancelled run never reports an error, even if
            // one is set.
            if (isCancelled)
            {
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(FilesystemUIResources.OpenCompareEditor, FilesystemUIResources.ProblemOpeningCompareEditor, error);
                return;
            }
        }

        /// <summary>
        /// Executes the Operation in a different thread and shows Progress dialog
        /// </summary>
        /// <param name="treeitem"></param>
        public void Merge(TreeItem treeitem)
        {
            RTCTrace.Msg(TraceLevel.Info, "Executing CompareEditorOperation.Merge()...");
            IProgressViewer dialog = new ProgressMonitorDialog(parentControl, FilesystemUIResources.OpenMergeEditor);
            // The runner's result type is string here, which matches the String result parameter
            // of OpenMergeCompleted.
            OperationRunner<ConflictArtifact, string> runner = new OperationRunner<ConflictArtifact, string>(dialog);
            try
            {
                // Only conflict items can be merged; any other artifact kind fails the cast and
                // ends the call after a warning trace.
                ConflictArtifact conflictArtifact = treeitem.ToArtifact() as ConflictArtifact;
                if (conflictArtifact == null)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "CompareEditorOperation.Merge - TreeItem malformed.");
                    return;
                }

                // IsFile is checked on the conflict itself; a non-file conflict gets the same
                // message as Compare, but under the merge title.
                if (!FilesystemClient.IsFile(conflictArtifact.conflict))
                {
                    OnNonFileInput(FilesystemUIResources.OpenMergeEditor, FilesystemUIResources.CompareEditorOperation_OnNonFileInput);
                    return;
                }

                runner.Run(OpenCompareEditor.ToMerge,
                           conflictArtifact,
                           OpenMergeCompleted);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(FilesystemUIResources.OpenMergeEditor, FilesystemUIResources.ProblemOpeningMergeEditor, ex);
            }
        }

        /// <summary>
        /// Mirrors OpenCompareCompleted, using the merge-editor title and message; the string
        /// result is not used.
        /// </summary>
        private void OpenMergeCompleted(ConflictArtifact toOpen, String result, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(FilesystemUIResources.OpenMergeEditor, FilesystemUIResources.ProblemOpeningMergeEditor, error);
                return;
            }
        }

        /// <summary>
        /// Shows an information dialog owned by parentControl; Compare and Merge both call it when
        /// the selected change is not a file.
        /// </summary>
        private void OnNonFileInput(String title, String message)
        {
            MessageDialog.Info(parentControl, title, message);
        }
    }
}
