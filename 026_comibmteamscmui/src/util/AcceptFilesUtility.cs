/*
 * Accepts incoming changes into a sandbox through a chain of operations, each run with a progress
 * dialog. Accept and AcceptWithDilemmas first call DoLoginBeforeAccept. It reads the share's
 * resource properties, validates the repository connection, and invokes the supplied continuation
 * only when the repository is logged in. The continuation runs PreAcceptChanges, which gathers
 * incoming change-set and baseline data into an AcceptData, and passes the result to a completion
 * callback that performs the accept. The dilemma variant can first ask the user whether to go on
 * when more files would change than were selected. AcceptParameters carries the inputs through
 * every stage.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.operationparms;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;
using System.Windows.Threading;
using com.ibm.team.process.ui.authentication;

namespace com.ibm.team.scm.ui.util
{
    public class AcceptFilesUtility
    {
        public static void Accept(string sandbox, string sharedir, string[] versionables, AcceptScmPreferences acceptScmPrefs)
        {
            // The lambda captures every input itself, because DoLoginBeforeAccept later calls it
            // through DynamicInvoke with no arguments.
            DoLoginBeforeAccept(sandbox, sharedir, new ThreadStart(() => AcceptWithProgress(sandbox, sharedir, versionables, acceptScmPrefs)));
        }
        
        public static void AcceptWithDilemmas(AcceptParameters parms)
        {
            // Uses parameters the caller built, so includeChangesets, includeBaselines, the
            // dilemma handlers and the preferences all come from the caller.
            DoLoginBeforeAccept(parms.sandbox, parms.shareDir, new ThreadStart(() => AcceptWithDilemmasProgress(parms)));
        }
        
        internal static void AcceptWithProgress(string sandbox, string sharedir, string[] versionables, AcceptScmPreferences acceptScmPrefs)
        {
            ProgressMonitorDialog monitor = new ProgressMonitorDialog(null, SCMUILibraryResources.ACCEPT_TITLE);
            // Change-set data is always requested on this path; baselines are never requested,
            // because includeBaselines keeps its default of false.
            AcceptParameters parms = new AcceptParameters { sandbox = sandbox, shareDir = sharedir, versionables = versionables, includeChangesets = true,acceptScmPrefs=acceptScmPrefs };
            OperationRunner<AcceptParameters, AcceptData> runner = new OperationRunner<AcceptParameters, AcceptData>(monitor);
            // PreAcceptChanges produces the AcceptData, and Accept is given the parameters, that
            // data, a cancel flag and any error.
            runner.Run(PreAcceptChanges, parms, Accept);
        }
        
        internal static void AcceptWithDilemmasProgress(AcceptParameters parms)
        {
            ProgressMonitorDialog monitor = new ProgressMonitorDialog(null, SCMUILibraryResources.ACCEPT_TITLE);
            OperationRunner<AcceptParameters, AcceptData> runner = new OperationRunner<AcceptParameters, AcceptData>(monitor);
            runner.Run(PreAcceptChanges, parms, AcceptWithDilemmas);
        }
        
        /// <summary>
        /// Returns null when no versionables were given; both completion callbacks then return
        /// without doing anything.
        /// </summary>
        private static AcceptData PreAcceptChanges(AcceptParameters parms, IProgressMonitor monitor)
        {
            if (parms.versionables != null && parms.versionables.Length > 0)
            {
                try
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ACCEPT_FILES, 100);
                    // Each sub-step reports progress through its own SubProgressMonitor of 30
                    // units.
                    string[] versionableIds = FilesystemUtil.GetVersionableIds(new SubProgressMonitor(monitor, 30), parms.versionables, parms.sandbox);
                    // Empty arrays start out in place of the optional query results, so a skipped
                    // query leaves an empty array rather than null.
                    IncomingFileSyncInformation[] fileSyncData = new IncomingFileSyncInformation[0];
                    IncomingBaselineInformation[] baselineSyncData = new IncomingBaselineInformation[0];
                    if (parms.includeChangesets)
                    {
                        SyncCache.Instance.GetChangesetDataForIncomingFiles(parms.versionables, versionableIds, out fileSyncData, new SubProgressMonitor(monitor, 30));
                    }
                    if (parms.includeBaselines)
                    {
                        baselineSyncData = FilesystemUtil.GetIncomingBaslinesForShares(parms.sandbox, parms.versionables, new SubProgressMonitor(monitor, 30));
                    }
                    AcceptData data = new AcceptData();
                    data.baselineSyncData = baselineSyncData;
                    data.fileSyncData = fileSyncData; 
                    data.AffectsMoreThanInput = false;
                    // True when the incoming change sets touch more versionables than were
                    // selected; AcceptWithDilemmas uses it to decide whether to warn.
                    data.AffectsMoreThanInput = DoIncomingChangeSetsHaveMoreVersionableIds(new SubProgressMonitor(monitor, 30),data.fileSyncData, versionableIds);
                    return data;
                }
                finally
                {
                    // Runs even if a query throws, so the monitor is closed on every exit from the
                    // try block.
                    monitor.Worked(5);
                    monitor.Done();
                }
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// The PostLogin delegate runs only when there is no error, the share is shared, and its
        /// repository reports that it is logged in; otherwise the chain stops here.
        /// </summary>
        public static void DoLoginBeforeAccept(string sandbox, string sharedir, System.Delegate PostLogin)
        {
            ProgressMonitorDialog monitor = new ProgressMonitorDialog(null, SCMUILibraryResources.ACCEPT_TITLE);
            OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO> runner = new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>(monitor);
            runner.Run(FilesystemUtil.DoGetResourceProperties, new FilesystemUtil.GetResourcePropertiesArgs(sandbox, sharedir), delegate(FilesystemUtil.GetResourcePropertiesArgs args, ResourcePropertiesDTO properties, bool isCancelled, Exception error)
            {
                if (isCancelled)
                {
                    return;
                }

                if (error != null)
                {
                    // An out-of-sync workspace gets its own warning, while other errors go to the
                    // generic handler; in both cases the accept does not proceed.
                    if (error is WorkspaceOutofSyncException)
                    {
                        FilesystemUtil.WarnOutOfSyncWorkspaces(error as WorkspaceOutofSyncException);
                    }
                    else
                    {
                        ExceptionHandler.Handle(SCMUILibraryResources.ACCEPT_TITLE, SCMUILibraryResources.ACCEPT_FAILED, error);
                    }
                    return;
                }
                else
                    if (properties.Shared)
                    {
                        // Turns the share's repository id into a URL and gets a connection for it
                        // before the logged-in check.
                        string url = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
                        ITeamRepository repo = RepositoryConnectionUtils.ValidateRepositoryConnection(null, url);
                        if (RepositoryConnectionUtils.IsRepoLoggedIn(repo))
                        {
                            // DynamicInvoke is called with no arguments, so the delegate must take
                            // none. It runs inside this completion callback.
                            PostLogin.DynamicInvoke();
                        }
                    }
                }
           );
        }
        
        /// <summary>
        /// Flattens the versionable ids of every incoming change set and the input ids into lists,
        /// then lets FilesystemUtil.IsProperSubSetOf decide. A null for either array returns false
        /// without calling it.
        /// </summary>
        public static bool DoIncomingChangeSetsHaveMoreVersionableIds(IProgressMonitor monitor, IncomingFileSyncInformation[] incomingChangeSetDataArray, string[] versionableIdsArray)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ACCEPT_FILES, 100);
            try
            {
                if (versionableIdsArray == null || incomingChangeSetDataArray == null)
                {
                    return false;
                }
                List<string> incomingChangeSetVersionableIds = new List<string>();
                foreach (IncomingFileSyncInformation incomingChangesetData in incomingChangeSetDataArray)
                {
                    // Ids from different change sets are appended as they come, so the same id can
                    // appear more than once in this list.
                    incomingChangeSetVersionableIds.AddRange(incomingChangesetData.versionableIds);
                }
                monitor.Worked(30);
                List<string> inputVersionableIds = new List<string>();
                foreach (string versionableId in versionableIdsArray)
                {
                    inputVersionableIds.Add(versionableId);
                }
                monitor.Worked(30);
                if (FilesystemUtil.IsProperSubSetOf(inputVersionableIds, incomingChangeSetVersionableIds))
                {
                    return true;
                }
                return false;
            }
            finally
            {
                // Runs on every return, including the early return for null input.
                monitor.Done();
            }
        }

        /// <summary>
        /// Plain completion callback: no extra-files warning and no dilemma handlers are passed on.
        /// </summary>
        private static void Accept(AcceptParameters parms, AcceptData data, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                return;
            }

            if (error != null)
            {
                // An error here comes from the PreAcceptChanges step and is reported with the
                // resource-properties error message.
                ExceptionHandler.Handle(SCMUILibraryResources.ACCEPT_TITLE, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                return;
            }

            if (data == null)
            {
                return;
            }

            FilesystemUtil.AcceptFiles(parms.sandbox, parms.versionables, data.fileSyncData, data.baselineSyncData);
        }

        private static void AcceptWithDilemmas(AcceptParameters parms, AcceptData data, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(SCMUILibraryResources.ACCEPT_TITLE, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                return;
            }
            if (data == null)
            {
                return;
            }
            // The warning is shown only when extra files are affected and the preference asks for
            // it. acceptScmPrefs must be non-null at this point, since its default in
            // AcceptParameters is null.
            if (data.AffectsMoreThanInput && parms.acceptScmPrefs.WarnForExtraFiles)
            {
                // No is the default answer, and choosing No abandons the accept with nothing
                // changed.
                MessageBoxResult response = MessageDialog.YesNo(SCMUILibraryResources.ACCEPT_TITLE, SCMUILibraryResources.Accept_More_Than_Selected_Warning, MessageBoxResult.No);
                if (response == MessageBoxResult.No)
                {
                    return;
                }
            }
            FilesystemUtil.AcceptWithDilemmas(parms.sandbox, parms.versionables, data.fileSyncData, data.baselineSyncData,
                parms.workspaceUpdateDilemma, parms.pendingChangesDilemma, parms.outOfSyncInstructionsDilemma, parms.sandboxUpdateDilemma);
        }
    }

    /// <summary>
    /// Carries the PreAcceptChanges result to the completion callbacks. AffectsMoreThanInput is
    /// read only by AcceptWithDilemmas.
    /// </summary>
    class AcceptData
    {
        public IncomingBaselineInformation[] baselineSyncData;
        public IncomingFileSyncInformation[] fileSyncData;
        public bool AffectsMoreThanInput;
    }
    
    /// <summary>
    /// Mutable set of inputs passed through every stage. The dilemma handlers and the preferences
    /// default to null unless the caller sets them.
    /// </summary>
    public class AcceptParameters
    {
        public string sandbox;
        public string shareDir;
        public string[] versionables;
        public bool includeBaselines;
        public bool includeChangesets;
        public ParmsWorkspaceUpdateDilemmaHandler workspaceUpdateDilemma = null;
        public ParmsPendingChangesDilemmaHandler pendingChangesDilemma = null;
        public ParmsOutOfSyncInstructions outOfSyncInstructionsDilemma = null;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemma = null;
        public AcceptScmPreferences acceptScmPrefs = null;

    }
}
