/*
 * Adds two SCM nodes to the Team Artifacts tree, a My Workspaces root and a Sandbox History root,
 * and supplies the stream nodes under each project area node, all by handling events from the
 * shared event mediators. Each expansion handler runs with a progress monitor and returns child
 * TreeItems built by a data provider: one shared MWDataProvider created on first use, one
 * SandboxDataProvider made with this object, and one StreamDataProvider per project area kept in a
 * dictionary. The active flag follows the SCM domain being added or removed; it gates three of the
 * expansion handlers and decides whether the root nodes are inserted when the tree loads. A
 * project area must be expanded, or the SCM domain added, before any stream, component folder or
 * streams-root node below it is expanded, because those paths only look the provider up.
 * Disconnect, logout and domain removal drop providers and their subscriptions so that later
 * expansions build fresh ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using com.ibm.team.process.ui.events;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.teamartifact.workspace;
using com.ibm.team.foundation.core.operationrunner;
using System.Windows.Controls;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.scm.ui.teamartifact.stream;
using System.Windows;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.events;
using com.ibm.team.process.common.events;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.process.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.scm.ui.teamartifact.component;

namespace com.ibm.team.scm.ui.teamartifact
{
    /// <summary>
    /// This class contributes the "My Workspaces" and "Sandbox History" nodes to
    /// the Team Artifacts Navigator of Team Explorer, and implements the
    /// data behind those nodes.
    /// </summary>
    class ScmTeamArtifactsContributions
    {
        /// <summary>
        /// Shared My Workspaces provider. It is created on the first expansion of the My Workspaces
        /// root. When the SCM domain is removed it is set back to null after its subscriptions are
        /// removed, so the next expansion builds a new one.
        /// </summary>
        private MWDataProvider data;
        /// <summary>
        /// The My Workspaces root currently in the tree, or null when it is not shown. A non-null
        /// value tells UpdateMyWorkspacesRootInTAN that the node is already inserted, so repeated
        /// updates never add it twice.
        /// </summary>
        private TreeItem MyWorkspaceItem;
        /// <summary>
        /// The Sandbox History root currently in the tree, or null. It follows the same rule as
        /// MyWorkspaceItem in UpdateSandboxHistoryRootInTAN.
        /// </summary>
        private TreeItem SandboxRootItem;
        /// <summary>
        /// Created once with this object and never replaced. Each expansion of the sandbox root
        /// points it at the node being expanded.
        /// </summary>
        private SandboxDataProvider sandboxData = new SandboxDataProvider();
        /// <summary>
        /// Holds one stream provider for each project area, keyed by its working copy. Entries are
        /// added by project area expansion or by an SCM domain add. They are removed on disconnect,
        /// logout or SCM domain removal, and each removal first drops the provider's subscriptions.
        /// </summary>
        private Dictionary<ProjectAreaWorkingCopy,StreamDataProvider> streamDataProviders = new Dictionary<ProjectAreaWorkingCopy,StreamDataProvider>();
        /// <summary>
        /// Starts true. Domain_Added and Domain_Removed set it only for the exact, case-sensitive
        /// name "SCM". When it is false, the project area, My Workspaces and sandbox expansions
        /// return empty lists, and a tree load removes both root nodes.
        /// </summary>
        private bool active = true;
        /// <summary>
        /// Each root node gets its own handle object, so the two roots never share a handle with
        /// each other or with any real artifact.
        /// </summary>
        private DummyHandle myWorkspacesDummHandle = new DummyHandle();
        private DummyHandle sandboxRootDummyHandle = new DummyHandle();

        /// <summary>
        /// Serializes the lazy creation and use of data when My Workspaces nodes expand, so two
        /// concurrent expansions cannot build two providers.
        /// </summary>
        object dataLock = new object();
        internal ScmTeamArtifactsContributions()
        {
            // Each expansion handler is registered as a GetChildrenInBackground delegate: it
            // receives the expanded node and a progress monitor and returns that node's children.
            ProcessUIEventMediator.DefaultInstance.MyWorkspacesNodeExpanded += new PendingChildrenComputer.GetChildrenInBackground(TeamArtifactsUI_MyWorkspacesNodeExpanded);
            ProcessUIEventMediator.DefaultInstance.SandboxRootExpanded += new PendingChildrenComputer.GetChildrenInBackground(TeamArtifactsUI_SandboxRootExpanded);
            ProcessUIEventMediator.DefaultInstance.ContextMenuOpening += new ContextMenuEventHandler(TeamArtifacts_ContextMenuOpening);
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsNodeDeleteKeyClicked += new KeyEventHandler(TeamArtifacts_NodeDeleteKeyClicked);
            ProcessUIEventMediator.DefaultInstance.ProjectAreaNodeExpanded += new PendingChildrenComputer.GetChildrenInBackground(TeamArtifacts_ProjectAreaNodeExpanded);
            ProcessUIEventMediator.DefaultInstance.TeamArtifactNodeExpanded += new PendingChildrenComputer.GetChildrenInBackground(TeamArtifacts_TeamArtifactNodeExpanded);
            // Disconnect and logout run the same cleanup for the project areas listed in their
            // event args.
            ProcessEventMediator.DefaultInstance.ProjectAreaDisconnected += new EventHandler<ProjectAreaOperationEventArgs>(ProjectArea_Disconnected);
            ProcessEventMediator.DefaultInstance.ProjectAreaLoggedOut += new EventHandler<ProjectAreaOperationEventArgs>(ProjectArea_Loggedout);
            // Repository domain events only toggle active. The Team Artifacts domain events below
            // also carry the tree items, so they can add or remove nodes.
            DomainUpdateEventMediator.DefaultInstance.DomainAdded += new EventHandler<DomainUpdateEventArgs>(Domain_Added);
            DomainUpdateEventMediator.DefaultInstance.DomainRemoved += new EventHandler<DomainUpdateEventArgs>(Domain_Removed);
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsLoaded += new EventHandler<com.ibm.team.foundation.ui.events.TreeLoadedEventArgs>(TeamArtifacts_Loaded);
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsDomainAdded += new EventHandler<TeamArtifactsDomainChangeArgs>(TeamArtifacts_DomainAdded);
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsDomainRemoved += new EventHandler<TeamArtifactsDomainChangeArgs>(TeamArtifacts_DomainRemoved);
		}

        /// <summary>
        /// Callback sent to populate the streams under a specified ProjectAreaTreeItem on the Team Artifacts tab of Team Explorer.
        /// </summary>
        /// <param name="parent">ProjectAreaTreeItem to populate.</param>
        /// <param name="monitor">IProgressMonitor reporting progress.</param>
        private List<TreeItem> TeamArtifacts_ProjectAreaNodeExpanded(TreeItem parent, IProgressMonitor monitor)
        {
            // With SCM inactive the project area gets no streams child.
            if (!active)
            {
                return new List<TreeItem>();
            }

            // The monitor is sized at 10 units: 1 at the start, 8 handed to a newly created
            // provider, and 1 in finally. When an existing provider is reused those 8 units are
            // never reported, and Done closes the remainder.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_STREAMS, 10);
            List<TreeItem> children = new List<TreeItem>();


            try
            {
                monitor.Worked(1);
                // if the node is of TA type (always), and it's of ProjectArea sub-type
                if (parent is TATreeItem)
                {
                    TATreeItem taItem = (TATreeItem)parent;

                    // is the Handle a ProjectAreaWorkingCopy?
                    ProjectAreaWorkingCopy projectArea = null;
                    object handle = taItem.Handle;
                    // Any other kind of handle leaves the result list empty.
                    if (handle is ProjectAreaWorkingCopy)
                    {
                        // yep, get it a casted version
                        projectArea = handle as ProjectAreaWorkingCopy;
                        // do we already have a StreamDataProvider for this ProjectArea?
                        StreamDataProvider provider = null;
                        // Locks are taken in the order node, dictionary, provider.
                        // AddStreamsToProjectAreaNode and RemoveStreamsFromProjectAreaNode take
                        // the node and the dictionary in the same order.
                        lock (taItem)
                        {
                            lock (streamDataProviders)
                            {
                                // Only the first expansion creates a provider. Later expansions
                                // reuse it, so the provider survives collapse and re-expansion
                                // until a cleanup event removes it.
                                if (!streamDataProviders.ContainsKey(projectArea))
                                {
                                    // no - make one and add it to the Dictionary
                                    provider = new StreamDataProvider(taItem, new SubProgressMonitor(monitor, 8));
                                    streamDataProviders.Add(projectArea, provider);
                                }
                                else
                                {
                                    // yes - get it
                                    provider = streamDataProviders[projectArea];
                                }
                            }

                            // populate the first level of streams as TreeItems
                            if (provider != null)
                            {
                                // Each expansion repopulates the provider's streams and returns
                                // its root stream item as the only child. Expansions further down
                                // find the same provider through the project area above them.
                                lock (provider)
                                {
                                    provider.PopulateStreams(taItem);
                                    children.Add(provider.GetRootStreamItem());
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs even when the provider throws, so the monitor is always finished. The
                // exception still propagates to the caller.
                monitor.Worked(1);
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }

        private List<TreeItem> TeamArtifactsUI_MyWorkspacesNodeExpanded(TreeItem parent, IProgressMonitor monitor)
        {

            if (!active)
            {
                return new List<TreeItem>();
            }

            // 120 units in total: 10 at the start, 50 for creating the provider or reported
            // directly when it already exists, 50 for populating, and 10 in finally.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.COMPUTING_CHILDREN, 120);
            List<TreeItem> children = new List<TreeItem>();
            
            try
            {
                monitor.Worked(10);
                if (parent is TATreeItem)
                {
                    TATreeItem taItem = (TATreeItem)parent;
                    // What type of node is it?
                    lock (dataLock)
                    {
                        // Only the first expansion pays for building the provider. It stays until
                        // the SCM domain removal handler clears it.
                        if (data == null)
                        {
                            data = new MWDataProvider(taItem, new SubProgressMonitor(monitor, 50));
                        }
                        else
                        {
                            monitor.Worked(50);
                        }

                        if (data != null)
                        {
                            // The workspace groups built by the provider replace the empty list.
                            children = data.PopulateAllWorkspaceGroups(new SubProgressMonitor(monitor, 50));
                        }
                    }
                }
            }
            finally
            {
                monitor.Worked(10);
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }

        private List<TreeItem> TeamArtifactsUI_SandboxRootExpanded(TreeItem parent, IProgressMonitor monitor)
        {

            if (!active)
            {
                return new List<TreeItem>();
            }

            // Sized at 120 units, but only 10 + 50 + 10 are reported; Done completes the rest.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.COMPUTING_CHILDREN, 120);
            List<TreeItem> children = new List<TreeItem>();

            try
            {
                monitor.Worked(10);
                if (parent is TATreeItem)
                {
                    TATreeItem taItem = (TATreeItem)parent;
                    // What type of node is it?
                    if (sandboxData != null)
                    {
                        // The provider is re-pointed on every expansion so that it builds under
                        // the node actually being expanded, including a root recreated after the
                        // node was removed and inserted again.
                        sandboxData.SetSandboxRoot(taItem);

                        children = sandboxData.PopulateSandboxHistoryTree(new SubProgressMonitor(monitor, 50));
                    }
                }
            }
            finally
            {
                monitor.Worked(10);
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }

        private List<TreeItem> TeamArtifacts_TeamArtifactNodeExpanded(TreeItem parent, IProgressMonitor monitor)
        {
            // This handler does not check active, so nodes already in the tree keep expanding
            // after the SCM domain is removed.
            List<TreeItem> children = new List<TreeItem>();

            // A matched branch reports 10 + 100 + 10 = 120 units. A node matching no branch
            // reports only 20.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.COMPUTING_CHILDREN, 120);

            try
            {
                monitor.Worked(10);
                // What type of node is it?
                lock (parent)
                {
                    if (parent is ScmTreeItem)
                    {
                        ScmTreeItem scmItem = (ScmTreeItem)parent;
                        // A stream node sits under the Streams root, which sits under the project
                        // area node, so the project area is two levels up.
                        if ((scmItem.Handle is StreamWorkingCopy))
                        {
                            ProjectAreaWorkingCopy projectAreaWC = scmItem.Parent.Parent.Handle as ProjectAreaWorkingCopy;

                            if (projectAreaWC != null)
                            {
                                // The indexer needs a provider already registered by project area
                                // expansion or domain add. A missing key throws
                                // KeyNotFoundException.
                                StreamDataProvider provider = streamDataProviders[projectAreaWC];
                                children = provider.RepopulateStream(scmItem, new SubProgressMonitor(monitor, 100));
                            }
                        }
                        else if ((scmItem.Handle is WorkspaceWorkingCopy))
                        {
                            // Workspaces are repopulated through a static method, so no provider
                            // instance is needed.
                            children = MWDataProvider.RepopulateWorkspace(scmItem, new SubProgressMonitor(monitor, 100));
                        }
                        else if (scmItem.Handle is ITeamRepository)
                        {
                            // Repository nodes live under My Workspaces and use the shared
                            // provider built when that root was expanded.
                            children = data.PopulateWorkspacesAndComponentsForRepository(scmItem, new SubProgressMonitor(monitor, 100));
                        }
                        else if (scmItem.Handle is ComponentFolderWorkingCopy)
                        {
                            // A component folder is shared by both trees: under a repository node
                            // it belongs to My Workspaces, otherwise it sits beside the streams under
                            // the Streams root, whose parent holds the project area.
                            TreeItem taItemParent = scmItem.Parent;
                            if (taItemParent != null)
                            {
                                // For example, a folder whose parent is a repository node gets its
                                // components from the My Workspaces side. A folder under the
                                // Streams root uses the provider of the project area above that
                                // root.
                                if (taItemParent.Handle is ITeamRepository)
                                {
                                    children = MWDataProvider.PopulateComponentsForFolder(scmItem, new SubProgressMonitor(monitor, 100));
                                }
                                else
                                {
                                    // Streams have been repopulated by TeamArtifacts_ProjectAreaNodeExpanded above
                                    ProjectAreaWorkingCopy projectAreaWC = taItemParent.Parent.Handle as ProjectAreaWorkingCopy;
                                    if (projectAreaWC != null)
                                    {
                                        StreamDataProvider provider = streamDataProviders[projectAreaWC];
                                        children = provider.PopulateComponentsForFolder(scmItem, new SubProgressMonitor(monitor, 100));
                                    }
                                }
                            }
                        }

                        else if (scmItem.Handle == ScmTreeItem.StreamsDummyHandle)
                        {
                            // The Streams root hangs directly under the project area node, so one
                            // Parent step reaches it.
                            ProjectAreaWorkingCopy projectAreaWC = scmItem.Parent.Handle as ProjectAreaWorkingCopy;
                            if (projectAreaWC != null)
                            {
                                StreamDataProvider provider = streamDataProviders[projectAreaWC];
                                children = provider.RepopulateStreamsAndComponents(scmItem, new SubProgressMonitor(monitor, 100));
                            }
                        }
                    }
                }
            }
            finally
            {
                monitor.Worked(10);
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }


        void TeamArtifacts_NodeDeleteKeyClicked(object sender, KeyEventArgs e)
        {
            CustomTreeView ctv = (CustomTreeView)e.Source;
            List<object> selectedData = ctv.GetSelectedItems();
            int count = selectedData.Count;
        }

        void TeamArtifacts_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The custom tree view raising the event supplies the selection. The menu chosen here
            // depends only on the first selected item.
            CustomTreeView ctv = (CustomTreeView)e.Source;
            List<object> selectedData = ctv.GetSelectedItems();
            // you can only call context menu with one node selected or none if using the space bar/menu
            // key, in that case selectItems.Count == 0
            if (selectedData.Count == 0)
            {
                return;
            }
            // Only the first selected item is considered; node kinds or handles not matched below
            // get no SCM menu.
            object selectedItem = selectedData[0];
            if (selectedItem is ScmTreeItem)
            {
                ScmTreeItem sItem = (ScmTreeItem)selectedItem;
                switch (sItem.Type)
                {
                    // A component actions root gets the workspace group menu only when its handle
                    // is a repository.
                    case ScmTreeItemType.COMPONENT_ACTIONS_ROOT:
                        {
                            object handle = sItem.Handle;
                            if (handle is ITeamRepository)
                            {
                                // open the context menu with Component delivery options
                                WorkspaceGroupContextMenu.CreateWorkspaceGroupContextMenu(e, ctv);
                            }
                            break;
                        }
                    case ScmTreeItemType.WORKSPACE:
                        {
                            object handle = sItem.Handle;
                            if (handle is WorkspaceWorkingCopy)
                            {
                                // open the context menu with component/stream operations
                                WorkspaceContextMenu.ExportWorkspaceContextMenu(e, ctv);
                            }
                            break;
                        }
                    // Stream nodes with a stream handle get the stream menu.
                    case ScmTreeItemType.STREAM:
                        {
                            object handle = sItem.Handle;
                            if (handle is StreamWorkingCopy)
                            {
                                // open the context menu with component/stream operations
                                StreamContextMenu.ExportWorkspaceContextMenu(e, ctv);
                            }
                            break;
                        }
                    // The Streams root gets its menu without any handle check.
                    case ScmTreeItemType.STREAMS_ROOT:
                        // open the context menu with Load Stream option
                        StreamsContextMenu.CreateStreamsContextMenu(e, ctv);
                        break;
                    case ScmTreeItemType.COMPONENT:
                        {
                            ComponentWorkingCopy cwc = sItem.Handle as ComponentWorkingCopy;
                            if (cwc != null)
                            {
                                // A component gets a menu only when its parent is a workspace, a
                                // stream or a component folder. Components elsewhere get none.
                                object handle = sItem.Parent.Handle;
                                if (handle is WorkspaceWorkingCopy || handle is StreamWorkingCopy || handle is ComponentFolderWorkingCopy)
                                {
                                    // open the context menu with export dependencies option
                                    ComponentContextMenu.ExportComponentContextMenu(e, ctv);
                                }
                            }
                        }
                        break;
                }
            }

            else if (selectedItem is SandboxHistoryTreeItem)
            {
                SandboxHistoryTreeItem stItem = (SandboxHistoryTreeItem)selectedItem;

                switch (stItem.Type)
                {
                    case SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM:
                        {
                            object handle = stItem.Handle;
                            if (handle is SandboxWorkingCopy)
                            {
                                // If the selection is the only node and the sandbox it represents doesn't exist on disk
                                // then the user is asked whether the sandbox entry should be removed
                                if (!Directory.Exists((handle as SandboxWorkingCopy).DisplayName) && selectedData.Count == 1)
                                {
                                    // Yes is the default answer.
                                    MessageBoxResult result = MessageDialog.YesNo(ctv, ScmUIResources.REMOVE_SANDBOX_TITLE,
                                        string.Format(ScmUIResources.REMOVE_SANDBOX_MESSAGE, (handle as SandboxWorkingCopy).DisplayName), MessageBoxResult.Yes);
                                    // On Yes, the node is removed from its parent and the entry
                                    // from the sandbox history. On No, nothing changes and no menu
                                    // is shown.
                                    if (result == MessageBoxResult.Yes)
                                    {
                                        // remove it
                                        (selectedItem as SandboxHistoryTreeItem).Parent.Remove((selectedItem as SandboxHistoryTreeItem));
                                        SandboxHistoryManager.DefaultInstance.RemoveHistoryEntry(handle as SandboxWorkingCopy);
                                    }
                                }

                                else
                                {
                                    // not the case above
                                    // open the context menu with sandbox operations
                                    SandboxContextMenu.ExportSandboxContextMenu(e, ctv);
                                }
                            }
                            break;
                        }
                }
            }

            else if (selectedItem is TATreeItem)
            {
                // The two SCM roots each open their own root menu. Other TATreeItem kinds get
                // none.
                TATreeItem item = (TATreeItem)selectedItem;
                switch (item.Type)
                {
                    case TATreeItemType.MYWORKSPACES_ROOT:
                        {
                            MyWorkspacesContextMenu.CreateMyWorkspacesContextMenu(e, ctv);
                            break;
                        }

                    case TATreeItemType.SANDBOX_ROOT:
                        {
                            SandboxRootContextMenu.CreateSandboxRootContextMenu(e, ctv);
                            break;
                        }
                }

            }
        }

        /// <summary>
        /// ProjectArea_Disconnected removes the stream data of the disconnected project areas.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ProjectArea_Disconnected(object sender, ProjectAreaOperationEventArgs e)
        {
            // For each listed area that has a provider, its subscriptions are removed, its
            // dictionary entry is dropped and it is removed from the workspace registry. Areas
            // without a provider are skipped, so the registry is not touched for them.
            List<ProjectAreaWorkingCopy> projectAreas = e.GetProjectAreas();

            foreach(ProjectAreaWorkingCopy pawc in projectAreas)
            { 
                // remove any StreamDataProviders for the provided ProjectAreas
                if (streamDataProviders.ContainsKey(pawc))
                {
                    StreamDataProvider provider = streamDataProviders[pawc];
                    provider.RemoveSubscriptions();
                    streamDataProviders.Remove(pawc);
                    WorkspaceRegistry.DefaultInstance.RemoveProjectArea(pawc);
                }
            }
        }

        /// <summary>
        /// ProjectArea_Loggedout removes the stream data of the project areas when the user logs out of
        /// the repository.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ProjectArea_Loggedout(object sender, ProjectAreaOperationEventArgs e)
        {
            // Performs the same per-area cleanup as disconnect, so the next expansion of the area
            // builds a fresh provider.
            List<ProjectAreaWorkingCopy> projectAreas = e.GetProjectAreas();

            foreach (ProjectAreaWorkingCopy pawc in projectAreas)
            { 
                // remove any StreamDataProviders for the provided ProjectAreas
                if (streamDataProviders.ContainsKey(pawc))
                {
                    StreamDataProvider provider = streamDataProviders[pawc];
                    provider.RemoveSubscriptions();
                    streamDataProviders.Remove(pawc);
                    WorkspaceRegistry.DefaultInstance.RemoveProjectArea(pawc);
                }
            }
        }

        void Domain_Added(object sender, com.ibm.team.repository.common.events.DomainUpdateEventArgs e)
        {
            // Only the flag changes here. Nodes are inserted by TeamArtifacts_DomainAdded or when
            // the tree loads.
            if (e.domainName.Equals("SCM"))
            {
                active = true;
            }
        }

        void Domain_Removed(object sender, com.ibm.team.repository.common.events.DomainUpdateEventArgs e)
        {
            if (e.domainName.Equals("SCM"))
            {
                // From now on the gated expansions return empty lists. Existing nodes stay until
                // TeamArtifacts_DomainRemoved or the next tree load removes them.
                active = false;
            }
        }

        void TeamArtifacts_Loaded(object sender, com.ibm.team.foundation.ui.events.TreeLoadedEventArgs e)
        {
            // when the tree loads, check to see if we should show the my workspaces node
            TreeItems root = e.items;
            // Both roots follow the same active value: they are inserted when it is true and
            // removed when it is false.
            UpdateMyWorkspacesRootInTAN(active, root);

            // when the tree loads, check to see if we should show the sandbox history node
            UpdateSandboxHistoryRootInTAN(active, root);
        }

        private void UpdateSandboxHistoryRootInTAN(bool isActive, TreeItems items)
        {
            // The root collection is locked so that insertion or removal does not interleave with
            // other updates to the same items.
            lock (items)
            {
                if (isActive)
                {
                    // Creating the node only when none exists keeps repeated loads from inserting
                    // a second Sandbox History node.
                    if (SandboxRootItem == null)
                    {
                        SandboxRootItem = new TATreeItem(ScmUIResources.SANDBOX_ROOT, TATreeItemType.SANDBOX_ROOT,
                                                            null, sandboxRootDummyHandle);

                        // add a placeholder child to allow expansion
                        SandboxRootItem.Add(new UnresolvedChildrenPlaceholderItem(SandboxRootItem));

                        // set the group order for display among the TAN nodes
                        SandboxRootItem.GroupOrder = 60;
                        // put it in the list in the proper place
                        TreeItem.InsertByGroup(items, SandboxRootItem);
                    }
                }
                else
                {
                    // remove it
                    if (SandboxRootItem != null)
                    {
                        items.Remove(SandboxRootItem);
                        // Clearing the field lets the next active update create and insert a new
                        // node.
                        SandboxRootItem = null;
                    }
                }
            }
        }

        private void UpdateMyWorkspacesRootInTAN(bool isActive, TreeItems items)
        {
            lock (items)
            {
                if (isActive)
                {
                    // Repeated loads or domain adds reuse the existing node rather than inserting
                    // another.
                    if (MyWorkspaceItem == null)
                    {
                        MyWorkspaceItem = new TATreeItem(ScmUIResources.MY_WORKSPACES_TITLE, TATreeItemType.MYWORKSPACES_ROOT,
                                                            null, myWorkspacesDummHandle);

                        // add a placeholder child to allow expansion
                        MyWorkspaceItem.Add(new UnresolvedChildrenPlaceholderItem(MyWorkspaceItem));

                        // set the group order for display among the TAN nodes
                        MyWorkspaceItem.GroupOrder = 30;
                        // put it in the list in the proper place
                        TreeItem.InsertByGroup(items, MyWorkspaceItem);
                    }
                }
                else
                {
                    // remove it
                    if (MyWorkspaceItem != null)
                    {
                        items.Remove(MyWorkspaceItem);
                        // Cleared so that a later domain add or load recreates the root.
                        MyWorkspaceItem = null;
                    }
                }
            }
        }

        void TeamArtifacts_DomainAdded(object sender, TeamArtifactsDomainChangeArgs e)
        {
            TreeItems items = e.items;
            // This comparison ignores case, unlike Domain_Added. Only the My Workspaces root is
            // added here; the Sandbox History root is added only when the tree loads.
            if (e.domainName.Equals("SCM", StringComparison.OrdinalIgnoreCase))
            {
                // Update the SCM top-level node in the TAN
                UpdateMyWorkspacesRootInTAN(true, items);

                // Update all the project areas in the TAN
                foreach (TreeItem item in items)
                {
                    if (item is TATreeItem)
                    {
                        TATreeItem taItem = item as TATreeItem;
                        if (taItem.Type == TATreeItemType.PROJECT_AREA)
                        {
                            AddStreamsToProjectAreaNode(taItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Streams are added only when no provider exists yet. If one is already registered,
        /// nothing is inserted, which keeps a second Streams node from being added.
        /// </summary>
        private void AddStreamsToProjectAreaNode(TATreeItem taItem)
        {
            // if the data we need to fetch the data isn't cached,
            if (taItem.Handle is ProjectAreaWorkingCopy)
            {
                ProjectAreaWorkingCopy projectArea = taItem.Handle as ProjectAreaWorkingCopy;
                StreamDataProvider provider = null;
                lock (taItem)
                {
                    lock (streamDataProviders)
                    {
                        if (!streamDataProviders.ContainsKey(projectArea))
                        {
                            // no - make one and add it to the Dictionary
                            provider = new StreamDataProvider(taItem, null);
                            streamDataProviders.Add(projectArea, provider);
                        }
                    }
                    if (provider != null)
                    {
                        lock (provider)
                        {
                            provider.PopulateStreams(taItem);
                            // InsertByName places the root stream item among the project area's
                            // existing children.
                            TreeItem.InsertByName(taItem, provider.GetRootStreamItem());
                        }
                    }                
                }
            }
        }

        void TeamArtifacts_DomainRemoved(object sender, TeamArtifactsDomainChangeArgs e)
        {
            TreeItems items = e.items;
            // Only the My Workspaces root is removed here; the Sandbox History root is removed
            // only by a tree load while inactive.
            if (e.domainName.Equals("SCM", StringComparison.OrdinalIgnoreCase))
            {
                // Delete the SCM top-level node in the TAN
                UpdateMyWorkspacesRootInTAN(false, items);

                // clean up the subscriptions on the repository
                if (data != null)
                {
                    // Subscriptions are removed before the reference is dropped. The next My
                    // Workspaces expansion then builds a new provider.
                    data.RemoveSubscriptions();
                }
                data = null;

                // Remove the Streams (that are populated with Components) in all the project areas
                foreach (TreeItem item in items)
                {
                    if (item is TATreeItem)
                    {
                        TATreeItem taItem = item as TATreeItem;
                        if (taItem.Type == TATreeItemType.PROJECT_AREA)
                        {
                            RemoveStreamsFromProjectAreaNode(taItem);
                        }
                    }
                }
            }
        }

        private void RemoveStreamsFromProjectAreaNode(TATreeItem taItem)
        {
            // if the data we need to fetch the data is already cached, remove it from the cache
            object handle = taItem.Handle;
            if (handle is ProjectAreaWorkingCopy)
            {
                ProjectAreaWorkingCopy projectArea = handle as ProjectAreaWorkingCopy;
                StreamDataProvider provider = null;
                lock (taItem)
                {
                    lock (streamDataProviders)
                    {
                        // When the area has a provider, its subscriptions are removed before the
                        // entry is dropped, so a later expansion or domain add creates a fresh
                        // one.
                        if (streamDataProviders.ContainsKey(projectArea))
                        {
                            provider = streamDataProviders[projectArea];
                            provider.RemoveSubscriptions();
                            streamDataProviders.Remove(projectArea);
                            provider = null;
                        }
                    }

                    // delete the Streams root node
                    TreeItem item = taItem.FindSubItem(ScmUIResources.STREAMS);
                    if (item != null)
                    {
                        taItem.Remove(item);
                    }
                }
            }
        }
    }
}
