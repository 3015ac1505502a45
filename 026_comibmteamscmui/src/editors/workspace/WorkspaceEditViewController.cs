/*
 * Loads a workspace or stream from the repository into an editor with a name caption panel and one
 * overview tab, saves the user's edits back, and then announces what changed. Loading runs through
 * FetchEditDataOperation in a fixed order: workspace details and component owners, then the
 * workspace item, then flow targets, then the owner, each taking a share of a 100-unit progress
 * monitor. SetEditorData must supply the shared WorkspaceEditorData and LayoutEditor must create
 * the tab before any load or save runs, because those paths use both without checks.
 * RunSaveOperation sends every edit in one call and re-reads the same data. DoPostSave then acts
 * on the result by raising owner, rename, refresh and sync events and clearing the pending
 * changes. The single data object holds both what is displayed and what has changed since the last
 * load or save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.editors;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.scm.common.events;
using com.ibm.team.process.common;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.process;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.repository.client;
using com.ibm.team.repository;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.process.@internal;
using com.ibm.team.filesystem;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.rest.client;

namespace com.ibm.team.scm.ui.editors.workspace
{
    /// <summary>
    /// Controller for one open workspace or stream editor; the base class calls the fetch, layout,
    /// display and save overrides, and this class keeps all state in the shared data object.
    /// </summary>
    public class WorkspaceEditViewController : RtcEditViewController
    {
        /// <summary>
        /// Shared editor state assigned by SetEditorData and null until then; the load, layout and
        /// save paths dereference it without a check, so SetEditorData has to run first.
        /// </summary>
        private WorkspaceEditorData data;
        /// <summary>
        /// Created in LayoutEditor; both the fetch and save operations disable and re-enable it, so
        /// layout must happen before either runs.
        /// </summary>
        private WorkspaceEditOverviewTab tabControl;
        private TabbedEditorDefaultCaption captionControl;
        /// <summary>
        /// Reset to false at the start of each save and set to true as soon as the server accepts
        /// the changes. DoPostSave uses it to tell a permission failure raised after the save went
        /// through, which closes the editor, from one raised before.
        /// </summary>
        private bool saveSucceeded = false;
        /// <summary>
        /// Backing store for EditedArtifactId.
        /// </summary>
        private string workspaceId;

        /// <summary>
        /// Raised by OnComponentAdded so listeners can react to components added through this
        /// editor.
        /// </summary>
        public event EventHandler<ComponentOperationEventArgs> ComponentAddedInEditor;

        /// <summary>
        /// Opens an existing artifact: newArtifact is passed as false.
        /// </summary>
        public WorkspaceEditViewController(System.Windows.DependencyObject parent, string uniqueFileName, uint uniqueDocumentId)
            : base(parent, uniqueFileName, uniqueDocumentId, false)
        {
        }

        public WorkspaceEditViewController(System.Windows.DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            : base(parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
        }

        protected override void InitializeBeforeLoad()
        {
        }

        /// <summary>
        /// A stream must have a real owner: its Owner text may not equal the "none" placeholder,
        /// compared ignoring case, so "NONE" and "none" both fail. Workspaces, and a controller
        /// that has no data yet, always pass.
        /// </summary>
        public override bool CheckMandatoryFields()
        {
            if ((data != null) && data.IsStream)
            {
                if (data.Owner.Equals(SCMUILibraryResources.OWNER_NONE, 
                    System.StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds only the flow-target list, from the WorkspaceDetails already loaded; it does
        /// not fetch the details again.
        /// </summary>
        internal void RefreshFlowTargets(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                // Skips the work when there is no repository or it is not logged in; the finally
                // block still calls Done on the monitor.
                if ((null == data.Repository) || (data.Repository.State != TeamRepositoryState.STATE_LOGGED_IN))
                {
                    return;
                }
                this.GetWorkspaceFlowTargets(monitor);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Fetches the workspace details and component owners again. When the details cannot be
        /// found it throws instead of returning quietly.
        /// </summary>
        internal void RefreshWorkspaceComponents(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                if ((null == data.Repository) || (data.Repository.State != TeamRepositoryState.STATE_LOGGED_IN))
                {
                    return;
                }
                this.GetWorkspaceAndComponentDetails(monitor);
                if (null == data.WorkspaceDetails)
                {
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId,
                        data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(SCMUILibraryResources.NOT_FOUND_STREAM_WORKSPACE);
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Load sequence for the editor; it always returns null, and its work is done by filling in
        /// data. Progress adds up to 100: 10 at the start, 20 for details, 30 for the workspace
        /// item, 20 for flow targets, 10 for the owner, and 10 in the finally block.
        /// </summary>
        protected override Object FetchEditDataOperation(Object arg, IProgressMonitor monitor)
        {
            // Only an existing artifact has anything to load, so only it has its tab locked here.
            // The tab is unlocked again only at the end of a fully successful load; an early
            // return or an exception leaves it disabled.
            if (!NewFlag)
            {
                tabControl.DisableEditorTab();
            }
            // Pending edits are dropped before loading so that changes from a previous session are
            // not applied over freshly loaded data.
            data.ClearChanges();
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering FetchEditDataOperation");
            // A new artifact has nothing on the server yet; it returns after clearing changes and
            // never starts the monitor.
            if (NewFlag)
            {
                return null;
            }

            String caption = SCMUILibraryResources.LOAD_WORKSPACE_MESSAGE;
            if (data.IsStream)
            {
                    caption = SCMUILibraryResources.LOAD_STREAM_MESSAGE;
            }
            
            monitor = ProgressMonitorUtil.BeginWork(monitor, caption, 100);
                        
            try
            {
                monitor.Worked(10);

                // A missing or logged-out repository ends the load with no data; the finally block
                // still completes the monitor.
                if (data.Repository == null || data.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return null;
                }

                this.GetWorkspaceAndComponentDetails(new SubProgressMonitor(monitor, 20));
                if (null == data.WorkspaceDetails)
                {
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId,
                        data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(SCMUILibraryResources.NOT_FOUND_STREAM_WORKSPACE);
                }

                // Fetches the workspace item itself, which is separate from the details DTO.
                // GetWorkspaceOwner reads its Owner and GetCaption reads its Name.
                WorkspaceDTO baseWorkspace = ScmClient.DefaultInstance.GetWorkspace(data.Repository, data.WorkspaceId, 
                    new SubProgressMonitor(monitor, 30));

                if (null != baseWorkspace )
                {
                    data.Workspace = baseWorkspace.Workspace;
                }
                else
                {
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId,
                       data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(SCMUILibraryResources.NOT_FOUND_STREAM_WORKSPACE);

                }

                // Reads the FlowEntries of the details fetched above, so it has to come after
                // GetWorkspaceAndComponentDetails.
                this.GetWorkspaceFlowTargets(new SubProgressMonitor(monitor, 20));

                // Needs both data.Workspace, set just above, and the ReadScope from the details.
                this.GetWorkspaceOwner(new SubProgressMonitor(monitor, 10));

                RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting FetchEditDataOperation");

                tabControl.EnableEditorTab();

                return null;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Loads the details DTO for data.WorkspaceId and then resolves its component owners. It
        /// throws TeamRepositoryException when the repository returns no details. Progress is split
        /// 10, 50, 30 and 10.
        /// </summary>
        private void GetWorkspaceAndComponentDetails(IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetWorkspaceAndComponentDetails");

            String caption = SCMUILibraryResources.LOAD_WORKSPACE_MESSAGE;
            if (data.IsStream)
            {
                caption = SCMUILibraryResources.LOAD_STREAM_MESSAGE;
            }

            monitor = ProgressMonitorUtil.BeginWork(monitor, caption, 100);

            try
            {
                monitor.Worked(10);

                FilesystemClient fileSystemClient = FilesystemClient.DefaultInstance;

                data.WorkspaceDetails = fileSystemClient.GetWorkspaceDetails(data.Repository, data.WorkspaceId,
                    true, true, new SubProgressMonitor(monitor, 50));

                if (null == data.WorkspaceDetails)
                {
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId,
                        data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(SCMUILibraryResources.NOT_FOUND_STREAM_WORKSPACE);
                }

                // Must come after the details are stored, because it reads their Components.
                this.SetComponentDetails(new SubProgressMonitor(monitor, 30));

                RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetWorkspaceAndComponentDetails");
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Collects the distinct owners of the workspace's components, split into process areas and
        /// contributors, and resolves each group in one batch call. It then rebuilds
        /// data.ComponentOwners keyed by OwnerId. For example, three components owned by project
        /// area P, P and contributor C give one working copy for P and one id for C, so each batch
        /// call gets one entry.
        /// </summary>
        private void SetComponentDetails(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.GETTING_COMPONENT_OWNERS, 100);
            try
            {
                monitor.Worked(10);

                List<ProcessAreaWorkingCopy> projectOrTeamAreas = new List<ProcessAreaWorkingCopy>();
                List<String> contributors = new List<String>();

                WorkspaceComponentDTO[] components = data.WorkspaceDetails.Components;
                // With no components both lists stay empty, the batch calls get empty lists, and
                // the owner map is still cleared and refilled.
                if (components != null && components.Length > 0)
                {
                    foreach (WorkspaceComponentDTO component in components)
                    {
                        // Team-area owners also match this branch, as the inner team-area check
                        // shows. Owners that are neither process areas nor contributors are
                        // skipped.
                        if (component.Owner is IProcessAreaHandle)
                        {
                            Boolean found = false;

                            // A linear scan removes duplicates; the flag is set on a match, and
                            // the scan does not stop early.
                            foreach (ProcessAreaWorkingCopy projAreaWC in projectOrTeamAreas)
                            {
                                if (projAreaWC.ItemId.Equals(((IProcessAreaHandle)component.Owner).ItemId))
                                {
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                // The process-area type defaults to project area and becomes team
                                // area only for team-area handles.
                                string paType = ProcessAreaWorkingCopy.PROJECT_AREA;
                                if (component.Owner is ITeamAreaHandle)
                                {
                                    paType = ProcessAreaWorkingCopy.TEAM_AREA;
                                }
                                ProcessAreaWorkingCopy pawc = new ProcessAreaWorkingCopy(((IProcessAreaHandle)component.Owner).ItemId, data.Repository, paType);
                                projectOrTeamAreas.Add(pawc);
                            }
                        }
                        else if (component.Owner is IContributorHandle)
                        {
                            Boolean found = false;

                            foreach (String contId in contributors)
                            {
                                if (contId.Equals(((IContributorHandle)component.Owner).ItemId))
                                {
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                contributors.Add(((IContributorHandle)component.Owner).ItemId);
                            }
                        }

                    }
                }

                List<ComponentOwnerWorkingCopy> projOrTeamDetails = ScmClient.DefaultInstance.GetProcessAreaDetailsForComponentOwners(data.Repository, projectOrTeamAreas,
                    new SubProgressMonitor(monitor, 20));

                List<ComponentOwnerWorkingCopy> contDetails = ScmClient.DefaultInstance.GetUserDetailsForComponentOwners(data.Repository, contributors,
                    new SubProgressMonitor(monitor, 20));

                // The map is cleared before refilling so that owners from an earlier load, which
                // no component uses any more, do not remain.
                data.ComponentOwners.Clear();

                foreach (ComponentOwnerWorkingCopy wc in projOrTeamDetails)
                {
                    data.ComponentOwners.Add(wc.OwnerId, wc);
                }
                
                foreach (ComponentOwnerWorkingCopy wc in contDetails)
                {
                    data.ComponentOwners.Add(wc.OwnerId, wc);
                }

                // Runs only after the owner map holds both process-area and contributor details.
                data.FillInComponentDetails();
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Rebuilds data.ExistingFlowTargets from the loaded FlowEntries. Only targets whose
        /// repository is logged in are queried in one batch; any target that is unreachable or
        /// unresolved gets a placeholder name. With no flow entries the list is only cleared: the
        /// monitor is never started or finished and UpdateFlowTargetDetails is not called.
        /// </summary>
        private void GetWorkspaceFlowTargets(IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetWorkspaceFlowTargets");

            // Cleared first so that repeated refreshes do not add the same targets twice.
            data.ExistingFlowTargets.Clear();
            WorkspaceFlowEntryDTO[] flowTargets = data.WorkspaceDetails.FlowEntries;
            if (flowTargets != null && flowTargets.Length > 0)
            {
                List<QueryWorkspace> queryList = new List<QueryWorkspace>();
               foreach (WorkspaceFlowEntryDTO entry in flowTargets)
                {
                    FlowTargetWorkingCopy ftwc = new FlowTargetWorkingCopy(entry.RepositoryURL,
                        entry.WorkspaceItemId);
                    ftwc.CurrentFlow = entry.CurrentFlow;
                    ftwc.DefaultFlow = entry.DefaultFlow;
                    ftwc.FlowTargetOfItemId = data.WorkspaceId;

                    if (entry.ScopedComponentItemIds != null && entry.ScopedComponentItemIds.Length > 0)
                    {
                        ftwc.ScopedComponentItemIds.AddRange(entry.ScopedComponentItemIds);
                    }

                    // A flow target can live in another repository, so its own repository is
                    // looked up by URL.
                    ITeamRepository flowRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(entry.RepositoryURL);

                    if (flowRepo != null && flowRepo.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        QueryWorkspace qws = new QueryWorkspace(ftwc.RepositoryUri, ftwc.ItemId, false, false);
                        queryList.Add(qws);
                    }
                    else
                    {
                        // A target in a repository that is not logged in is named at once as
                        // "<missing #id>" and is left out of the query.
                        ftwc.Name = "<" + SCMUILibraryResources.MISSING_FLOW_TARGET + " #" + entry.WorkspaceItemId + ">";
                    }
                    data.ExistingFlowTargets.Add(ftwc);
                }

                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_FLOWTARGETS_MESSAGE, 100);
                try
                {
                    monitor.Worked(10);

                    List<WorkspaceDetailsDTO> detailsList = new List<WorkspaceDetailsDTO>();
                    List<String> missingDetails = new List<String>();
                    List<WorkspaceDetailsDTO> detailsOut = 
                        FilesystemClient.DefaultInstance.GetWorkspaceDetails(queryList,
                        new SubProgressMonitor(monitor, 30));
                    if (detailsOut != null && detailsOut.Count > 0)
                    {
                        // Relies on result i matching queryList[i]; a null result marks that
                        // queried target as missing.
                        for (int i = 0; i < detailsOut.Count; i++)
                        {
                            if (detailsOut[i] == null)
                            {
                                missingDetails.Add(queryList[i].WorkspaceId);
                            }
                            else
                            {
                                detailsList.Add(detailsOut[i]);
                            }
                        }
                    }


                    // Copies the name and stream flag from the first details entry whose ItemId
                    // matches. A target with no match is added to the missing list.
                    foreach (FlowTargetWorkingCopy flowTargetWorkingCopy in data.ExistingFlowTargets)
                    {
                        Boolean foundDetails = false;
                        foreach (WorkspaceDetailsDTO details in detailsList)
                        {
                            if (details.ItemId.Equals(flowTargetWorkingCopy.ItemId))
                            {
                                flowTargetWorkingCopy.Name = details.Name;
                                flowTargetWorkingCopy.IsStream = details.Stream;
                                foundDetails = true;
                                break;
                            }
                        }
                        if (!foundDetails)
                        {
                            missingDetails.Add(flowTargetWorkingCopy.ItemId);
                        }

                    }

                    // Example: target A is queried but comes back null. It is added to the missing
                    // list twice, once from the result and once from the failed match, so its
                    // placeholder is set twice with the same value. Every missing target is also
                    // marked as a stream.
                    foreach (String missing in missingDetails)
                    {
                        foreach (FlowTargetWorkingCopy flowTargetWorkingCopy in data.ExistingFlowTargets)
                        {
                            if (missing.Equals(flowTargetWorkingCopy.ItemId))
                            {
                                flowTargetWorkingCopy.Name = "<" + SCMUILibraryResources.MISSING_FLOW_TARGET + " #" + missing + ">";
                                flowTargetWorkingCopy.IsStream = true;
                            }
                        }
                    }
                    data.UpdateFlowTargetDetails();
                }
                finally
                {

                    RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetWorkspaceFlowTargets");
                    monitor.Done();
                }
                
            }


        }

        /// <summary>
        /// Sets the owner fields from the concrete class of data.Workspace.Owner: project area,
        /// team area or contributor. For process-area owners it also rebuilds the stream-visibility
        /// choices. When a lookup returns null, the matching owner field and OldOwner keep whatever
        /// values they had before.
        /// </summary>
        private void GetWorkspaceOwner(IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetWorkspaceOwner");

            IAuditableHandle ownerHandle = data.Workspace.Owner;
            String uuidString = ownerHandle.ItemId;
            IProcessClient iProcClient = ProcessClient.DefaultInstance;
            if (ownerHandle is ProjectAreaHandle || ownerHandle is TeamAreaHandle)
            {
                // The visibility choices are cleared and refilled only for process-area owners; a
                // contributor-owned item leaves the list untouched.
                data.StreamVisibilityListSource.Clear();
                // Starts from the server's read scope. A project-area owner then overwrites it
                // with project scope, because that is the only choice offered.
                data.StreamVisibility = data.WorkspaceDetails.ReadScope.ReadScope;

                if (ownerHandle is ProjectAreaHandle)
                {
                    ProjectAreaWorkingCopy projArea = iProcClient.GetProjectAreaByUUID(data.Repository, uuidString,
                        new SubProgressMonitor(monitor, 10));

                    if (projArea != null)
                    {                        
                        data.OwningProjectArea = projArea;
                        // OldOwner records the owner as loaded. DoPostSave reports it as the
                        // previous owner when the owner changes.
                        data.OldOwner = projArea;
                        data.StreamVisibility = VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE;

                        data.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(projArea));
                        // One choice only, the project area, so index 0 is selected.
                        data.SelectedStreamVisibilityIndex = 0;
                    }
                }
                else if (ownerHandle is TeamAreaHandle)
                {
                    com.ibm.team.process.@internal.common.rest.TeamAreaDTO teamArea = iProcClient.GetTeamAreaByUUID(data.Repository, uuidString, new SubProgressMonitor(monitor, 5));
                    if (teamArea != null)
                    {
                        ProjectAreaWorkingCopy projArea = iProcClient.GetProjectAreaForTeamArea(data.Repository, uuidString,
                            new SubProgressMonitor(monitor, 5));

                        if (projArea != null)
                        {                         
                            // The team-area working copy is built from its parent project area and
                            // the team area's id and name.
                            data.OwningTeamArea = new TeamAreaWorkingCopy(projArea, teamArea.ItemId, teamArea.Name);
                            data.OldOwner = data.OwningTeamArea;

                            data.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(projArea));
                            data.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(data.OwningTeamArea));
                            // The choices are [project area, team area]. Project scope selects
                            // index 0, and any other scope, null included, selects index 1.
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
            else if (ownerHandle is ContributorHandle)
            {
                ContributorWorkingCopy contributor = AdminClient.DefaultInstance.GetContributorByUUID(data.Repository, uuidString, new SubProgressMonitor(monitor, 10));
                if (contributor != null)
                {
                    data.OwningContributor = contributor;
                    data.OldOwner = contributor;
                }
            }

            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetWorkspaceOwner");
        }

        /// <summary>
        /// Updates the caption first, then gives the whole data object to the tab to display.
        /// </summary>
        private void SetOverviewTabData()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering GetOverviewTabData");           
            SetCaption(GetCaption());
            tabControl.InitializeData(data);
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetOverviewTabData");
        }


        /// <summary>
        /// Accepts only a WorkspaceEditorData. Any other object leaves data null and
        /// EditedArtifactId unchanged.
        /// </summary>
        public override void SetEditorData(Object editorData)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering SetEditorData");
            
            data = editorData as WorkspaceEditorData;
            if (null != data)
            {
                EditedArtifactId = data.WorkspaceId;
            }

            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting GetOverviewTabData");
        }

        /// <summary>
        /// Builds the UI: the overview tab and a name caption panel whose edits are written back to
        /// data.WorkspaceName, which the save sends. A null name becomes empty before the panel
        /// receives it. Stream-only visibility controls and labels are added only for streams, and
        /// every editor then disables its controls until loading finishes.
        /// </summary>
        protected override void LayoutEditor()
        {
            RTCTrace.Msg(TraceLevel.Info, "Laying out the stream editor");

            this.tabControl = new WorkspaceEditOverviewTab(this);

            if (null == data.WorkspaceName)
            {
                data.WorkspaceName = String.Empty;
            }
            captionControl = this.AddDefaultInfoPanel(SCMUILibraryResources.NAME, data.WorkspaceName);
            this.captionControl.CaptionChangedEvent += new EventHandler<System.EventArgs>(WorkspaceNameChanged);

            this.AddTab(SCMUILibraryResources.OVERVIEW_TAB_CAPTION, this.tabControl);
            if (data.IsStream)
            {
                this.tabControl.ShowStreamVisibilityControls();
                this.tabControl.SetComponentAndFlowTargetLabels(data.IsStream);
            }
            this.tabControl.DisableControlsAtStartup();

            RTCTrace.Msg(TraceLevel.Info, "Done laying out the stream editor");
        }

        /// <summary>
        /// Keeps data.WorkspaceName in step with what the user types in the caption panel.
        /// </summary>
        private void WorkspaceNameChanged(object sender, EventArgs e)
        {
            data.WorkspaceName = captionControl.ItemName;
        }

        /// <summary>
        /// Copies the loaded workspace name into the caption panel. The dirty flag is captured
        /// first and reset only if the editor was clean before, so this sync does not look like a
        /// user edit while a real pending edit stays flagged.
        /// </summary>
        public void SyncCaptionName()
        {
            bool dirty = this.editor.Dirty;
            this.captionControl.ItemName = data.Workspace.Name;
            if (!dirty)
                this.editor.Dirty = false;
        }

        /// <summary>
        /// Only an existing artifact has a loaded name to show in the info panel; a new one keeps
        /// the empty name set during layout.
        /// </summary>
        protected override void DisplayInitialEditData()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering DisplayInitialEditData");
            if (!base.NewFlag)
            {
                this.editor.UpdateDefaultInfoPanel(data.WorkspaceName);
            }
            this.SetOverviewTabData();
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering DisplayInitialEditData");
        }

        /// <summary>
        /// Once the workspace item is loaded its name is shown. Before that, a new artifact shows
        /// the new-stream caption and an existing one shows the loading caption.
        /// </summary>
        public override string GetCaption()
        {
            if (null != data.Workspace)
            {
                return data.Workspace.Name;
            }
            else if (NewFlag)
            {
                return SCMUILibraryResources.NEW_STREAM_WINDOW_CAPTION;
            }
            else
            {
                return SCMUILibraryResources.LOADING_EDITOR;
            }
        }

        /// <summary>
        /// Sends every edit in one SaveChangesToWorkspace call, then re-reads component owners, the
        /// workspace item, flow targets and owner so that data matches the server. It returns the
        /// workspace DTO for DoPostSave. Progress is 10, 20, 20, 20, 10, 10 and 10, which adds up
        /// to 100.
        /// </summary>
        protected override Object RunSaveOperation(Object arg, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering RunSaveOperation");
            monitor = ProgressMonitorUtil.BeginWork(monitor, System.String.Format(SCMUILibraryResources.Saving_Message, data.WorkspaceName), 100);
            try
            {
                this.saveSucceeded = false;
                monitor.Worked(10);
                // The tab stays locked through the save; DoPostSave unlocks it on success and on
                // ordinary failures.
                tabControl.DisableEditorTab();
                Object owner;
                // Owner priority is team area, then project area, then contributor. The same order
                // is used when DoPostSave advances OldOwner.
                if (null != data.OwningTeamArea)
                {
                    owner = data.OwningTeamArea;
                }
                else if (null != data.OwningProjectArea)
                {
                    owner = data.OwningProjectArea;
                }
                else
                {
                    owner = data.OwningContributor;
                }
                
                String visibility = data.WorkspaceVisibility;
               
                // A stream sends its stream visibility; a workspace sends its workspace
                // visibility.
                if (data.IsStream)
                {
                    visibility = data.StreamVisibility;
                }              
  
                // A null item id is sent while no workspace item has been loaded, as for a new
                // artifact. The returned details replace the loaded ones.
                data.WorkspaceDetails = FilesystemClient.DefaultInstance.SaveChangesToWorkspace(data.Repository, data.Workspace == null ? null : data.Workspace.ItemId, data.WorkspaceName,
                    data.Description, data.IsStream, owner, visibility, data.ProjectAreaScope, data.ExistingComponents,
                        data.ComponentChanges, data.ExistingFlowTargets, data.FlowTargetChanges, new SubProgressMonitor(monitor, 20));

                // Set right after the server accepts the save, so a failure in the re-reads that
                // follow still counts as a saved change in DoPostSave.
                saveSucceeded = true;

                this.SetComponentDetails(new SubProgressMonitor(monitor, 20));

                // Uses the id from the returned details, so this also works when the save created
                // the item.
                WorkspaceDTO workspaceWrapper = ScmClient.DefaultInstance.GetWorkspace(this.data.Repository, data.WorkspaceDetails.ItemId,
                    new SubProgressMonitor(monitor, 20));

                if (null != workspaceWrapper)
                {
                    data.Workspace = workspaceWrapper.Workspace;
                    data.WorkspaceId = data.Workspace.ItemId;
                    // The artifact id is updated here, which gives a newly created item its id.
                    EditedArtifactId = data.WorkspaceId;
                }
                else
                {
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("WorkspaceEditViewController: Could not find workspace with ID {0} in repository {1}", data.WorkspaceId,
                        data.Repository.ConnectionInfo.RepositoryURI));
                    throw new TeamRepositoryException(SCMUILibraryResources.NOT_FOUND_STREAM_WORKSPACE);
                }

                this.GetWorkspaceFlowTargets(new SubProgressMonitor(monitor, 10));

                this.GetWorkspaceOwner(new SubProgressMonitor(monitor, 10));

                return workspaceWrapper;
            }
            finally
            {
                RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting RunSaveOperation");
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Handles the save outcome. A cancelled save does nothing; an error goes to error
        /// handling; a success raises change notifications and clears pending changes. Any
        /// exception inside is caught and only traced, so nothing propagates to the caller.
        /// </summary>
        protected override void DoPostSave(Object arg, Object result, Boolean isCancelled, Exception error)
        {
            
            try
            {
                RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Entering DoPostSave");
                if (isCancelled)
                {
                    return;                    
                }
                if (error != null)
                {
                    if (error is TeamRepositoryException)
                    {
                        // A remote permission-denied error on a stream closes the editor only if
                        // the save had already gone through. A warning is shown either way, and
                        // this branch neither re-enables the tab nor marks the editor dirty.
                        if ((error as TeamRepositoryException).RemoteExceptionType.Equals("com.ibm.team.repository.common.PermissionDeniedException") && data.IsStream)
                        {
                            if (this.saveSucceeded)
                            {
                                base.CloseEditor();
                            }
                            MessageDialog.Warn(this.editor, SCMUILibraryResources.Stream_Permission_Changed_Visibility_Error_Title,
                                SCMUILibraryResources.Stream_Permission_Changed_Visibility_Error);
                            RTCTrace.Msg(TraceLevel.Warning, "Error editing stream " + error);
                        }
                        else
                        {
                            // Other repository errors leave the edits marked unsaved, unlock the
                            // tab, and report the failure with a stream or workspace message that
                            // includes the name.
                            this.editor.Dirty = true;
                            tabControl.EnableEditorTab();
                            String errorMessage = SCMUILibraryResources.Save_Workspace_Failed_Message;
                            if (data.IsStream)
                            {
                                errorMessage = SCMUILibraryResources.Save_Stream_Failed_Message;
                            }
                            ExceptionHandler.Handle(Parent, SCMUILibraryResources.Save_Workspace_Failed_Title,
                                String.Format(errorMessage, data.WorkspaceName), error);
                        }
                    }
                    else
                    {
                        this.editor.Dirty = true;
                        tabControl.EnableEditorTab();
                        String errorMessage = SCMUILibraryResources.Save_Workspace_Failed_Message;
                        if (data.IsStream)
                        {
                            errorMessage = SCMUILibraryResources.Save_Stream_Failed_Message;
                        }
                        ExceptionHandler.Handle(Parent, SCMUILibraryResources.Save_Workspace_Failed_Title,
                            String.Format(errorMessage, data.WorkspaceName), error);
                    }
                }
                else
                {
                    // Notifications are raised only when the editor held unsaved edits; in either
                    // case the tab is unlocked and the dirty flag cleared at the end.
                    if (this.editor.Dirty)
                    {
                        StreamWorkingCopy streamWC = null;
                        WorkspaceWorkingCopy workspaceWc = null;
                        // A stream working copy uses the project area when one is set and
                        // otherwise the team area. Only one of streamWC and workspaceWc is
                        // non-null.
                        if (data.Workspace.Stream)
                        {
                            if (null != data.OwningProjectArea)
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
                            workspaceWc = new WorkspaceWorkingCopy(data.Repository, data.Workspace);
                        }

                        base.SetCaption(data.WorkspaceName);                          

                        // Reports the previous owner: for a stream, the project area behind the
                        // old owner, taking a team area's parent; for a workspace, the old
                        // contributor. OldOwner then advances to the current owner so that a later
                        // owner change reports the correct previous owner.
                        if (data.OwnerChanged)
                        {
                            if (data.Workspace.Stream)
                            {
                                ProjectAreaWorkingCopy projArea = null;

                                if (data.OldOwner is TeamAreaWorkingCopy)
                                {
                                    projArea = (data.OldOwner as TeamAreaWorkingCopy).Parent;
                                }
                                else
                                {
                                    projArea = data.OldOwner as ProjectAreaWorkingCopy;
                                }
                                ScmEventMediator.DefaultInstance.OnStreamOwnerChanged(streamWC, projArea);
                            }
                            else
                            {
                                ScmEventMediator.DefaultInstance.OnWorkspaceOwnerChanged(workspaceWc, data.OldOwner as ContributorWorkingCopy);
                            }

                            if (null != data.OwningTeamArea)
                            {
                                data.OldOwner = data.OwningTeamArea;
                            }
                            else if (null != data.OwningProjectArea)
                            {
                                data.OldOwner = data.OwningProjectArea;
                            }
                            else
                            {
                                data.OldOwner = data.OwningContributor;
                            }
                            data.OwnerChanged = false;
                        }

                        // Blocks the calling thread for 50 ms between successive notifications;
                        // the same pause appears before each later group of events.
                        System.Threading.Thread.Sleep(50);

                        // Builds component working copies from the components the save returned
                        // and attaches owners from the map that RunSaveOperation refreshed. A
                        // component whose owner id is not in the map keeps the owner it was
                        // created with.
                        List<ComponentWorkingCopy> COwner = new List<ComponentWorkingCopy>();

                        if (data.WorkspaceDetails != null)
                        {
                            WorkspaceComponentDTO[] components = data.WorkspaceDetails.Components;
                            if (components != null && components.Length > 0)
                            {
                                COwner = FilesystemClient.DefaultInstance.CreateComponentWorkingCopyList(data.Repository, data.Workspace,
                                    components);

                                foreach (ComponentWorkingCopy component in COwner)
                                {
                                    if (data.ComponentOwners.ContainsKey(component.OwnerId))
                                    {
                                        component.Owner = data.ComponentOwners[component.OwnerId];
                                    }
                                }
                            }
                        }

                        // For a newly created item the editor's wrapper is replaced with one for
                        // the saved item, and a created event is raised; streamWC is null unless
                        // the item is a stream.
                        if (base.NewFlag)
                        {
                            WorkspaceWrapper ww = new WorkspaceWrapper(data.Repository.ConnectionInfo.RepositoryURI, data.Workspace.ItemId,
                                data.Workspace.Name, data.Workspace, null, data.Workspace.Stream);
                            ww.ViewHint = WrapperViewContext.TeamMenu;
                            Wrapper = ww;
                            ScmEventMediator.DefaultInstance.OnStreamCreated(this, streamWC, COwner);
                        }

                        System.Threading.Thread.Sleep(50);

                        // A single rename event covers all renamed components and carries the full
                        // component list.
                        if (data.ComponentChanges.RenamedComponents.Count > 0)
                        {
                            ScmEventMediator.DefaultInstance.OnComponentRenamed(this.Parent, data.Repository, 
                                data.Workspace, COwner, true);
                        }

                        System.Threading.Thread.Sleep(50);

                        if (data.ComponentChanges.ComponentsThatChangedOwner.Count > 0)
                        {
                            // The new owner is taken from a contributor first, then a team area,
                            // then a project area. Example: a component moved to team area T in
                            // project area P gives T's id and name, isContributor false, and P's
                            // id as the project-area id. A contributor owner has no project-area
                            // id.
                            foreach (ComponentOwnerChange change in data.ComponentChanges.ComponentsThatChangedOwner)
                            {
                                String newOwnerId = null;
                                String newOwnerName = null;
                                Boolean isContributor = false;
                                String newOwnerPAId = null;

                                if (change.OwningContributor != null)
                                {
                                    newOwnerId = change.OwningContributor.ItemId;
                                    newOwnerName = change.OwningContributor.Name;
                                    isContributor = true;
                                }
                                else if (change.OwningTeamArea != null)
                                {
                                    newOwnerId = change.OwningTeamArea.ItemId;
                                    newOwnerName = change.OwningTeamArea.Name;
                                    newOwnerPAId = change.OwningTeamArea.Parent.DTO.ItemId;
                                }
                                else
                                {
                                    newOwnerId = change.OwningProjectArea.DTO.ItemId;
                                    newOwnerName = change.OwningProjectArea.DTO.Name;
                                    newOwnerPAId = change.OwningProjectArea.DTO.ItemId;
                                }


                                ScmEventMediator.DefaultInstance.OnComponentOwnerChanged(this.Parent, data.Repository,
                                    change.Component, change.OldOwnerId, newOwnerId, newOwnerName, isContributor, newOwnerPAId, true);
                            }
                        }

                        System.Threading.Thread.Sleep(50);

                        // An existing stream gets a refresh event and every workspace gets one,
                        // while a newly created stream has only its created event.
                        if (data.Workspace.Stream && !NewFlag)
                        {
                            ScmEventMediator.DefaultInstance.OnStreamRefreshed(this, streamWC);
                        }
                        else if (!data.Workspace.Stream)
                        {
                            ScmEventMediator.DefaultInstance.OnWorkspaceRefreshed(this, workspaceWc);
                        }

                        System.Threading.Thread.Sleep(50);

                        // The pending-changes sync is triggered only when component or flow-target
                        // changes were part of this save.
                        if (data.ComponentChanges.ComponentChangesPresent || data.FlowTargetChanges.FlowTargetChangesPresent)
                        {
                            PendingChangesSynchronizer.RaiseSyncCacheEvent();
                        }

                        // Cleared only after every event above has read the change sets; clearing
                        // earlier would empty the rename and owner-change lists.
                        data.ClearChanges();
                    }

                    tabControl.EnableEditorTab();
                    this.editor.Dirty = false;
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Info, "WorkspaceEditViewController: Exception running DoPostSave " + e);
            }
            finally
            {
                RTCTrace.Msg(TraceLevel.Verbose, "WorkspaceEditViewController: Exiting DoPostSave");
            }
        }

        /// <summary>
        /// Passes component additions on to ComponentAddedInEditor subscribers; with no subscribers
        /// nothing happens.
        /// </summary>
        public void OnComponentAdded(object sender, ITeamRepository repository, com.ibm.team.scm.Workspace workspace, List<String> components)
        {
            if (ComponentAddedInEditor != null)
            {
                ComponentAddedInEditor(sender, new ComponentOperationEventArgs(repository, workspace, components, true));
            }
        }

        /// <summary>
        /// Identifies the artifact this editor is editing; SetEditorData sets it and so does a save
        /// that resolves the workspace item.
        /// </summary>
        protected override string EditedArtifactId
        {
            get
            {
                return workspaceId;
            }
            set
            {
                workspaceId = value;
            }
        }
    }
}
