/*
 * Command and menu item for resuming suspended change sets from the Pending Changes view.
 * CreateOperation turns the captured tree items into ChangeSetArtifacts, expanding a SUSPENDED
 * category node into every suspended change set of its component, and returns a ResumeOperation.
 * If the operation fails, HandleOperationFailure inspects its result. It may ask about overlapping
 * active change sets or about changes that are not checked in, and it reruns the operation unless
 * the user stops. It hands out-of-sync shares to a dilemma handler. Flags on the operation keep
 * each of the first two questions from being asked twice for the same operation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class ResumeChangeSetHandler : OperationCommandHandler, IMenuItemProvider
    {
        private readonly PendingChangesControl pendingChangesControl;

        /// <summary>
        /// Fixed at construction; the one-argument constructor captures the selection at that
        /// moment, so CreateOperation does not see later selection changes, unlike
        /// EvaluateCanExecute, which reads the live selection.
        /// </summary>
        private readonly List<TreeItem> treeitems;

        public override String ActionTitle
        {
            get { return FilesystemUIResources.ResumeSuspendedChangeSets; }
        }

        protected override String ErrorMessage
        {
            get { return FilesystemUIResources.ProblemResumingSuspendedChangeSets; }
        }

        public ResumeChangeSetHandler(PendingChangesControl control, List<TreeItem> changeSets)
            : base(control, PendingChangesCommands.ResumeChangeSets)
        {
            this.pendingChangesControl = control;
            this.treeitems = changeSets;
            this.OperationContext = new OperationInVSContext(control);
        }

        public ResumeChangeSetHandler(PendingChangesControl control)
            : this(control, control.GetSelectedItems())
        {

        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem
            {
                Command = PendingChangesCommands.ResumeChangeSets,
                Header = PendingChangesCommands.ResumeChangeSets.Text,
                Icon = Icons.GetImage("images\\stepreturn_co.gif"),
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.EditGroup,
                Relevance = 9
            };
        }

        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            // With no captured items no operation is created.
            if (treeitems == null || treeitems.Count == 0)
            {
                return null;
            }

            OperationContext.SetContext(treeitems);

            List<ChangeSetArtifact> changeSetArtifacts = new List<ChangeSetArtifact>();

            foreach (TreeItem anItem in treeitems)
            {
                // Items of types other than SUSPENDED and SUSPENDED_CHANGESET contribute nothing.
                if (anItem.Type == TreeItemType.SUSPENDED)
                {
                    ComponentArtifact compoArtifact = anItem.ToArtifact() as ComponentArtifact;
                    if (compoArtifact != null)
                    {
                        foreach (ChangeSetSyncDTO changeSetDTO in compoArtifact.component.Suspended)
                        {
                            changeSetArtifacts.Add(new ChangeSetArtifact(compoArtifact, changeSetDTO, ArtifactStatus.Suspended));
                        }
                    }
                }
                else if (anItem.Type == TreeItemType.SUSPENDED_CHANGESET)
                {
                    changeSetArtifacts.Add(anItem.ToArtifact() as ChangeSetArtifact);
                }
            }

            return new ResumeOperation(changeSetArtifacts);
        }

        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            var resumeOperation = operation as ResumeOperation;

            if (resumeOperation == null)
            {
                return base.HandleOperationFailure(operation);
            }

            var resumeResult = resumeOperation.Result;

            if (resumeResult == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // Checked in order: overlap, then unchecked-in changes, then out-of-sync shares. If a
            // rerun after the overlap question fails again because of unchecked-in changes, the
            // set flag skips the overlap branch and the next branch asks its question.
            if (!resumeOperation.flagActiveChangeSetsOverlap && resumeResult.ActiveChangeSetsOverlap != null)
            {
                VerifyActiveChangeSetsOverlap(resumeOperation);
                // Only a "cancel" direction stops here; any other value reruns the operation.
                if (resumeOperation.ActiveChangeSetsOverlapDirection.Equals("cancel"))
                {
                    return false;
                }
                else
                {
                    // The rerun happens here, and returning true reports the failure as handled.
                    RunOperationWithProgressViewer(operation);
                    return true;
                }
            }

            if (!resumeOperation.flagConfigurationsWithUnCheckedInChanges && resumeResult.ConfigurationsWithUnCheckedInChanges != null)
            {
                var split = resumeOperation.PendingChangesDilemma.Handle(
                    ParentControl,
                    FilesystemUIResources.ConfirmCheckInChanges,
                    FilesystemUIResources.ResumeWarningCheckIn);
                // Set before the answer is acted on, so a rerun never shows this question again.
                resumeOperation.flagConfigurationsWithUnCheckedInChanges = true;  // do not ask anymore
                // When Handle returns true the handler stops without a rerun; otherwise it reruns
                // the operation.
                if (split)
                {
                    return false;
                }
                else
                {
                    RunOperationWithProgressViewer(operation);
                    return true;
                }
            }

            if (resumeResult.OutOfSyncShares != null)
            {
                // Out-of-sync shares are passed to the dilemma handler without a rerun.
                resumeOperation.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, resumeResult.OutOfSyncShares);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        private void VerifyActiveChangeSetsOverlap(ResumeOperation operation)
        {
            // The dialog defaults to Cancel; OK maps to "continue" and Cancel maps to "cancel".
            var result = MessageDialog.OkCancel(
                FilesystemUIResources.SuspendOverlap,
                FilesystemUIResources.ResumeWarningCompleteOverlap,
                MessageBoxResult.Cancel);

            if (result == MessageBoxResult.OK)
            {
                operation.ActiveChangeSetsOverlapDirection = "continue";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                operation.ActiveChangeSetsOverlapDirection = "cancel";
            }
            // Set whatever the answer, so the overlap branch in HandleOperationFailure is taken at
            // most once.
            operation.flagActiveChangeSetsOverlap = true;  // do not ask anymore
        }

        /// <summary>
        /// Enables the command for any non-empty selection under one workspace, whatever the item
        /// types; CreateOperation skips items it cannot resume.
        /// </summary>
        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            var selectedItems = pendingChangesControl.GetSelectedItems();

            // Bail out quickly if no nothing is selected
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return false;
            }

            if (!TreeItemsUtil.AreUnderOneWorkspace(selectedItems))
            {
                return false;
            }

            return true;
        }
    }
}
