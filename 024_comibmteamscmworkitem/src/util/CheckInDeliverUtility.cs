/*
 * Checks in files from a sandbox and then delivers them, chaining several progress-dialog
 * operation runners so that each completion delegate starts the next stage only when the previous
 * one was neither cancelled nor failed. CheckInAndDeliver first reads the share's resource
 * properties and goes on only for a shared resource whose repository is logged in.
 * CheckInAndDeliverWithProgress then checks in each file and turns the committed change set IDs
 * into outgoing change set information. PostCheckInHandler gathers a comment and work items, and
 * AddCommentWIAndDeliverWithProgress applies them before starting DeliverVersionablesHandler.
 * CheckInToNewChangesetAndDeliver instead checks into one new change set and uses a comment and
 * work items supplied by the caller.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Threading;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.repository.common;

using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.common.query;

using com.ibm.team.workitem.client;
using com.ibm.team.workitem.ui.explorer.attributes;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.operationparms;
using com.ibm.team.scm.workitem.handlers;
using com.ibm.team.scm.workitem.resources;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.ui;

using com.ibm.team.process.ui.authentication;
using FilesystemClients = com.ibm.team.filesystem.client.FilesystemClient;
using com.ibm.team.foundation.core;


namespace com.ibm.team.scm.workitem.util
{
    /// <summary>
    /// Static helpers only; no state is kept between calls, so each stage passes the sandbox, files
    /// and option objects to the next by closure or argument.
    /// </summary>
    public class CheckInDeliverUtility
    {

        /// <summary>
        /// Entry point for the check-in-then-deliver path: the share is checked before anything is
        /// committed, so a non-shared resource or a repository that is not logged in ends the chain
        /// without checking anything in.
        /// </summary>
        public static void CheckInAndDeliver(string sandbox, 
            String sharedir, 
            String[] files, 
            ChangeSetCheckinParms checkinOptions, 
            DeliverScmPreferences deliverScmOptions,
            DeliverWorkItemPreferences deliverWorkItemOptions)
        {
            ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.CheckInDeliver);
            
            // Create a runner and run
            OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO> runner =
                new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>(progressDialog);
            // DoGetResourceProperties does the work with the sandbox and share directory as its
            // argument; all follow-up logic lives in the completion delegate, which receives
            // either the properties or the error.
            runner.Run(new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>.RunWithProgress(FilesystemUtil.DoGetResourceProperties),
                new FilesystemUtil.GetResourcePropertiesArgs(sandbox, sharedir),
                new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>.RunCompleted(delegate(FilesystemUtil.GetResourcePropertiesArgs args, ResourcePropertiesDTO properties, bool isCancelled, System.Exception error)
                {
                    // A cancelled property lookup ends the chain with no message.
                    if (isCancelled) return;
                    if (error != null)
                    {
                        // Out of sync, handle it gracefully
                        if (error is WorkspaceOutofSyncException)
                        {
                            // An out-of-sync workspace gets its own warning instead of the generic
                            // error dialog, and nothing is checked in.
                            FilesystemUtil.WarnOutOfSyncWorkspaces(error as WorkspaceOutofSyncException);
                            return;
                        }
                        // Any other failure is reported under the check-in/deliver title and ends
                        // the chain.
                        ExceptionHandler.Handle(ScmWorkItemLibraryResources.CheckInDeliver, ScmWorkItemLibraryResources.CheckInDeliverError, error);
                        return;
                    }

                    // this is a valid shared workspace
                    if (properties.Shared)
                    {
                        // The repository URL is found from the share's repository ID, then the
                        // connection is validated with no parent window.
                        String repoUrl = FilesystemClients.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
                        ITeamRepository repo = RepositoryConnectionUtils.ValidateRepositoryConnection(null, repoUrl);
                        // If the user is not logged in to that repository, the method ends quietly
                        // here.
                        if (RepositoryConnectionUtils.IsRepoLoggedIn(repo))
                        {
                            CheckInAndDeliverWithProgress(sandbox, sharedir, files, checkinOptions, deliverScmOptions, deliverWorkItemOptions);
                        }
                    }
                    return;
                })
                );
        }

        /// <summary>
        /// Second stage: checks in each file in turn, then resolves every committed change set into
        /// outgoing sync information that the completion delegate hands to PostCheckInHandler.
        /// </summary>
        internal static void CheckInAndDeliverWithProgress(string sandbox, 
            String sharedir, 
            String[] files, 
            ChangeSetCheckinParms checkinOptions, 
            DeliverScmPreferences deliverScmOptions, 
            DeliverWorkItemPreferences deliverWorkItemOptions)
        {
            RTCTrace.Msg(TraceLevel.Info, "CheckInAndDeliverWithProgress : Enter");
            ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.CheckInDeliver);

            // Create a runner and run
            OperationRunner<Object, OutgoingFileSyncInformation[]> getChangesetInfoForChangesetsRunner =
                new OperationRunner<Object, OutgoingFileSyncInformation[]>(progressDialog);
            getChangesetInfoForChangesetsRunner.Run(new OperationRunner<Object, OutgoingFileSyncInformation[]>.RunWithProgress(
                delegate(Object obj, IProgressMonitor monitor)
                {
                    try
                    {
                        // Begin work on this monitor
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.CheckinInProgress, 50);

                        var fs = FilesystemClients.DefaultInstance;
                        var changeSetIds = new List<String>();

                        foreach (String file in files)
                        {
                            // Each file is checked in separately; only results that were not
                            // cancelled and have a non-null committed list add IDs, so one file's
                            // change sets sit beside another's in changeSetIds.
                            var result = fs.CheckInChanges(sandbox, file, new SubProgressMonitor(monitor, 1));
                            if (!result.Cancelled && result.ChangeSetsCommitted != null)
                                changeSetIds.AddRange(result.ChangeSetsCommitted);
                            monitor.Worked(10);

                            // Cancellation is polled only after a file's check-in, so files
                            // already checked in remain committed when the operation stops.
                            ProgressMonitorUtil.CheckCancel(monitor);
                        }

                        // All collected IDs are resolved in one call; if no file committed
                        // anything, an empty ID array is passed.
                        var info = FilesystemUtil.GetOutgoingChangeSetInfoFromChangeSetIds(
                            new SubProgressMonitor(monitor, 50), changeSetIds.ToArray());

                        return info;
                    }
                    finally
                    {
                        // Done runs in finally so the progress dialog is completed even when a
                        // check-in throws.
                        monitor.Done();
                    }
                }),
                null,
                new OperationRunner<Object, OutgoingFileSyncInformation[]>.RunCompleted(
                delegate(Object obj, OutgoingFileSyncInformation[] outgoingChangeSetInfo, bool isCancelled, System.Exception e)
                {
                    // After a cancel or an error nothing is delivered, though change sets already
                    // committed stay in the workspace.
                    if (isCancelled) return;
                    if (e != null)
                    {
                        ExceptionHandler.Handle(ScmWorkItemLibraryResources.CheckInDeliver, ScmWorkItemLibraryResources.CheckInDeliverError, e);
                        return;
                    }

                    // Handle the contents outside of the runprogress because it contains UI
                    PostCheckInHandler(sandbox, files, outgoingChangeSetInfo, checkinOptions, deliverScmOptions, deliverWorkItemOptions);
                    // PostCheckInHandler is called here, outside the progress delegate, because it
                    // may open dialogs.
                    return;
                }));
        }

        /// <summary>
        /// Overload used by CheckInToNewChangesetAndDeliver: the comment and work items come from
        /// the caller, so nothing is prompted for, and a null or empty list of outgoing information
        /// ends the chain with a trace message.
        /// </summary>
        private static void PostCheckInHandler(string sandbox, 
            String[] files, 
            OutgoingFileSyncInformation[] outgoingChangeSetInfo, 
            String newComment,
            WorkItemSummary[] workItemSummary, 
            ChangeSetCheckinParms checkInOptions, 
            DeliverScmPreferences deliverScmOptions, 
            DeliverWorkItemPreferences deliverWorkItemOptions)
        {
            if (outgoingChangeSetInfo == null)
            {
                RTCTrace.Msg(TraceLevel.Info,"CheckInAndDeliverWithProgress : Outgoing changeset information is null");
                return;
            }
            if (outgoingChangeSetInfo.Length == 0)
            {
                RTCTrace.Msg(TraceLevel.Info, "CheckInAndDeliverWithProgress : Outgoing changeset information is empty");
                return;
            }
            // The caller's comment is applied only when it is non-null, and the work items only
            // when the array is non-null.
            AddCommentWIAndDeliverWithProgress(sandbox, files, newComment, workItemSummary, outgoingChangeSetInfo, deliverScmOptions);
        }


        /// <summary>
        /// Overload used after CheckInAndDeliverWithProgress: it may prompt for a new change set
        /// comment and for work items before handing off to AddCommentWIAndDeliverWithProgress.
        /// </summary>
        private static void PostCheckInHandler(string sandbox, String[] files, 
            OutgoingFileSyncInformation[] outgoingChangeSetInfo, 
            ChangeSetCheckinParms checkinOptions, 
            DeliverScmPreferences deliverScmOptions, 
            DeliverWorkItemPreferences deliverWorkItemOptions)
        {
            if (outgoingChangeSetInfo == null)
            {
                RTCTrace.Msg(TraceLevel.Info, "CheckInAndDeliverWithProgress : Outgoing changeset information is null");
                return;
            }
            if (outgoingChangeSetInfo.Length == 0)
            {
                RTCTrace.Msg(TraceLevel.Info, "CheckInAndDeliverWithProgress : Outgoing changeset information is empty");
                return;
            }
            string oldChangeSetComment = string.Empty;
            // The first entry's existing comment seeds the prompt; if that entry is null the
            // prompt starts from an empty string.
            if (outgoingChangeSetInfo[0] != null) oldChangeSetComment = outgoingChangeSetInfo[0].changeSetComment;
            // Staying null means the comment is left unchanged, because
            // AddCommentWIAndDeliverWithProgress skips SetChangesetComment for a null comment.
            string changeSetComment = null;
            if(checkinOptions.AskForCheckinComment)
            {
                FilesystemUtil.GetChangeSetComment(oldChangeSetComment, out changeSetComment);
            }

            WorkItemSummary[] wiSummaryList = null;
            // Work items are asked for only when ShouldAskForNewWorkItems says so; otherwise
            // wiSummaryList stays null and no association is made.
            if (ScmWorkItemUtil.ShouldAskForNewWorkItems(outgoingChangeSetInfo))
            {
                bool isCancelled;
                wiSummaryList = ScmWorkItemUtil.GetNewWorkItemsForAssociation(outgoingChangeSetInfo, deliverWorkItemOptions, out isCancelled);
                // Cancelling the work item choice aborts before any comment is written or anything
                // is delivered.
                if (isCancelled) return;
            }

            AddCommentWIAndDeliverWithProgress(sandbox, files, changeSetComment, wiSummaryList, outgoingChangeSetInfo, deliverScmOptions);
        }

        /// <summary>
        /// Final stage: writes the comment and associates the work items in one progress operation,
        /// each taking 50 of the 100 units when present, then starts delivery from the completion
        /// delegate.
        /// </summary>
        public static void AddCommentWIAndDeliverWithProgress(string sandbox,
                                                       String[] files,
                                                      String changeSetComment,
                                                      WorkItemSummary[] wiSummaryList,
                                                      OutgoingFileSyncInformation[] outgoingChangeSetInfos,
                                                      DeliverScmPreferences deliverOptions)
        {
            ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.CheckInDeliver);
            OperationRunner<Object, Object> addCommentAndWIRunner = new OperationRunner<Object, Object>(progressDialog);
            addCommentAndWIRunner.Run(new OperationRunner<Object, Object>.RunWithProgress(
                delegate(Object obj, IProgressMonitor monitor)
                {
                    try
                    {
                        // Begin work on this monitor
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.DeliverInProgress, 100);
                        if (changeSetComment != null)
                        {
                            monitor.Subtask = ScmWorkItemLibraryResources.EditingChangeSetCommentProgress;
                            FilesystemUtil.SetChangesetComment(outgoingChangeSetInfos, changeSetComment, new SubProgressMonitor(monitor, 50));
                        }
                        if (wiSummaryList != null)
                        {
                            monitor.Subtask = ScmWorkItemLibraryResources.AssociatingWorkItemsInProgress;
                            AssociateRemoveWorkItemUtility.AssociateWorkItems(new SubProgressMonitor(monitor, 50), outgoingChangeSetInfos, wiSummaryList);
                        }
                    }
                    finally
                    {
                        monitor.Done();
                    }
                    // The runner's result is not used by the completion delegate, so null is
                    // returned.
                    return null;
                }), null, new OperationRunner<Object, Object>.RunCompleted(
                delegate(Object obj, Object obj1, bool isCancelled, System.Exception e)
                {
                    // A cancel or an error here stops before delivery and before the work items go
                    // into history.
                    if (isCancelled) return;
                    if (e != null)
                    {
                        ExceptionHandler.Handle(ScmWorkItemLibraryResources.CheckInDeliver, ScmWorkItemLibraryResources.CheckInDeliverError, e);
                        return;
                    }

                    // Add this workitem to the history, we're optimistic that the deliver will succeed and leave you at a baseline.
                    ScmWorkItemUtil.AddWorkItemsToHistory(wiSummaryList);
                    // Delivery starts only after the comment and associations have been written,
                    // so the delivered change sets already carry them.
                    DeliverVersionablesHandler handler = new DeliverVersionablesHandler(sandbox, files, deliverOptions);
                    handler.ExecuteCommandExplicitly(null);
                }));
        }

        /// <summary>
        /// Blocking, non-cancellable variant: the files go into one new change set, and the
        /// caller's comment and work items are applied afterwards through the eight-parameter
        /// PostCheckInHandler.
        /// </summary>
        public static void CheckInToNewChangesetAndDeliver(string sandbox, string sharedir, string[] files, string newComment, WorkItemSummary[] workItems, ChangeSetCheckinParms checkinOptions, DeliverScmPreferences deliverScmOptions, DeliverWorkItemPreferences deliverWorkItemOptions)
        {

            ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.PushNewChanges);
            OperationRunner<Object, OutgoingFileSyncInformation[]> checkinIntoNewChangesetRunner = new OperationRunner<object, OutgoingFileSyncInformation[]>(progressDialog)
            {
                IsBlocking = true,
                CanCancel = false
            };

            checkinIntoNewChangesetRunner.Run(new OperationRunner<Object, OutgoingFileSyncInformation[]>.RunWithProgress(delegate(Object inparm, IProgressMonitor monitor)
                {
                    
                    try
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.CreatingNewChangeset, 100);
                        // The new change set is created with an empty comment; newComment is
                        // written later by SetChangesetComment if it is non-null.
                        CheckInResultDTO result = FilesystemUtil.CheckInChangesToNewChangeset(sandbox, files, string.Empty, new SubProgressMonitor(monitor, 70));
                        // Only a result with exactly one committed change set continues; zero or
                        // two or more give null, which ends the chain quietly in the completion
                        // delegate.
                        if (!result.Cancelled && result.ChangeSetsCommitted != null && result.ChangeSetsCommitted.Length == 1)
                        {
                            // 70 units went to the check-in and 20 go to this lookup, so 10 of the
                            // 100 are never reported before Done.
                            return FilesystemUtil.GetOutgoingChangeSetInfoFromChangeSetIds(new SubProgressMonitor(monitor, 20), result.ChangeSetsCommitted);
                        }
                        return null;
                    }
                    finally
                    {
                        monitor.Done();
                    }
                }
                    
                ), new object(), new OperationRunner<Object, OutgoingFileSyncInformation[]>.RunCompleted(delegate(Object inparm, OutgoingFileSyncInformation[] outgoingSyncInfo, bool isCancelled, System.Exception e)
            {
                if (isCancelled) return;
                if (e != null)
                {
                    // Failures here are reported under the push-new-changes title through
                    // HandleException, and no comment, work item or delivery step runs.
                    ExceptionHandler.HandleException(ScmWorkItemLibraryResources.PushNewChanges, ScmWorkItemLibraryResources.PushNewChangesError, e);
                    return; // check in wasn't seccessful, so abort all other operations
                }

                // A null result (cancelled or not exactly one change set) stops without a message.
                if (outgoingSyncInfo == null)
                {
                    return;
                }
                PostCheckInHandler(sandbox, files, outgoingSyncInfo, newComment, workItems, checkinOptions, deliverScmOptions, deliverWorkItemOptions);
                return;
            }));
        }

    }
}
