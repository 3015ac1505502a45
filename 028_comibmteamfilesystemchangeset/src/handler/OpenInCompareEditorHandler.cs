/*
 * Opens a compare editor for each selected file in a change set tree. For every selected item,
 * TreeUtils.getArguments builds an Arguments object, and only those that pass
 * areArgsValidForCompare are handed to an OperationRunner. The runner shows a progress dialog,
 * runs FileOperationsHandlers.OpenInCompareEditor and then passes the outcome to RunCompleted.
 * OpenInCompareEditor uses a change set based compare for moves and a raw before/after state
 * compare otherwise. The command is enabled only when every selected item is a file.
 */
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace com.ibm.team.filesystem.changeset.handler
{
    /// <summary>
    /// Marker type carrying no data; RunCompleted recognizes it by type and shows an informational
    /// message instead of an error report.
    /// </summary>
    internal class LocalFileNotFoundException : Exception
    {
        public LocalFileNotFoundException()
        {
        }
    }

    /// <summary>
    /// Marker type that RunCompleted turns into the FileDeleted informational message.
    /// </summary>
    internal class FileDeletedException : Exception
    {
        public FileDeletedException()
        {
        }
    }

    /// <summary>
    /// Carries one change to the background operation: four ID fields set by the caller, plus
    /// read-only properties that read straight from the wrapped ChangeSyncDTO.
    /// </summary>
    internal class Arguments
    {
        /// <summary>
        /// These four are filled by the caller after construction; of them, only repositoryURL and
        /// componentID are required by areArgsValidForCompare.
        /// </summary>
        public String repositoryURL;
        public String workspaceID;
        public String componentID;
        public String changesetID;

        public String BeforeStateID
        {
            get { return Dto.BeforeStateId; }
        }

        public String AfterStateID
        {
            get { return Dto.AfterStateId; }
        }

        public String FileItemID
        {
            get { return Dto.VersionableItemId; }
        }

        public String FileName
        {
            get { return Dto.VersionableName; }
        }

        public bool IsAddType
        {
            get { return Dto.AddType; }
        }

        public bool IsDeleteType
        {
            get { return Dto.DeleteType; }
        }

        public bool IsMove
        {
            get { return Dto.MoveType; }
        }

        /// <summary>
        /// The private setter means the DTO is fixed by the constructor.
        /// </summary>
        public ChangeSyncDTO Dto { get; private set; }

        public Arguments(ChangeSyncDTO dto)
        {
            Dto = dto;
        }

        /// <summary>
        /// Returns false if any of the repository URL, component ID, file item ID, file name or DTO
        /// is null; empty strings still pass.
        /// </summary>
        public bool areArgsValidForCompare()
        {
            if (repositoryURL == null || componentID == null || FileItemID == null || FileName == null || Dto == null)
            {
                return false;
            }
            return true;
        }
    }

    internal static class FileOperationsHandlers
    {

        /// <summary>
        /// Runs under the operation runner and always returns null. Its work is 60 units: 10 for
        /// obtaining the CFA and 50 for opening the editor.
        /// </summary>
        public static Object OpenInCompareEditor(Arguments arg, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ChangeSetExplorerResources.OpeningCompareEditor, 60);
            try
            {

                // Moves are opened through OpenOnChangeSet with the whole DTO. Every other change
                // is opened by its raw before and after state IDs.
                if (arg.IsMove)
                {
                    com.ibm.team.filesystem.client.operations.OpenCompareEditor.OpenOnChangeSet(arg.repositoryURL,
                            Util.GetCFA(new SubProgressMonitor(monitor, 10), true),
                            arg.Dto,
                            new SubProgressMonitor(monitor, 50));
                }
                else
                {
                    String beforeStateId = arg.BeforeStateID;
                    // When the DTO has no before state (null or empty), the last merge state is
                    // used as the left side instead.
                    if (String.IsNullOrEmpty(beforeStateId))
                    {
                        beforeStateId = arg.Dto.LastMergeState;
                    }

                    // The same file name is passed for both the before and the after side.
                    com.ibm.team.filesystem.client.operations.OpenCompareEditor.OpenOnRawChange(arg.repositoryURL,
                            Util.GetCFA(new SubProgressMonitor(monitor, 10), true),
                            arg.FileItemID,
                            beforeStateId,
                            arg.FileName,
                            arg.AfterStateID,
                            arg.FileName, null, null,
                            new SubProgressMonitor(monitor, 50));
                }
            }
            finally
            {
                // Done runs in finally, so the monitor is closed even when opening throws; the
                // exception still propagates out of this method.
                monitor.Done();
            }

            return null;
        }


        /// <summary>
        /// Checks run in order: cancellation first, so any error from a cancelled run is ignored.
        /// Then the two marker types get informational dialogs, and any other error goes to
        /// ExceptionHandler. A run that ends with no error and no cancellation does nothing.
        /// </summary>
        public static void RunCompleted(Arguments arg, Object result, bool cancelled, Exception error)
        {
            if (cancelled)
            {
                return;
            }
            if (error is LocalFileNotFoundException)
            {
                MessageDialog.Info(ChangeSetExplorerResources.ToolWindowTitle, ChangeSetExplorerResources.LocalFileNotFound);
                return;
            }
            else if (error is FileDeletedException)
            {
                MessageDialog.Info(ChangeSetExplorerResources.ToolWindowTitle, ChangeSetExplorerResources.FileDeleted);
                return;
            }
            else if (error != null)
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.CompareEditor, ChangeSetExplorerResources.ErrorFilesOperation, error);
                return;
            }
        }
    }

    public class OpenInCompareEditorHandler : CommandHandler, IMenuItemProvider
    {

        private readonly ChangeSetBaseControl control;
        private readonly String repositoryURL;

        public OpenInCompareEditorHandler(ChangeSetBaseControl parentControl)
            : base(parentControl, ChangeSetExplorerCommands.OpenInCompareEditor)
        { 
            control = parentControl;
            // The repository URL is captured once here, so later changes to the control's
            // RepositoryURL are not seen by this handler.
            repositoryURL = parentControl.RepositoryURL;
        }

        public override string ActionTitle
        {
            get { return ChangeSetExplorerResources.OpenInCompareEditorMenu; }
        }


        protected override string ErrorMessage
        {
            get { return ChangeSetExplorerResources.ErrorFilesOperation; }
        }



        public ContributedMenuItem GetContributedMenuItem()
        {
            // The context menu item goes in the MIDDLE group with relevance 8. It carries this
            // handler's Binding, so the menu runs the same execute and can-execute logic as the
            // command.
            return new ContributedMenuItem
            {
                Command = ChangeSetExplorerCommands.OpenInCompareEditor,
                Header = ChangeSetExplorerResources.OpenInCompareEditorMenu,
                CommandBindings = { this.Binding },
                MenuGroup = MenuGroup.MIDDLE,
                Relevance = 8
            };
        }


        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs eargs)
        {
            List<ChangesetTreeItem> items = control.GetSelectedItems();
            // One progress dialog and one runner are shared across the selection, and each valid
            // item starts its own Run. Items whose arguments are null or invalid are skipped
            // silently.
            IProgressViewer viewer = new ProgressMonitorDialog(control, ChangeSetExplorerResources.OpeningCompareEditor);
            OperationRunner<Arguments, Object> runner = new OperationRunner<Arguments, Object>(viewer);
            foreach (ChangesetTreeItem item in items)
            {
                Arguments Arg = TreeUtils.getArguments(item, repositoryURL, null);
                if ((Arg != null) && (Arg.areArgsValidForCompare()))
                {
                    runner.Run(FileOperationsHandlers.OpenInCompareEditor, Arg, FileOperationsHandlers.RunCompleted);
                }
            }
        }



        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            List<ChangesetTreeItem> items = control.GetSelectedItems();
            if (items == null || items.Count == 0)
            {
                return false;
            }

            // All is true only if every selected item is of type FILE, so a single non-file item
            // disables the command.
            return items.All(item => item.Type == ChangesetTreeItemType.FILE);
        } 
    }
}
