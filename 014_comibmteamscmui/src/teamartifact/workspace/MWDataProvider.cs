/*
 * Keeps a tree of workspace-group, workspace, component-folder and component items in step with a
 * shared WorkspaceRegistry and with repository, SCM and sync-cache events. The internal Populate
 * methods build child lists on demand, and every new node gets a placeholder child so it can be
 * resolved later. The event handlers first update the registry and then patch, rename, re-sort or
 * rebuild the affected items, often inside an OperationRunner with a hidden progress viewer. All
 * lookups start from rootItem and walk at most two levels down, so the tree is expected to have
 * workspace groups under the root and workspaces and the component folder under each group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.util;
using System.Diagnostics;
using com.ibm.team.scm.ui.resources;


namespace com.ibm.team.scm.ui.teamartifact.workspace
{
    /// <summary>
    /// Holds no state of its own beyond rootItem and the shared singletons captured below. Its data
    /// comes from the registry, and its view is the TreeItem hierarchy hanging under rootItem.
    /// </summary>
    public class MWDataProvider
    {
        // Parent item for all the repositories connected hence forth known as WorkspaceGroupItem
        private TreeItem rootItem;
        /// <summary>
        /// These four references are taken from process-wide singletons when the object is created.
        /// Other views that use the same registry and sync cache share their data with this one.
        /// </summary>
        private ITeamRepositoryEventMediator repositoryEventMediator = TeamPlatform.GetTeamRepositoryEventMediator();
        private ScmEventMediator scmEventMediator = ScmEventMediator.DefaultInstance;
        private WorkspaceRegistry registry = WorkspaceRegistry.DefaultInstance;
        private SyncCache syncCache = SyncCache.Instance;

        /// <summary>
        /// Initializes the registry before any handler is attached, so the first event already
        /// finds workspaces and repositories loaded. RemoveSubscriptions detaches these handlers
        /// when the provider is no longer used.
        /// </summary>
        public MWDataProvider(TreeItem myWorkspaceTreeItem, IProgressMonitor monitor)    
        {
            // Initialize the registry of workspaces and repositories
            registry.InitializeWorkspaces(monitor);

            this.rootItem = myWorkspaceTreeItem;

            repositoryEventMediator.RepositoryLoggedIn += new EventHandler<RepositoryOperationEventArgs>(Repository_LoggedIn);
            repositoryEventMediator.RepositoryLoggedOut += new EventHandler<RepositoryOperationEventArgs>(Repository_LoggedOut);
            repositoryEventMediator.RepositoryAdded += new EventHandler<RepositoryOperationEventArgs>(Repository_Added);
            repositoryEventMediator.RepositoryRemoved += new EventHandler<RepositoryOperationEventArgs>(Repository_Removed);

            scmEventMediator.WorkspaceCreated += new EventHandler<WorkspaceOperationEventArgs>(Workspace_Added);
            scmEventMediator.WorkspaceDeleted += new EventHandler<WorkspaceOperationEventArgs>(Workspace_Deleted);
            scmEventMediator.WorkspaceRenamed += new EventHandler<WorkspaceOperationEventArgs>(Workspace_Renamed);

            // The sync-cache subscription is the only one guarded by a null check; the component
            // handlers further down also test syncCache before reading load state from it.
            if (syncCache != null)
            {
                // The subscription goes through SyncCache.Instance rather than the syncCache
                // field, though both refer to the same singleton when this line runs.
                SyncCache.Instance.LoadedComponentsEvent += new SyncCache.LoadedComponentsHandler(Components_LoadedUnloaded);
            }

            scmEventMediator.ComponentAdded += new EventHandler<ComponentOperationEventArgs>(Component_Added);
            scmEventMediator.ComponentCreated += new EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentDeleted += new EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentRenamed += new EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentOwnerChanged += new EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);
            scmEventMediator.ComponentAccessChanged += new EventHandler<ChangeComponentAccessOperationEventArgs>(Component_AccessChanged);
            scmEventMediator.WorkspaceRefreshed += new EventHandler<WorkspaceOperationEventArgs>(Workspace_Refreshed);
            scmEventMediator.WorkspaceGroupRefreshed += new EventHandler<WorkspaceRepositoryEventArgs>(WorkspaceGroup_Refreshed);
            scmEventMediator.WorkspaceGroupsRefreshed += new EventHandler<EventArgs>(WorkspaceGroups_Refreshed);
            scmEventMediator.WorkspaceOwnerChanged += new EventHandler<WorkspaceOwnerChangedEventArgs>(Workspace_OwnerChanged);
        }

        #region Tree Item Computers
        /**
        * Creates a workspace group item for each known repository.
        */
        internal List<TreeItem> PopulateAllWorkspaceGroups(IProgressMonitor monitor)
        {
            // Reserves 120 units. This method reports 10 before the loop and 10 in finally, and
            // Done then closes the monitor whatever is left unreported.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING, 120);
            List<TreeItem> children = new List<TreeItem>();
            // Clears a list that was created empty on the line above, so it has no effect on the
            // result.
            children.Clear();

            try
            {
                monitor.Worked(10);
                // Lists every repository the client knows of, including ones that are not logged
                // in. Those still get a group, shown with the offline tag.
                ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();

                foreach (ITeamRepository repo in repositories)
                {
                    string repoNameString = repo.ConnectionInfo.ShortName;
                    // Any state other than STATE_LOGGED_IN is treated as offline. The short name
                    // is passed into the OFFLINE_WORKSPACE_GROUP_TAG format, so the tag wraps the
                    // name instead of replacing it.
                    if (repo.State != TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        repoNameString = String.Format(ScmUIResources.OFFLINE_WORKSPACE_GROUP_TAG, repo.ConnectionInfo.ShortName);
                    }
                    ScmTreeItem myWorkspaceGroupItem = new ScmTreeItem(repoNameString, ScmTreeItemType.ScmWorkspaceGroup, this.rootItem, repo);

                    // The new item is cleared and given a single placeholder child, so its
                    // workspaces are fetched only when the group is resolved later through
                    // PopulateWorkspacesAndComponentsForRepository or PopulateInBackground.
                    myWorkspaceGroupItem.Clear();
                    myWorkspaceGroupItem.Add(new UnresolvedChildrenPlaceholderItem(myWorkspaceGroupItem));

                    // InsertByName keeps the list ordered by display name. Offline groups are
                    // ordered by their tagged name, not by their bare short name.
                    TreeItem.InsertByName(children, myWorkspaceGroupItem);
                }
            }
            catch (TeamRepositoryException e)
            {
                // A repository failure is only traced. The groups built before the failure are
                // still returned, so the tree may show fewer repositories than are known.
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
            return children;
        }


        /// <summary>
        /// Builds the children of a repository group. The components folder always comes first,
        /// followed by the name-sorted workspaces. The units add up to 10 + 80 + 10 = 100 of the
        /// 120 reserved.
        /// </summary>
        internal List<TreeItem> PopulateWorkspacesAndComponentsForRepository(ScmTreeItem workspaceGroupItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING, 120);
            try
            {
                monitor.Worked(10);
                List<TreeItem> children = new List<TreeItem>();

                // CreateComponentsFolder reads the repository from this item's Handle, so
                // workspaceGroupItem must be a group whose Handle is an ITeamRepository.
                children.Add(CreateComponentsFolder(workspaceGroupItem));

                // Passes refreshFlag false, so the registry may answer from what it already holds.
                // RefreshWorkspaceGroupOnRepositoryLogin passes true after a login.
                List<TreeItem> workspNSubCompAndFolderItems = GetWorkspacesForWorkspaceGroup(workspaceGroupItem, false, new SubProgressMonitor(monitor, 80));

                children.AddRange(workspNSubCompAndFolderItems); // Sub-components as well as workspaces                

                return children;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }


        /// <summary>
        /// Does not call BeginWork itself; it reports straight into the monitor it is given. It
        /// returns an empty list when the group's Handle is not a repository, when the registry
        /// finds no workspaces, or when a TeamRepositoryException is caught.
        /// </summary>
        private List<TreeItem> GetWorkspacesForWorkspaceGroup(ScmTreeItem workspaceGroupItem, bool refreshFlag, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();

            try
            {
                monitor.Worked(10);
                List<WorkspaceWorkingCopy> wspWCs;

                ITeamRepository repo = workspaceGroupItem.Handle as ITeamRepository;

                if (repo != null)
                {
                    // Only workspaces of the current contributor are asked for. refreshFlag is
                    // handed on unchanged and lets the registry decide whether to fetch again.
                    wspWCs = registry.GetCurrentContributorRepositoryWorkspaces(repo, refreshFlag, new SubProgressMonitor(monitor, 70));

                    monitor.Worked(50);

                    SubProgressMonitor subMonitor = new SubProgressMonitor(monitor, 50);
                    // With no workspaces, subMonitor is created but never begun, and the method
                    // returns an empty list after the finally block.
                    if (wspWCs.Count != 0)
                    {
                        // Allows two units per workspace. Only loaded workspaces use one of them,
                        // through the sub-monitor passed to GetComponentsForWorkspace. For
                        // example, 3 workspaces give 6 units.
                        subMonitor.BeginWork(ScmUIResources.FETCHING, wspWCs.Count * 2);
                        foreach (WorkspaceWorkingCopy wspWC in wspWCs)
                        {
                            // Load state is keyed by the repository URI together with the
                            // workspace item id, so workspaces with the same name in two
                            // repositories are told apart.
                            bool isLoadedWorkspace = syncCache.IsWorkspaceLoaded(wspWC.Parent.ConnectionInfo.RepositoryURI, wspWC.DTO.ItemId);
                            String displayString = wspWC.DTO.Name;
                            if (isLoadedWorkspace)
                            {
                                // Only a loaded workspace costs a component lookup. The ids of all
                                // its components are passed to the cache, which uses them to
                                // decide between the partially-loaded suffix and the fully-loaded
                                // suffix.
                                List<ComponentWorkingCopy> comps = registry.GetComponentsForWorkspace(wspWC, new SubProgressMonitor(subMonitor, 1));
                                List<string> componentsLoaded = new List<string>();
                                foreach (ComponentWorkingCopy comp in comps)
                                {
                                    componentsLoaded.Add(comp.ItemId);
                                }
                                bool isPartiallyLoadedWorkspace = syncCache.IsWorkspacePartiallyLoaded(wspWC.Parent.ConnectionInfo.RepositoryURI, wspWC.DTO.ItemId, componentsLoaded);
                                if (isPartiallyLoadedWorkspace)
                                {
                                    // The suffix is appended after a single space. A workspace
                                    // named Dev whose components are only partly loaded is shown
                                    // as Dev followed by a space and SOME_COMPONENTS_LOADED.
                                    // GetDisplayNameForWorkspace builds the same string.
                                    displayString = displayString + " " + ScmUIResources.SOME_COMPONENTS_LOADED;
                                }
                                else
                                {
                                    displayString = displayString + " " + ScmUIResources.WORKSPACE_LOADED;
                                }
                            }

                            // Workspace level tree item
                            ScmTreeItem myWorkspaceItem = new ScmTreeItem(displayString,
                                ScmTreeItemType.ScmWorkspace, workspaceGroupItem, wspWC);

                            // Components are not fetched here. The placeholder child defers them
                            // until the workspace item is expanded or refreshed.
                            myWorkspaceItem.Clear();
                            myWorkspaceItem.Add(new UnresolvedChildrenPlaceholderItem(myWorkspaceItem));

                            TreeItem.InsertByName(children, myWorkspaceItem);
                        }
                    }
                }
            }
            catch (TeamRepositoryException e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

            return children;
        }

        /// <summary>
        /// Replaces a workspace item's component children in place and then regenerates its display
        /// name. The item's Handle must be a WorkspaceWorkingCopy, or the cast throws. The units
        /// are 10 + 50 + 30 + 10 of 100.
        /// </summary>
        private void PopulateChildrenComponentItems(ScmTreeItem myWorkspaceTreeItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);

            try
            {
                monitor.Worked(10);
                List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace((WorkspaceWorkingCopy)myWorkspaceTreeItem.Handle, new SubProgressMonitor(monitor, 50));
                // The old children, including any placeholder, are cleared only after the registry
                // call has returned. If that call throws, the existing children stay.
                myWorkspaceTreeItem.Clear();
                foreach (ComponentWorkingCopy componentWC in components) {
                    ScmTreeItem myComponentItem = new ScmTreeItem(
                        componentWC.DisplayName,
                        ScmTreeItemType.ScmComponent, myWorkspaceTreeItem, componentWC);
                    // A component starts with the icon ScmTreeItem gives it. It switches to
                    // compont_obj.gif only when the sync cache reports that component as loaded in
                    // this workspace and repository.
                    if (syncCache != null)
                    {
                        // Change icon to indicate if component is loaded
                        if (syncCache.IsLoadedComponent(componentWC.Repository.ConnectionInfo.RepositoryURI, componentWC.Parent.ItemId, componentWC.ItemId))
                        {
                            myComponentItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                        }
                    }
                    TreeItem.InsertByName(myWorkspaceTreeItem, myComponentItem);
                }
                // The name is recomputed after the children are replaced, so the loaded suffix
                // matches the current load state.
                myWorkspaceTreeItem.Name = GetDisplayNameForWorkspace((WorkspaceWorkingCopy)myWorkspaceTreeItem.Handle, new SubProgressMonitor(monitor, 30));
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }
        #endregion

        #region Repository Event Handlers
        private void Repository_LoggedIn(object sender, RepositoryOperationEventArgs e)
        {
            // The state is checked again because the event alone does not guarantee the repository
            // is still logged in when the handler runs.
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                // FindWorkspaceGroup may return null when no group exists for the repository. The
                // refresh method checks for that case and then does nothing.
                ScmTreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);

                RefreshWorkspaceGroupOnRepositoryLogin(e.repository, workspaceGroupItem);           
            }
        }

        /// <summary>
        /// Rebuilds a group after login through an OperationRunner with a hidden progress viewer.
        /// The units are 20 + 60 + 2 of 100.
        /// </summary>
        private void RefreshWorkspaceGroupOnRepositoryLogin(ITeamRepository repository, ScmTreeItem workspaceGroupItem)
        {
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
            runner.Run(delegate(object input, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_WORKSPACES, 100);
                try
                {
                    if (workspaceGroupItem != null)
                    {
                        // The offline tag is dropped by writing the bare short name back.
                        workspaceGroupItem.Name = repository.ConnectionInfo.ShortName; // clear "offline" tag
                        workspaceGroupItem.Clear(); // clear "pending..."

                        // Component data for the repository is refreshed before the folder item is
                        // created, so the folder starts from current data when it is expanded.
                        registry.RefreshComponentsForRepository(repository, new SubProgressMonitor(monitor, 20));

                        // The folder is added before the workspaces, which keeps it at index 0.
                        // The later InsertByName calls that pass 1 depend on that position.
                        workspaceGroupItem.Add(CreateComponentsFolder(workspaceGroupItem));

                        // Passes true so the registry refreshes the workspace list instead of
                        // reusing data from before the login.
                        List<TreeItem> wspNSubCompAndFolderItems = GetWorkspacesForWorkspaceGroup(workspaceGroupItem, true, new SubProgressMonitor(monitor, 60));
                        // The returned list is already sorted by name, so a plain Add keeps the
                        // order after the folder.
                        foreach (TreeItem wspItem in wspNSubCompAndFolderItems)
                        {
                            workspaceGroupItem.Add(wspItem); // Sub-components as well as workspaces                                                        
                        }
                    }
                    return null;
                }
                finally
                {
                    monitor.Worked(2);
                    monitor.Done();
                }
            }, new object(), null);
        }

        private void Repository_LoggedOut(object sender, RepositoryOperationEventArgs e)
        {
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_OUT)
            {
                // The registry entries for the repository are dropped first, then the group is
                // re-tagged as offline.
                registry.RemoveWorkspacesForRepository(e.repository);
                registry.RemoveComponentFolderRepository(e.repository);
                ScmTreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
                if (workspaceGroupItem != null)
                {
                    workspaceGroupItem.Name = String.Format(ScmUIResources.OFFLINE_WORKSPACE_GROUP_TAG, e.repository.ConnectionInfo.ShortName);
                    // Clear leaves the group with no children and no placeholder. It is filled
                    // again by RefreshWorkspaceGroupOnRepositoryLogin on the next login, or by a
                    // group refresh.
                    workspaceGroupItem.Clear();
                }
            }
        }

        private void Repository_Removed(object sender, RepositoryOperationEventArgs e)
        {
            if (e.repository != null)
            {
                // Does the same registry cleanup as logout, but the group item is then detached
                // from rootItem entirely instead of being re-tagged.
                registry.RemoveWorkspacesForRepository(e.repository);
                registry.RemoveComponentFolderRepository(e.repository);
                ScmTreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
                if (workspaceGroupItem != null)
                {
                    workspaceGroupItem.Clear();
                    rootItem.Remove(workspaceGroupItem);
                }
            }
        }

        /// <summary>
        /// Builds the group item the same way PopulateAllWorkspaceGroups does for each repository,
        /// then inserts it into rootItem by name.
        /// </summary>
        private void Repository_Added(object sender, RepositoryOperationEventArgs e)
        {
            if (e.repository != null)
            {
                ITeamRepository repo = e.repository;

                string repoNameString = repo.ConnectionInfo.ShortName;
                if (repo.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    repoNameString = String.Format(ScmUIResources.OFFLINE_WORKSPACE_GROUP_TAG, repo.ConnectionInfo.ShortName);
                }
                ScmTreeItem workspaceGroupItem = new ScmTreeItem(repoNameString, ScmTreeItemType.ScmWorkspaceGroup, this.rootItem, repo);

                workspaceGroupItem.Clear();
                workspaceGroupItem.Add(new UnresolvedChildrenPlaceholderItem(workspaceGroupItem));

                TreeItem.InsertByName(this.rootItem, workspaceGroupItem);

                // A repository that is already logged in when it is added is filled at once.
                // Otherwise the group keeps only its placeholder.
                if (e.repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    RefreshWorkspaceGroupOnRepositoryLogin(repo, workspaceGroupItem);
                }
            }
        }
        #endregion Repository Event Handlers

        #region Workspace Event Handlers
        /// <summary>
        /// Compares the current contributor of the workspace's repository with the old owner and
        /// the new owner. If the old owner is me and the new owner is someone else, the workspace
        /// is removed. If the old owner is someone else and the new owner is me, it is added. In
        /// any other case nothing changes.
        /// </summary>
        private void Workspace_OwnerChanged(object sender, WorkspaceOwnerChangedEventArgs e)
        {
            if (e.workspace != null && e.oldContributor != null)
            {
                // This method removes the workspace from the UI tree if I am the old owner and add the workspace to the UI tree if I am the new owner
                Contributor me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.workspace.Parent);
                if (me.ItemId.Equals(e.oldContributor.ItemId) && !me.ItemId.Equals(e.workspace.DTO.Owner.ItemId))
                {
                    RemoveWorkspace(e.workspace);
                }
                else if (!me.ItemId.Equals(e.oldContributor.ItemId) && me.ItemId.Equals(e.workspace.DTO.Owner.ItemId))
                {
                    // Passes an empty component list, because the event carries no components. The
                    // tree item gets a placeholder and resolves its components when opened.
                    AddWorkspace(e.workspace, new List<ComponentWorkingCopy>());
                }
            }
        }

        private void Workspace_Added(object sender, WorkspaceOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                AddWorkspace(e.workspace, e.components);
            }
        }
        
        /// <summary>
        /// The registry is always updated. The tree changes only when the group has no placeholder
        /// left, because a group that still has a placeholder will read the registry when it
        /// resolves.
        /// </summary>
        private void AddWorkspace(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> components)
        {
            registry.AddNewWorkspace(workspace, components);

             //Update view for the repository only if the pending children have been computed i.e. the user has expanded the
             //workspace tree at least once even if it is collapsed now
            ScmTreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, workspace.Parent);
            if (!PendingChildrenComputer.HasUnresolvedChildren(workspaceGroupItem))
            {
                // Uses the bare DTO name without any loaded suffix.
                ScmTreeItem myWorkspaceItem = new ScmTreeItem(workspace.DTO.Name, ScmTreeItemType.ScmWorkspace, workspaceGroupItem, workspace);
                myWorkspaceItem.Clear();
                myWorkspaceItem.Add(new UnresolvedChildrenPlaceholderItem(myWorkspaceItem));
                // The start index 1 keeps the new workspace after the components folder, which the
                // population code places at index 0.
                TreeItem.InsertByName(workspaceGroupItem, myWorkspaceItem, 1);
            }
        }
        
        private void Workspace_Deleted(object sender, WorkspaceOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                RemoveWorkspace(e.workspace);
            }
        }

        /// <summary>
        /// Mirrors AddWorkspace. The registry entry is removed regardless of tree state, and the
        /// item is removed only from a group whose children are already resolved.
        /// </summary>
        private void RemoveWorkspace(WorkspaceWorkingCopy workspace)
        {
            registry.RemoveWorkspace(workspace);

             //Update view for the repository only if the pending children have been computed i.e. the user has expanded the
             //workspace tree at least once even if it is collapsed now
            ScmTreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, workspace.Parent);
            if (!PendingChildrenComputer.HasUnresolvedChildren(workspaceGroupItem))
            {
                // The lookup searches the whole tree from rootItem, but the removal is done on
                // workspaceGroupItem, the group found for the workspace's repository.
                TreeItem itemToDelete = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, workspace);
                if (itemToDelete != null)
                {
                    workspaceGroupItem.Remove(itemToDelete);
                }
            }
        }      

        /// <summary>
        /// Acts only when the current contributor owns the refreshed workspace. The work runs
        /// through an OperationRunner, and the registry's refreshed copy replaces the item's
        /// Handle.
        /// </summary>
        private void Workspace_Refreshed(object sender, WorkspaceOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                Contributor me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.workspace.Parent);
                if (me.ItemId.Equals(e.workspace.DTO.Owner.ItemId))
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(delegate(object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_WORKSPACES, 100);
                        try
                        {
                            monitor.Worked(10);         

                            // RefreshWorkspace may return null, in which case neither the registry
                            // components nor the tree are touched.
                            WorkspaceWorkingCopy wwc = registry.RefreshWorkspace(e.workspace, new SubProgressMonitor(monitor, 20));
                            if (wwc != null)
                            {
                                // Locks the refreshed working copy. The component handlers lock
                                // the copy returned by registry.GetWorkspace, so that updates to
                                // the same workspace are serialized when the registry returns the
                                // same object.
                                lock (wwc)
                                {
                                    // First refresh all components because they may have changed. No need to refresh whole tree
                                    registry.RefreshComponentsForWorkspace(wwc, new SubProgressMonitor(monitor, 20));

                                    //Update view for the repository only if the pending children have been computed i.e. the user has expanded the
                                    //workspace tree at least once even if it is collapsed now
                                    // Now update only those workspaces that have changed
                                    ScmTreeItem myWorkspaceItem = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, wwc);
                                    if (myWorkspaceItem != null)
                                    {
                                        string wsNameShown = myWorkspaceItem.Name;
                                        // Compares the shown name, which may carry a loaded
                                        // suffix, with the bare DTO name. A loaded workspace Dev
                                        // shown with WORKSPACE_LOADED appended never equals Dev,
                                        // so it is renamed and re-sorted on every refresh.
                                        if (!wsNameShown.Equals(e.workspace.DTO.Name))
                                        {
                                            registry.UpdateWorkspace(wwc); // Update the comps as well

                                            myWorkspaceItem.Name = GetDisplayNameForWorkspace(wwc, new SubProgressMonitor(monitor, 20));
                                            // Refresh the tree item by removing and reinserting in the right order. (need not worry about sorting order on whether
                                            // the item is linked or unlinked
                                            TreeItem parent = myWorkspaceItem.Parent;
                                            // Removing and reinserting puts the item back at its
                                            // sorted position under the new name, starting after
                                            // index 0 where the components folder sits.
                                            parent.Remove(myWorkspaceItem);
                                            TreeItem.InsertByName(parent, myWorkspaceItem, 1);
                                        }

                                        // The Handle is replaced with the refreshed copy before
                                        // the tooltip and children are rebuilt, so both read the
                                        // new data.
                                        myWorkspaceItem.Handle = wwc;
                                        myWorkspaceItem.SetTooltip();
                                        PopulateChildrenComponentItems(myWorkspaceItem, new SubProgressMonitor(monitor, 20));
                                    }
                                }
                            }
                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }, new object(), null);
                }
            }

        }

        /// <summary>
        /// Runs entirely inside the runner. It reserves 10 units, of which 8 go to building the
        /// display name and 1 is reported in finally.
        /// </summary>
        private void Workspace_Renamed(object sender, WorkspaceOperationEventArgs e)
        {
            OperationRunner<object, object> renamedRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
            renamedRunner.Run(delegate(object input, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_WORKSPACES, 10);

                try
                {
                    if (e.workspace != null)
                    {
                        //Update view for the repository only if the pending children have been computed i.e. the user has expanded the
                        //workspace tree at least once even if it is collapsed now
                        TreeItem myWorkspaceItem = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, e.workspace);
                        if (myWorkspaceItem != null)
                        {
                            // The registry is updated only when the workspace is shown in the
                            // tree. A renamed workspace that is not in the tree is left as it is
                            // here.
                            registry.UpdateWorkspace(e.workspace); // Update the comps as well

                            myWorkspaceItem.Name = GetDisplayNameForWorkspace(e.workspace, new SubProgressMonitor(monitor, 8));

                            // Refresk the tree item by removing and reinserting in the right order. (need not worry about sorting order on whether
                            // the item is linked or unlinked
                            TreeItem parent = myWorkspaceItem.Parent;
                            parent.Remove(myWorkspaceItem);
                            TreeItem.InsertByName(parent, myWorkspaceItem, 1);
                        }
                    }
                    return null;
                }
                finally
                {
                    monitor.Worked(1);
                    monitor.Done();
                }
            }, new object(), null);
        }


        /// <summary>
        /// Rebuilds one repository group. When the event comes from a TreeView, the work goes to a
        /// PendingChildrenComputer bound to that view's Dispatcher. Otherwise it runs in an
        /// OperationRunner, and the results are inserted directly.
        /// </summary>
        private void WorkspaceGroup_Refreshed(object sender, WorkspaceRepositoryEventArgs e)
        {
            TreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
            // The group is cleared before the lock is taken, and the rebuild happens while holding
            // the lock on the group item.
            workspaceGroupItem.Clear();
            lock(workspaceGroupItem) {
                if (sender is TreeView)
                {
                    TreeView tv = sender as TreeView;
                    PendingChildrenComputer pendingComputer = new PendingChildrenComputer(tv.Dispatcher);
                    pendingComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
                    // The placeholder is added before StartPendingChildrenComputation runs, so the
                    // computer has an unresolved child to replace with the result of
                    // PopulateInBackground.
                    workspaceGroupItem.Add(new UnresolvedChildrenPlaceholderItem(workspaceGroupItem));
                    pendingComputer.StartPendingChildrenComputation(workspaceGroupItem);
                }
                else
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(delegate(object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_WORKSPACES, 100);
                        try
                        {
                            // Handle is an ITeamRepository here, so PopulateInBackground returns
                            // the components folder first, followed by the refreshed workspaces.
                            List<TreeItem> newChildren = PopulateInBackground(workspaceGroupItem, new SubProgressMonitor(monitor, 80));
                            foreach (TreeItem child in newChildren)
                            {
                                TreeItem.InsertByName(workspaceGroupItem, child);
                            }

                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }, new object(), null);
                }
            }
        }
        
        /// <summary>
        /// Does the same as WorkspaceGroup_Refreshed for the whole tree under rootItem. In the
        /// runner branch the clear happens inside the delegate, right before the repopulation.
        /// </summary>
        private void WorkspaceGroups_Refreshed(object sender, EventArgs e)
        {
            lock (this.rootItem)
            {
                if (sender is TreeView)
                {
                    TreeView tv = sender as TreeView;
                    PendingChildrenComputer pendingComputer = new PendingChildrenComputer(tv.Dispatcher);
                    pendingComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
                    rootItem.Clear();
                    rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
                    pendingComputer.StartPendingChildrenComputation(rootItem);
                }
                else
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(delegate(object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_WORKSPACES, 100);
                        try
                        {
                            monitor.Worked(10);
                            rootItem.Clear();
                            // rootItem's Handle is expected to be a DummyHandle, which makes
                            // PopulateInBackground refresh every workspace and rebuild every
                            // repository group.
                            List<TreeItem> newChildren = PopulateInBackground(rootItem, new SubProgressMonitor(monitor, 80));
                            foreach (TreeItem child in newChildren)
                            {
                                TreeItem.InsertByName(rootItem, child);
                            }

                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }, new object(), null);
                }
            }
        }

        /// <summary>
        /// Chooses what to build from the parent's Handle type. A DummyHandle gives all repository
        /// groups, an ITeamRepository gives the components folder plus workspaces, and a
        /// WorkspaceWorkingCopy gives its components. Any other handle gives an empty list.
        /// </summary>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING, 120);
            try
            {
                monitor.Worked(10);
                Object obj = parent.Handle;
                if (obj is DummyHandle)
                {
                    registry.RefreshWorkspaces(new SubProgressMonitor(monitor, 60));
                    // The same monitor is handed on. PopulateAllWorkspaceGroups begins and
                    // finishes it again, and then the finally block here reports on it once more.
                    return PopulateAllWorkspaceGroups(monitor);
                }
                else if (obj is ITeamRepository)
                {
                    // Unlike the login path, this forces a refresh of the repository's workspaces.
                    // They are inserted with bare names, without the loaded suffix.
                    List<WorkspaceWorkingCopy> wswcs = registry.RefreshWorkspacesForRepository(obj as ITeamRepository, new SubProgressMonitor(monitor, 40));

                    foreach (WorkspaceWorkingCopy wswc in wswcs)
                    {
                        ScmTreeItem myWorkspaceItem = new ScmTreeItem(wswc.DTO.Name, ScmTreeItemType.ScmWorkspace, parent, wswc);
                        myWorkspaceItem.Add(new UnresolvedChildrenPlaceholderItem(myWorkspaceItem));
                        TreeItem.InsertByName(children, myWorkspaceItem);
                    }

                    registry.RefreshComponentsForRepository(obj as ITeamRepository, new SubProgressMonitor(monitor, 40));
                    // The folder is inserted at index 0 after the workspaces are sorted, so it
                    // stays first no matter how the names compare.
                    children.Insert(0, CreateComponentsFolder(parent));
                }
                else if (obj is WorkspaceWorkingCopy)
                {
                    WorkspaceWorkingCopy wwc = obj as WorkspaceWorkingCopy;

                    // Looks up the registry's own copy of the workspace. If the registry no longer
                    // knows it, an empty list is returned.
                    WorkspaceWorkingCopy newWWC = registry.GetWorkspace(wwc);

                    if (newWWC != null)
                    {
                        // The whole 100-unit sub-monitor goes to the component refresh, on top of
                        // the 10 units already reported out of the 120 reserved.
                        List<ComponentWorkingCopy> comps = registry.RefreshComponentsForWorkspace(newWWC, new SubProgressMonitor(monitor, 100));

                        if (comps.Count != 0)
                        {
                            foreach (ComponentWorkingCopy comp in comps)
                            {
                                ScmTreeItem item = new ScmTreeItem(comp.DisplayName, ScmTreeItemType.ScmComponent, parent, comp);
                                if (syncCache != null)
                                {
                                    // Change icon to indicate if component is loaded
                                    if (syncCache.IsLoadedComponent(comp.Repository.ConnectionInfo.RepositoryURI,comp.Parent.ItemId, comp.ItemId))
                                    {
                                        item.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                                    }
                                }
                                TreeItem.InsertByName(children, item);
                            }
                        }
                    }
                }

                return children;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Builds the components folder for a repository group. The parent's Handle must be an
        /// ITeamRepository, because that repository and its current contributor are used to build
        /// the ComponentFolderWorkingCopy.
        /// </summary>
        private TreeItem CreateComponentsFolder(TreeItem parent)
        {
            ITeamRepository repo = parent.Handle as ITeamRepository;
            Contributor me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repo);
            ScmTreeItem item = new ScmTreeItem(ScmUIResources.COMPONENTS, ScmTreeItemType.ScmComponentFolder, parent,
                new ComponentFolderWorkingCopy(repo, me));
            // Like the other lazy nodes, the folder starts with only a placeholder and is filled
            // by PopulateComponentsForFolder.
            item.Clear();
            item.Add(new UnresolvedChildrenPlaceholderItem(item));
            return item;
        }

        /// <summary>
        /// Lists the components the registry returns for the folder's repository and current
        /// contributor. A folder without a ComponentFolderWorkingCopy handle, or without a
        /// repository, gives an empty list.
        /// </summary>
        internal List<TreeItem> PopulateComponentsForFolder(ScmTreeItem parentItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 120);
            try
            {
                monitor.Worked(10);
                List<TreeItem> children = new List<TreeItem>();
                ComponentFolderWorkingCopy folder = parentItem.Handle as ComponentFolderWorkingCopy;
                if (folder != null)
                {
                    ITeamRepository repo = folder.Repository;
                    if (repo != null)
                    {
                        List<ComponentWorkingCopy> comps = registry.GetComponentsForContributor(repo, new SubProgressMonitor(monitor, 80));
                        foreach (ComponentWorkingCopy comp in comps)
                        {
                            // Items in the folder use the name that includes access information,
                            // and always show the loaded icon with an extra overlay.
                            // UpdateComponent keeps this same naming when a component is renamed.
                            ScmTreeItem myComponentItem = new ScmTreeItem(comp.DisplayNameWithAccess,
                                ScmTreeItemType.ScmComponent, parentItem, comp);
                            myComponentItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                            myComponentItem.Overlay2 = ScmTreeItemUtil.GetIconUri("mycompnt_ovr.gif");
                            myComponentItem.SetTooltip();
                            TreeItem.InsertByName(children, myComponentItem);
                        }
                    }
                }
                return children;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }      
        }

        /// <summary>
        /// Handles a new component. Workspace updates are skipped when the event comes from an
        /// editor context, but the contributor's components folder is updated in every case.
        /// </summary>
        private void Component_Created(object sender, ComponentOperationEventArgs e)
        {            
            // Add components to child if missing
            if (e.workspace != null && !e.optionalEditorContext)
            {
                WorkspaceWorkingCopy newWWC = registry.GetWorkspace(e.repository, e.workspace);

                if (newWWC != null)
                {
                    lock (newWWC)
                    {
                        // The registry gets the event's component list as the workspace's complete
                        // set before the tree is searched, so the workspace's registry data
                        // changes even when its item is not shown.
                        registry.SetAllComponentsForWorkspace(newWWC, e.components);
                        TreeItem item = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, newWWC);
                        if (item != null)
                        {
                            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                                runner.Run(delegate(object input, IProgressMonitor monitor)
                                {
                                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                                    try
                                    {
                                        // The tree item is found before the runner starts and is
                                        // rebuilt inside the runner from the registry set above.
                                        PopulateChildrenComponentItems((ScmTreeItem)item, new SubProgressMonitor(monitor, 80));
                                        return null;
                                    }
                                    finally
                                    {
                                        monitor.Worked(10);
                                        monitor.Done();
                                    }
                                }, new object(), null);
                            
                        }
                        // The node is not expanded and thus we would not have gotten the items
                    }
                }
            }
            // Runs even when e.workspace is null, so a component created outside any workspace
            // still reaches the owner's folder.
            AddNewComponentsToFolder(e.repository, e.components);
        }

        /// <summary>
        /// Keeps only the components owned by the current contributor, adds them to the registry,
        /// and rebuilds the repository's components folder when one is shown.
        /// </summary>
        private void AddNewComponentsToFolder(ITeamRepository repository, List<ComponentWorkingCopy> comps)
        {
            // I'm the current user, add a new folder in memory and on screen
            List<ComponentWorkingCopy> myComponents = new List<ComponentWorkingCopy>();
            Contributor me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repository);
            foreach (ComponentWorkingCopy component in comps)
            {
                // Ownership is matched by item id. Components owned by others are left out of the
                // registry call; when none match, the list passed is empty, and the folder is
                // still rebuilt when one is shown.
                if (component.OwnerId.Equals(me.ItemId)) 
                {
                    myComponents.Add(component);
                }
            }
            registry.AddComponentsForContributor(repository, myComponents);

            // Update UI
            ScmTreeItem folderItem = GetComponentFolder(repository);
            if (folderItem != null)
            {
                OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                runner.Run(delegate(object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_STREAMS, 100);
                    try
                    {
                        // The folder is cleared and refilled from the registry. Any expanded state
                        // of its old children is lost, while the order is restored by
                        // InsertByName.
                        folderItem.Clear();
                        List<TreeItem> children = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 80));
                        foreach (TreeItem child in children)
                        {
                            TreeItem.InsertByName(folderItem, child);
                        }
                        return null;
                    }
                    finally
                    {
                        monitor.Worked(10);
                        monitor.Done();
                    }
                }, new object(), null);
            }
        }

        /// <summary>
        /// Like Component_Created but with no editor-context check and no folder update. The
        /// registry set is replaced for the workspace, and the item's children are rebuilt only
        /// when the item is shown.
        /// </summary>
        private void Component_Added(object sender, ComponentOperationEventArgs e)
        {
            // Add components to child if missing
            if (e.workspace != null)
            {
                WorkspaceWorkingCopy newWWC = registry.GetWorkspace(e.repository, e.workspace);

                if (newWWC != null)
                {
                    lock (newWWC)
                    {
                        registry.SetAllComponentsForWorkspace(newWWC, e.components);
                        TreeItem item = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, newWWC);
                        if (item != null)
                        {
                            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            runner.Run(delegate(object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_STREAMS, 100);
                                try
                                {
                                    PopulateChildrenComponentItems((ScmTreeItem)item, new SubProgressMonitor(monitor, 80));
                                    return null;
                                }
                                finally
                                {
                                    monitor.Worked(10);
                                    monitor.Done();
                                }
                            }, new object(), null);

                        }
                        // The node is not expanded and thus we would not have gotten the items
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the added and created handlers, the registry is changed only after the
        /// workspace's tree item is found. A deletion for a workspace that is not shown leaves its
        /// registry components as they were.
        /// </summary>
        private void Component_Deleted(object sender, ComponentOperationEventArgs e)
        {
            //Remove components
            if (e.workspace != null)
            {
                WorkspaceWorkingCopy newWWC = registry.GetWorkspace(e.repository, e.workspace);

                if (newWWC != null)
                {
                    lock (newWWC)
                    {
                        TreeItem item = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, newWWC);
                        if (item != null)
                        {
                            // Update wspWC
                            if (!e.IdsOnly)
                            {
                                registry.RemoveComponentsFromWorkspace(newWWC, e.components);
                            }
                            else
                            {
                                registry.RemoveComponentsFromWorkspace(newWWC, e.componentIds);
                            }
                            
                            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            runner.Run(delegate(object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                                try
                                {
                                    PopulateChildrenComponentItems((ScmTreeItem)item, new SubProgressMonitor(monitor, 90));
                                    return null;
                                }
                                finally
                                {
                                    monitor.Worked(10);
                                    monitor.Done();
                                }
                            }, new object(), null); 
                        }
                        // The node is not expanded and thus we would not have gotten the items
                    }

                }

            }
        }

        /// <summary>
        /// Applies renamed components to every workspace in the registry, then renames the matching
        /// tree items under the event's repository.
        /// </summary>
        private void Component_Updated(object sender, ComponentOperationEventArgs e)
        {          
            if (e.components != null)
            {
                registry.UpdateComponentsInAllWorkspaces(e.components);

                foreach (ComponentWorkingCopy wcomp in e.components)
                {
                    UpdateComponent(e.repository, wcomp);
                }
            }
        }

        /// <summary>
        /// Walks the children of rootItem and then each group's children, looking for the component
        /// under workspaces and under the components folder. A group whose Handle is not an
        /// ITeamRepository is searched no matter which repository the event came from.
        /// </summary>
        private void UpdateComponent(ITeamRepository repository, ComponentWorkingCopy component)
        {
            IEnumerator<TreeItem> rootEnumerator = (IEnumerator<TreeItem>)rootItem.GetEnumerator();
            rootEnumerator.Reset();
            while (rootEnumerator.MoveNext())
            {
                Object obj = rootEnumerator.Current;
                ScmTreeItem node = obj as ScmTreeItem;
                if (node != null)
                {
                    ITeamRepository repoHandle = node.Handle as ITeamRepository;
                    if (repoHandle == null || new RepositoryComparer().Equals(repoHandle, repository))
                    {
                        IEnumerator<TreeItem> workEnum = (IEnumerator<TreeItem>)node.GetEnumerator();
                        workEnum.Reset();

                        while (workEnum.MoveNext())
                        {
                            ScmTreeItem wspNode = workEnum.Current as ScmTreeItem;
                            if (wspNode != null)
                            {
                                ScmTreeItem itemToUpdate = wspNode.FindComponentChild(component.ItemId);
                                if (itemToUpdate != null)
                                {
                                    // Items under the components folder keep the name that
                                    // includes access information; items under a workspace use the
                                    // plain name, matching how each list builds its items.
                                    if (wspNode.Handle is ComponentFolderWorkingCopy)
                                    {
                                        itemToUpdate.Name = component.DisplayNameWithAccess;
                                        itemToUpdate.SetTooltip();
                                    }
                                    else
                                    {
                                        itemToUpdate.Name = component.DisplayName;
                                        itemToUpdate.SetTooltip();
                                    }
                                    // Removing and reinserting moves the renamed item to its new
                                    // sorted position among its siblings.
                                    wspNode.Remove(itemToUpdate);
                                    TreeItem.InsertByName(wspNode, itemToUpdate);
                                }
                            }
                        }
                    }
                }
            }
        }


        //Though the call for this comes from the change access code
        //and even though we are adding
        //the component to the registry, its not going to be found when
        //we look for it because the change access dialog has not allowed us to 
        //find our streams that contain the component. i.e. we are setting access
        //on the flow target first 
        private void Component_AccessChanged(object sender, ChangeComponentAccessOperationEventArgs e)
        {
            // Wraps the single changed component in a list, because the registry update methods
            // take lists.
            List<ComponentWorkingCopy> myComponents = new List<ComponentWorkingCopy>();
            myComponents.Add(e.component);
            registry.UpdateComponentsInAllWorkspaces(myComponents);

            // Every connected project area has its streams updated with the changed component as
            // well as all workspaces.
            List<ProjectAreaWorkingCopy> connectedPAs = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
            foreach (ProjectAreaWorkingCopy pa in connectedPAs)
            {
                registry.UpdateComponentsInAllStreams(pa, myComponents);
            }

            Contributor me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.repository);
            // Only the owner's components folder is touched. For any other contributor, only the
            // workspace and stream data are updated.
            if (me.ItemId.Equals(e.component.OwnerId))
            {
                // I'm the current user, add a new folder in memory and on screen
                registry.UpdateComponentForContributor(e.repository, e.component);
                ScmTreeItem folderItem = GetComponentFolder(e.repository);
                if (folderItem != null)
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(delegate(object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                        try
                        {
                            monitor.Worked(10);
                            folderItem.Clear();
                            List<TreeItem> children = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 80));
                            foreach (TreeItem child in children)
                            {
                                TreeItem.InsertByName(folderItem, child);
                            }
                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }, new object(), null);
                }
            }
        }

        private void Component_OwnerChanged(object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            // Spreads the owner change to workspaces and streams first, just as
            // Component_AccessChanged does, before checking who the current contributor is.
            List<ComponentWorkingCopy> myComponents = new List<ComponentWorkingCopy>();
            myComponents.Add(e.component);
            registry.UpdateComponentsInAllWorkspaces(myComponents);

            List<ProjectAreaWorkingCopy> connectedPAs = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
            foreach (ProjectAreaWorkingCopy pa in connectedPAs)
            {
                registry.UpdateComponentsInAllStreams(pa, myComponents);
            }

            Contributor me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.repository);

            // The old-owner branch returns early. If the old and new owner ids are both the
            // current contributor, only the removal branch runs.
            if (me.ItemId.Equals(e.oldOwnerId))
            {
                // I'm the old user, need to remmove from in memory and on screen
                registry.RemoveComponentsForContributor(e.repository, myComponents);
                ScmTreeItem folderItem = GetComponentFolder(e.repository);
                if (folderItem != null)
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(delegate(object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                        try
                        {
                            monitor.Worked(10);
                            folderItem.Clear();
                            List<TreeItem> children = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 80));
                            foreach (TreeItem child in children)
                            {
                                TreeItem.InsertByName(folderItem, child);
                            }
                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }, new object(), null); 
                }
                return;
            }

            // For a new owner the component is added to the registry list and the folder is
            // rebuilt. A contributor who is neither the old nor the new owner sees no folder
            // change.
            if (me.ItemId.Equals(e.newOwnerId))
            {
                // I'm the new user, add a new folder in memory and on screen
                registry.AddComponentsForContributor(e.repository, myComponents); 
                ScmTreeItem folderItem = GetComponentFolder(e.repository);
                if (folderItem != null)
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(delegate(object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                        try
                        {
                            monitor.Worked(10);
                            folderItem.Clear();
                            List<TreeItem> children = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 80));
                            foreach (TreeItem child in children)
                            {
                                TreeItem.InsertByName(folderItem, child);
                            } 
                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }, new object(), null);
                }
            }
        }

        /// <summary>
        /// Returns the first child with a ComponentFolderWorkingCopy handle under the group
        /// matching the repository, or null if the group or the folder is not in the tree. Unlike
        /// UpdateComponent, groups with a non-repository Handle are skipped.
        /// </summary>
        private ScmTreeItem GetComponentFolder(ITeamRepository repository)
        {
            IEnumerator<TreeItem> rootEnumerator = (IEnumerator<TreeItem>)rootItem.GetEnumerator();
            rootEnumerator.Reset();
            while (rootEnumerator.MoveNext())
            {
                ScmTreeItem repoNode = rootEnumerator.Current as ScmTreeItem;
                if (repoNode != null)
                {
                    ITeamRepository repoHandle = repoNode.Handle as ITeamRepository;
                    if (repoHandle != null && new RepositoryComparer().Equals(repository, repoHandle))
                    {
                        IEnumerator<TreeItem> folderEnum = repoNode.GetEnumerator();
                        while (folderEnum.MoveNext())
                        {
                            if (folderEnum.Current.Handle is ComponentFolderWorkingCopy)
                            {
                                return folderEnum.Current as ScmTreeItem;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private void Components_LoadedUnloaded(object sender, SyncCache.LoadedComponentsEventArgs e)
        {
            // The workspace list and the loaded-component list are captured before the runner
            // starts, and the delegate works from those captured lists.
            List<WorkspaceWorkingCopy> myWorkspaces = registry.GetWorkspaces();
            List<SyncCache.LoadedComponent> loadedComponents = e.LoadedComponents;
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
            runner.Run(delegate(object input, IProgressMonitor monitor)
            {
                // The budget is two units per registry workspace plus four. For example, 5
                // workspaces give 14 units.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, myWorkspaces.Count * 2 + 4);
                try
                {
                    foreach (WorkspaceWorkingCopy wwc in myWorkspaces)
                    {
                        // Workspaces that are not in the tree are skipped. Their names and icons
                        // are built fresh when their items are created later.
                        ScmTreeItem itemEntry = FindWorkspaceTreeItem(wwc.DTO.ItemId);

                        if (itemEntry != null)
                        {
                            monitor.Worked(2);
                            // Workspace is in the tree
                            // We only change the display string. The underlying items is updated only when expanded
                            List<ComponentWorkingCopy> comps = registry.GetComponentsForWorkspace(wwc, new SubProgressMonitor(monitor, 1));

                            // The name is regenerated so the loaded suffix follows the new load
                            // state, even for workspace items that have not been expanded.
                            itemEntry.Name = GetDisplayNameForWorkspace(wwc, new SubProgressMonitor(monitor, 1)); // regenerate name

                            foreach (ComponentWorkingCopy comp in comps)
                            {
                                bool isLoaded = false;
                                // See if the loaded components array has an entry for this workspace
                                ScmTreeItem compItem = itemEntry.FindComponentChild(comp.ItemId);
                                if (compItem != null)
                                {
                                    foreach (SyncCache.LoadedComponent loadComp in loadedComponents)
                                    {
                                        string wspItemId = loadComp.workspaceItemId;
                                        string compItemId = loadComp.componentItemId;
                                        // A component counts as loaded only when the workspace
                                        // item id, the repository URI and the component item id
                                        // all match one entry in the event's list. The same
                                        // component in another workspace does not match.
                                        if (wwc.DTO.ItemId.Equals(wspItemId) && wwc.Parent.ConnectionInfo.RepositoryURI.Equals(loadComp.repositoryUrl) && comp.ItemId.Equals(compItemId))
                                        {
                                            isLoaded = true;
                                            break;
                                        }
                                    }
                                    if (isLoaded)
                                    {
                                        compItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                                    }
                                    else
                                    {
                                        compItem.Icon = ScmTreeItemUtil.GetIconUri("compont_unld_obj.gif");
                                    }
                                }
                            }                         

                        }
                    }
                    return null;
                }
                finally
                {
                    monitor.Worked(2);
                    monitor.Done();
                }
            }, new object(), null);
        }

        /// <summary>
        /// Builds the name shown for a workspace: the bare DTO name, followed by a space and one of
        /// two suffixes when the sync cache reports the workspace as loaded. The component list is
        /// fetched even when the workspace is not loaded and the list is not used.
        /// </summary>
        private string GetDisplayNameForWorkspace(WorkspaceWorkingCopy workspace, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.RENAME, 100);
            try
            {
                List<ComponentWorkingCopy> comps = registry.GetComponentsForWorkspace(workspace, new SubProgressMonitor(monitor, 80));
                List<string> componentsLoaded = new List<string>();
                bool isLoadedWorkspace = syncCache.IsWorkspaceLoaded(workspace.Parent.ConnectionInfo.RepositoryURI, workspace.DTO.ItemId);
                string displayString = workspace.DTO.Name;
                // An unloaded workspace keeps its bare name, so its shown name equals the DTO
                // name, which is what Workspace_Refreshed compares against.
                if (isLoadedWorkspace)
                {
                    foreach (ComponentWorkingCopy comp in comps)
                    {
                        componentsLoaded.Add(comp.ItemId);
                    }
                    bool isPartiallyLoadedWorkspace = syncCache.IsWorkspacePartiallyLoaded(workspace.Parent.ConnectionInfo.RepositoryURI, workspace.DTO.ItemId, componentsLoaded);
                    if (isPartiallyLoadedWorkspace)
                    {
                        displayString = displayString + " " + ScmUIResources.SOME_COMPONENTS_LOADED;
                    }
                    else
                    {
                        displayString = displayString + " " + ScmUIResources.WORKSPACE_LOADED;
                    }
                }
                return displayString;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Returns the same component items that PopulateChildrenComponentItems builds, without
        /// modifying the workspace item. The caller's monitor is handed to the registry directly,
        /// with no BeginWork or Done here.
        /// </summary>
        internal List<TreeItem> RepopulateWorkspace(ScmTreeItem myWorkspaceTreeItem, IProgressMonitor monitor)
        {
            List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace((WorkspaceWorkingCopy)myWorkspaceTreeItem.Handle, monitor);
            List<TreeItem> children = new List<TreeItem>();
            foreach (ComponentWorkingCopy componentWC in components)
            {
                ScmTreeItem myComponentItem = new ScmTreeItem(
                    componentWC.DisplayName,
                    ScmTreeItemType.ScmComponent, myWorkspaceTreeItem, componentWC);
                if (syncCache != null)
                {
                    // Change icon to indicate if component is loaded
                    if (syncCache.IsLoadedComponent(componentWC.Repository.ConnectionInfo.RepositoryURI, componentWC.Parent.ItemId, componentWC.ItemId))
                    {
                        myComponentItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                    }
                }
                // Sorting is done by inserting into the list, so the caller gets the items already
                // ordered by name.
                TreeItem.InsertByName(children, myComponentItem);
            }
            return children;
        }

        /**
        * Finds the ScmTreeItem corresponding to the given item Id inside the myWorkspaces node.
        *
        * @param itemId
        * @return
        */
        public ScmTreeItem FindWorkspaceTreeItem(String itemId)
        {
            // Find the UI Item corresponding to the wsp item id
            IEnumerator<TreeItem> rootEnumerator = (IEnumerator<TreeItem>)rootItem.GetEnumerator();
            // Searches only two levels, workspace groups and then their children, and returns the
            // first item whose workspace item id matches. The components folder and items whose
            // Handle is not a workspace are passed over.
            rootEnumerator.Reset();
            while (rootEnumerator.MoveNext())
            {
                ScmTreeItem repoNode = rootEnumerator.Current as ScmTreeItem;
                if (repoNode != null)
                {
                    IEnumerator<TreeItem> folderEnum = repoNode.GetEnumerator();
                    while (folderEnum.MoveNext())
                    {
                        ScmTreeItem folder = folderEnum.Current as ScmTreeItem;
                        if (folder != null && folder.Handle is WorkspaceWorkingCopy)
                        {
                            WorkspaceWorkingCopy wswc = folder.Handle as WorkspaceWorkingCopy;
                            if (wswc.DTO.ItemId.Equals(itemId))
                            {
                                return folder;
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        /*****************Remove event subscriptions*********************/
        internal void RemoveSubscriptions()
        {
            // Detaches the handlers listed below. A freshly built delegate removes the earlier
            // subscription because delegates compare equal by target and method.
            repositoryEventMediator.RepositoryLoggedIn -= new EventHandler<RepositoryOperationEventArgs>(Repository_LoggedIn);
            repositoryEventMediator.RepositoryLoggedOut -= new EventHandler<RepositoryOperationEventArgs>(Repository_LoggedOut);

            scmEventMediator.WorkspaceCreated -= new EventHandler<WorkspaceOperationEventArgs>(Workspace_Added);
            scmEventMediator.WorkspaceDeleted -= new EventHandler<WorkspaceOperationEventArgs>(Workspace_Deleted);
            scmEventMediator.WorkspaceRenamed -= new EventHandler<WorkspaceOperationEventArgs>(Workspace_Renamed);

            if (syncCache != null)
            {
                SyncCache.Instance.LoadedComponentsEvent -= new SyncCache.LoadedComponentsHandler(Components_LoadedUnloaded);
            }

            scmEventMediator.ComponentAdded -= new EventHandler<ComponentOperationEventArgs>(Component_Added);
            scmEventMediator.ComponentCreated -= new EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentDeleted -= new EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentRenamed -= new EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentOwnerChanged -= new EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);
            scmEventMediator.WorkspaceRefreshed -= new EventHandler<WorkspaceOperationEventArgs>(Workspace_Refreshed);
            scmEventMediator.WorkspaceGroupRefreshed -= new EventHandler<WorkspaceRepositoryEventArgs>(WorkspaceGroup_Refreshed);
            scmEventMediator.WorkspaceGroupsRefreshed -= new EventHandler<EventArgs>(WorkspaceGroups_Refreshed);
            scmEventMediator.WorkspaceOwnerChanged -= new EventHandler<WorkspaceOwnerChangedEventArgs>(Workspace_OwnerChanged);
        }
    }
}
