/*
 * Keeps a tree of workspace groups, workspaces and components in step with the repository and SCM
 * events it subscribes to. A caller builds it around a root TreeItem: PopulateAllWorkspaceGroups
 * makes one group item per known repository, PopulateWorkspacesAndComponentsForRepository and
 * PopulateInBackground fill a group with an optional components folder and its workspaces, and the
 * components under a workspace are filled later. After that, event handlers patch the tree in
 * place. Each one updates the shared WorkspaceRegistry first, then finds the affected node by
 * handle or item id and rebuilds or re-sorts it, often inside an OperationRunner delegate.
 * Unfetched levels hold an UnresolvedChildrenPlaceholderItem, and Cleanup must be called to detach
 * the handlers from the mediators.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.process.common;
using com.ibm.team.process.client.internalimpl;
using Resources = com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.teamartifact.workspace
{
    public class MWDataProvider
    {

        /// <summary>
        /// Node that every workspace group hangs under. Every handler and finder starts its search
        /// here, so it must be set before any event can arrive.
        /// </summary>
        TreeItem rootItem;

        /// <summary>
        /// Static, so every provider instance subscribes to the same SCM event source.
        /// </summary>
        private static ScmEventMediator scmEventMediator = ScmEventMediator.DefaultInstance;
        /// <summary>
        /// Source of login, logout, add and remove events for repositories. It is fetched once per
        /// instance.
        /// </summary>
        private ITeamRepositoryEventMediator repositoryEventMediator = TeamPlatform.GetTeamRepositoryEventMediator();
        /// <summary>
        /// Registry shared by all instances. Handlers change it before touching the tree, because
        /// the populate methods rebuild nodes from what it returns.
        /// </summary>
        private static WorkspaceRegistry registry = WorkspaceRegistry.DefaultInstance;

        /// <summary>
        /// When false, no components folder node is created under a workspace group by the instance
        /// overload of PopulateWorkspacesAndComponentsForRepository,
        /// RefreshWorkspaceGroupOnRepositoryLogin or PopulateInBackground.
        /// </summary>
        private bool populateComponentFolderData = true;
        /// <summary>
        /// Static sync cache used to tell whether workspaces and components are loaded. Several
        /// paths check it for null before use; the loaded-components subscription depends on it
        /// being non-null.
        /// </summary>
        private static com.ibm.team.filesystem.client.SyncCache syncCache = com.ibm.team.filesystem.client.SyncCache.Instance;

        /// <summary>
        /// Initializes the registry's workspaces with the caller's monitor, records the root and
        /// the folder flag, and only then subscribes. This order means every handler already has
        /// rootItem available when it runs.
        /// </summary>
        public MWDataProvider(TreeItem myWorkspaceTreeItem, bool populateComponentFolders, IProgressMonitor monitor)
        {
            registry.InitializeWorkspaces(monitor);
            this.rootItem = myWorkspaceTreeItem;
            this.populateComponentFolderData = populateComponentFolders;
            // Attaches handlers to static mediators, so the instance stays reachable from them
            // until Cleanup or RemoveSubscriptions runs.
            SetupSubscriptions();
        }

        /// <summary>
        /// Convenience constructor; components folders are shown by default.
        /// </summary>
        public MWDataProvider(TreeItem myWorkspaceTreeItem, IProgressMonitor monitor) : this(myWorkspaceTreeItem, true, monitor) { }

        /// <summary>
        /// Wires repository events (login, logout, add, remove), workspace events, component events
        /// and group refresh events to this instance's handlers. Each subscription here has a
        /// matching removal in RemoveSubscriptions, and the two lists must be kept in step when an
        /// event is added.
        /// </summary>
        private void SetupSubscriptions()
        {
            /* Subscribe to Connect and Disconnect events */
            repositoryEventMediator.RepositoryLoggedIn += new System.EventHandler<RepositoryOperationEventArgs>(Repository_LoggedIn);
            repositoryEventMediator.RepositoryLoggedOut += new System.EventHandler<RepositoryOperationEventArgs>(Repository_LoggedOut);
            repositoryEventMediator.RepositoryAdded += new System.EventHandler<RepositoryOperationEventArgs>(Repository_Added);
            repositoryEventMediator.RepositoryRemoved += new System.EventHandler<RepositoryOperationEventArgs>(Repository_Removed);

            /* Subscrbe to Workspace events */
            scmEventMediator.WorkspaceCreated += new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Added);
            scmEventMediator.WorkspaceDeleted += new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Deleted);
            scmEventMediator.WorkspaceRenamed += new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Renamed);
            // The loaded-components event is subscribed only when a sync cache exists;
            // RemoveSubscriptions repeats the same check so the pair stays balanced.
            if (syncCache != null)
                com.ibm.team.filesystem.client.SyncEventsMediator.DefaultInstance.LoadedComponentsEvent += new com.ibm.team.filesystem.client.SyncEventsMediator.LoadedComponentsHandler(Components_LoadedUnloaded);

            /* Subscribe to Component events */
            scmEventMediator.ComponentAdded += new System.EventHandler<ComponentOperationEventArgs>(Component_Added);
            scmEventMediator.ComponentCreated += new System.EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentDeleted += new System.EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentRenamed += new System.EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentOwnerChanged += new System.EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);
            scmEventMediator.ComponentAccessChanged += new System.EventHandler<ChangeComponentAccessOperationEventArgs>(Component_AccessChanged);

            scmEventMediator.WorkspaceRefreshed += new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Refreshed);
            scmEventMediator.WorkspaceGroupRefreshed += new System.EventHandler<WorkspaceRepositoryEventArgs>(WorkspaceGroup_Refreshed);
            scmEventMediator.WorkspaceGroupsRefreshed += new System.EventHandler<System.EventArgs>(WorkspaceGroups_Refreshed);
            scmEventMediator.WorkspaceOwnerChanged += new System.EventHandler<WorkspaceOwnerChangedEventArgs>(Workspace_OwnerChanged);
        }

        /// <summary>
        /// Detaches every handler attached in SetupSubscriptions. A new delegate instance removes
        /// an existing subscription because C# delegates compare equal when they share target and
        /// method.
        /// </summary>
        public void RemoveSubscriptions()
        {
            /* Unsubscribe Connect and Disconnect events */
            repositoryEventMediator.RepositoryLoggedIn -= new System.EventHandler<RepositoryOperationEventArgs>(Repository_LoggedIn);
            repositoryEventMediator.RepositoryLoggedOut -= new System.EventHandler<RepositoryOperationEventArgs>(Repository_LoggedOut);
            repositoryEventMediator.RepositoryAdded -= new System.EventHandler<RepositoryOperationEventArgs>(Repository_Added);
            repositoryEventMediator.RepositoryRemoved -= new System.EventHandler<RepositoryOperationEventArgs>(Repository_Removed);

            /* Unsubscribe Workspace events */
            scmEventMediator.WorkspaceCreated -= new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Added);
            scmEventMediator.WorkspaceDeleted -= new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Deleted);
            scmEventMediator.WorkspaceRenamed -= new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Renamed);
            // Same null test as in SetupSubscriptions, so an unsubscribe is attempted only when
            // the subscribe was made.
            if (syncCache != null)
                com.ibm.team.filesystem.client.SyncEventsMediator.DefaultInstance.LoadedComponentsEvent -= new com.ibm.team.filesystem.client.SyncEventsMediator.LoadedComponentsHandler(Components_LoadedUnloaded);

            /* Unsubscribe Component events */
            scmEventMediator.ComponentAdded -= new System.EventHandler<ComponentOperationEventArgs>(Component_Added);
            scmEventMediator.ComponentCreated -= new System.EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentDeleted -= new System.EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentRenamed -= new System.EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentOwnerChanged -= new System.EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);
            scmEventMediator.ComponentAccessChanged -= new System.EventHandler<ChangeComponentAccessOperationEventArgs>(Component_AccessChanged);

            scmEventMediator.WorkspaceRefreshed -= new System.EventHandler<WorkspaceOperationEventArgs>(Workspace_Refreshed);
            scmEventMediator.WorkspaceGroupRefreshed -= new System.EventHandler<WorkspaceRepositoryEventArgs>(WorkspaceGroup_Refreshed);
            scmEventMediator.WorkspaceGroupsRefreshed -= new System.EventHandler<System.EventArgs>(WorkspaceGroups_Refreshed);
            scmEventMediator.WorkspaceOwnerChanged -= new System.EventHandler<WorkspaceOwnerChangedEventArgs>(Workspace_OwnerChanged);
        }

        /// <summary>
		///  This fetches repository and one level of workspace data
		///  and using this data fills out the contents of the SCM tree in my workspaces page.
		/// </summary>
		public List<TreeItem> PopulateAllWorkspaceGroups(IProgressMonitor monitor)
        {
            // A budget of 120 units is set. Ten units are reported before the repositories are
            // listed and ten in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING, 120);
            List<TreeItem> workspaceGroups = new List<TreeItem>();
            workspaceGroups.Clear();
            try
            {
                monitor.Worked(10);
                // Every repository the client knows gets a group node, whether or not it is logged
                // in.
                ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();

                foreach (ITeamRepository repository in repositories)
                {
                    string name = repository.ConnectionInfo.ShortName;
                    // A repository that is not logged in gets its short name wrapped in
                    // OFFLINE_WORKSPACE_GROUP_TAG. Repository_LoggedIn later resets the plain name
                    // through RefreshWorkspaceGroupOnRepositoryLogin.
                    if (repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        name = string.Format(Resources.SCMUILibraryResources.OFFLINE_WORKSPACE_GROUP_TAG, repository.ConnectionInfo.ShortName);
                    }
                    ScmTreeItem repoItem = new ScmTreeItem(name, ScmTreeItemType.WORKSPACE_GROUP, rootItem, repository);
                    repoItem.Clear();
                    // Each group starts with a single placeholder child in place of its
                    // workspaces, which are fetched only when the group is populated.
                    repoItem.Add(new UnresolvedChildrenPlaceholderItem(repoItem));
                    workspaceGroups.Add(repoItem);
                }

            }
            catch (TeamRepositoryException te)
            {
                // A TeamRepositoryException is logged as a warning and not rethrown, so the caller
                // gets whatever groups were built before the failure, possibly none.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, te.ToString());
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
            // Groups come back ordered by TreeItemComparator, so the caller can add them in list
            // order.
            workspaceGroups.Sort(new TreeItemComparator());
            return workspaceGroups;
        }

        /// <summary>
        /// Instance overload that passes this provider's folder flag to the static version.
        /// </summary>
        public List<TreeItem> PopulateWorkspacesAndComponentsForRepository(ScmTreeItem workspaceGroupItem, IProgressMonitor monitor)
        {
            return PopulateWorkspacesAndComponentsForRepository(workspaceGroupItem, populateComponentFolderData, monitor);
        }

        /// <summary>
        /// Creates the list of workspaces given the repository
        /// </summary>
        static public List<TreeItem> PopulateWorkspacesAndComponentsForRepository(ScmTreeItem workspaceGroupItem, bool populateComponentFolderData, IProgressMonitor monitor)
        {
            // Of the 120 units, 10 are reported up front, 80 go to the workspace fetch and 10 are
            // reported on exit.
            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING, 120);

            try
            {
                monitor.Worked(10);

                List<TreeItem> workspaceTreeItems = new List<TreeItem>();
                // The components folder is added ahead of the workspaces. It is never sorted with
                // them, so it stays first in the returned list.
                if (populateComponentFolderData)
                {
                    workspaceTreeItems.Add(CreateComponentsFolder(workspaceGroupItem));
                }

                // Passes refreshFlag false, so the registry may answer from what it already holds.
                // Exceptions from the fetch are caught inside GetWorkspacesForWorkspaceGroup; this
                // method only ensures the monitor is finished.
                List<TreeItem> workspaceItems = GetWorkspacesForWorkspaceGroup(workspaceGroupItem, false, new SubProgressMonitor(monitor, 80));
                workspaceTreeItems.AddRange(workspaceItems);

                return workspaceTreeItems;

            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

        }

        /// <summary>
        /// Builds one sorted workspace node per workspace the registry lists for the group's
        /// repository. If the group's handle is not an ITeamRepository, or a
        /// TeamRepositoryException is raised, the list is empty or holds only the nodes made before
        /// the failure.
        /// </summary>
        static private List<TreeItem> GetWorkspacesForWorkspaceGroup(ScmTreeItem workspaceGroupItem, Boolean refreshFlag, IProgressMonitor monitor)
        {
            List<TreeItem> workspaceTreeItems = new List<TreeItem>();
            try
            {
                monitor.Worked(10);
                // The group's Handle must be the repository itself; any other handle type yields
                // no workspaces.
                ITeamRepository selectedRepository = workspaceGroupItem.Handle as ITeamRepository;
                if (selectedRepository != null)
                {
                    // refreshFlag is forwarded to the registry; the login path passes true and the
                    // plain populate path passes false.
                    List<WorkspaceWorkingCopy> workspaces = registry.GetCurrentContributorRepositoryWorkspaces(selectedRepository, refreshFlag, new SubProgressMonitor(monitor, 70));

                    monitor.Worked(50);
                    SubProgressMonitor subMonitor = new SubProgressMonitor(monitor, 50);
                    if (workspaces.Count > 0)
                    {
                        // The sub-monitor is sized at two units per workspace. For example, 3
                        // workspaces give 6 units. Only a loaded workspace spends one of them on
                        // its component fetch.
                        subMonitor.BeginWork(Resources.SCMUILibraryResources.FETCHING, workspaces.Count * 2);
                        foreach (WorkspaceWorkingCopy workspace in workspaces)
                        {
                            // The loaded check uses the repository URI plus the workspace item id.
                            // This path uses the cache without a null test.
                            bool loaded = syncCache.IsWorkspaceLoaded(workspace.Parent.ConnectionInfo.RepositoryURI,
                                    workspace.DTO.ItemId);
                            string displayName = workspace.DTO.Name;
                            if (loaded)
                            {
                                List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace(workspace, new SubProgressMonitor(subMonitor, 1));
                                List<string> ids = new List<string>();
                                foreach (ComponentWorkingCopy component in components)
                                {
                                    ids.Add(component.ItemId);
                                }
                                // With the component ids collected, the cache decides between a
                                // partial and a full load. For example, "Dev" becomes "Dev " plus
                                // SOME_COMPONENTS_LOADED or plus WORKSPACE_LOADED. The same rule
                                // is repeated in GetDisplayNameForWorkspace, so the two must
                                // change together.
                                bool partialy = syncCache.IsWorkspacePartiallyLoaded(workspace.Parent.ConnectionInfo.RepositoryURI, workspace.DTO.ItemId, ids);
                                if (partialy)
                                    displayName += " " + Resources.SCMUILibraryResources.SOME_COMPONENTS_LOADED;
                                else
                                    displayName += " " + Resources.SCMUILibraryResources.WORKSPACE_LOADED;
                            }
                            // Each workspace node gets a placeholder child, so its components are
                            // fetched later through PopulateChildrenComponentItems,
                            // PopulateInBackground or RepopulateWorkspace.
                            ScmTreeItem item = new ScmTreeItem(displayName, ScmTreeItemType.WORKSPACE, workspaceGroupItem, workspace);
                            item.Clear();
                            item.Add(new UnresolvedChildrenPlaceholderItem(item));
                            workspaceTreeItems.Add(item);
                        }
                    }
                }
            }
            catch (TeamRepositoryException te)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, te.ToString());
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
            workspaceTreeItems.Sort(new TreeItemComparator());
            return workspaceTreeItems;
        }

        /// <summary>
        /// Creates the list of components given the workspace handle
        /// </summary>
        private void PopulateChildrenComponentItems(ScmTreeItem myWorkspaceTreeItem, IProgressMonitor monitor)
        {

            // Reconciles a workspace node's component children with the registry instead of
            // rebuilding them. Existing nodes are kept, renamed ones are moved, missing ones are
            // inserted and vanished ones are dropped. Monitor split: 10, 50 for the fetch, 30 for
            // the display name and 10 at the end.
            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS, 100);

            try
            {
                monitor.Worked(10);
                List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace((WorkspaceWorkingCopy)myWorkspaceTreeItem.Handle,
                    new SubProgressMonitor(monitor, 50));

                // A lone placeholder means the children were never resolved, so it is removed
                // before real children are added. If there are other children, or several, nothing
                // is removed here.
                if (myWorkspaceTreeItem.Count == 1 && myWorkspaceTreeItem.SubItems[0] is UnresolvedChildrenPlaceholderItem)
                {
                    myWorkspaceTreeItem.RemoveAt(0);
                }

                foreach (ComponentWorkingCopy component in components)
                {
                    // Components are matched to existing nodes by ItemId, not by name, so a rename
                    // keeps the same node.
                    ScmTreeItem item = FindComponentTreeItem(myWorkspaceTreeItem, component.ItemId);
                    if (item == null)
                    {
                        item = new ScmTreeItem(component.DisplayName, ScmTreeItemType.COMPONENT,
                            myWorkspaceTreeItem, component);
                        TreeItem.InsertByName(myWorkspaceTreeItem, item);
                    }
                    else if (!string.Equals(item.Name, component.DisplayName))
                    {
                        /* The display name has changed due to either a rename or an access/ownership change, update the UI.*/
                        myWorkspaceTreeItem.Remove(item);
                        // The node is taken out before its name changes and put back with
                        // InsertBySortAttribute, so it ends up at the position its new name sorts
                        // to.
                        item.Name = component.DisplayName;
                        myWorkspaceTreeItem.InsertBySortAttribute(item);
                    }

                    // Only the loaded icon is set here. A node whose component is not loaded keeps
                    // whatever icon it already had; Components_LoadedUnloaded is the handler that
                    // also sets the unloaded icon.
                    if (syncCache != null && syncCache.IsLoadedComponent(component.Repository.ConnectionInfo.RepositoryURI,
                        component.Parent.ItemId, component.ItemId))
                        item.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                }

                #region Remove the deleted components
                //remove the tree items where component have been removed
                List<TreeItem> subItemList = new List<TreeItem>();
                // Doomed nodes are gathered into a separate list first, so SubItems is not changed
                // while it is being enumerated. Only nodes whose handle is a ComponentWorkingCopy
                // are candidates; other children are never removed here.
                foreach (TreeItem ti in myWorkspaceTreeItem.SubItems)
                {
                    ScmTreeItem treeItem = ti as ScmTreeItem;
                    if (treeItem != null)
                    {
                        ComponentWorkingCopy cwc = treeItem.Handle as ComponentWorkingCopy;
                        bool foundFlag = false;
                        if (cwc != null)
                        {
                            foreach (ComponentWorkingCopy component in components)
                            {
                                if (component.ItemId.Equals(cwc.ItemId))
                                {
                                    foundFlag = true;
                                    break;
                                }
                            }
                            // A node is removed when no fetched component has its ItemId. For
                            // example, if the nodes hold ids A, B and C and the registry returns A
                            // and C, only B is removed.
                            if (foundFlag == false)
                            {
                                subItemList.Add(treeItem);
                            }
                        }
                    }
                }
                foreach (TreeItem item in subItemList)
                {
                    myWorkspaceTreeItem.Remove(item);
                }
                #endregion

                // The workspace title is recomputed last, after the children match the registry,
                // so its loaded or partial suffix reflects the current component list.
                myWorkspaceTreeItem.Name = GetDisplayNameForWorkspace((WorkspaceWorkingCopy)myWorkspaceTreeItem.Handle,
                    new SubProgressMonitor(monitor, 30));

            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /*******************************************************
         *          Team repository event handlers
         *******************************************************/
        private void Repository_LoggedIn(System.Object sender, RepositoryOperationEventArgs e)
        {

            // Acts only when the event carries a repository that is now STATE_LOGGED_IN; an event
            // for any other state is traced and ignored.
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "MWDataProvider: Entering Repository_LoggedIn event handler");
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                ScmTreeItem repoItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
                RefreshWorkspaceGroupOnRepositoryLogin(e.repository, repoItem);
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "MWDataProvider: Exiting Repository_LoggedIn event handler");
        }

        /// <summary>
        /// Rebuilds a group node after login through an OperationRunner with a
        /// HiddenProgressViewer. If the node is null the delegate does nothing.
        /// </summary>
        private void RefreshWorkspaceGroupOnRepositoryLogin(ITeamRepository repository, ScmTreeItem workspaceGroupItem)
        {
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
            runner.Run(
                delegate (object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_WORKSPACES, 100);

                    try
                    {
                        // A null node happens when no group for the repository exists under
                        // rootItem; the delegate then returns without work.
                        if (workspaceGroupItem != null)
                        {
                            // Restores the plain short name, dropping the offline tag set at
                            // populate time or by Repository_LoggedOut.
                            workspaceGroupItem.Name = repository.ConnectionInfo.ShortName;
                            workspaceGroupItem.Clear();
                            // The registry's component data for the repository is refreshed before
                            // the folder node is created, so the folder can later be filled from
                            // fresh data.
                            registry.RefreshComponentsForRepository(repository, new SubProgressMonitor(monitor, 20));
                            if (populateComponentFolderData)
                            {
                                workspaceGroupItem.Add(CreateComponentsFolder(workspaceGroupItem));
                            }

                            // refreshFlag true asks the registry for current workspaces instead of
                            // cached ones. The components folder, if any, is added first and the
                            // sorted workspaces follow it.
                            List<TreeItem> workspaceItems = GetWorkspacesForWorkspaceGroup(workspaceGroupItem, true, new SubProgressMonitor(monitor, 60));
                            workspaceItems.Sort(new TreeItemComparator());

                            foreach (TreeItem child in workspaceItems)
                            {
                                workspaceGroupItem.Add(child);
                            }
                        }
                        return null;
                    }
                    finally
                    {
                        monitor.Worked(2);
                        monitor.Done();
                    }
                }
            , new object());
        }

        /// <summary>
        /// Acts only when the repository is now STATE_LOGGED_OUT.
        /// </summary>
        private void Repository_LoggedOut(System.Object sender, RepositoryOperationEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "MWDataProvider: Entering Repository_LoggedOut event handler");
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_OUT)
            {
                // The registry drops the repository's workspaces and component folder data first,
                // so later populates do not show stale entries.
                registry.RemoveWorkspacesForRepository(e.repository);
                registry.RemoveComponentFolderRepository(e.repository);
                TreeItem repoItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
                if (repoItem != null)
                {
                    // The group node stays in the tree, renamed with the offline tag and emptied
                    // of all children, including any placeholder.
                    repoItem.Name = string.Format(Resources.SCMUILibraryResources.OFFLINE_WORKSPACE_GROUP_TAG,
                        e.repository.ConnectionInfo.ShortName);
                    repoItem.Clear();
                }
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "MWDataProvider: Exiting Repository_LoggedOut event handler");

        }

        /// <summary>
        /// Unlike logout, removal also takes the group node out of rootItem after dropping the
        /// registry data and clearing its children.
        /// </summary>
        void Repository_Removed(System.Object sender, RepositoryOperationEventArgs e)
        {
            if (e.repository != null)
            {
                registry.RemoveWorkspacesForRepository(e.repository);
                registry.RemoveComponentFolderRepository(e.repository);
                TreeItem repoItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
                if (repoItem != null)
                {
                    // Children are cleared before the node itself is detached from the root.
                    repoItem.Clear();
                    rootItem.Remove(repoItem);
                }
            }
        }

        /// <summary>
        /// Builds the new group node the same way PopulateAllWorkspaceGroups does, inserts it at
        /// its name position and, if the repository is already logged in, fills it right away.
        /// </summary>
        void Repository_Added(System.Object sender, RepositoryOperationEventArgs e)
        {
            if (e.repository != null)
            {
                ITeamRepository repository = e.repository;

                string name = repository.ConnectionInfo.ShortName;
                // An offline repository keeps the tagged name and only a placeholder child until
                // it logs in.
                if (repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    name = string.Format(Resources.SCMUILibraryResources.OFFLINE_WORKSPACE_GROUP_TAG,
                        repository.ConnectionInfo.ShortName);
                }

                ScmTreeItem repoItem = new ScmTreeItem(name, ScmTreeItemType.WORKSPACE_GROUP, rootItem, repository);
                repoItem.Clear();
                repoItem.Add(new UnresolvedChildrenPlaceholderItem(repoItem));
                // InsertByName places the new group among existing ones without re-sorting the
                // whole root.
                TreeItem.InsertByName(rootItem, repoItem);

                // For a logged-in repository the refresh clears the placeholder just added and
                // puts in the folder and workspaces.
                if (e.repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    RefreshWorkspaceGroupOnRepositoryLogin(repository, repoItem);
                }
            }
        }

        /// <summary>
        /// Reacts to an ownership change only when it moves the workspace to or from the current
        /// user. Other changes leave the tree as is.
        /// </summary>
        private void Workspace_OwnerChanged(System.Object sender, WorkspaceOwnerChangedEventArgs e)
        {
            if (e.workspace != null && e.oldContributor != null)
            {
                Contributor self = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.workspace.Parent);
                // The current user was the old owner but is not the new one, so the workspace
                // leaves this user's tree.
                if (self.ItemId.Equals(e.oldContributor.ItemId) && !self.ItemId.Equals(e.workspace.DTO.Owner.ItemId))
                {
                    RemoveWorkspace(e.workspace);
                }
                else if (!self.ItemId.Equals(e.oldContributor.ItemId) && self.ItemId.Equals(e.workspace.DTO.Owner.ItemId))
                {
                    // The current user is the new owner and was not the old one. The workspace is
                    // added with an empty component list, and its components are fetched when its
                    // node is populated.
                    AddWorkspace(e.workspace, new List<ComponentWorkingCopy>());
                }
            }
        }

        /// <summary>
        /// Ignores events without a workspace; otherwise adds it with the components the event
        /// carries.
        /// </summary>
        private void Workspace_Added(System.Object sender, WorkspaceOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                AddWorkspace(e.workspace, e.components);
            }
        }

        /// <summary>
        /// Adds a workspace to the registry, then adds a tree node only if none exists and its
        /// group is already resolved.
        /// </summary>
        private void AddWorkspace(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> components)
        {
            try
            {
                // Any exception from the registry is logged as a warning and swallowed, and the
                // tree update below still runs.
                registry.AddNewWorkspace(workspace, components);
            }
            catch (Exception re)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Could not add workspace " + workspace.DTO.Name + " : " + re);
            }
            //Check if we already have UI for this workspace, if yes , do nothing
            ScmTreeItem item = FindWorkspaceTreeItem(workspace.DTO.ItemId);
            // A node found by item id means the workspace is already shown, so no duplicate is
            // made.
            if (item != null)
                return;

            // The group is found by the workspace's parent repository, and the new node is
            // inserted by sort attribute with its own placeholder child.
            ScmTreeItem repoItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, workspace.Parent);
            //Check if we have pending work, if yes do nothing
            if (!PendingChildrenComputer.HasUnresolvedChildren(repoItem))
            {
                ScmTreeItem workspaceItem = new ScmTreeItem(workspace.DTO.Name, ScmTreeItemType.WORKSPACE,
                    repoItem, workspace);
                workspaceItem.Clear();
                workspaceItem.Add(new UnresolvedChildrenPlaceholderItem(workspaceItem));
                repoItem.InsertBySortAttribute(workspaceItem);
            }
        }

        private void Workspace_Deleted(System.Object sender, WorkspaceOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                RemoveWorkspace(e.workspace);
            }
        }

        /// <summary>
        /// Removes the workspace from the registry in every case. The tree node is removed only
        /// when the group has no unresolved children and the node can be found.
        /// </summary>
        private void RemoveWorkspace(WorkspaceWorkingCopy workspace)
        {
            // The registry entry goes first, so a pending population of the group cannot bring the
            // workspace back.
            registry.RemoveWorkspace(workspace);
            ScmTreeItem repoItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, workspace.Parent);
            //Check if we have pending work, if yes do nothing
            if (!PendingChildrenComputer.HasUnresolvedChildren(repoItem))
            {
                TreeItem workspaceTreeItem = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, workspace);
                if (workspaceTreeItem != null)
                {
                    repoItem.Remove(workspaceTreeItem);
                }
            }
        }

        /// <summary>
        /// Refreshes a workspace only if the current user owns it. The registry copy, the node's
        /// name and position, its handle, its tooltip and its components are all updated in one
        /// OperationRunner delegate.
        /// </summary>
        private void Workspace_Refreshed(System.Object sender, WorkspaceOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                Contributor self = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.workspace.Parent);
                // Workspaces owned by other contributors are not shown in this tree, so their
                // refresh events are ignored.
                if (self.ItemId.Equals(e.workspace.DTO.Owner.ItemId))
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(
                        delegate (object input, IProgressMonitor monitor)
                        {
                            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.REFRESHING_WORKSPACES, 100);

                            try
                            {
                                monitor.Worked(10);
                                // A null result from the registry skips all tree changes.
                                WorkspaceWorkingCopy refreshedWorkspaceWorkingCopy = registry.RefreshWorkspace(e.workspace, new SubProgressMonitor(monitor, 20));
                                if (refreshedWorkspaceWorkingCopy != null)
                                {
                                    // Locks on the refreshed copy while its components and node
                                    // are updated. The component handlers also lock on a
                                    // WorkspaceWorkingCopy from the registry before they change
                                    // its components.
                                    lock (refreshedWorkspaceWorkingCopy)
                                    {
                                        registry.RefreshComponentsForWorkspace(refreshedWorkspaceWorkingCopy, new SubProgressMonitor(monitor, 20));

                                        ScmTreeItem workspaceTreeItem = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, refreshedWorkspaceWorkingCopy);
                                        if (workspaceTreeItem != null)
                                        {
                                            string name = workspaceTreeItem.Name;
                                            // The node's Name may carry the loaded suffix from
                                            // GetDisplayNameForWorkspace, so it differs from the
                                            // bare DTO name whenever the workspace is loaded. In
                                            // that case this branch also runs and the node is
                                            // re-titled and re-sorted.
                                            if (!name.Equals(e.workspace.DTO.Name))
                                            {
                                                registry.UpdateWorkspace(refreshedWorkspaceWorkingCopy);
                                                workspaceTreeItem.Name = GetDisplayNameForWorkspace(refreshedWorkspaceWorkingCopy,
                                                    new SubProgressMonitor(monitor, 20));
                                                TreeItem parent = workspaceTreeItem.Parent;
                                                parent.Remove(workspaceTreeItem);
                                                parent.InsertBySortAttribute(workspaceTreeItem);
                                            }
                                            // The node's handle is pointed at the refreshed copy
                                            // before the tooltip and children are rebuilt, since
                                            // both are read from the handle.
                                            workspaceTreeItem.Handle = refreshedWorkspaceWorkingCopy;
                                            workspaceTreeItem.SetTooltip();
                                            // Component children are reconciled against the
                                            // refreshed registry data.
                                            PopulateChildrenComponentItems(workspaceTreeItem, new SubProgressMonitor(monitor, 20));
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
                        }
                    , new object());

                }
            }
        }

        /// <summary>
        /// Updates the registry and re-titles and re-sorts the workspace node. Any workspace found
        /// under rootItem is handled, whoever owns it.
        /// </summary>
        private void Workspace_Renamed(System.Object sender, WorkspaceOperationEventArgs e)
        {
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
            runner.Run(
                delegate (object input, IProgressMonitor monitor)
                {
                    // A 10-unit budget: 8 for recomputing the display name and 1 on exit.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.REFRESHING_WORKSPACES, 10);
                    try
                    {
                        if (e.workspace != null)
                        {
                            TreeItem workspaceTreeItem = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, e.workspace);
                            if (workspaceTreeItem != null)
                            {
                                //refresh the workspace in registry
                                registry.UpdateWorkspace(e.workspace);
                                workspaceTreeItem.Name = GetDisplayNameForWorkspace(e.workspace, new SubProgressMonitor(monitor, 8));
                                TreeItem parent = workspaceTreeItem.Parent;
                                // remove the renamed workspace item from the tree
                                parent.Remove(workspaceTreeItem);
                                // insert the workspace in its right place
                                parent.InsertBySortAttribute(workspaceTreeItem);
                            }
                        }
                        return null;
                    }
                    finally
                    {
                        monitor.Worked(1);
                        monitor.Done();
                    }
                }
            , new object());
        }

        /// <summary>
        /// Rebuilds one group's children. The lock on the group node keeps the clear and the re-add
        /// from interleaving with another refresh of the same group that locks the same node.
        /// </summary>
        private void WorkspaceGroup_Refreshed(System.Object sender, WorkspaceRepositoryEventArgs e)
        {
            ScmTreeItem workspaceGroupItem = ScmTreeItemUtil.FindWorkspaceGroup(rootItem, e.repository);
            if (workspaceGroupItem == null)
                return;
            // The group lookup happens before the lock; if no node matches the repository, nothing
            // is done.
            lock (workspaceGroupItem)
            {
                // A TreeView sender gets lazy repopulation through a PendingChildrenComputer on
                // that view's Dispatcher. Any other sender gets an immediate rebuild through an
                // OperationRunner.
                if ((sender is TreeView))
                {
                    TreeView treeView = sender as TreeView;
                    // A TreeView that does not show this provider's root is ignored, so one
                    // provider does not rebuild another view's tree.
                    if (!ContainsRootItem(treeView))
                        return;
                    workspaceGroupItem.Clear();
                    // PopulateInBackground is the children provider. The placeholder is added
                    // before computation starts, so there is an unresolved node for the computer
                    // to resolve.
                    PendingChildrenComputer pendingChildrenComputer = new PendingChildrenComputer(treeView.Dispatcher);
                    pendingChildrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
                    workspaceGroupItem.Add(new UnresolvedChildrenPlaceholderItem(workspaceGroupItem));
                    pendingChildrenComputer.StartPendingChildrenComputation(workspaceGroupItem);
                }
                else
                {
                    // The non-view path calls PopulateInBackground on the group directly, then
                    // sorts and adds the result.
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(
                        delegate (object input, IProgressMonitor monitor)
                        {
                            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.REFRESHING_WORKSPACES, 100);
                            try
                            {
                                // Cleared inside the runner so the group is empty only while
                                // its new children are being fetched.
                                workspaceGroupItem.Clear();
                                List<TreeItem> workspaceItems = PopulateInBackground(workspaceGroupItem, new SubProgressMonitor(monitor, 80));
                                workspaceItems.Sort(new TreeItemComparator());
                                foreach (TreeItem child in workspaceItems)
                                {
                                    workspaceGroupItem.Add(child);
                                }
                                return null;
                            }
                            finally
                            {
                                monitor.Worked(10);
                                monitor.Done();
                            }
                        }
                    , new object());
                }
            }

        }

        /// <summary>
        /// Same two paths as WorkspaceGroup_Refreshed, but for the whole root. The root is emptied
        /// and refilled with group nodes, and the lock is on rootItem.
        /// </summary>
        private void WorkspaceGroups_Refreshed(System.Object sender, System.EventArgs e)
        {
            {
                // Locking rootItem keeps two full refreshes from clearing and filling the root at
                // the same time.
                lock (rootItem)
                {
                    //If page is loaded, we do pending children computation
                    if ((sender is TreeView))
                    {
                        TreeView treeView = sender as TreeView;
                        if (!ContainsRootItem(treeView))
                            return;
                        // The computer is given PopulateInBackground before the root is cleared
                        // and receives its placeholder, so it resolves the root's children once
                        // started.
                        PendingChildrenComputer childrenComputer = new PendingChildrenComputer(treeView.Dispatcher);
                        childrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "WorkspaceGroups_Refreshed : Clearing root item");
                        rootItem.Clear();
                        rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "WorkspaceGroups_Refreshed : Starting pending children computer");
                        childrenComputer.StartPendingChildrenComputation(rootItem);

                    }
                    else
                    {
                        // The root is cleared inside the delegate, after the first 10 units are
                        // reported, and refilled from PopulateInBackground.
                        OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                        runner.Run(
                            delegate (object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.REFRESHING_WORKSPACES, 100);
                                try
                                {
                                    monitor.Worked(10);
                                    rootItem.Clear();
                                    List<TreeItem> workspaceGroups = PopulateInBackground(rootItem, new SubProgressMonitor(monitor, 80));
                                    workspaceGroups.Sort(new TreeItemComparator());
                                    foreach (TreeItem workspace in workspaceGroups)
                                    {
                                        rootItem.Add(workspace);
                                    }
                                    return null;
                                }
                                finally
                                {
                                    monitor.Worked(10);
                                    monitor.Done();
                                }
                            }
                        , new object());

                    }
                }
            }
        }

        /// <summary>
        /// Children provider that chooses what to fetch by the parent's handle type. A DummyHandle
        /// gets all groups, an ITeamRepository gets its workspaces plus the optional components
        /// folder, and a WorkspaceWorkingCopy gets its components. Any other handle yields an empty
        /// list.
        /// </summary>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> returnItems = new List<TreeItem>();
            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING, 120);
            try
            {
                monitor.Worked(10);
                // Exactly one branch matches, because each tests the type of the same single
                // handle.
                object o = parent.Handle;

                // The DummyHandle branch refreshes every workspace in the registry with 60 units,
                // then returns PopulateAllWorkspaceGroups' already-sorted list, so the sort at the
                // end is skipped.
                if (o is DummyHandle)
                {
                    registry.RefreshWorkspaces(new SubProgressMonitor(monitor, 60));
                    return PopulateAllWorkspaceGroups(monitor);
                }

                // For a repository, workspaces are refreshed from the server side of the registry,
                // not read from cache.
                if (o is ITeamRepository)
                {
                    List<WorkspaceWorkingCopy> workspaces = registry.RefreshWorkspacesForRepository(o as ITeamRepository, new SubProgressMonitor(monitor, 40));
                    foreach (WorkspaceWorkingCopy w in workspaces)
                    {
                        // Workspace nodes here take the bare DTO name with no loaded suffix; each
                        // gets a placeholder for its components.
                        ScmTreeItem workspaceItem = new ScmTreeItem(w.DTO.Name, ScmTreeItemType.WORKSPACE, parent, w);
                        workspaceItem.Add(new UnresolvedChildrenPlaceholderItem(workspaceItem));
                        returnItems.Add(workspaceItem);
                    }
                    registry.RefreshComponentsForRepository(o as ITeamRepository, new SubProgressMonitor(monitor, 40));
                    // The components folder is appended after the workspaces and then sorted in
                    // with them by TreeItemComparator, unlike the populate path, where it stays
                    // first.
                    if (this.populateComponentFolderData)
                    {
                        returnItems.Add(CreateComponentsFolder(parent));
                    }

                }
                // For a workspace, the registry's own copy is looked up first. A workspace the
                // registry no longer knows gives no children.
                if (o is WorkspaceWorkingCopy)
                {
                    WorkspaceWorkingCopy workspaceHandle = o as WorkspaceWorkingCopy;
                    // Components are refreshed against the registry's copy, not the handle stored
                    // on the node.
                    WorkspaceWorkingCopy workspace = registry.GetWorkspace(workspaceHandle);
                    if (workspace != null)
                    {
                        List<ComponentWorkingCopy> components = registry.RefreshComponentsForWorkspace(workspace, new SubProgressMonitor(monitor, 100));
                        if (components.Count > 0)
                        {
                            foreach (ComponentWorkingCopy comp in components)
                            {
                                ScmTreeItem componentItem = new ScmTreeItem(comp.DisplayName, ScmTreeItemType.COMPONENT, parent, comp);
                                // Only loaded components get the loaded icon here; unloaded ones
                                // keep the default icon.
                                if (syncCache != null && syncCache.IsLoadedComponent(comp.Repository.ConnectionInfo.RepositoryURI,
                                    comp.Parent.ItemId, comp.ItemId))
                                    componentItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");

                                returnItems.Add(componentItem);
                            }
                        }
                    }
                }

                // For the sake of consistent behavior, sort our repository list after an initial lack of sorting.
                returnItems.Sort(new TreeItemComparator());

                return returnItems;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

        }

        #region Various helper methods

        /// <summary>
        /// Builds the components folder for a group. The group's handle is taken as the repository,
        /// and the folder's handle pairs it with the current logged-in contributor.
        /// </summary>
        static private TreeItem CreateComponentsFolder(TreeItem parent)
        {
            // A parent whose handle is not a repository gives a null repo here, and null is then
            // passed on to the contributor lookup.
            ITeamRepository repo = parent.Handle as ITeamRepository;
            Contributor c = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repo);
            // The folder's title is the COMPONENTS resource. A placeholder child holds the
            // folder's place until PopulateComponentsForFolder fills it.
            ScmTreeItem componentFolder = new ScmTreeItem(Resources.SCMUILibraryResources.COMPONENTS, ScmTreeItemType.COMPONENT_FOLDER, parent,
                new ComponentFolderWorkingCopy(repo, c));
            componentFolder.Clear();
            componentFolder.Add(new UnresolvedChildrenPlaceholderItem(componentFolder));
            return componentFolder;
        }

        /// <summary>
        /// Lists the components the registry holds for the folder's contributor as sorted nodes.
        /// Returns an empty list when the handle is not a ComponentFolderWorkingCopy or its
        /// repository is null.
        /// </summary>
        static public List<TreeItem> PopulateComponentsForFolder(ScmTreeItem parentItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS, 120);
            try
            {
                monitor.Worked(10);
                List<TreeItem> items = new List<TreeItem>();
                // Only a ComponentFolderWorkingCopy handle is accepted; it supplies the repository
                // used for the fetch.
                ComponentFolderWorkingCopy folderData = parentItem.Handle as ComponentFolderWorkingCopy;
                if (folderData != null)
                {
                    ITeamRepository repo = folderData.Repository;
                    if (repo != null)
                    {
                        List<ComponentWorkingCopy> wspComps = registry.GetComponentsForContributor(repo,
                            new SubProgressMonitor(monitor, 80));

                        foreach (ComponentWorkingCopy c in wspComps)
                        {
                            // Folder nodes use DisplayNameWithAccess, while workspace component
                            // nodes use DisplayName. UpdateComponent keeps this difference on
                            // rename.
                            ScmTreeItem item = new ScmTreeItem(c.DisplayNameWithAccess, ScmTreeItemType.COMPONENT,
                                parentItem, c);
                            item.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                            item.Overlay2 = ScmTreeItemUtil.GetIconUri("mycompnt_ovr.gif");
                            item.SetTooltip();
                            items.Add(item);
                        }
                    }

                }
                items.Sort(new TreeItemComparator());
                return items;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

        }
        #endregion

        /*******************************************************
         *          SCM Service event handlers
         *******************************************************/
        private void Component_Created(System.Object sender, ComponentOperationEventArgs e)
        {
            // Workspace nodes are updated only when a workspace is given and optionalEditorContext
            // is false. The folder update at the end runs in every case.
            if ((e.workspace != null) && (e.optionalEditorContext == false))
            {
                WorkspaceWorkingCopy workspace = registry.GetWorkspace(e.repository, e.workspace);
                if (workspace != null)
                {
                    lock (workspace)
                    {
                        // The event's list replaces the registry's full component set for the
                        // workspace, all under the workspace lock, before the node is reconciled.
                        registry.SetAllComponentsForWorkspace(workspace, e.components);
                        TreeItem item = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, workspace);
                        if (item != null)
                        {
                            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            runner.Run(
                                delegate (object input, IProgressMonitor monitor)
                                {
                                    monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS, 100);

                                    try
                                    {
                                        PopulateChildrenComponentItems(item as ScmTreeItem, new SubProgressMonitor(monitor, 80));
                                        return null;
                                    }
                                    finally
                                    {
                                        monitor.Worked(10);
                                        monitor.Done();
                                    }
                                }
                            , new object());
                        }
                    }
                }
            }

            // Runs even when no workspace node was touched, so newly created components owned by
            // the current user reach the components folder.
            AddNewComponentsToFolder(e.repository, e.components);

        }

        /// <summary>
        /// Keeps only components owned by the current contributor, adds them to the registry's
        /// contributor list and rebuilds the folder node. The rebuild runs even when none of the
        /// components qualify.
        /// </summary>
        private void AddNewComponentsToFolder(ITeamRepository repository, List<ComponentWorkingCopy> comps)
        {
            List<ComponentWorkingCopy> newWCList = new List<ComponentWorkingCopy>();

            Contributor c = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repository);
            foreach (ComponentWorkingCopy wc in comps)
            {
                // Ownership is decided by comparing the component's OwnerId with the logged-in
                // contributor's ItemId for this repository.
                if (wc.OwnerId.Equals(c.ItemId))
                {
                    newWCList.Add(wc);
                }
            }

            // The registry is updated before the folder is refilled, because
            // PopulateComponentsForFolder reads from it.
            registry.AddComponentsForContributor(repository, newWCList);
            ScmTreeItem folderItem = GetComponentFolder(repository);
            if (folderItem != null)
            {
                OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                runner.Run(
                    delegate (object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.REFRESHING_STREAMS, 100);

                        try
                        {
                            // The folder is emptied and filled again from the registry instead of
                            // patched, so the new components land in sorted order.
                            folderItem.Clear();
                            List<TreeItem> componentItems = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 80));
                            componentItems.Sort(new TreeItemComparator());
                            foreach (TreeItem ti in componentItems)
                            {
                                folderItem.Add(ti);
                            }
                            return null;
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                    }
                , new object());
            }
        }

        /// <summary>
        /// Like Component_Created for workspace nodes, but with no optionalEditorContext test and
        /// no components folder update.
        /// </summary>
        private void Component_Added(System.Object sender, ComponentOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                WorkspaceWorkingCopy workspace = registry.GetWorkspace(e.repository, e.workspace);
                if (workspace != null)
                {
                    lock (workspace)
                    {
                        // The full component set from the event replaces the registry's set, then
                        // the node is reconciled by PopulateChildrenComponentItems.
                        registry.SetAllComponentsForWorkspace(workspace, e.components);
                        TreeItem item = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, workspace);
                        if (item != null)
                        {
                            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            runner.Run(
                                delegate (object input, IProgressMonitor monitor)
                                {
                                    monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.REFRESHING_STREAMS, 100);

                                    try
                                    {
                                        PopulateChildrenComponentItems(item as ScmTreeItem, new SubProgressMonitor(monitor, 80));
                                        return null;
                                    }
                                    finally
                                    {
                                        monitor.Worked(10);
                                        monitor.Done();
                                    }
                                }
                            , new object());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Removes components from a workspace. The registry removal and the tree reconcile happen
        /// only when the workspace has a node under rootItem.
        /// </summary>
        private void Component_Deleted(System.Object sender, ComponentOperationEventArgs e)
        {
            if (e.workspace != null)
            {
                WorkspaceWorkingCopy workspace = registry.GetWorkspace(e.repository, e.workspace);
                if (workspace != null)
                {
                    lock (workspace)
                    {
                        TreeItem item = ScmTreeItemUtil.FindWorkspaceInMyWorkspaces(rootItem, workspace);
                        if (item != null)
                        {
                            // IdsOnly selects which payload the event carries: full component
                            // copies or bare component ids.
                            if (e.IdsOnly == false)
                            {
                                registry.RemoveComponentsFromWorkspace(workspace, e.components);
                            }
                            else
                            {
                                registry.RemoveComponentsFromWorkspace(workspace, e.componentIds);
                            }

                            // PopulateChildrenComponentItems then drops nodes whose ids the
                            // registry no longer lists.
                            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            runner.Run(
                                delegate (object input, IProgressMonitor monitor)
                                {
                                    monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS, 100);

                                    try
                                    {
                                        PopulateChildrenComponentItems(item as ScmTreeItem, new SubProgressMonitor(monitor, 90));
                                        return null;
                                    }
                                    finally
                                    {
                                        monitor.Worked(10);
                                        monitor.Done();
                                    }
                                }
                            , new object());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles renames. Every workspace in the registry is updated first, then each component's
        /// nodes are renamed in the tree. A null component list does nothing.
        /// </summary>
        private void Component_Updated(System.Object sender, ComponentOperationEventArgs e)
        {
            if (e.components != null)
            {
                // The registry is updated before any node, so later populates agree with the
                // renamed nodes.
                registry.UpdateComponentsInAllWorkspaces(e.components);

                foreach (ComponentWorkingCopy wc in e.components)
                {
                    UpdateComponent(e.repository, wc);
                }
            }
        }

        /// <summary>
        /// Walks the root's group nodes and their direct children, a workspace or the components
        /// folder. Each child holding the component's node has it renamed and re-sorted.
        /// </summary>
        private void UpdateComponent(ITeamRepository repository, ComponentWorkingCopy component)
        {
            System.Collections.IEnumerator enumWorksp = rootItem.GetEnumerator();
            enumWorksp.Reset();
            while (enumWorksp.MoveNext())
            {
                Object wsp = enumWorksp.Current;
                ScmTreeItem wspItem = wsp as ScmTreeItem;
                if (wspItem != null)
                {
                    ITeamRepository handle = wspItem.Handle as ITeamRepository;
                    // A group whose handle is not a repository is also searched; otherwise only
                    // the group matching the repository by RepositoryComparer is.
                    if ((handle == null) || ((new RepositoryComparer()).Equals(handle, repository)))
                    {
                        System.Collections.Generic.IEnumerator<TreeItem> enumWStrms = wspItem.GetEnumerator();
                        enumWStrms.Reset();
                        while (enumWStrms.MoveNext())
                        {
                            ScmTreeItem wstItem = enumWStrms.Current as ScmTreeItem;
                            if (wstItem != null)
                            {
                                ScmTreeItem componentItem = wstItem.FindComponentChild(component.ItemId);
                                if (componentItem != null)
                                {
                                    // Inside the components folder the access-qualified name is
                                    // used; inside a workspace the plain DisplayName is used, as
                                    // when those nodes were built.
                                    if (wstItem.Handle is ComponentFolderWorkingCopy)
                                    {
                                        componentItem.Name = component.DisplayNameWithAccess;
                                        componentItem.SetTooltip();
                                    }
                                    else
                                    {
                                        componentItem.Name = component.DisplayName;
                                        componentItem.SetTooltip();
                                    }

                                    // Taken out and put back so the new name sorts correctly among
                                    // its siblings.
                                    wstItem.Remove(componentItem);
                                    wstItem.InsertBySortAttribute(componentItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the changed component into every workspace and into the streams of every
        /// connected project area. The components folder is rebuilt only if the current user owns
        /// the component.
        /// </summary>
        private void Component_AccessChanged(System.Object sender, ChangeComponentAccessOperationEventArgs e)
        {
            List<ComponentWorkingCopy> comps = new List<ComponentWorkingCopy>();
            comps.Add(e.component);

            registry.UpdateComponentsInAllWorkspaces(comps);
            // Streams are updated for each project area the process client reports as connected;
            // with none connected, only workspaces are updated.
            List<ProjectAreaWorkingCopy> areas = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
            foreach (ProjectAreaWorkingCopy area in areas)
                registry.UpdateComponentsInAllStreams(area, comps);
           
            Contributor c = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.repository);
            // Only the owner keeps the component in the folder, so only the owner's folder needs
            // the new access name.
            if (c.ItemId.Equals(e.component.OwnerId))
            {
                registry.UpdateComponentForContributor(e.repository, e.component);
                ScmTreeItem folderItem = GetComponentFolder(e.repository);
                if (folderItem != null)
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(
                        delegate (object input, IProgressMonitor monitor)
                        {
                            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS,
                                100);

                            try
                            {
                                monitor.Worked(10);
                                folderItem.Clear();
                                List<TreeItem> componentItems = PopulateComponentsForFolder(folderItem,
                                    new SubProgressMonitor(monitor, 80));
                                componentItems.Sort(new TreeItemComparator());
                                foreach (TreeItem ti in componentItems)
                                {
                                    folderItem.Add(ti);
                                }
                                return null;
                            }
                            finally
                            {
                                monitor.Worked(10);
                                monitor.Done();
                            }
                        }
                    , new object());
                }
            }
        }

        /// <summary>
        /// After updating workspaces and streams, moves the component out of or into the current
        /// user's folder when the change involves that user. A change between two other owners
        /// touches only workspaces and streams.
        /// </summary>
        private void Component_OwnerChanged(System.Object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            List<ComponentWorkingCopy> comps = new List<ComponentWorkingCopy>();
            comps.Add(e.component);

            registry.UpdateComponentsInAllWorkspaces(comps);
            List<ProjectAreaWorkingCopy> areas = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
            foreach (ProjectAreaWorkingCopy area in areas)
                registry.UpdateComponentsInAllStreams(area, comps);

            Contributor c = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(e.repository);
            // The current user was the old owner, so the component leaves the contributor list and
            // the folder is rebuilt without it.
            if (c.ItemId.Equals(e.oldOwnerId))
            {
                registry.RemoveComponentsForContributor(e.repository, comps);
                ScmTreeItem folderItem = GetComponentFolder(e.repository);
                if (folderItem != null)
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(
                        delegate (object input, IProgressMonitor monitor)
                        {
                            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS,
                                100);

                            try
                            {
                                monitor.Worked(10);
                                folderItem.Clear();
                                List<TreeItem> componentItems = PopulateComponentsForFolder(folderItem,
                                    new SubProgressMonitor(monitor, 80));
                                componentItems.Sort(new TreeItemComparator());
                                foreach (TreeItem ti in componentItems)
                                {
                                    folderItem.Add(ti);
                                }
                                return null;
                            }
                            finally
                            {
                                monitor.Worked(10);
                                monitor.Done();
                            }
                        }
                    , new object());
                }

            }
            else if (c.ItemId.Equals(e.newOwnerId))
            {
                // The current user is the new owner, so the component joins the contributor list
                // and the folder is rebuilt with it.
                registry.AddComponentsForContributor(e.repository, comps);
                ScmTreeItem folderItem = GetComponentFolder(e.repository);
                if (folderItem != null)
                {
                    OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    runner.Run(
                        delegate (object input, IProgressMonitor monitor)
                        {
                            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS,
                                100);

                            try
                            {
                                monitor.Worked(10);
                                folderItem.Clear();
                                List<TreeItem> componentItems = PopulateComponentsForFolder(folderItem,
                                    new SubProgressMonitor(monitor, 80));
                                componentItems.Sort(new TreeItemComparator());
                                foreach (TreeItem ti in componentItems)
                                {
                                    folderItem.Add(ti);
                                }
                                return null;
                            }
                            finally
                            {
                                monitor.Worked(10);
                                monitor.Done();
                            }
                        }
                    , new object());
                }
            }
        }

        /// <summary>
        /// Finds the components folder under the group matching the repository by
        /// RepositoryComparer. Returns null when there is no such group or the group has no folder,
        /// as when folders are turned off.
        /// </summary>
        private ScmTreeItem GetComponentFolder(ITeamRepository repository)
        {
            System.Collections.Generic.IEnumerator<TreeItem> enumRepos = rootItem.GetEnumerator();
            enumRepos.Reset();
            while (enumRepos.MoveNext())
            {
                ScmTreeItem repo = enumRepos.Current as ScmTreeItem;
                if (repo != null)
                {
                    ITeamRepository handle = repo.Handle as ITeamRepository;
                    // Unlike UpdateComponent, a group whose handle is not a repository never
                    // matches here.
                    if ((handle != null) && ((new RepositoryComparer()).Equals(repository, handle)))
                    {
                        System.Collections.Generic.IEnumerator<TreeItem> enumWStrms = repo.GetEnumerator();
                        while (enumWStrms.MoveNext())
                        {
                            // The first child with a ComponentFolderWorkingCopy handle is taken;
                            // only one is ever created per group by the code here.
                            if (enumWStrms.Current.Handle is ComponentFolderWorkingCopy)
                                return enumWStrms.Current as ScmTreeItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes every shown workspace after a load or unload. Its title suffix is recomputed,
        /// and each component node gets the loaded or unloaded icon depending on whether the event
        /// lists it.
        /// </summary>
        private void Components_LoadedUnloaded(System.Object sender, com.ibm.team.filesystem.client.SyncEventsMediator.LoadedComponentsEventArgs e)
        {
            List<WorkspaceWorkingCopy> wkspcs = registry.GetWorkspaces();
            List<com.ibm.team.filesystem.client.LoadedComponent> loadedComponents = e.LoadedComponents;
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
            runner.Run(
                delegate (object input, IProgressMonitor monitor)
                {
                    // Budget is two units per registry workspace plus four; for example 3
                    // workspaces give 10 units.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.FETCHING_COMPONENTS,
                       wkspcs.Count * 2 + 4);
                    try
                    {

                        foreach (WorkspaceWorkingCopy workspace in wkspcs)
                        {
                            // Workspaces in the registry with no node under rootItem are skipped.
                            ScmTreeItem workspaceItem = FindWorkspaceTreeItem(workspace.DTO.ItemId);
                            if (workspaceItem != null)
                            {
                                monitor.Worked(2);
                                List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace(workspace, new SubProgressMonitor(monitor, 1));
                                workspaceItem.Name = GetDisplayNameForWorkspace(workspace, new SubProgressMonitor(monitor, 1));
                                foreach (ComponentWorkingCopy component in components)
                                {
                                    bool isLoaded = false;
                                    ScmTreeItem compItem = workspaceItem.FindComponentChild(component.ItemId);
                                    if (compItem != null)
                                    {
                                        // A component counts as loaded only if some entry matches
                                        // all three: workspace item id, repository URI and
                                        // component item id. The check scans the whole event list
                                        // for each component node.
                                        foreach (com.ibm.team.filesystem.client.LoadedComponent c in loadedComponents)
                                        {
                                            string ussedId = c.workspaceItemId;
                                            string compId = c.componentItemId;
                                            if (workspace.DTO.ItemId.Equals(ussedId) && (workspace.Parent.ConnectionInfo.RepositoryURI.Equals(c.repositoryUrl))
                                                && (component.ItemId.Equals(compId)))
                                            {
                                                isLoaded = true;
                                                break;
                                            }
                                        }

                                        // Both icons are set here, so a component that was
                                        // unloaded loses its loaded icon, unlike the reconcile
                                        // path.
                                        if (isLoaded)
                                            compItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                                        else
                                            compItem.Icon = ScmTreeItemUtil.GetIconUri("compont_unld_obj.gif");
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
                }
            , new object());
        }

        #region Supporting methods

        /**
         * Return the displayname with suffix about loaded/partial.
         * The monitor should have 100 work units.
         */
        private string GetDisplayNameForWorkspace(WorkspaceWorkingCopy workspace, IProgressMonitor monitor)
        {
            // Builds the title as the workspace name plus the partial or full loaded suffix. It
            // takes a 100-unit budget, of which the component fetch gets 80.
            monitor = ProgressMonitorUtil.BeginWork(monitor, Resources.SCMUILibraryResources.RENAME, 100);
            try
            {
                // Components are fetched whether or not the workspace is loaded. Their ids are
                // only used when it is.
                List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace(workspace, new SubProgressMonitor(monitor, 80));
                List<string> ids = new List<string>();
                bool loaded = syncCache.IsWorkspaceLoaded(workspace.Parent.ConnectionInfo.RepositoryURI,
                    workspace.DTO.ItemId);
                string displayName = workspace.DTO.Name;
                // An unloaded workspace keeps its bare DTO name. A loaded one gets
                // SOME_COMPONENTS_LOADED when the cache reports a partial load for these ids, else
                // WORKSPACE_LOADED.
                if (loaded)
                {
                    foreach (ComponentWorkingCopy component in components)
                    {
                        ids.Add(component.ItemId);
                    }
                    bool partialy = syncCache.IsWorkspacePartiallyLoaded(workspace.Parent.ConnectionInfo.RepositoryURI, workspace.DTO.ItemId, ids);
                    if (partialy)
                        displayName += " " + Resources.SCMUILibraryResources.SOME_COMPONENTS_LOADED;
                    else
                        displayName += " " + Resources.SCMUILibraryResources.WORKSPACE_LOADED;
                }
                return displayName;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Builds fresh, sorted component nodes for a workspace without touching its existing
        /// children, leaving it to the caller to attach them.
        /// </summary>
        static public List<TreeItem> RepopulateWorkspace(ScmTreeItem myWorkspaceTreeItem, IProgressMonitor monitor)
        {
            // The caller's monitor goes straight to the registry; this method neither begins nor
            // finishes it.
            List<ComponentWorkingCopy> components = registry.GetComponentsForWorkspace((WorkspaceWorkingCopy)myWorkspaceTreeItem.Handle,
                monitor);
            List<TreeItem> children = new List<TreeItem>();
            foreach (ComponentWorkingCopy component in components)
            {
                ScmTreeItem item = new ScmTreeItem(component.DisplayName, ScmTreeItemType.COMPONENT,
                    myWorkspaceTreeItem, component);
                if (syncCache != null && syncCache.IsLoadedComponent(component.Repository.ConnectionInfo.RepositoryURI,
                    component.Parent.ItemId, component.ItemId))
                    item.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                children.Add(item);
            }

            children.Sort(new TreeItemComparator());

            return children;
        }

        /// <summary>
        /// Searches only two levels: root to groups, then groups to their direct workspace
        /// children. Returns the first node whose workspace DTO has the given item id, or null.
        /// </summary>
        public ScmTreeItem FindWorkspaceTreeItem(string itemId)
        {
            System.Collections.Generic.IEnumerator<TreeItem> enumWorkspaceRepos = rootItem.GetEnumerator();
            enumWorkspaceRepos.Reset();
            while (enumWorkspaceRepos.MoveNext())
            {
                ScmTreeItem repoItem = enumWorkspaceRepos.Current as ScmTreeItem;
                if (repoItem != null)
                {
                    // Children without a WorkspaceWorkingCopy handle, such as the components
                    // folder, are skipped and not searched into.
                    System.Collections.Generic.IEnumerator<TreeItem> enumWks = repoItem.GetEnumerator();
                    while (enumWks.MoveNext())
                    {
                        TreeItem ti = enumWks.Current;
                        ScmTreeItem wspItem = ti as ScmTreeItem;
                        if ((wspItem != null) && (wspItem.Handle is WorkspaceWorkingCopy))
                        {
                            WorkspaceWorkingCopy criteria = wspItem.Handle as WorkspaceWorkingCopy;
                            if (criteria.DTO.ItemId.Equals(itemId))
                            {
                                return wspItem;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks only the direct children of the given node and returns the first with a
        /// ComponentWorkingCopy handle whose ItemId matches, or null.
        /// </summary>
        public ScmTreeItem FindComponentTreeItem(TreeItem workspaceTreeItem, string itemId)
        {
            System.Collections.Generic.IEnumerator<TreeItem> enumWsp = workspaceTreeItem.GetEnumerator();
            enumWsp.Reset();
            while (enumWsp.MoveNext())
            {
                ScmTreeItem compItem = enumWsp.Current as ScmTreeItem;
                if ((compItem != null) && (compItem.Handle is ComponentWorkingCopy))
                {
                    ComponentWorkingCopy criteria = compItem.Handle as ComponentWorkingCopy;
                    if (criteria.ItemId.Equals(itemId))
                    {
                        return compItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tells whether the view's top-level Items hold this provider's root by reference
        /// equality. Nested items are not searched.
        /// </summary>
        private bool ContainsRootItem(TreeView treeView)
        {
            bool containsRoot = false;
            foreach (object item in treeView.Items)
            {
                if (item == rootItem) { containsRoot = true; break; }
            }
            return containsRoot;
        }
        #endregion

        /// <summary>
        /// Detaches all event handlers; the provider should not be used for event updates
        /// afterwards.
        /// </summary>
        public void Cleanup()
        {
            this.RemoveSubscriptions();
        }
    }
}
