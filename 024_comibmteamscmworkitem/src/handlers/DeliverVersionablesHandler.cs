/*
 * Delivers outgoing changes from a local sandbox, either worked out from a list of versionables or
 * given directly as change set sync information. DoDeliver runs the preparation on a blocking,
 * cancellable progress dialog, then hands the result to RunDeliverWithChangesets on completion.
 * That method checks that every change set has a distinct flow target, builds a DeliverOperation,
 * applies the pending-changes preference and runs it. RunCompleted turns an outstanding-conflicts
 * error from the server into a dedicated conflict dialog. DeliverChangesetsHandler reuses this
 * path but skips the query for what the versionables affect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.operationparms;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.util;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.core.client;

namespace com.ibm.team.scm.workitem.handlers
{
    public class DeliverVersionablesHandler : AbstractDeliverHandler
    {
        /// <summary>
        /// Delivery preferences; the parameterless constructor leaves this null, so subclasses
        /// using it must not reach code that reads Options.
        /// </summary>
        protected readonly DeliverScmPreferences Options;
        protected readonly string Sandbox = string.Empty;
        /// <summary>
        /// The versionable paths handed to the pre-deliver query; a null argument in the
        /// constructor leaves this empty.
        /// </summary>
        protected readonly List<String> Versionables = new List<String>();

        /// <summary>
        /// Passes a null control to the base, so nothing here depends on a pending changes view
        /// selection.
        /// </summary>
        public DeliverVersionablesHandler(string sandbox, IEnumerable<String> versionables, DeliverScmPreferences options)
            : base(null, PendingChangesCommands.Deliver)
        {
            Sandbox = sandbox;
            Versionables = new List<String>();
            Options = options;
            // The versionables are copied into a new list, so later changes to the caller's
            // sequence have no effect.
            if (versionables == null)
                return;

            foreach (String versionable in versionables)
            {
                Versionables.Add(versionable);
            }
        }

        protected DeliverVersionablesHandler()
            : base(null, PendingChangesCommands.Deliver)
        {
        }

        /// <summary>
        /// Never used to deliver: PerformExecute is overridden and calls DoDeliver directly.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return null;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea)
        {
            DoDeliver();
        }

        protected virtual void DoDeliver()
        {
            ProgressMonitorDialog progress = new ProgressMonitorDialog(null, ScmUILibraryCommonMessages.DELIVER_TITLE);

            // IsBlocking and CanCancel make the run wait behind a progress dialog that the user
            // can cancel.
            OperationRunner<object, DeliverData> runner = new OperationRunner<object, DeliverData>(progress);
            runner.IsBlocking = true;
            runner.CanCancel = true;
            // The lambdas capture this variable itself, so the list assigned in the work delegate
            // is what the completion delegate reads.
            List<ChangeSetArtifact> changeSetArtifactList = new List<ChangeSetArtifact>();

            runner.Run(delegate(object nullObj, IProgressMonitor monitor)
                                {
                                    DeliverData deliverData = null;
                                    try
                                    {
                                        // Splits 100 units of work: 80 go to the pre-deliver query
                                        // and 20 are marked once the artifacts are built.
                                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibraryCommonMessages.DELIVER_FILES, 100);

                                        // Asks which outgoing change sets must be delivered to
                                        // include the given versionables.
                                        deliverData = DeliverFilesUtility.PreDeliverChanges(Sandbox, Versionables.ToArray(), Options,
                                                                                                  new SubProgressMonitor(
                                                                                                      monitor, 80));
                                        changeSetArtifactList = CreateChangeSetArtifacts(deliverData.outgoingChangeSetInformation);
                                        monitor.Worked(20);
                                        return deliverData;
                                    }
                                    finally
                                    {
                                        // Done runs even when the query throws, so the progress
                                        // dialog always ends.
                                        monitor.Done();
                                    }
                                }, null, delegate(object nullObj1, DeliverData deliverData, bool isCancelled, Exception error)
                                              {
                                                  if (isCancelled)
                                                      return;

                                                  // A null result with no exception is reported the
                                                  // same way as an error.
                                                  if (error != null || deliverData == null)
                                                  {
                                                      ExceptionHandler.Handle(
                                                          ScmUILibraryCommonMessages.DELIVER_TITLE,
                                                          ScmUILibraryCommonMessages.ERROR_GETTING_CHANGESETINFO, error);
                                                      return;
                                                  }

                                                  // When the change sets carry more files than were
                                                  // selected and the preference asks for a warning,
                                                  // the user must confirm; No is the default and stops
                                                  // the delivery.
                                                  if (deliverData.AffectsMoreThanInput && Options.WarnForExtraFiles)
                                                  {
                                                      MessageBoxResult result = MessageDialog.YesNo(ScmUILibraryCommonMessages.DELIVER_TITLE,
                                                                                                    ScmUILibraryCommonMessages.Deliver_More_Than_Selected_Warning,
                                                                                                    MessageBoxResult.No);
                                                      if (result == MessageBoxResult.No)
                                                          return;
                                                  }

                                                  RunDeliverWithChangesets(
                                                      deliverData.outgoingChangeSetInformation, changeSetArtifactList);
                                              });
        }

        /// <summary>
        /// Shared by both handlers: runs the deliver only after the flow target check passes and
        /// PreRun agrees.
        /// </summary>
        protected void RunDeliverWithChangesets(OutgoingFileSyncInformation[] outgoingChangeSetInformation, List<ChangeSetArtifact> changeSetArtifactList)
        {
            if (!HasFlowTargetsForAllChangesets(outgoingChangeSetInformation))
            {
                HandleNoFlowTarget();
                return;
            }

            // Only change sets are delivered; the workspace, component and baseline lists are
            // empty.
            DeliverOperation deliverOperation = new DeliverOperation(new List<WorkspaceArtifact>(),
                                                              new List<ComponentArtifact>(), new List<BaselineArtifact>(), changeSetArtifactList);

            String deliverPendingChanges = null;
            // Continue maps to "continue" and Fail to "no"; any other option leaves
            // deliverPendingChanges null, so the operation's own pending-changes instruction is
            // kept.
            switch (Options.DeliverPendingChangesOption)
            {
                case DeliverScmPreferences.PendingChangesOption.Continue:
                    deliverPendingChanges = "continue";
                    break;
                case DeliverScmPreferences.PendingChangesOption.Fail:
                    deliverPendingChanges = "no";
                    break;
            }

            // The instruction is written only when the operation has a pending-changes dilemma
            // with an instruction object and a preference mapped to a value.
            if (deliverOperation.PendingChangesDilemma != null && deliverOperation.PendingChangesDilemma.Instruction != null && deliverPendingChanges != null)
            {
                deliverOperation.PendingChangesDilemma.Instruction.pendingChangesInstruction = deliverPendingChanges;
            }

            // PreRun can stop the delivery before anything runs.
            if(PreRun(deliverOperation))
                RunOperationWithProgressViewer(deliverOperation);
        }

        protected override void RunCompleted(AbstractOperation operation, bool result,
                                                                  bool cancelled, Exception error)
        {
            if (error is TeamRepositoryException)
            {
                TeamRepositoryException teamRepoException = error as TeamRepositoryException;
                // Only an outstanding-conflicts error from the server gets the conflict dialog;
                // every other error, and any success, go to the base handling below.
                if ("com.ibm.team.scm.common.OutstandingConflictsException".Equals(teamRepoException.RemoteExceptionType))
                {
                    // PostRun is called first because the return below skips base.RunCompleted.
                    PostRun(operation, true);
                    string stateString = string.Empty;
                    // Basic mode gets its own user action text; otherwise the text points to the
                    // pending changes view and, where the environment says help is needed, appends
                    // the navigation instruction.
                    if(ClientEnvironment.ModeOfOperation.Equals(ModeOfOperation.Basic))
                    {
                        stateString = FilesystemClientCommonMessages.CONFLICT_STATE_USE_UserAction_BASIC_MODE;
                    }
                    else
                    {
                        stateString = FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_UserAction;
                        if (FilesystemClientEnvironment.NeedHelpToNavigateToPendingChanges)
                        {
                            stateString = FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_UserAction + " " +
                                          FilesystemClientCommonMessages.NAVIGATE_PC_VIEW_INSTRUCTION;
                        }
                    }
                    
                    MessageDetails conflictMessage = new MessageDetails(FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW,
                                                                        FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_MessageId,
                                                                        stateString,
                                                                        FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_UserExplanation,
                                                                        teamRepoException);
                    MessageDialog.Error(null, FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_Title, conflictMessage);
                    return;
                }
            }
            base.RunCompleted(operation, result, cancelled, error);
        }

        /// <summary>
        /// Returns an empty string for an operation that is not a DeliverOperation and otherwise
        /// asks that operation to name the component.
        /// </summary>
        protected string GetFailingComponentName(PendingChangesOperation abstractOperation, string componentId)
        {
            DeliverOperation operation = null;
            if (abstractOperation is DeliverOperation)
                operation = abstractOperation as DeliverOperation;
            if (operation == null)
                return string.Empty;
            return operation.GetFailingComponentName(componentId);
        }

        /// <summary>
        /// Reported when a change set has no flow target or flows to its own workspace; no
        /// exception is attached to the message.
        /// </summary>
        protected void HandleNoFlowTarget()
        {
            string messageUserAction = ScmUILibraryCommonMessages.DELIVER_NOFLOWTARGET_USERACTION;
            if (FilesystemClientEnvironment.NeedHelpToNavigateToPendingChanges)
            {
                messageUserAction = ScmUILibraryCommonMessages.DELIVER_NOFLOWTARGET_USERACTION + " " +
                                    FilesystemClientCommonMessages.NAVIGATE_PC_VIEW_INSTRUCTION;
            }
            MessageDetails problemResolvingError = new MessageDetails(ScmUILibraryCommonMessages.DELIVER_NOFLOWTARGET_USERMSG,
                                                                      ScmUILibraryCommonMessages.DELIVER_NOFLOWTARGET_MessageId, messageUserAction,
                                                                      ScmUILibraryCommonMessages.DELIVER_NOFLOWTARGET_USEREXPLANATION, null);
            MessageDialog.Error(null, ScmUILibraryCommonMessages.DELIVER_TITLE,
                                problemResolvingError);
        }

        /// <summary>
        /// Entries lacking any of the workspace, component or change set DTOs are skipped, so the
        /// list can be shorter than the input; null input gives an empty list.
        /// </summary>
        protected List<ChangeSetArtifact> CreateChangeSetArtifacts(OutgoingFileSyncInformation[] outgoingFileSyncInfos)
        {
            List<ChangeSetArtifact> changeSetArtifactList = new List<ChangeSetArtifact>();
            if (outgoingFileSyncInfos == null)
                return changeSetArtifactList;
            foreach (OutgoingFileSyncInformation outgoingFileSyncInfo in outgoingFileSyncInfos)
            {
                if(outgoingFileSyncInfo.wkspSyncDTO != null && outgoingFileSyncInfo.compSyncDTO != null && outgoingFileSyncInfo.changeSetSyncDTO != null)
                {
                    // Each change set is wrapped in a component artifact inside a workspace
                    // artifact bound to this handler's sandbox, and marked as outgoing.
                    WorkspaceArtifact workspaceArtifact =
                        new WorkspaceArtifact(Sandbox, outgoingFileSyncInfo.wkspSyncDTO);
                    ComponentArtifact componentArtifact =
                        new ComponentArtifact(workspaceArtifact, outgoingFileSyncInfo.compSyncDTO);
                    ChangeSetArtifact changeSetArtifact =
                        new ChangeSetArtifact(componentArtifact, outgoingFileSyncInfo.changeSetSyncDTO,
                                              ArtifactStatus.Outgoing);
                    changeSetArtifactList.Add(changeSetArtifact);
                }
            }

            return changeSetArtifactList;
        }

        /// <summary>
        /// Returns false on the first change set whose target workspace is missing or the same as
        /// its source; an empty array passes. For example, source w1 with target w1 fails.
        /// </summary>
        protected bool HasFlowTargetsForAllChangesets(OutgoingFileSyncInformation[] outgoingFileSyncInfos)
        {
            foreach (OutgoingFileSyncInformation outgoingFileSyncInfo in outgoingFileSyncInfos)
            {
                if (string.IsNullOrEmpty(outgoingFileSyncInfo.targetWorkspaceId))
                    return false;
                // An empty source ID is not compared, so only a known source equal to the target
                // fails here.
                if (!string.IsNullOrEmpty(outgoingFileSyncInfo.sourceWorkspaceId) && outgoingFileSyncInfo.sourceWorkspaceId.Equals(outgoingFileSyncInfo.targetWorkspaceId))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Delivers change sets whose sync information is already known, so no pre-deliver query and no
    /// extra-files warning are needed.
    /// </summary>
    internal sealed class DeliverChangesetsHandler : DeliverVersionablesHandler
    {
        private readonly List<OutgoingFileSyncInformation> _outgoingFileSyncInformation = new List<OutgoingFileSyncInformation>();

        /// <summary>
        /// Passes null versionables to the base, which leaves Versionables empty; the sync
        /// information is copied into this handler's own list.
        /// </summary>
        public DeliverChangesetsHandler(string sandbox, IEnumerable<OutgoingFileSyncInformation> outgoingSyncInfoList, DeliverScmPreferences deliverOptions)
            : base(sandbox, null, deliverOptions)
        {
            if (outgoingSyncInfoList == null)
                return;
            foreach (OutgoingFileSyncInformation item in outgoingSyncInfoList)
            {
                _outgoingFileSyncInformation.Add(item);
            }
        }

        /// <summary>
        /// Uses the same blocking, cancellable runner as the base, but its background work only
        /// builds the change set artifacts.
        /// </summary>
        protected override void DoDeliver()
        {
            ProgressMonitorDialog progress = new ProgressMonitorDialog(null,
                                                                       com.ibm.team.scm.workitem.resources.ScmWorkItemLibraryResources.DELIVER_CHANGES_TITLE);

            OperationRunner<object, object> runner = new OperationRunner<object, object>(progress) { IsBlocking = true, CanCancel = true };
            List<ChangeSetArtifact> changeSetArtifactList = new List<ChangeSetArtifact>();

            runner.Run(delegate(object nullObj, IProgressMonitor monitor)
            {
                try
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, com.ibm.team.scm.workitem.resources.ScmWorkItemLibraryResources.DELIVERING_CHANGES, 100);
                    // Building the artifacts runs no server query here; the work delegate returns
                    // null, so the completion delegate checks only for cancellation and errors.
                    changeSetArtifactList = CreateChangeSetArtifacts(_outgoingFileSyncInformation.ToArray());
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, null, delegate(object inparm, object outparm, bool isCancelled, Exception error)
            {
                if (isCancelled)
                    return;

                if (error != null)
                {
                    ExceptionHandler.Handle(
                        com.ibm.team.scm.workitem.resources.ScmWorkItemLibraryResources.DELIVER_CHANGES_TITLE,
                        com.ibm.team.scm.workitem.resources.ScmWorkItemLibraryResources.DELIVER_CHANGES_ERROR, error);
                    return;
                }

                // The stored sync information is passed again so the flow target check sees every
                // entry, including any skipped while building artifacts.
                RunDeliverWithChangesets(
                    _outgoingFileSyncInformation.ToArray(), changeSetArtifactList);
            });
        }
    }
}
