/*
 * Resolves the selected pending-change conflicts with their proposed state in two server steps.
 * CreateOperation confirms the overwrite once and starts an EvaluateResolveWithProposedOperation
 * for the selected conflicts. RunCompleted reads that evaluation. Where proposed items lack a
 * parent folder, it asks the user for a name and a parent for each one before starting
 * ResolveWithProposedOperation. HandleOperationFailure deals with two server dilemmas: for missing
 * required changes the user may confirm and the operation is rerun, and out-of-sync shares are
 * passed to the operation's OutOfSyncDilemma.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client.rest;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.conflict;
using com.ibm.team.filesystem.ui.menucontributions;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client;
using System.IO;
using com.ibm.team.foundation.core.io;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class ResolveWithProposedHandler : OperationCommandHandler, IMenuItemProvider
    {
        /// <summary>
        /// Supplies the selected tree items, both for enabling the command and for running it.
        /// </summary>
        private readonly PendingChangesControl control;

        public ResolveWithProposedHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.ResolveWithProposed)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.ResolveWithProposed;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemResolvingConflictsWithProposed;
            }
        }

        #region ICommandHandler
        public com.ibm.team.foundation.ui.registry.ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem result = new ContributedMenuItem
            {
                Command = PendingChangesCommands.ResolveWithProposed,
                Header = PendingChangesCommands.ResolveWithProposed.Text,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.IMPL,
                Relevance = 9
            };
            return result;
        }
        #endregion

        #region OperationCommandHander methods

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // get the selected items
            List<TreeItem> items = control.GetSelectedItems();
            if (items == null || items.Count == 0)
            {
                return null;
            }

            // The overwrite warning is shown before any conversion, and Cancel returns null so
            // nothing runs.
            if (!ConfirmResolveOnce())
            {
                return null;
            }

            // translate to conflict artifacts
            List<ConflictArtifact> conflicts = TreeItemsToArtifactsUtil.TreeItemToConflictArtifact(items);

            // Only the evaluation step runs here. The actual resolve is started from RunCompleted
            // once this result is back.
            return new EvaluateResolveWithProposedOperation(conflicts);
        }

        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)
        {
            // A cancellation or an error goes straight to the base handling and skips all
            // parent-folder prompts.
            if (cancelled || error != null)
            {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }

            try
            {
                // The follow-up runs only when the evaluation reports success.
                if (result && operation is EvaluateResolveWithProposedOperation)
                {
                    EvaluateResolveWithProposedOperation op = operation as EvaluateResolveWithProposedOperation;
                    ResolveWithProposedEvaluationDTO evalResult = op.Result;
                    ParmsResolveWithProposed confParms = op.Conflicts;

                    // check for null and empty things
                    if (confParms == null || confParms.conflictsToResolve == null || confParms.conflictsToResolve.Length == 0)
                    {
                        // nothing to do
                        return;
                    }

                    if (evalResult != null)
                    {
                        // if some proposed are missing a parent folder, it will have a ConflictedChangeDTO for the missing parent
                        if (evalResult.NeedParentForResolution != null && evalResult.NeedParentForResolution.Length > 0)
                        {
                            List<ParmsConflictsToResolveWithProposed> parentedConflicts = new List<ParmsConflictsToResolveWithProposed>();

                            // For each conflict entry, every missing-parent record with the same
                            // item id opens a dialog, and each confirmed dialog adds the entry to
                            // parentedConflicts. Entries with no matching record, or whose dialog
                            // is cancelled or left blank, are not added, so they are left out of
                            // the resolve request built below.
                            for (int i = 0; i < confParms.conflictsToResolve.Length; ++i)
                            {
                                foreach (ConflictedChangeDTO cc in evalResult.NeedParentForResolution)
                                {
                                    ParmsConflictsToResolveWithProposed entry = confParms.conflictsToResolve[i];
                                    if (!entry.versionableItemId.Equals(cc.VersionableItemId))
                                    {
                                        continue;
                                    }
                                    MoveRenameResourceDialog dialog = new MoveRenameResourceDialog(this.ParentControl, op.Cfa, op.RepositoryUrl, op.WorkspaceId, cc);
                                    WPFUtil.ShowModalDialog(dialog);
                                    if (!(dialog.DialogResult.GetValueOrDefault() && dialog.DialogResult.HasValue))
                                    {
                                        continue;
                                    }
                                    // Leaving both fields empty counts as no choice. An info
                                    // message is shown and this entry is skipped.
                                    if (string.IsNullOrEmpty(dialog.NewName) && string.IsNullOrEmpty(dialog.NewParentFolderID))
                                    {
                                        // The user left both fields empty, which means no change
                                        MessageDialog.DetailedInfo(ParentControl, ActionTitle, FilesystemUIResources.ConflictedResourceMove_Message_11, null);
                                        continue;
                                    }

                                    if (!string.IsNullOrEmpty(dialog.NewName))
                                    {
                                        entry.newName = dialog.NewName;
                                    }
                                    else
                                    {
                                        String path = cc.Path.Segments[cc.Path.Segments.Length - 1];
                                        entry.newName = path;
                                    }

                                    if (!string.IsNullOrEmpty(dialog.NewParentFolderID))
                                    {
                                        entry.newParentFolderItemId = dialog.NewParentFolderID;
                                    }
                                    else
                                    {
                                        FilesystemClient client = FilesystemClient.DefaultInstance;
                                        string parentPath = String.Join(Path.AltDirectorySeparatorChar.ToString(), cc.Path.Segments, 0, cc.Path.Segments.Length - 1);
                                        parentPath = ResilientPath.Combine(op.Cfa, parentPath);
                                        ResourcePropertiesDTO props = client.GetResourceProperties(op.Cfa, parentPath, null);
                                        entry.newParentFolderItemId = props.ItemId;
                                    }
                                    parentedConflicts.Add(entry);
                                }
                            }
                            // If no entry was confirmed, nothing is resolved.
                            if (parentedConflicts.Count > 0)
                            {
                                // The same parameter object is reused, with its list narrowed to
                                // the confirmed entries, which now carry newName and
                                // newParentFolderItemId.
                                confParms.conflictsToResolve = parentedConflicts.ToArray();
                                base.RunOperationWithProgressViewer(new ResolveWithProposedOperation(confParms, op.Cfa));
                            }
                        }
                        // no parent folders missing, just resolve
                        else
                        {
                            base.RunOperationWithProgressViewer(new ResolveWithProposedOperation(confParms, op.Cfa));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures from the dialogs or the property lookup are reported here, and
                // execution still reaches base.RunCompleted below.
                ExceptionHandler.HandleException(ParentControl, ActionTitle, ErrorMessage, e);
            }

            base.RunCompleted(operation, result, cancelled, error);
        }

        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            // Failures of any other operation, including the evaluation step, and failures with no
            // result get the default handling.
            ResolveWithProposedOperation resolveOperation = operation as ResolveWithProposedOperation;
            if (resolveOperation == null)
            {
                return base.HandleOperationFailure(operation);
            }
            ResolveWithProposedResultDTO result = resolveOperation.Result;
            if (result == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // The flag is false only until VerifyMissingRequiredChanges has run for this
            // operation. After that, a later failure with missing changes skips the prompt and
            // falls through to the checks below.
            if (!resolveOperation.flagMissingRequiredChanges && result.MissingRequiredChanges != null)
            {
                // check if ok to continue
                VerifyMissingRequiredChanges(resolveOperation);
                // Cancel stops here without a rerun. Any other answer reruns the same operation
                // object, which now carries its recorded choice, and returns true.
                if (resolveOperation.MissingRequiredChangesDilemmaHandler.Equals("cancel"))
                {
                    return false;
                }

                // continue resolving
                base.RunOperationWithProgressViewer(resolveOperation);
                return true;
            }
            if (result.OutOfSyncShares != null)
            {
                // Out-of-sync shares are given to the operation's own dilemma handler with the
                // parent control and title, and false is returned.
                resolveOperation.OutOfSyncDilemma.Handle(this.ParentControl, ActionTitle, result.OutOfSyncShares);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        private void VerifyMissingRequiredChanges(ResolveWithProposedOperation operation)
        {
            // Cancel is the default button. OK records continue and Cancel records cancel, while
            // any other result leaves the existing value. The flag is set whatever the answer.
            MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.ResolveWithProposedRequiresOtherResolved, MessageBoxResult.Cancel);

            if (result == MessageBoxResult.OK)
            {
                operation.MissingRequiredChangesDilemmaHandler = "continue";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                operation.MissingRequiredChangesDilemmaHandler = "cancel";
            }

            operation.flagMissingRequiredChanges = true;
        }

        private bool ConfirmResolveOnce()
        {
            // Cancel is the default, so only an explicit OK lets the resolve go ahead.
            MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.ResolveWithProposedWarningOverwrite, MessageBoxResult.Cancel);

            if (result == MessageBoxResult.OK)
            {
                return true;
            }

            return false;
        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            // are there 1 or more leaves selected
            List<TreeItem> items = control.GetSelectedItems();
            // The command is disabled by any one of three conditions: an empty selection, a
            // selection that spans more than one workspace, or a selection that holds no conflict.
            if (items == null || items.Count == 0)
            {
                return false;
            }

            // make sure for shares, that they are all actually in the same workspace
            if (!TreeItemsUtil.AreUnderOneWorkspace(items))
            {
                return false;
            }

            // find out if they have conflicts
            if (!TreeItemsUtil.AreThereConflictsInSelection(items))
            {
                return false;
            }

            // otherwise its legit, enable it
            return true;
        }
        #endregion
    }
}
