/*
 * Asks the server whether a repository workspace can be loaded, running the work through a
 * blocking OperationRunner whose completion callback sets canContinueLoad, which Validate returns.
 * An out-of-sync reload instead fetches the out-of-sync shares and rewrites loadProblems and
 * FoldersToLoad in the shared LoadWizardData without setting canContinueLoad, so Validate then
 * returns the prior value, false on a new instance. Other loads may first close file areas, create
 * the load directory and validate either from a load rule or from the folder list. RunCompleted
 * sorts the findings into blocking problems and case-only collisions, shows them and may prune
 * FoldersToLoad.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.client;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    public class LoadValidator
    {

        /// <summary>
        /// Owner for the dialogs and, when it is one of the two load pages, the host of the
        /// progress display.
        /// </summary>
        protected readonly DependencyObject parent;
        /// <summary>
        /// Shared wizard state, read for the repository, workspace and load options and written
        /// back with loadProblems and FoldersToLoad.
        /// </summary>
        protected readonly LoadWizardData data;
        
        /// <summary>
        /// Specifies whether the repository workspace can continue being loaded
        /// based on the validation output from the server.
        /// </summary>
        private bool canContinueLoad;

        public LoadValidator(DependencyObject parent, LoadWizardData data)
        {
            this.parent = parent;
            this.data = data;
        }

        /// <summary>
        /// Returns only after the operation and its completion callback have run, since both
        /// runners are set to block.
        /// </summary>
        public bool Validate()
        {
            return StartOperationRunner();
        }

        private bool StartOperationRunner()
        {
            // Specify how to display the progress.
            IProgressViewer progressViewer;
            // Either load page shows progress in its own status message area, and any other parent
            // gets a modal progress dialog.
            if (parent is LoadRepositoryWorkspacePageFn1)
            {
                var parentPage = (LoadRepositoryWorkspacePageFn1)parent;
                progressViewer = new EmbeddedProgressViewer(parentPage._StatusMessage, false, parentPage);
            }
            else if (parent is LoadRepositoryWorkspacePageFn2)
            {
                var parentPage = (LoadRepositoryWorkspacePageFn2)parent;
                progressViewer = new EmbeddedProgressViewer(parentPage._StatusMessage, false, parentPage);
            }
            else
            {
                progressViewer = new ProgressMonitorDialog(parent, SCMUILibraryResources.LoadValidator_progress_dialog_title);
            }
            // Out-of-sync reloads use a separate operation with its own result type and completion
            // handler.
            if (data.LoadOperation == LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC)
            {
                var operationRunnerOOS = new OperationRunner<Object, VerifyInSyncResultDTO>(progressViewer);
                operationRunnerOOS.IsBlocking = true;
                operationRunnerOOS.Run(ReSyncOperation, null, ReSyncCompleted);
            }
            else
            {
                // Start the operation.
            var operationRunner = new OperationRunner<Object, LoadEvaluationDTO>(progressViewer);
            operationRunner.IsBlocking = true; // UI is blocked until operation completes
            operationRunner.Run(RunOperation, null, RunCompleted);
            }
            // Holds whatever a completion handler last set; on the out-of-sync path, and when
            // RunCompleted catches an exception, it is left unchanged.
            return canContinueLoad;
        }

        protected VerifyInSyncResultDTO ReSyncOperation(Object arg, IProgressMonitor monitor)
        {

            // Passes a fresh list copied from the initial component ids, or null when that array
            // is null.
            return FilesystemClient.DefaultInstance.GetOutOfSyncItems(data.Repository.ConnectionInfo.RepositoryURI, data.WorkspaceItemId, data.InitialComponentItemIds == null ? null : new List<string>(data.InitialComponentItemIds), data.bSingleStep, monitor);
        }

        /// <summary>
        /// Reports errors and leaves data unchanged; a cancelled or null result also changes
        /// nothing.
        /// </summary>
        protected void ReSyncCompleted(Object arg, VerifyInSyncResultDTO result, bool isCancelled, Exception error)
        {
            if (error != null)
            {
                ExceptionHandler.Handle(data.DialogTitle, error.Message, error);
                return;
            }
            if (isCancelled || result == null)
            {
                return;
            }
            // With no out-of-sync shares, FoldersToLoad and loadProblems keep their previous
            // contents.
            if (result.OutOfSyncShares != null && result.OutOfSyncShares.Length > 0)
            {
                if (data.loadProblems == null)
                {
                    data.loadProblems = new List<LoadProblem>();
                }
                else
                {
                    data.loadProblems.Clear();
                }
                var foundFolders = new List<FilesystemClient.FoldersInComponent>();
                // Each path segment of each share becomes both a load problem and a folder to
                // load, tagged with the share's component and root ids; a share whose path has the
                // segments src and ui adds two of each.
                foreach (ShareDTO share in result.OutOfSyncShares)
                {
                    foreach (string folder in share.Path.Segments)
                    {
                        data.loadProblems.Add(new LoadProblem(folder));
                        foundFolders.Add(new FilesystemClient.FoldersInComponent(share.ComponentItemId, share.RootVersionableItemId, folder));
                    }
                }
                // Replaces any earlier FoldersToLoad entirely with the folders found here.
                data.FoldersToLoad = foundFolders.ToArray();
            }
        }

        protected void CloseFileAreaAndRelated(IProgressMonitor monitor)
        {
            SandboxUtil.CloseFileAreas(monitor, SCMUILibraryResources.Operation_disconnecting_sandbox);
        }

        /// <summary>
        /// A remote load rule is addressed by its component and file item ids; otherwise the local
        /// rule file is sent.
        /// </summary>
        protected LoadEvaluationDTO HandleLoadRule(IProgressMonitor monitor)
        {
            LoadEvaluationDTO loadResult;
            if (data.UseRemoteLoadRule)
            {
                loadResult = FilesystemClient.DefaultInstance.ValidateLoadFromLoadRule(
                    data.LoadPath,    // path to the local sandbox
                    data.Repository,            // repository
                    data.WorkspaceItemId,       // workspace item id
                    data.LoadRuleComponentId,  // load rule component itemId
                    data.LoadRuleFileItemId, // load rule file itemId
                    monitor);
            }
            else
            {
                loadResult = FilesystemClient.DefaultInstance.ValidateLoadFromLoadRule(
                    data.LoadPath,    // path to the local sandbox
                    data.Repository,            // repository
                    data.WorkspaceItemId,       // workspace item id
                    data.LocalLoadRuleFile,     // local load rule file name
                    monitor);
            }
            return loadResult;
        }

        // This function is called in a separate thread to perform the
        // (potentially time-consuming) validate load operation, without
        // blocking the UI thread.
        protected virtual LoadEvaluationDTO RunOperation(Object arg, IProgressMonitor monitor)
        {
            try
            {
                // Work totals 150 units: closing file areas takes 50, then either the load rule
                // check takes 30 or the folder validation takes 50.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.VALIDATING_LOAD, 150);
                if (data.closeFileAreasAndSolution)
                {
                    CloseFileAreaAndRelated(new SubProgressMonitor(monitor, 50));
                }

                // Make sure the target directory exists
                Directory.CreateDirectory(data.LoadPath);

                // Perform the actual command
                if (data.LoadOperation == LoadWizardData.LoadRepoOption.LOAD_USING_LOADRULE)
                {
                    // Load-rule loads return here and never use FoldersToLoad.
                    return HandleLoadRule(new SubProgressMonitor(monitor, 30));
                }

                return FilesystemClient.DefaultInstance.ValidateLoadWorkspace(
                    data.LoadPath,    // path to the local sandbox
                    data.Repository,            // repository
                    data.WorkspaceItemId,       // workspace item id
                    data.FoldersToLoad,
                    new SubProgressMonitor(monitor, 50));
            }
            catch (Exception e)
            {
                // Any failure, including one from creating the directory, is wrapped in a
                // CoreException with an error status and the original exception as its inner
                // exception.
                throw new CoreException(
                    new Status(Severity.ERROR, SCMUILibraryResources.Error_validating_workdspace_load),
                    e);
            }
        }

        // This function block is run in the UI thread to process the result
        // of the validate load operation.
        protected void RunCompleted(Object arg, LoadEvaluationDTO result, bool isCancelled, Exception error)
        {
            // Check special cases first.
            if (isCancelled)
            {
                // Cancelling counts as a failed validation.
                canContinueLoad = false;
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(data.DialogTitle, error.Message, error);
                canContinueLoad = false;
                return;
            }

            try
            {
                // Blocking problems stop the load outright, while case conflicts can be accepted
                // by the user.
                var overlapProblems = new List<LoadProblem>();
                var caseConflictProblems = new List<LoadProblem>();

                // Build up the list of problems.
                if (result.OverlappingLoadRequests != null && result.OverlappingLoadRequests.Length > 0)
                {
                    // All overlapping requests collapse into one generic message, whatever their
                    // number.
                    overlapProblems.Add(new LoadProblem(SCMUILibraryResources.LoadValidator_error_overlapping_loads));
                }

                if (result.InvalidLoadRequests != null && result.InvalidLoadRequests.Length > 0)
                {
                    foreach (InvalidLoadRequestDTO invalidLoadRequest in result.InvalidLoadRequests)
                    {
                        // Only the first reason of each invalid request is shown, and requests
                        // with no reason are skipped.
                        if (invalidLoadRequest.Reason.Length > 0)
                        {
                            overlapProblems.Add(new LoadProblem(invalidLoadRequest.Reason[0]));
                        }
                    }
                }

                if (result.Collisions != null && result.Collisions.Length > 0)
                {
                    foreach (CollisionDTO collisionInfo in result.Collisions)
                    {
                        // Collisions across more than one load location block the load; those with
                        // one location, or none, are treated as case conflicts.
                        if (collisionInfo.LoadLocations.Length > 1)
                        {
                            // These conditions wouldn't normally resolveable by Case Insignificance but
                            // should block a normal workspace load.
                            overlapProblems.Add(new LoadProblem(collisionInfo.Detail));
                        }
                        else
                        {
                            // Case Insignificance conflicts area automatically
                            // resolvable if operating under that setting.
                            caseConflictProblems.Add(new LoadProblem(collisionInfo.Detail));
                        }
                    }
                }

                //there are books can't resolved problem, it should block a normal workspace load
                if (overlapProblems.Count > 0)
                {
                    // Blocking problems take priority: they are shown with the flag false,
                    // validation fails and case conflicts are not displayed.
                    var dialog = new LoadRepositoryConflictPage(parent, overlapProblems, false);
                    WPFUtil.ShowModalDialog(dialog);
                    canContinueLoad = false;
                    return;
                }
                //display conflicts , then user continue load will work case insensitive resolver
                if (caseConflictProblems.Count > 0)
                {
                    // Case conflicts are shown with the flag true, and the dialog's Result becomes
                    // canContinueLoad.
                    var conflictDialog = new LoadRepositoryConflictPage(parent, caseConflictProblems, true);
                    WPFUtil.ShowModalDialog(conflictDialog);

                    //work case insensitive resolver
                    canContinueLoad = conflictDialog.Result;

                    //remove all not loadable folders recursively
                    if (!canContinueLoad)
                    {
                        // When the user declines, every folder belonging to a component with a
                        // single-location collision is removed from FoldersToLoad, and
                        // canContinueLoad stays false.
                        List<int> notLoadableIndexes = new List<int>();
                        List<String> componentsWithCollision = GetAllComponentsWithCollision(result.Collisions);
                        List<FilesystemClient.FoldersInComponent> FoldersToLoad;
                        if (data.FoldersToLoad != null)
                        {
                            // Works on a list copy so entries can be removed before an array is
                            // written back.
                            FoldersToLoad = data.FoldersToLoad.ToList();
                        }
                        else
                        {
                            //if FoldersToLoad == null, it means there is no any exceptition about isolate the load, it akin to we have to load all components in the workspace
                            FoldersToLoad = GetComponentFoldersForWorkspace();
                        }
                        // An empty list, as returned when fetching the workspace components yields
                        // nothing, leaves FoldersToLoad unchanged.
                        if (FoldersToLoad != null && FoldersToLoad.Count > 0)
                        {
                            foreach (String compItemId in componentsWithCollision)
                            {
                                for (int i = 0; i < FoldersToLoad.Count; ++i)
                                {
                                    FilesystemClient.FoldersInComponent folder = FoldersToLoad[i];
                                    if (compItemId.Equals(folder.ComponentItemId))
                                    {
                                        // Each index is added at most once, because
                                        // componentsWithCollision holds distinct ids and each
                                        // folder has one component id.
                                        notLoadableIndexes.Add(i);
                                    }
                                }
                            }

                            //reserve sort and remove item from the end of the list
                            notLoadableIndexes.Sort(delegate(int i, int j) { return j.CompareTo(i); });

                            // Removing from the highest index down keeps the remaining indexes
                            // valid: with indexes 3 and 1, removing 3 first leaves index 1
                            // untouched, whereas removing 1 first would shift the old 3 to 2.
                            for (int i = 0; i < notLoadableIndexes.Count; ++i)
                            {
                                FoldersToLoad.RemoveAt(notLoadableIndexes[i]);
                            }
                            
                            data.FoldersToLoad = FoldersToLoad.ToArray();
                        }
                    }

                    // Returns with canContinueLoad already set from the dialog, skipping the
                    // success assignment below.
                    return;
                }
                
                // Reached only when neither kind of problem was found.
                canContinueLoad = true;
            }
            catch (Exception e)
            {
                // Processing errors are only traced, which leaves canContinueLoad at its previous
                // value.
                RTCTrace.Msg(TraceLevel.Warning, "LoadWizardData::RunCompleted " + e);
            }
        }

        /// <summary>
        /// Collects distinct component ids from single-location collisions, the same cases
        /// RunCompleted counts as case conflicts; collisions with no location are passed over.
        /// </summary>
        private List<String> GetAllComponentsWithCollision(CollisionDTO[] collisionDtos)
        {
            List<String> components = new List<String>();
            foreach (CollisionDTO collisionInfo in collisionDtos)
            {
                //collisionInfo.LoadLocations.Length>1 means collision occur in multiple components
                if (collisionInfo.LoadLocations.Length == 1)
                {
                    String componentItemId = collisionInfo.LoadLocations[0].ComponentItemId;
                    if (!components.Contains(componentItemId))
                    {
                        components.Add(componentItemId);
                    }
                }
            }
            return components;
        }

        //get all component folder in the workspace
        private List<FilesystemClient.FoldersInComponent> GetComponentFoldersForWorkspace()
        {
            // Runs a second blocking operation with its own progress dialog to list the
            // workspace's components, building one FoldersInComponent per component from its id,
            // its root folder id and its name.
            ScmClient scmService = ScmClient.DefaultInstance;
            List<FilesystemClient.FoldersInComponent> componentsInWorkspace = null;
            IProgressViewer dialog = new ProgressMonitorDialog(parent, SCMUILibraryResources.LoadValidator_progress_dialog_title);
            var operationRunner = new OperationRunner<LoadWizardData, List<FilesystemClient.FoldersInComponent>>(dialog);
            operationRunner.IsBlocking = true;
            operationRunner.Run(
                // Can't use a lambda to define this method pair, cause the compiler to warn
                // about method group conversion being ambiguous.
                delegate(LoadWizardData input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.LoadValidator_progress_dialog_title, 10);
                    Component[] comps = scmService.GetComponentsByWorkspace(input.Repository, input.WorkspaceItemId,
                       new SubProgressMonitor(monitor, 8));
                    List<FilesystemClient.FoldersInComponent> retVal = new List<FilesystemClient.FoldersInComponent>(comps.Length);
                    foreach (Component comp in comps)
                    {
                        retVal.Add(new FilesystemClient.FoldersInComponent(comp.ItemId, comp.RootFolder.ItemId, comp.Name));
                    }
                    return retVal;
                },
                data,
                delegate(LoadWizardData input, List<FilesystemClient.FoldersInComponent> result, bool cancelled, Exception error)
                {
                    // Stores the result even after cancellation or an error, when it may be null.
                    componentsInWorkspace = result;
                });
            // A null result becomes an empty list so that callers can test Count.
            if (componentsInWorkspace == null)
            {
                componentsInWorkspace = new List<FilesystemClient.FoldersInComponent>(0);
            }
            return componentsInWorkspace;
        }
    }
}
