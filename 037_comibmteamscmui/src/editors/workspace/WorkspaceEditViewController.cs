/*
 * Drives the editor for a single workspace or stream. It loads the workspace, its components and
 * their owners, its flow targets and its owner from the repository into one shared
 * WorkspaceEditorData, and it saves the user's edits back from that same object. SetEditorData
 * must supply that object and LayoutEditor must create the tab before any fetch or save runs,
 * because those paths dereference both without checking. Both the fetch and the save reload in a
 * fixed order: details and component owners first, then the workspace object, then flow targets,
 * then the owner. DoPostSave then uses the saved state and the saveSucceeded flag to report errors
 * or to raise change events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.resources;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.scm.ui.editors.workspace
{
    /// <summary>
    /// Controller for the workspace editor
    /// </summary>
    public class WorkspaceEditViewController : RtcEditViewController
    {
        /// <summary>
        /// The shared model read and written by every fetch, save and display method. It is null
        /// until SetEditorData receives a WorkspaceEditorData, and most methods dereference it
        /// without a null check.
        /// </summary>
        private WorkspaceEditorData data;
        /// <summary>
        /// Created in LayoutEditor. The fetch and save paths disable and re-enable it around server
        /// work, so layout must happen before either of them runs.
        /// </summary>
        private WorkspaceEditOverviewTab tabControl;
        /// <summary>
        /// The name box in the info panel. LayoutEditor subscribes WorkspaceNameChanged to its
        /// CaptionChangedEvent, and Cleanup unsubscribes it.
        /// </summary>
        private TabbedEditorDefaultCaption captionControl;
        /// <summary>
        /// RunSaveOperation clears this at the start and sets it right after the server save
        /// returns. DoPostSave uses it to tell a failure during the save itself from a failure
        /// during the reload that follows.
        /// </summary>
        private bool saveSucceeded = false;

        /// <summary>
        /// Raised when components are added in the editor
        /// </summary>
        public event EventHandler<ComponentOperationEventArgs> ComponentAddedInEditor;

        /// <summary>
        /// The ID of the workspace that we are editing
        /// </summary>
        private string workspaceId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The parent object</param>
        /// <param name="uniqueFileName">Unique ID for the editor input object</param>
        /// <param name="uniqueDocumentId">Unique ID for the IDE's representation of the editor input object</param>
        public WorkspaceEditViewController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId)
            : base(parent, uniqueFileName, uniqueDocumentId, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The parent object</param>
        /// <param name="uniqueFileName">Unique ID for the editor input object</param>
        /// <param name="uniqueDocumentId">Unique ID for the IDE's representation of the editor input object</param>
        /// <param name="newArtifact">True if we are creating a new workspace, false if we are editing an existing one</param>
        public WorkspaceEditViewController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            : base(parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
        }

        /// <summary>
        /// Override if there is any work that should be done BEFORE loading the editor.  A common use of this is binding
        /// model objects to the UI through databindings before the UI is initialized
        /// </summary>
        protected override void InitializeBeforeLoad()
        {
        }

        /// <summary>
        /// Checks that the view controller contains all of the data it needs to save itself
        /// </summary>
        /// <returns>Returns true if the data required for saving is present</returns>
        public override bool CheckMandatoryFields()
        {
            // A stream cannot be saved while its owner text equals OWNER_NONE, compared without
            // regard to letter case. Workspaces always pass this check, and so does a controller
            // whose data is still null.
            if (data != null && data.IsStream &&
                data.Owner.Equals(ScmUILibrary_VSResources.OWNER_NONE, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refresh the list of flow targets
        /// </summary>
        /// <param name="monitor">Progress indicator</param>
        internal void RefreshFlowTargets(IProgressMonitor monitor)
        {
            // Reserves 100 units and reports 10 at once. The same monitor, not a sub-monitor, goes
            // on to GetWorkspaceFlowTargets, which begins its own work on it.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                // When there is no repository or it is not logged in, the method returns without
                // touching the flow targets. The finally block still calls Done.
                if (data.Repository == null || data.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return;
                }
                // Works only from the FlowEntries already held in data.WorkspaceDetails. It does
                // not fetch details again, so the list reflects the last load or save.
                GetWorkspaceFlowTargets(monitor);
            }
            finally
            {
                // Runs on every exit: a normal return, the early not-logged-in return, or an
                // exception.
                monitor.Done();
            }
        }

        /// <summary>
        /// Clean up callbacks here
        /// </summary>
        protected override void Cleanup()
        {
            if (captionControl != null)
            {
                // Removing a newly created delegate works because delegate equality compares the
                // target and the method. This matches the subscription made in LayoutEditor.
                captionControl.CaptionChangedEvent -= new EventHandler<EventArgs>(WorkspaceNameChanged);
            }
            if (tabControl != null)
            {
                // Cleans up the tab's own resources before the base class tears down the editor.
                tabControl.Cleanup();
            }
            base.Cleanup();
        }

        /// <summary>
        /// Refresh the list of components
        /// </summary>
        /// <param name="monitor">Progress indicator</param>
        internal void RefreshWorkspaceComponents(IProgressMonitor monitor)
        {
            // Uses the same 100-unit budget as RefreshFlowTargets and hands the whole monitor on
            // to GetWorkspaceAndComponentDetails.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                if (data.Repository == null || data.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return;
                }
                // Replaces data.WorkspaceDetails and rebuilds the component owner map. The flow
                // targets, the workspace object and the owner are left as they are.
                this.GetWorkspaceAndComponentDetails(monitor);
                if (data.WorkspaceDetails == null)
                {
                    // Logs the workspace id and repository URI before the not-found exception
                    // reaches the caller.
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId, data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(ScmUILibrary_VSResources.NOT_FOUND_STREAM_WORKSPACE);
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Fetch edit data
        /// </summary>
        /// <param name="arg">Argument to pass to the operation during initialization</param>
        /// <param name="monitor">Progress indicator</param>
        /// <returns></returns>
        protected override object FetchEditDataOperation(object arg, IProgressMonitor monitor)
        {
            // Only existing artifacts are locked while loading. The tab is enabled again only when
            // the fetch finishes successfully, so after an exception or the not-logged-in return
            // it stays disabled.
            if (!NewFlag)
            {
                tabControl.DisableEditorTab();
            }
            // Clears pending edits on every fetch, including for new artifacts, so a reload
            // discards any unsaved component and flow changes.
            data.ClearChanges();

            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering FetchEditDataOperation");

            // create a new workspace...
            if (NewFlag)
            {
                // A new artifact has nothing on the server yet. The method returns before
                // BeginWork, so this monitor is neither begun nor finished here.
                return null;
            }
            string message = ScmUILibrary_VSResources.LOAD_WORKSPACE_MESSAGE;
            // Streams and workspaces share this path. IsStream only decides which progress message
            // is shown.
            if (data.IsStream)
            {
                message = ScmUILibrary_VSResources.LOAD_STREAM_MESSAGE;
            }

            // The budget adds up to 100: 10 at the start, 20 for details, 30 for the workspace, 20
            // for flow targets, 10 for the owner and 10 in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, message, 100);
            try
            {
                monitor.Worked(10);
                if (data.Repository == null || data.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return null;
                }
                // Must come first, because GetWorkspaceFlowTargets reads
                // WorkspaceDetails.FlowEntries and GetWorkspaceOwner reads
                // WorkspaceDetails.ReadScope.
                this.GetWorkspaceAndComponentDetails(new SubProgressMonitor(monitor, 20));
                if (data.WorkspaceDetails == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId, data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(ScmUILibrary_VSResources.NOT_FOUND_STREAM_WORKSPACE);
                }
                // data.Workspace is needed by GetWorkspaceOwner, which reads its Owner, and by
                // GetCaption and SyncCaptionName, which read its Name. A null result is treated as
                // not found.
                WorkspaceDTO workspaceDTO = ScmClient.DefaultInstance.GetWorkspace(data.Repository, data.WorkspaceId, new SubProgressMonitor(monitor, 30));
                if (workspaceDTO != null)
                {
                    data.Workspace = workspaceDTO.Workspace;
                }
                else
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId, data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(ScmUILibrary_VSResources.NOT_FOUND_STREAM_WORKSPACE);
                }
                // Has to run after WorkspaceDetails is set. If there are no flow entries it never
                // uses this sub-monitor.
                GetWorkspaceFlowTargets(new SubProgressMonitor(monitor, 20));
                // Runs last because it needs both data.Workspace and data.WorkspaceDetails.
                GetWorkspaceOwner(new SubProgressMonitor(monitor, 10));

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting FetchEditDataOperation");

                //Re-enables the overview tab to allow changes.
                tabControl.EnableEditorTab();

                // The loaded state is kept in data, not in the return value, which is always null.
                return null;
            }
            finally
            {
                // The last 10 units are reported even when an exception is leaving the try block.
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Fetch workspace and component details
        /// </summary>
        /// <param name="monitor"> Progress indicator</param>
        private void GetWorkspaceAndComponentDetails(IProgressMonitor monitor)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetWorkspaceAndComponentDetails");
            string message = ScmUILibrary_VSResources.LOAD_WORKSPACE_MESSAGE;
            if (data.IsStream)
            {
                message = ScmUILibrary_VSResources.LOAD_STREAM_MESSAGE;
            }

            // Budget: 10 at the start, 50 for the details call, 30 for the component owners and 10
            // in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, message, 100);
            try
            {
                monitor.Worked(10);
                FilesystemClient filesystemClient = FilesystemClient.DefaultInstance;
                // The result replaces whatever details data held before. A null result is logged
                // and turned into a not-found TeamRepositoryException.
                data.WorkspaceDetails = filesystemClient.GetWorkspaceDetails(data.Repository, data.WorkspaceId, true, true, new SubProgressMonitor(monitor, 50));
                if (data.WorkspaceDetails == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId, data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(ScmUILibrary_VSResources.NOT_FOUND_STREAM_WORKSPACE);
                }
                // Reads data.WorkspaceDetails.Components, so it must follow the details fetch just
                // above.
                this.SetComponentDetails(new SubProgressMonitor(monitor, 30));

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetWorkspaceAndComponentDetails");
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Initialize the dictionary of component owners
        /// </summary>
        /// <param name="monitor">Progress indicator</param>
        private void SetComponentDetails(IProgressMonitor monitor)
        {
            // Budget: 10 at the start, 20 each for the two owner queries and 10 in the finally
            // block. The other 40 units are never reported.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.GETTING_COMPONENT_OWNERS, 100);
            try
            {
                monitor.Worked(10);
                // Owners are gathered into two lists without duplicates, so that each distinct
                // owner is queried once in a batch instead of once per component.
                List<ProcessAreaWorkingCopy> processListForQuery = new List<ProcessAreaWorkingCopy>();
                List<string> userIdList = new List<string>();
                // A null or empty component array leaves both lists empty. Both batch queries
                // below still run, and the owner map ends up cleared.
                WorkspaceComponentDTO[] components = data.WorkspaceDetails.Components;

                if (components != null && components.Length > 0)
                {
                    // First loop through and just collect the owner ID's that we need to get more details on
                    foreach (WorkspaceComponentDTO component in components)
                    {
                        // Process-area owners go into one list, with team areas tagged TEAM_AREA
                        // and all other process areas tagged PROJECT_AREA. Contributor owners go
                        // into the other list. Owners of any other type are skipped and never get
                        // a map entry.
                        if (component.Owner is IProcessAreaHandle)
                        {
                            bool isPresent = false;
                            // A linear scan that removes duplicates by ItemId. For example, three
                            // components owned by the same project area produce a single query
                            // entry.
                            foreach (ProcessAreaWorkingCopy pawc in processListForQuery)
                            {
                                if (pawc.ItemId.Equals(component.Owner.ItemId))
                                {
                                    isPresent = true;
                                }
                            }
                            if (!isPresent)
                            {
                                string procType = ProcessAreaWorkingCopy.PROJECT_AREA;
                                if (component.Owner is ITeamAreaHandle)
                                {
                                    procType = ProcessAreaWorkingCopy.TEAM_AREA;
                                }
                                ProcessAreaWorkingCopy procInfo = new ProcessAreaWorkingCopy(component.Owner.ItemId, data.Repository, procType);
                                processListForQuery.Add(procInfo);
                            }
                        }
                        else if (component.Owner is IContributorHandle)
                        {
                            bool isPresent = false;
                            foreach (string userId in userIdList)
                            {
                                // Ordinal string comparison of contributor item ids. A contributor
                                // who owns several components is added only once.
                                if (userId.Equals(component.Owner.ItemId))
                                {
                                    isPresent = true;
                                }
                            }
                            if (!isPresent)
                            {
                                userIdList.Add(component.Owner.ItemId);
                            }
                        }
                    }
                }

                // The process-area query and the contributor query each take 20 units, and each
                // returns working copies keyed by OwnerId.
                List<ComponentOwnerWorkingCopy> processList = ScmClient.DefaultInstance.GetProcessAreaDetailsForComponentOwners(
                    data.Repository, processListForQuery, new SubProgressMonitor(monitor, 20));
                List<ComponentOwnerWorkingCopy> contributorList = ScmClient.DefaultInstance.GetUserDetailsForComponentOwners(
                    data.Repository, userIdList, new SubProgressMonitor(monitor, 20));

                // The map is rebuilt from scratch, so owners of components that were removed since
                // the last load do not remain in it.
                data.ComponentOwners.Clear();
                foreach (ComponentOwnerWorkingCopy process in processList)
                {
                    data.ComponentOwners.Add(process.OwnerId, process);
                }
                foreach (ComponentOwnerWorkingCopy contributor in contributorList)
                {
                    data.ComponentOwners.Add(contributor.OwnerId, contributor);
                }
                // Runs only after the owner map has been refilled, so component details are
                // completed from the freshly fetched owners.
                data.FillInComponentDetails();
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Get the list of flow targets
        /// </summary>
        /// <param name="monitor"> Progress indicator</param>
        private void GetWorkspaceFlowTargets(IProgressMonitor monitor)
        {
            //Fetching Flow Targets
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetWorkspaceFlowTargets");
            // Rebuilt on every call. Earlier working copies are dropped even when the new details
            // have no flow entries.
            data.ExistingFlowTargets.Clear();

            WorkspaceFlowEntryDTO[] flowTargets = data.WorkspaceDetails.FlowEntries;
            // With no flow entries the method ends here. It never begins the monitor and never
            // calls UpdateFlowTargetDetails.
            if (flowTargets != null && flowTargets.Length > 0)
            {
                FlowTargetWorkingCopy flowWC;
                ITeamRepository currRepo;
                List<QueryWorkspace> workspaceQueries = new List<QueryWorkspace>();
                foreach (WorkspaceFlowEntryDTO flowTarget in flowTargets)
                {
                    // Builds one working copy per entry, keyed by repository URL and workspace
                    // item id. FlowTargetOfItemId ties it back to the workspace being edited.
                    flowWC = new FlowTargetWorkingCopy(flowTarget.RepositoryURL, flowTarget.WorkspaceItemId);
                    flowWC.CurrentFlow = flowTarget.CurrentFlow;
                    flowWC.DefaultFlow = flowTarget.DefaultFlow;
                    flowWC.FlowTargetOfItemId = data.WorkspaceId;
                    if (flowTarget.ScopedComponentItemIds != null && flowTarget.ScopedComponentItemIds.Length > 0)
                    {
                        flowWC.ScopedComponentItemIds.AddRange(flowTarget.ScopedComponentItemIds);
                    }

                    // A flow target can live in another repository. Only targets whose repository
                    // is known and logged in are added to the batch query.
                    currRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(flowTarget.RepositoryURL);
                    if (currRepo != null && currRepo.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        QueryWorkspace qw = new QueryWorkspace(flowWC.RepositoryUri, flowWC.ItemId, false, false);
                        workspaceQueries.Add(qw);
                    }
                    else
                    {
                        // Targets in repositories that are not logged in get a placeholder name
                        // built from the resource text and their item id. The matching loop below
                        // also adds them to fetchWSList, because they were never queried.
                        flowWC.Name = "<" + ScmUILibrary_VSResources.MISSING_FLOW_TARGET + " #" + flowTarget.WorkspaceItemId + ">";
                    }

                    data.ExistingFlowTargets.Add(flowWC);
                }

                // Budget: 10 at the start and 30 for the batch query. The rest is left for Done.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_FLOWTARGETS_MESSAGE, 100);
                try
                {
                    monitor.Worked(10);
                    List<WorkspaceDetailsDTO> workspaceDetails = new List<WorkspaceDetailsDTO>();
                    List<string> fetchWSList = new List<string>();
                    // Results are matched to queries by position. For queries [A, B] and results
                    // [detailsA, null], B goes into fetchWSList.
                    List<WorkspaceDetailsDTO> detailsList = FilesystemClient.DefaultInstance.GetWorkspaceDetails(workspaceQueries, new SubProgressMonitor(monitor, 30));
                    if (detailsList != null && detailsList.Count > 0)
                    {
                        for (int i = 0; i < detailsList.Count; i++)
                        {
                            if (detailsList[i] == null)
                            {
                                fetchWSList.Add(workspaceQueries[i].WorkspaceItemId);
                            }
                            else
                            {
                                workspaceDetails.Add(detailsList[i]);
                            }
                        }
                    }

                    // Every working copy without a matching result by ItemId is added to
                    // fetchWSList. An id can therefore appear twice, once from a null result and
                    // once here, which is harmless because renaming it is repeated with the same
                    // value.
                    foreach (var wc in data.ExistingFlowTargets)
                    {
                        bool fetchedSuccess = false;
                        foreach (var wd in workspaceDetails)
                        {
                            if (wd.ItemId.Equals(wc.ItemId))
                            {
                                // Copies the real name and the stream flag from the fetched
                                // details into the working copy.
                                wc.Name = wd.Name;
                                wc.IsStream = wd.Stream;
                                fetchedSuccess = true;
                                break;
                            }
                        }
                        if (!fetchedSuccess)
                        {
                            fetchWSList.Add(wc.ItemId);
                        }
                    }
                    // Renames every working copy with that id. A target listed more than once in
                    // FlowEntries therefore gets the placeholder on each of its entries.
                    foreach (string itemId in fetchWSList)
                    {
                        foreach (var wc in data.ExistingFlowTargets)
                        {
                            if (itemId.Equals(wc.ItemId))
                            {
                                wc.Name = "<" + ScmUILibrary_VSResources.MISSING_FLOW_TARGET + " #" + itemId + ">";
                                wc.IsStream = true; //We are setting the isStream flag to true, so the MissingFlowTarget will switch view. 
                            }
                        }
                    }
                    // Runs only after every target has either its real name or a placeholder.
                    data.UpdateFlowTargetDetails();
                }
                finally
                {
                    // Traces the exit and finishes the monitor on both the success path and the
                    // exception path.
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetWorkspaceFlowTargets");
                    monitor.Done();
                }
            }
        }

        /// <summary>
        /// Resolves the owner of data.Workspace, which must already be loaded, into working copies
        /// and records it as OldOwner so DoPostSave can report owner changes. Project and team
        /// owners also refill the stream visibility choices, while contributor owners only set
        /// OwningContributor. It never begins the monitor, and it only hands out sub-monitors of 10
        /// units in total. When a lookup returns null, the owner fields keep their previous values.
        /// </summary>
        private void GetWorkspaceOwner(IProgressMonitor monitor)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetWorkspaceOwner");

            IAuditableHandle ownerId = data.Workspace.Owner;
            string ownerString = ownerId.ItemId;
            IProcessClient processClient = ProcessClient.DefaultInstance;
            // The checks use the concrete handle classes. An owner that is none of
            // ProjectAreaHandle, TeamAreaHandle or ContributorHandle leaves data untouched.
            if (ownerId is ProjectAreaHandle || ownerId is TeamAreaHandle)
            {
                // The combo list is cleared only for process-area owners. Contributor-owned
                // workspaces keep whatever list they had.
                data.StreamVisibilityListSource.Clear();
                // Starts from the server's read scope. A project-area owner overrides it below,
                // and a team-area owner keeps it to choose the selected entry.
                data.StreamVisibility = data.WorkspaceDetails.ReadScope.ReadScope;
                if (ownerId is ProjectAreaHandle)
                {
                    ProjectAreaWorkingCopy projectArea = processClient.GetProjectAreaByUUID(data.Repository, ownerString, new SubProgressMonitor(monitor, 10));
                    if (projectArea != null)
                    {
                        data.OwningProjectArea = projectArea;
                        data.OldOwner = projectArea;

                        // A project-owned stream always shows project scope, with its project area
                        // as the only entry, at index 0.
                        data.StreamVisibility = VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE;
                        data.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(projectArea));
                        data.SelectedStreamVisibilityIndex = 0;
                    }
                }
                else if (ownerId is TeamAreaHandle)
                {
                    // Two 5-unit lookups: the team area, then its parent project area. The owner
                    // is set only if both are found.
                    TeamAreaDTO teamArea = processClient.GetTeamAreaByUUID(data.Repository, ownerString, new SubProgressMonitor(monitor, 5));
                    if (teamArea != null)
                    {
                        ProjectAreaWorkingCopy projectArea = processClient.GetProjectAreaForTeamArea(data.Repository, ownerString, new SubProgressMonitor(monitor, 5));
                        if (projectArea != null)
                        {
                            // The team working copy is built from the parent project, the team's
                            // id and its name. OldOwner points at this same object.
                            data.OwningTeamArea = new TeamAreaWorkingCopy(projectArea, teamArea.ItemId, teamArea.Name);
                            data.OldOwner = data.OwningTeamArea;

                            data.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(projectArea));
                            data.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(data.OwningTeamArea));
                            // Entry 0 is the project and entry 1 is the team. For example, a read
                            // scope equal to PROCESS_AREA_OWNED_PROJECT_SCOPE selects 0, and any
                            // other value, including null, selects 1.
                            if (data.StreamVisibility != null && data.StreamVisibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE))
                            {
                                data.SelectedStreamVisibilityIndex = 0;
                            }
                            else
                            {
                                data.SelectedStreamVisibilityIndex = 1;
                            }
                        }
                    }
                }
            }
            else if (ownerId is ContributorHandle)
            {
                // Contributor owners are looked up through the admin client with the whole 10-unit
                // slice.
                ContributorWorkingCopy contributorWc = AdminClient.DefaultInstance.GetContributorByUUID(data.Repository, ownerString, new SubProgressMonitor(monitor, 10));

                if (contributorWc != null)
                {
                    data.OwningContributor = contributorWc;
                    data.OldOwner = contributorWc;
                }
            }

            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetWorkspaceOwner");
        }

        /// <summary>
        /// Setup the data model for the overview tab
        /// </summary>
        private void SetOverviewTabData()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetOverviewTabData");

            // get caption
            base.SetCaption(this.GetCaption());

            // set data
            tabControl.InitializeData(data);

            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetOverviewTabData");
        }

        /// <summary>
        /// Set the edit data
        /// </summary>
        /// <param name="editorData">Editor input</param>
        public override void SetEditorData(object editorData)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering SetEditorData");

            // The `as` cast means input of any other type leaves data null, and the layout, fetch
            // and save paths would then fail when they dereference it.
            data = editorData as WorkspaceEditorData;
            if (data != null)
            {
                // Also fills the workspaceId field behind EditedArtifactId. For a new artifact it
                // is replaced after the first save.
                this.EditedArtifactId = data.WorkspaceId;
            }

            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetOverviewTabData");
        }

        /// <summary>
        /// Lay out the workspace editor
        /// </summary>
        protected override void LayoutEditor()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Laying out the stream editor");
            // The tab must exist before a fetch or save runs, because both call DisableEditorTab
            // and EnableEditorTab on it.
            tabControl = new WorkspaceEditOverviewTab(this);

            // A null name is replaced with an empty string before it is handed to the info panel.
            if (data.WorkspaceName == null)
            {
                data.WorkspaceName = string.Empty;
            }
            captionControl = this.AddDefaultInfoPanel(ScmUILibrary_VSResources.NAME, data.WorkspaceName);
            // Keeps data.WorkspaceName in step with every edit to the name box. Cleanup removes
            // this subscription.
            captionControl.CaptionChangedEvent += new EventHandler<EventArgs>(WorkspaceNameChanged);

            AddTab(ScmUILibrary_VSResources.OVERVIEW_TAB_CAPTION, tabControl);

            // Only streams get the visibility controls and the stream-specific labels for
            // components and flow targets.
            if (data.IsStream)
            {
                tabControl.ShowStreamVisibilityControls();
                tabControl.SetComponentAndFlowTargetLabels(data.IsStream);
            }
            // Controls stay disabled until loaded data enables them.
            tabControl.DisableControlsAtStartup();

            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Done laying out the stream editor");
        }

        /// <summary>
        /// Event handler for name change
        /// </summary>
        private void WorkspaceNameChanged(Object sender, EventArgs e)
        {
            // This is the name RunSaveOperation sends to the server and formats into its progress
            // and error messages.
            data.WorkspaceName = captionControl.ItemName;
        }

        /// <summary>
        /// Update the name in the caption
        /// </summary>
        public void SyncCaptionName()
        {
            // The dirty flag is captured first so that a caption update, which may mark the editor
            // dirty, does not leave a clean editor dirty. An editor that was already dirty stays
            // dirty. data.Workspace must be loaded.
            bool dirty = editor.Dirty;
            captionControl.ItemName = data.Workspace.Name;
            if (!dirty)
            {
                editor.Dirty = false;
            }
        }

        /// <summary>
        /// Display the container data
        /// </summary>
        protected override void DisplayInitialEditData()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering DisplayInitialEditData");
            // Existing artifacts show the loaded name in the info panel, while a new one keeps
            // what LayoutEditor put there.
            if (!NewFlag)
            {
                editor.UpdateDefaultInfoPanel(data.WorkspaceName);
            }
            SetOverviewTabData();
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering DisplayInitialEditData");
        }

        /// <summary>
        /// Return the caption of this editor
        /// </summary>
        /// <returns>The caption for the workspace/stream being edited</returns>
        public override string GetCaption()
        {
            // Chooses in order: the loaded workspace name, then the new-stream caption for any new
            // artifact, then the loading text. For example, a new artifact shows the new-stream
            // caption until its first save sets data.Workspace.
            if (this.data.Workspace != null)
            {
                return this.data.Workspace.Name;
            }
            if (NewFlag)
            {
                return ScmUILibrary_VSResources.NEW_STREAM_WINDOW_CAPTION;
            }
            return CommonMessages.LOADING_MESSAGE;
        }

        /// <summary>
        /// Run the server-side save operation
        /// </summary>
        /// <param name="arg">Argument to pass to the operation during initialization</param>
        /// <param name="monitor">Progress indicator</param>
        protected override object RunSaveOperation(object arg, IProgressMonitor monitor)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering RunSaveOperation");
            // Budget adds up to 100: 10 at the start, 20 for the save, 20 for owners, 20 for the
            // workspace, 10 for flow targets, 10 for the owner and 10 in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(CommonMessages.Saving_Message, this.data.WorkspaceName), 100);
            try
            {
                saveSucceeded = false;
                monitor.Worked(10);
                // The tab stays disabled until DoPostSave enables it again, on success or on a
                // non-permission failure.
                tabControl.DisableEditorTab();

                object ownerToSave;
                // The saved owner is chosen in this order: team area, then project area, then
                // contributor. If both a team and a project area are set, the team area wins.
                if (data.OwningTeamArea != null)
                {
                    ownerToSave = data.OwningTeamArea;
                }
                else if (data.OwningProjectArea != null)
                {
                    ownerToSave = data.OwningProjectArea;
                }
                else
                {
                    ownerToSave = data.OwningContributor;
                }

                string visibility = data.WorkspaceVisibility;
                // Streams send the stream visibility and workspaces send the workspace visibility.
                // The project area scope is sent either way.
                if (data.IsStream)
                {
                    visibility = data.StreamVisibility;
                }

                // A null item id is passed when no workspace is loaded, as for a new artifact. The
                // returned details replace WorkspaceDetails, so the reload below starts from the
                // server's state after the save.
                data.WorkspaceDetails = FilesystemClient.DefaultInstance.SaveChangesToWorkspace(
                    data.Repository, this.data.Workspace == null ? null : this.data.Workspace.ItemId, data.WorkspaceName, data.Description, data.IsStream, ownerToSave,
                    visibility, data.ProjectAreaScope,
                    data.ExistingComponents, data.ComponentChanges,
                    data.ExistingFlowTargets, data.FlowTargetChanges, new SubProgressMonitor(monitor, 20));

                // Set before the reload. An exception during the steps below still leaves it true,
                // which DoPostSave relies on.
                saveSucceeded = true;
                this.SetComponentDetails(new SubProgressMonitor(monitor, 20));
                // Uses the id from the save result, so a new artifact gets its server id here.
                // That id is then copied into WorkspaceId and EditedArtifactId.
                WorkspaceDTO result = ScmClient.DefaultInstance.GetWorkspace(data.Repository, data.WorkspaceDetails.ItemId, new SubProgressMonitor(monitor, 20));
                if (result != null)
                {
                    this.data.Workspace = result.Workspace;
                    this.data.WorkspaceId = this.data.Workspace.ItemId;
                    this.EditedArtifactId = this.data.WorkspaceId;
                }
                else
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId, data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(ScmUILibrary_VSResources.NOT_FOUND_STREAM_WORKSPACE);
                }
                // The reload runs in the same order as the fetch: flow targets after the
                // workspace, and the owner last because it also refreshes OldOwner.
                GetWorkspaceFlowTargets(new SubProgressMonitor(monitor, 10));
                GetWorkspaceOwner(new SubProgressMonitor(monitor, 10));
                return result;
            }
            finally
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting RunSaveOperation");
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Once the save is complete, we need to do some events and clear some changes.
        /// </summary>
        protected override void DoPostSave(object arg, object result, bool isCancelled, Exception error)
        {
            try
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Entering DoPostSave");
                // A cancelled save does nothing further here.
                if (isCancelled)
                {
                    return;
                }
                if (error != null)
                {
                    if (error is TeamRepositoryException)
                    {
                        // A permission-denied error on a stream shows a warning and leaves the
                        // dirty flag and the tab as they are. If the server save had already
                        // succeeded, the editor is closed first.
                        if ((error as TeamRepositoryException).RemoteExceptionType.Equals("com.ibm.team.repository.common.PermissionDeniedException") &&
                            data.IsStream)
                        {
                            //Check whether the save has succeeded or not. If it saved, but the update of details in the UI caused permission
                            //denied exception, we are closing the editor, as it would be out of sync with what's on the server.
                            if(saveSucceeded)
                            {
                                base.CloseEditor();
                            }
                            MessageDialog.Warn(editor, ScmUILibrary_VSResources.Stream_Permission_Changed_Visibility_Error_Title, ScmUILibrary_VSResources.Stream_Permission_Changed_Visibility_Error);
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error editing stream " + error);
                        }
                        else
                        {
                            // Any other repository error marks the editor dirty again and
                            // re-enables the tab so the user can retry. The message names the
                            // stream or workspace.
                            editor.Dirty = true;
                            tabControl.EnableEditorTab();
                            //ExceptionHandler might will process our error and not display it
                            string message = ScmUILibrary_VSResources.Save_Workspace_Failed_Message;
                            if (data.IsStream)
                            {
                                message = ScmUILibrary_VSResources.Save_Stream_Failed_Message;
                            }
                            ExceptionHandler.Handle(this.Parent, ScmUILibrary_VSResources.Save_Workspace_Failed_Title,
                                string.Format(message, this.data.WorkspaceName), error);
                        }
                    }
                    else
                    {
                        // Other errors also mark the editor dirty again and re-enable it so the
                        // user can retry the save.
                        editor.Dirty = true;
                        tabControl.EnableEditorTab();
                        string message = ScmUILibrary_VSResources.Save_Workspace_Failed_Message;
                        if (data.IsStream)
                        {
                            message = ScmUILibrary_VSResources.Save_Stream_Failed_Message;
                        }
                        ExceptionHandler.Handle(this.Parent, ScmUILibrary_VSResources.Save_Workspace_Failed_Title,
                            string.Format(message, this.data.WorkspaceName), error);
                    }
                }
                else
                {
                    // Events are raised only when the editor was dirty. Either way, the tab is
                    // enabled and the dirty flag is cleared afterwards.
                    if (editor.Dirty)
                    {
                        //Fire appropriate events and let other editors know about changes
                        StreamWorkingCopy streamWC = null;
                        WorkspaceWorkingCopy wsWC = null;
                        // A stream working copy uses the project area if one is set, otherwise the
                        // team area. A non-stream gets a workspace working copy, so streamWC stays
                        // null for workspaces.
                        if (data.Workspace.Stream)
                        {
                            if (data.OwningProjectArea != null)
                            {
                                streamWC = new StreamWorkingCopy(data.OwningProjectArea, data.Workspace);
                            }
                            else
                            {
                                streamWC = new StreamWorkingCopy(data.OwningTeamArea, data.Workspace);
                            }
                        }
                        else
                        {
                            wsWC = new WorkspaceWorkingCopy(data.Repository, data.Workspace);
                        }
                        base.SetCaption(data.WorkspaceName);
                        // For a stream, the old owner reported is a project area: the team's
                        // parent when the old owner was a team. For a workspace, it is the old
                        // contributor.
                        if (data.OwnerChanged)
                        {
                            if (data.Workspace.Stream)
                            {
                                ProjectAreaWorkingCopy oldOwner = null;
                                if (data.OldOwner is TeamAreaWorkingCopy)
                                {
                                    oldOwner = (data.OldOwner as TeamAreaWorkingCopy).Parent;
                                }
                                else
                                {
                                    oldOwner = data.OldOwner as ProjectAreaWorkingCopy;
                                }
                                ScmEventMediator.DefaultInstance.OnStreamOwnerChanged(streamWC, oldOwner);
                            }
                            else
                            {
                                ScmEventMediator.DefaultInstance.OnWorkspaceOwnerChanged(wsWC, data.OldOwner as ContributorWorkingCopy);
                            }

                            // OldOwner moves forward using the same team, project, contributor
                            // order as RunSaveOperation, so the next owner change reports the
                            // right previous owner.
                            if (data.OwningTeamArea != null)
                            {
                                data.OldOwner = data.OwningTeamArea;
                            }
                            else if (data.OwningProjectArea != null)
                            {
                                data.OldOwner = data.OwningProjectArea;
                            }
                            else
                            {
                                data.OldOwner = data.OwningContributor;
                            }

                            data.OwnerChanged = false;
                        }

                        // Built from the details returned by the save, with owners taken from the
                        // map that SetComponentDetails rebuilt. Components whose owner is not in
                        // the map keep their existing Owner.
                        List<ComponentWorkingCopy> components = new List<ComponentWorkingCopy>();
                        if (data.WorkspaceDetails != null)
                        {
                            WorkspaceComponentDTO[] details = data.WorkspaceDetails.Components;
                            if (details != null && details.Length > 0)
                            {
                                components = FilesystemClient.DefaultInstance.CreateComponentWorkingCopyList(
                                    this.data.Repository, this.data.Workspace, details);
                                foreach (ComponentWorkingCopy component in components)
                                {
                                    if (this.data.ComponentOwners.ContainsKey(component.OwnerId))
                                    {
                                        component.Owner = this.data.ComponentOwners[component.OwnerId];
                                    }
                                }
                            }
                        }

                        // Only the first save of a new artifact sets the wrapper and raises the
                        // creation event. For a new workspace, streamWC is null when it is passed.
                        if (NewFlag)
                        {
                            var wrapper = new WorkspaceWrapper(data.Repository.ConnectionInfo.RepositoryURI, this.data.Workspace.ItemId, this.data.Workspace.Name, this.data.Workspace, null, data.Workspace.Stream);
                            wrapper.ViewHint = WrapperViewContext.FRAMEWORKNODE_EXTENSION;
                            Wrapper = wrapper;

                            //This is used to open the editor to add components.
                            ScmEventMediator.DefaultInstance.OnStreamCreated(this, streamWC, components);
                        }
                        // The components passed here are the whole list from the saved details,
                        // not only the renamed ones.
                        if (this.data.ComponentChanges.RenamedComponents.Count > 0)
                        {
                            ScmEventMediator.DefaultInstance.OnComponentRenamed(this.Parent, this.data.Repository, this.data.Workspace, components, true);
                        }
                        if (this.data.ComponentChanges.ComponentsThatChangedOwner.Count > 0)
                        {
                            //This fires component owner changed events.
                            foreach (var item in this.data.ComponentChanges.ComponentsThatChangedOwner)
                            {
                                // The new owner is taken in this order: contributor, team area,
                                // project area. A team owner reports its parent project's id, a
                                // project owner reports its own id, and a contributor reports a
                                // null project id.
                                string newOwnerId = null;
                                string newOwnerName = null;
                                bool isContributor = false;
                                string projectId = null;
                                if (item.OwningContributor != null)
                                {
                                    newOwnerId = item.OwningContributor.ItemId;
                                    newOwnerName = item.OwningContributor.Name;
                                    isContributor = true;
                                }
                                else if (item.OwningTeamArea != null)
                                {
                                    newOwnerId = item.OwningTeamArea.ItemId;
                                    newOwnerName = item.OwningTeamArea.Name;
                                    projectId = item.OwningTeamArea.Parent.DTO.ItemId;
                                }
                                else
                                {
                                    newOwnerId = item.OwningProjectArea.DTO.ItemId;
                                    newOwnerName = item.OwningProjectArea.DTO.Name;
                                    projectId = item.OwningProjectArea.DTO.ItemId;
                                }
                                ScmEventMediator.DefaultInstance.OnComponentOwnerChanged(this.Parent,
                                    this.data.Repository, item.Component, item.OldOwnerId,
                                    newOwnerId, newOwnerName, isContributor, projectId, 
                                    true);
                            }
                        }

                        // An existing stream is refreshed, while a new stream is already covered
                        // by the creation event. A workspace is refreshed whether or not it is
                        // new.
                        if (data.Workspace.Stream && !NewFlag)
                        {
                            ScmEventMediator.DefaultInstance.OnStreamRefreshed(this, streamWC);
                        }
                        else if (!data.Workspace.Stream)
                        {
                            ScmEventMediator.DefaultInstance.OnWorkspaceRefreshed(this, wsWC);
                        }

                        // The sync cache is raised only when components or flow targets changed,
                        // not for name, description or owner edits alone.
                        if (data.ComponentChanges.ComponentChangesPresent || data.FlowTargetChanges.FlowTargetChangesPresent)
                        {
                            PendingChangesSynchronizer.RaiseSyncCacheEvent();
                        }

                        //this will clear the data for existing components
                        data.ClearChanges();
                    }
                    // Runs on every successful save, including when nothing was dirty, and undoes
                    // the disable done in RunSaveOperation.
                    tabControl.EnableEditorTab();
                    editor.Dirty = false;
                }
            }
            catch (Exception ex)
            {
                //don't do anything if there's an issue...leave editor as is
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "WorkspaceEditViewController: Exception running DoPostSave " + ex);
            }
            finally
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkspaceEditViewController: Exiting DoPostSave");
            }
        }

        /// <summary>
        /// Forwards a component addition to the subscribers of ComponentAddedInEditor, passing the
        /// original sender and true for the final flag.
        /// </summary>
        public void OnComponentAdded(object sender, ITeamRepository repository, Workspace workspace, List<string> components)
        {
            // The event is raised only when at least one handler is subscribed.
            if (this.ComponentAddedInEditor != null)
            {
                ComponentAddedInEditor(sender, new ComponentOperationEventArgs(repository, workspace, components, true));
            }
        }

        /// <summary>
        /// Gets and sets the ID of the edited artifact.  
        /// This is used for comparisons to make sure no other editors open up for the same ID.
        /// </summary>
        protected override string EditedArtifactId
        {
            // Reads the workspaceId field, which SetEditorData fills and RunSaveOperation replaces
            // after a save.
            get
            {
                return workspaceId;
            }
            set
            {
                this.workspaceId = value;
            }
        }
    }
}
