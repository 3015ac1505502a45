/*
 * Builds and keeps current the Streams branch of a team-artifact tree for one project area: a root
 * node whose children are a components folder followed by one node per stream, each stream node
 * holding its components. The constructor creates the root with an unresolved-children
 * placeholder, registers the project area with the shared workspace registry, and subscribes
 * handlers to the process and SCM event mediators; these handlers stay attached until
 * RemoveSubscriptions runs. Children are built lazily by RepopulateStreamsAndComponents,
 * RepopulateStream, PopulateComponentsForFolder and PopulateInBackground, which all read from the
 * registry. Event handlers change the registry first and then patch matching tree nodes, often
 * inside OperationRunner jobs with hidden progress. The rootItem field and the registry are the
 * state that every one of these paths shares.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;

using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui.resources;

using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.scm.ui.teamartifact.stream
{
    /// <summary>
    /// Owns the Streams root for one project area and translates repository events into registry
    /// updates and tree edits under that root.
    /// </summary>
    class StreamDataProvider
    {

        /// <summary>
        /// Display text for the Streams root node; the constructor and PopulateStreams both use it
        /// as the node name.
        /// </summary>
        internal static string STREAMS = ScmUIResources.STREAMS;
        /// <summary>
        /// Set only in the constructor, and only when the project area item's handle is a
        /// ProjectAreaWorkingCopy; otherwise it stays null, and PopulateComponentsForFolder is the
        /// one method that tests for that.
        /// </summary>
        private ProjectAreaWorkingCopy projectArea;

        /// <summary>
        /// Shared default mediator; because handlers are added to it, the provider keeps receiving
        /// events until RemoveSubscriptions removes them.
        /// </summary>
        private ProcessEventMediator mediator = ProcessEventMediator.DefaultInstance;
        private ScmEventMediator scmEventMediator = ScmEventMediator.DefaultInstance;


        private ScmTreeViewItems items;
        /// <summary>
        /// The Streams node itself. It is replaced by PopulateStreams, used as a lock object, and
        /// its direct children are the only nodes the lookup helpers search.
        /// </summary>
        private TreeItem rootItem;

        /// <summary>
        /// Shared cache of streams and components per project area; handlers update it before
        /// touching tree nodes so that later lazy population sees the change.
        /// </summary>
        private WorkspaceRegistry registry = WorkspaceRegistry.DefaultInstance;

        /// <summary>
        /// Chooses in RepopulateStreamsAndComponents between fetching streams from the server
        /// (true) and reading the cached list (false); it is set back to true when this project
        /// area is refreshed.
        /// </summary>
        private Boolean firstTimeStreamsFetch = true;

        /// <summary>
        /// Builds the root node and subscribes to events; the project area item becomes the root's
        /// parent, which CreateComponentsFolder later relies on to find the project area.
        /// </summary>
        public StreamDataProvider(TATreeItem projectAreaItem, IProgressMonitor monitor)
        {
            items = new ScmTreeViewItems();

            // The root is keyed by the StreamsDummyHandle sentinel so PopulateInBackground can
            // recognise it and know to build streams rather than components.
            rootItem = new ScmTreeItem(STREAMS, ScmTreeItemType.STREAMS, projectAreaItem, ScmTreeItem.StreamsDummyHandle);
            // The placeholder marks the root as unpopulated; AddStream and RemoveStream test for
            // it and leave the tree alone while it is present.
            rootItem.Add( new UnresolvedChildrenPlaceholderItem(rootItem));

            Object obj = projectAreaItem.Handle;
            if (obj is ProjectAreaWorkingCopy)
            {
                projectArea = obj as ProjectAreaWorkingCopy;
                // Registers the project area with the registry so the stream and component lookups
                // below have an entry to work against.
                registry.AddProjectArea(projectArea, monitor);
            }

            mediator.ProjectAreasLoggedIn += new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreas_LoggedIn);
            mediator.ProjectAreasRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreas_Refreshed);

            scmEventMediator.ComponentCreated += new EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentAdded += new EventHandler<ComponentOperationEventArgs>(Component_Added);
            // Component renames are routed to Component_Updated, which renames and re-sorts nodes
            // in place.
            scmEventMediator.ComponentRenamed += new EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentDeleted += new EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentOwnerChanged += new EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);

            // Stream creation is handled by Stream_Added, which shares AddStream with the
            // owner-change path.
            scmEventMediator.StreamCreated  += new EventHandler<StreamOperationEventArgs>(Stream_Added);
            scmEventMediator.StreamDeleted += new EventHandler<StreamOperationEventArgs>(Stream_Deleted);
            scmEventMediator.StreamRefreshed += new EventHandler<StreamOperationEventArgs>(Stream_Refreshed);
            scmEventMediator.StreamRenamed += new EventHandler<StreamOperationEventArgs>(Stream_Renamed);
            scmEventMediator.StreamOwnerChanged += new EventHandler<StreamOwnerChangedEventArgs>(Stream_OwnerChanged);

            scmEventMediator.StreamsRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(Streams_Refreshed);
        }


        /// <summary>
        /// Reacts to a stream moving between project areas. Example: a stream moves from this area
        /// A to area B; the old area is A and the new parent is B, so it is removed. A move from B
        /// into A adds it. A move between two other areas does nothing.
        /// </summary>
        private void Stream_OwnerChanged(object sender, StreamOwnerChangedEventArgs e)
        {
            // Both the stream and its old area are needed to decide the direction of the move.
            if (e.stream == null || e.oldProjectArea == null)
            {
                return;
            }
            if (projectArea.DTO.ItemId.Equals(e.oldProjectArea.DTO.ItemId) && !projectArea.DTO.ItemId.Equals(e.stream.ParentProjectArea.DTO.ItemId))
            {
                // force is true because the stream's ParentProjectArea already points to the new
                // area, so RemoveStream's own parent test would reject it.
                RemoveStream(e.stream, true);
            }
            else if (!projectArea.DTO.ItemId.Equals(e.oldProjectArea.DTO.ItemId) && projectArea.DTO.ItemId.Equals(e.stream.ParentProjectArea.DTO.ItemId))
            {
                // No component list comes with this event, so the stream is registered with an
                // empty one.
                AddStream(e.stream, new List<ComponentWorkingCopy>());
            }
        }

        /// <summary>
        /// Returns the current root; after PopulateStreams this is a different object than the one
        /// built in the constructor.
        /// </summary>
        public TreeItem GetRootStreamItem()
        {
            return rootItem;
        }

        /// <summary>
        /// Discards the current root's children and replaces the root with a new unpopulated node
        /// under the given parent, so the next expansion rebuilds everything.
        /// </summary>
        internal void PopulateStreams(TreeItem projectAreaItem)
        {
            // The lock is taken on the node being replaced; Streams_Refreshed locks the same
            // field.
            lock (rootItem)
            {
                rootItem.Clear();
                rootItem = new ScmTreeItem(STREAMS, ScmTreeItemType.STREAMS, projectAreaItem, ScmTreeItem.StreamsDummyHandle);
                rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
            }
        }


        /// <summary>
        /// Rebuilds a stream node's component children from the registry's component list,
        /// inserting each by name so the children stay sorted.
        /// </summary>
        private void PopulateChildrenComponentItems(ScmTreeItem streamTreeItem, IProgressMonitor monitor)
        {
            try
            {
                // The node's handle must be a StreamWorkingCopy; any other handle raises an
                // InvalidCastException, which is not caught here.
                List<ComponentWorkingCopy> comps = registry.GetComponentsForStream((StreamWorkingCopy)streamTreeItem.Handle, monitor);
                //clear the children
                streamTreeItem.Clear();
                foreach (ComponentWorkingCopy comp in comps)
                {
                    ScmTreeItem componentTreeItem = new ScmTreeItem(comp.DisplayName, ScmTreeItemType.COMPONENT, streamTreeItem, comp);
                    TreeItem.InsertByName(streamTreeItem, componentTreeItem);
                }
            }
            catch (TeamRepositoryException e)
            {
                // A repository failure is only traced as a warning; the caller continues as though
                // the rebuild had finished.
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
            }
        }


        /// <summary>
        /// On login, refreshes this area's cached streams in a background job if this area is among
        /// those logged in; the tree itself is not touched here.
        /// </summary>
        private void ProjectAreas_LoggedIn(object sender, ProjectAreaOperationEventArgs e)
        {
            List<ProjectAreaWorkingCopy> loggedIn = e.GetProjectAreas();

            OperationRunner<Object, Object> loginOperation = new OperationRunner<Object, Object>(new HiddenProgressViewer());
            loginOperation.Run(delegate(Object input, IProgressMonitor monitor)
            {
                // Of the 100 work units, each matching area gets an 80-unit subtask and 10 are
                // reported in the finally block before Done.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_STREAMS, 100);
                try
                {
                    foreach (ProjectAreaWorkingCopy localProjectArea in loggedIn)
                    {
                        // Compared with == here, unlike the ProjectAreaComparer used by the stream
                        // handlers.
                        if (projectArea == localProjectArea)
                        {
                            registry.RefreshStreams(localProjectArea, new SubProgressMonitor(monitor, 80));
                        }
                    }
                    return null;
                }
                finally
                {
                    monitor.Worked(10);
                    monitor.Done();
                }
            }, new Object(), null);
        }

        /// <summary>
        /// When this project area is refreshed, the root is reset to its placeholder and the next
        /// stream fetch is forced to go to the server; other areas in the event are ignored.
        /// </summary>
        private void ProjectAreas_Refreshed(object sender, ProjectAreaOperationEventArgs e)
        {
            List<ProjectAreaWorkingCopy> refreshedProjectAreas = e.GetProjectAreas();
            foreach (ProjectAreaWorkingCopy localProjectArea in refreshedProjectAreas)
            {
                if (projectArea == localProjectArea)
                {
                    rootItem.Clear();
                    rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
                    firstTimeStreamsFetch = true;
                    // One match is enough, so the scan stops at the first one.
                    break;
                } 
            }
        }

        /// <summary>
        /// Ignores events with no stream object; the component list from the event is passed
        /// through unchanged.
        /// </summary>
        private void Stream_Added(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null)
            {
                AddStream(e.stream, e.components);
            }
        }

        /// <summary>
        /// Adds a stream only when its parent project area equals this one by ProjectAreaComparer;
        /// the registry is always updated, but a node is inserted only if the root has already been
        /// populated, leaving an unpopulated tree for the lazy build.
        /// </summary>
        private void AddStream(StreamWorkingCopy stream, List<ComponentWorkingCopy> components)
        {
            ProjectAreaWorkingCopy newStreamProjectArea = stream.ParentProjectArea;

            if (new ProjectAreaComparer().Equals(newStreamProjectArea, projectArea))
            {
                registry.AddNewStream(projectArea, stream, components);
                if (!PendingChildrenComputer.HasUnresolvedChildren(rootItem))
                {
                    ScmTreeItem newStreamItem = new ScmTreeItem(stream.DisplayName, ScmTreeItemType.STREAM, rootItem, stream);
                    newStreamItem.Clear();
                    // The new stream node gets its own placeholder so its components are fetched
                    // only when it is expanded.
                    newStreamItem.Add(new UnresolvedChildrenPlaceholderItem(newStreamItem));
                    // The argument 1 is passed wherever stream nodes are inserted under the root,
                    // where index 0 holds the components folder.
                    TreeItem.InsertByName(rootItem, newStreamItem, 1);
                }
            }
        }

        /// <summary>
        /// Re-reads one stream and its components in a background job and syncs its tree node,
        /// including a rename; it runs when the event carries either a stream or a stream id, but
        /// the lookup always uses e.streamId.
        /// </summary>
        private void Stream_Refreshed(object sender, StreamOperationEventArgs e)
        {
            OperationRunner<Object, Object>.RunWithProgress refreshStream = null;
            if (e.stream != null || e.streamId != null)
            {
                OperationRunner<Object, Object> syncer = new OperationRunner<Object, Object>(new HiddenProgressViewer());
                syncer.Run(refreshStream = delegate(Object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.REFRESHING_STREAMS, 100);
                    try
                    {
                        // If the stream is not cached for this project area, the event concerns
                        // another area and nothing is done.
                        StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.streamId);
                        if (stream == null)
                        {
                            return null;
                        }
                        // Only events from this project area's repository trigger a server
                        // refresh; other repositories fall through to the return.
                        if (e.repository != null && new RepositoryComparer().Equals(e.repository, projectArea.Parent))
                        {
                            //refresh the stream
                            StreamWorkingCopy rs = registry.RefreshSteam(projectArea, e.streamId, new SubProgressMonitor(monitor, 40));
                            if (rs != null)
                            {
                                // Locks the refreshed stream object so that its component update
                                // and node rebuild do not interleave with the component handlers,
                                // which lock the stream they get from the registry.
                                lock (rs)
                                {
                                    //refresh the components
                                    registry.RefreshComponentsForStream(rs, new SubProgressMonitor(monitor, 30));
                                    //find the tree item
                                    ScmTreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, rs);
                                    if (streamItem != null)
                                    {
                                        String oldName = streamItem.Name;
                                        // The rename path runs only when the event carried a
                                        // stream object and the displayed name differs from the
                                        // refreshed one.
                                        if (e.stream != null && !oldName.Equals(rs.DisplayName))
                                        {
                                            //names are different, add and remove
                                            registry.UpdateStream(rs);
                                            streamItem.Name = rs.DisplayName;
                                            TreeItem itemParent = streamItem.Parent;
                                            // Removing and re-inserting moves the node to the
                                            // sorted position of its new name, after the
                                            // components folder at index 0.
                                            itemParent.Remove(streamItem);
                                            TreeItem.InsertByName(itemParent, streamItem, 1);
                                        }
                                        streamItem.SetTooltip();
                                        // Budget: 40 units for the stream refresh, 30 for its
                                        // components, 30 for rebuilding the children and 10 in
                                        // finally.
                                        PopulateChildrenComponentItems(streamItem, new SubProgressMonitor(monitor, 30));
                                    }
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
                }, new Object(), null);
            }
        }

        /// <summary>
        /// A deleted stream is removed without force, so only streams whose parent is this project
        /// area are affected.
        /// </summary>
        private void Stream_Deleted(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null)
            {
                RemoveStream(e.stream, false);
            }
        }
        /// <summary>
        /// Removes a stream from the registry and, if the root is populated, its node from the
        /// root; force skips the parent-area test for streams that have already moved away.
        /// </summary>
        private void RemoveStream(StreamWorkingCopy stream, Boolean force)
        {
            if (new ProjectAreaComparer().Equals(stream.ParentProjectArea, projectArea) || force)
            {
                registry.RemoveStream(projectArea, stream);
                if (!PendingChildrenComputer.HasUnresolvedChildren(rootItem))
                {
                    // The lookup returns null when no node exists, for example when the stream was
                    // never shown, and then only the registry changes.
                    TreeItem treeItem = ScmTreeItemUtil.FindStream(rootItem, stream);
                    if (treeItem != null)
                    {
                        rootItem.Remove(treeItem);
                    }
                }
            }
        }


        /// <summary>
        /// Applies a rename to the registry and the node only when this tree shows the stream,
        /// which also limits the handler to this project area.
        /// </summary>
        private void Stream_Renamed(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null)
            {
                TreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, e.stream);
                if (streamItem != null)
                {
                    registry.UpdateStream(e.stream);
                    streamItem.Name = e.stream.DisplayName;
                    TreeItem itemParent = streamItem.Parent;
                    itemParent.Remove(streamItem);
                    // Reinserted by name after the components folder so the stream lists stay
                    // sorted after the rename.
                    TreeItem.InsertByName(itemParent, streamItem, 1);
                }
            }

        }

        /// <summary>
        /// Rebuilds the root in the background when a streams refresh names this project area first
        /// in its list; the sender must be a TreeView, because its Dispatcher is what the children
        /// computer needs, and any other sender leaves the tree as it is.
        /// </summary>
        private void Streams_Refreshed(object sender, ProjectAreaOperationEventArgs e)
        {
            lock (rootItem)
            {
                List<ProjectAreaWorkingCopy> projectAreas = e.GetProjectAreas();
                ProjectAreaWorkingCopy pArea = null;
                if (projectAreas != null && projectAreas.Count != 0)
                {
                    // Only the first project area in the event is compared; later entries are not
                    // examined.
                    pArea = projectAreas[0];
                    if (new ProjectAreaComparer().Equals(pArea, projectArea))
                    {
                        if (sender is TreeView)
                        {
                            TreeView tree = sender as TreeView;
                            PendingChildrenComputer computer = new PendingChildrenComputer(tree.Dispatcher);
                            // A new computer is created for each refresh, with
                            // PopulateInBackground as the function that produces the children.
                            computer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
                            rootItem.Clear();
                            rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
                            // Resetting to the placeholder before starting keeps the root in its
                            // unpopulated state until the computed children arrive.
                            computer.StartPendingChildrenComputation(rootItem);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Produces children for a node in a background thread. For the root it refreshes this
        /// area's components and streams and returns the components folder followed by the sorted
        /// streams; for a stream it returns its refreshed components sorted by name; for any other
        /// node it returns an empty list.
        /// </summary>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> result = new List<TreeItem>();
            try
            {
                // 120 units: 10 at the start, 40 for components and 60 for streams on the root
                // path, and 10 in finally.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING, 120);
                monitor.Worked(10);

                Object obj = parent.Handle;
                // An identity test against the sentinel handle given to the root in the
                // constructor and PopulateStreams.
                if (obj == ScmTreeItem.StreamsDummyHandle)
                {
                    //Add the components folder
                    registry.RefreshComponentsForProjectArea(projectArea, new SubProgressMonitor(monitor, 40));
                    // The folder is placed at index 0 first; stream nodes are then inserted and
                    // sorted starting at index 1 so the folder stays on top.
                    result.Insert(0, CreateComponentsFolder(parent));

                    List<StreamWorkingCopy> streams = registry.RefreshStreams(projectArea, new SubProgressMonitor(monitor, 60));
                    foreach (StreamWorkingCopy stream in streams)
                    {
                        ScmTreeItem newStreamItem = new ScmTreeItem(stream.DisplayName, ScmTreeItemType.STREAM, parent, stream);
                        newStreamItem.Add(new UnresolvedChildrenPlaceholderItem(newStreamItem));
                        TreeItem.InsertByName(result, newStreamItem, 1);
                    }
                    TreeItem.SortByName(result, 1);
                }
                else if (obj is StreamWorkingCopy)
                {
                    StreamWorkingCopy stream = obj as StreamWorkingCopy;
                    if (stream != null)
                    {
                        // The stream path refreshes from the server rather than reading the cache,
                        // and passes the whole monitor to that call.
                        List<ComponentWorkingCopy> components = registry.RefreshComponentsForStream(stream, monitor);
                        if (components != null && components.Count != 0)
                        {
                            foreach (ComponentWorkingCopy wcomp in components)
                            {
                                ScmTreeItem newWcompItem = new ScmTreeItem(wcomp.DisplayName, ScmTreeItemType.COMPONENT, parent, wcomp);
                                TreeItem.InsertByName(result, newWcompItem);
                            }
                        }
                    }
                    TreeItem.SortByName(result);
                }
                return result; 
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }


        /// <summary>
        /// Builds component nodes for the components folder from the registry's list for this
        /// project area; each node shows DisplayNameWithAccess, a component icon and a tooltip, and
        /// the result is sorted by name. It returns an empty list when projectArea is null.
        /// </summary>
        internal List<TreeItem> PopulateComponentsForFolder(ScmTreeItem parentItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 120);
            try
            {
                monitor.Worked(10);

                List<TreeItem> result = new List<TreeItem>();
                if (projectArea != null)
                {
                    // 80 of the 120 units go to the component lookup; 10 are reported before it
                    // and 10 in finally.
                    List<ComponentWorkingCopy> listOfComponents = registry.GetComponentsForProjectArea(projectArea, new SubProgressMonitor(monitor, 80));
                    //Add to the folder's childList.
                    foreach (ComponentWorkingCopy comp in listOfComponents)
                    {
                        ScmTreeItem compTreeItem = new ScmTreeItem(comp.DisplayNameWithAccess,ScmTreeItemType.COMPONENT,
                            parentItem, comp);
                        compTreeItem.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");
                        compTreeItem.SetTooltip();
                        TreeItem.InsertByName(result, compTreeItem);
                    }
                }
                return result;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }
        /// <summary>
        /// Makes the Components folder node under the given Streams node, with a placeholder so its
        /// contents load when expanded.
        /// </summary>
        private TreeItem CreateComponentsFolder(TreeItem parent)
        {
            // The Streams node's parent is the project area item, so its handle gives the area;
            // when it is not a ProjectAreaWorkingCopy, null is passed to the folder's working
            // copy.
            ProjectAreaWorkingCopy projectArea = parent.Parent.Handle as ProjectAreaWorkingCopy;
            ScmTreeItem folderTreeItem = new ScmTreeItem(ScmUIResources.COMPONENTS, ScmTreeItemType.COMPONENT_FOLDER,
                parent, new ComponentFolderWorkingCopy(projectArea));
            folderTreeItem.Clear();
            folderTreeItem.Add(new UnresolvedChildrenPlaceholderItem(folderTreeItem));
            return folderTreeItem;
        }

        /// <summary>
        /// For component creation in this repository: when a workspace is named and
        /// optionalEditorContext is false, a job stores the new components on the matching stream
        /// and rebuilds its node; in every case that reaches the repository test, the components
        /// are then offered to the components folder.
        /// </summary>
        private void Component_Created(object sender, ComponentOperationEventArgs e)
        {
            if (e.repository != null && new RepositoryComparer().Equals(e.repository, projectArea.Parent))
            {
                if (e.workspace != null && e.optionalEditorContext == false)
                {
                    OperationRunner<Object, Object>.RunWithProgress refreshComponent = null;
                    OperationRunner<Object, Object> syncer = new OperationRunner<Object, Object>(new HiddenProgressViewer());
                    syncer.Run(refreshComponent = delegate(Object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                        try
                        {
                            // The workspace id is looked up as a stream of this project area;
                            // workspaces that are not such streams give null and skip the node
                            // update.
                            StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.workspace.ItemId);
                            if (stream != null)
                            {
                                lock (stream)
                                {
                                    // The event's list replaces the stream's components in the
                                    // registry rather than being added to them.
                                    registry.SetAllComponentsForStream(stream, e.components);
                                    //find the tree item
                                    TreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, stream);
                                    if (streamItem != null)
                                    {
                                        PopulateChildrenComponentItems(streamItem as ScmTreeItem, new SubProgressMonitor(monitor, 80));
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
                    }, new Object(), null);
                } 
                //add to the folder
                AddNewComponentsToFolder(e.components);
            }
        }


        /// <summary>
        /// Keeps only components owned by this project area or one of its listed team areas, adds
        /// them to the area's registry list, and rebuilds the components folder in a job if it
        /// exists. Example: with components owned by this area, by one of its team areas and by
        /// another area, the first two are kept and the third dropped.
        /// </summary>
        private void AddNewComponentsToFolder(List<ComponentWorkingCopy> comps)
        {
            OperationRunner<Object, Object>.RunWithProgress populateFolder = null;
            List<ComponentWorkingCopy> relComp = new List<ComponentWorkingCopy>();

            foreach (ComponentWorkingCopy wcomp in comps)
            {
                if (projectArea.DTO.ItemId.Equals(wcomp.OwnerId) || IsChildTeamArea(wcomp.OwnerId))
                {
                    relComp.Add(wcomp);
                }
            }
            // Called even when no component passed the filter, in which case an empty list is
            // added.
            registry.AddComponentsForProjectArea(projectArea, relComp);

            // Null when the root is still a placeholder, in which case only the registry is
            // updated.
            ScmTreeItem folderItem = GetComponentFolder();
            if (folderItem != null)
            {
                //update component list
                //populate the folder
                OperationRunner<Object, Object> syncer = new OperationRunner<Object, Object>(new HiddenProgressViewer());
                syncer.Run(populateFolder = delegate(Object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                    try
                    {
                        folderItem.Clear();
                        // The folder is rebuilt from the registry, which already includes relComp;
                        // progress for the rebuild is not reported to the job's monitor.
                        List<TreeItem> children = PopulateComponentsForFolder(folderItem, new NullProgressMonitor());
                        foreach (TreeItem newItem in children)
                        {
                            TreeItem.InsertByName(folderItem, newItem);
                        }
                        return null;
                    }
                    finally
                    {
                        monitor.Worked(10);
                        monitor.Done();
                    }
                }, new Object(), null);
            }
        }

        /// <summary>
        /// For a component added to a stream of this project area: the registry's component list
        /// for the stream is replaced first, then, if the stream is shown, a job rebuilds its
        /// component children.
        /// </summary>
        private void Component_Added(object sender, ComponentOperationEventArgs e)
        {
            //workspace component added
            if (e.workspace != null && e.repository != null &&
                new RepositoryComparer().Equals(e.repository, projectArea.Parent))
            {
                StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.workspace.ItemId);
                if (stream != null)
                {
                    // The lock covers the registry update and the start of the job; whether the
                    // rebuild itself runs under it depends on how OperationRunner runs the
                    // delegate.
                    lock (stream)
                    {
                        OperationRunner<Object, Object>.RunWithProgress updateStream = null;
                        registry.SetAllComponentsForStream(stream, e.components);
                        //find the tree item
                        TreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, stream);
                        if (streamItem != null)
                        {
                            OperationRunner<Object, Object> syncer = new OperationRunner<Object, Object>(new HiddenProgressViewer());
                            syncer.Run(updateStream = delegate(Object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                                try
                                {
                                    PopulateChildrenComponentItems(streamItem as ScmTreeItem, new SubProgressMonitor(monitor, 80));
                                    return null;
                                }
                                finally
                                {
                                    monitor.Worked(10);
                                    monitor.Done();
                                }
                            }, new Object(), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For components removed from a stream of this project area; the registry is changed only
        /// when the stream has a node in this tree, and that node is then rebuilt in a job.
        /// </summary>
        private void Component_Deleted(object sender, ComponentOperationEventArgs e)
        {
            //workspace component removed
            if (e.workspace != null && e.repository != null &&
                new RepositoryComparer().Equals(e.repository, projectArea.Parent))
            {
                StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.workspace.ItemId);
                if (stream != null)
                {
                    OperationRunner<Object, Object>.RunWithProgress updateStream = null;
                    lock (stream)
                    {
                        TreeItem item = ScmTreeItemUtil.FindStream(rootItem, stream);
                        if (item != null)
                        {
                            // IdsOnly tells whether the event carries component objects or only
                            // their ids, and selects the registry overload that matches.
                            if (!e.IdsOnly)
                            {
                                registry.RemoveComponentsFromStream(stream, e.components);
                            } else
                            {
                                registry.RemoveComponentsFromStream(stream, e.componentIds);
                            }
                            OperationRunner<Object, Object> syncer = new OperationRunner<Object, Object>(new HiddenProgressViewer());
                            syncer.Run(updateStream = delegate(Object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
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
                            }, new Object(), null);
                        }
                    }
                } 
            }
        }

        /// <summary>
        /// For renamed components of this repository: updates the copies held for every stream of
        /// this area, then renames each matching node in the tree.
        /// </summary>
        private void Component_Updated(object sender, ComponentOperationEventArgs e)
        {
            //update workspace component
            if (e.components != null && e.repository != null &&
                new RepositoryComparer().Equals(e.repository, projectArea.Parent))
            {
                //update folder
                registry.UpdateComponentsInAllStreams(projectArea,e.components);
                foreach (ComponentWorkingCopy wcomp in e.components)
                {
                    UpdateComponent(e.repository, wcomp);
                }
            }
        }

        /// <summary>
        /// Searches each direct child of the root, meaning every stream node and the components
        /// folder, for a child with the component's id, renames it and re-inserts it in sorted
        /// order.
        /// </summary>
        private void UpdateComponent(ITeamRepository repository, ComponentWorkingCopy component)
        {
            //update in any streams
            IEnumerator enumerator = rootItem.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                Object child = enumerator.Current;
                ScmTreeItem streamItem = child as ScmTreeItem;
                if (streamItem != null)
                {
                    ScmTreeItem componentItem = streamItem.FindComponentChild(component.ItemId);
                    if (componentItem != null)
                    {
                        //update the component and the tooltip
                         
                        if (streamItem.Handle is ComponentFolderWorkingCopy)
                        {
                            componentItem.Name = component.DisplayNameWithAccess;
                            componentItem.SetTooltip();
                        } else
                        {
                            componentItem.Name = component.DisplayName;
                            componentItem.SetTooltip();
                        }
                       
                        //add and remove to reorder
                        streamItem.Remove(componentItem);
                        TreeItem.InsertByName(streamItem, componentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a component's owner change in this repository. The registry copies are updated
        /// everywhere first. When neither the old nor the new owner belongs to this project area,
        /// nothing else happens; otherwise the components folder is patched or rebuilt.
        /// </summary>
        private void Component_OwnerChanged(object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            if (e.repository != null &&
               new RepositoryComparer().Equals(e.repository, projectArea.Parent))
            {
                List<ComponentWorkingCopy> comps = new List<ComponentWorkingCopy>();
                comps.Add(e.component);
                registry.UpdateComponentsInAllWorkspaces(comps);
                registry.UpdateComponentsInAllStreams(projectArea, comps);
                // Early exit: the new owner is not in this area, the old owner is not this area,
                // and the old owner is not one of its team areas.
                if (!projectArea.DTO.ItemId.Equals(e.projectAreaForNewOwner) &&
                    !projectArea.DTO.ItemId.Equals(e.oldOwnerId) &&
                    !IsChildTeamArea(e.oldOwnerId))
                {
                    return;
                }

                if (projectArea.DTO.ItemId.Equals(e.projectAreaForNewOwner))
                {
                    // A move inside this area, for example from one of its team areas to the area
                    // itself, keeps the component in the folder, so the node is updated in place
                    // instead of rebuilding.
                    if (projectArea.DTO.ItemId.Equals(e.oldOwnerId) || IsChildTeamArea(e.oldOwnerId))
                    {
                        //find the child
                        ScmTreeItem childItem = FindComponentTreeItemInFolder(e.component.ItemId);
                        if (childItem != null)
                        {
                            childItem.Handle = e.component;
                            childItem.Name = e.component.DisplayNameWithAccess;
                            childItem.SetTooltip();
                            // The return skips the rebuild job; if the folder or the node is
                            // missing, the job below runs instead, and both of its branches apply,
                            // removing and then adding the component back.
                            return;
                        }
                    }
                }

                OperationRunner<Object, Object>.RunWithProgress populateFolder = null;
                //move the component to the right folder 
                OperationRunner<Object, Object> syncer = new OperationRunner<Object, Object>(new HiddenProgressViewer());
                // Example: a component owned by a team area here moves to another project area;
                // the old-owner branch removes it and rebuilds the folder, and the new-owner
                // branch is skipped.
                syncer.Run(populateFolder = delegate(Object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_COMPONENTS, 100);
                    try
                    {
                        if (projectArea.DTO.ItemId.Equals(e.oldOwnerId) || IsChildTeamArea(e.oldOwnerId))
                        {
                            //remove from the component list
                            registry.RemoveComponentsForProjectArea(projectArea, comps);
                            
                            //remove from the folder
                            ScmTreeItem folder = GetComponentFolder();
                            if (folder != null)
                            {
                                folder.Clear();
                                // Each rebuild takes 40 of the 100 units, with 10 more in finally.
                                List<TreeItem> children = PopulateComponentsForFolder(folder, new SubProgressMonitor(monitor, 40));
                                foreach (TreeItem newItem in children)
                                {
                                    TreeItem.InsertByName(folder, newItem);
                                }
                            }
                        }
                        if (projectArea.DTO.ItemId.Equals(e.projectAreaForNewOwner))
                        {
                            //add to the component list
                            registry.AddComponentsForProjectArea(projectArea, comps);
                            ScmTreeItem folder = GetComponentFolder();
                            if (folder != null)
                            {
                                folder.Clear();
                                List<TreeItem> children = PopulateComponentsForFolder(folder, new SubProgressMonitor(monitor, 40));
                                foreach (TreeItem newItem in children)
                                {
                                    TreeItem.InsertByName(folder, newItem);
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
                }, new Object(), null);
            }
        }

        /// <summary>
        /// True when the id matches the ItemId of any team area listed on this project area's
        /// working copy; false when none match or the list is empty.
        /// </summary>
        private Boolean IsChildTeamArea(String teamAreaId)
        {
            foreach (TeamAreaWorkingCopy teamArea in projectArea.teamAreas)
            {
                if (teamArea.ItemId.Equals(teamAreaId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first direct child of the root whose handle is a ComponentFolderWorkingCopy,
        /// or null while the root holds only its placeholder.
        /// </summary>
        private ScmTreeItem GetComponentFolder()
        {
            IEnumerator<TreeItem> enumerator = rootItem.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                ScmTreeItem item = enumerator.Current as ScmTreeItem;
                if (item != null)
                {
                    if (item.Handle is ComponentFolderWorkingCopy)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first folder child whose component ItemId equals componentId; does nothing
        /// when no child matches.
        /// </summary>
        private void RemoveComponent(ScmTreeItem folder, String componentId)
        {
            IEnumerator<TreeItem> enumerator = folder.GetEnumerator();
            enumerator.Reset();
            ScmTreeItem compItem = null;
            while (enumerator.MoveNext())
            {
                ComponentWorkingCopy wcomp = enumerator.Current.Handle as ComponentWorkingCopy;
                if (wcomp != null)
                {
                    if (wcomp.ItemId.Equals(componentId))
                    {
                        compItem = enumerator.Current as ScmTreeItem;
                        break;
                    }
                }
            }
            if (compItem != null)
            {
                folder.Remove(compItem);
            }
        }


        /// <summary>
        /// Detaches every handler added in the constructor. A new delegate for the same method on
        /// the same instance compares equal to the one added, so each -= removes the original
        /// subscription.
        /// </summary>
        internal void RemoveSubscriptions()
        {
            mediator.ProjectAreasLoggedIn -= new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreas_LoggedIn);
            mediator.ProjectAreasRefreshed -= new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreas_Refreshed);

            scmEventMediator.ComponentCreated -= new EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentAdded -= new EventHandler<ComponentOperationEventArgs>(Component_Added);
            scmEventMediator.ComponentRenamed -= new EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentDeleted -= new EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentOwnerChanged -= new EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);
            
            scmEventMediator.StreamCreated -= new EventHandler<StreamOperationEventArgs>(Stream_Added);
            scmEventMediator.StreamDeleted -= new EventHandler<StreamOperationEventArgs>(Stream_Deleted);
            scmEventMediator.StreamRefreshed -= new EventHandler<StreamOperationEventArgs>(Stream_Refreshed);
            scmEventMediator.StreamRenamed -= new EventHandler<StreamOperationEventArgs>(Stream_Renamed);
            scmEventMediator.StreamOwnerChanged -= new EventHandler<StreamOwnerChangedEventArgs>(Stream_OwnerChanged);

            scmEventMediator.StreamsRefreshed -= new EventHandler<ProjectAreaOperationEventArgs>(Streams_Refreshed);
        }

        /// <summary>
        /// Returns sorted component nodes for a stream from the registry without changing the node;
        /// unlike PopulateChildrenComponentItems, repository exceptions reach the caller.
        /// </summary>
        internal List<TreeItem> RepopulateStream(ScmTreeItem streamTreeItem, IProgressMonitor monitor)
        {
            List<ComponentWorkingCopy> comps = registry.GetComponentsForStream((StreamWorkingCopy)streamTreeItem.Handle, monitor);
            List<TreeItem> children = new List<TreeItem>();
            foreach (ComponentWorkingCopy comp in comps)
            {
                ScmTreeItem componentTreeItem = new ScmTreeItem(comp.DisplayName, ScmTreeItemType.COMPONENT, streamTreeItem, comp);
                TreeItem.InsertByName(children, componentTreeItem);
            }
            return children;
        }


        /// <summary>
        /// Builds the root's children: the components folder at index 0 followed by one unpopulated
        /// node per stream, sorted by name. The first call after construction or after a
        /// project-area refresh reads streams from the server; later calls use the registry's
        /// cached list.
        /// </summary>
        internal List<TreeItem> RepopulateStreamsAndComponents(ScmTreeItem streamsTreeItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING, 120);
            try
            {
                List<TreeItem> listOfTreeItems = new List<TreeItem>();
                monitor.Worked(10);
                List<StreamWorkingCopy> streams;
                if (firstTimeStreamsFetch == true)
                {
                    streams = registry.RefreshStreams(projectArea, new SubProgressMonitor(monitor, 80));
                    // Cleared only after the server refresh returned, so if RefreshStreams throws,
                    // the next call tries the server again.
                    firstTimeStreamsFetch = false;
                }
                else
                {
                    streams = registry.GetStreamsInProjectArea(projectArea, new SubProgressMonitor(monitor, 80));
                }
                List<TreeItem> children = new List<TreeItem>();
                foreach (StreamWorkingCopy stream in streams)
                {
                    ScmTreeItem newStreamItem = new ScmTreeItem(stream.DisplayName, ScmTreeItemType.STREAM, streamsTreeItem, stream);
                    newStreamItem.Clear();
                    newStreamItem.Add(new UnresolvedChildrenPlaceholderItem(newStreamItem));
                    TreeItem.InsertByName(children, newStreamItem);
                }
                listOfTreeItems.AddRange(children);
                // The folder is inserted after the streams are sorted, so it stays ahead of them
                // at index 0.
                listOfTreeItems.Insert(0, CreateComponentsFolder(streamsTreeItem));
                return listOfTreeItems;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }


        /// <summary>
        /// Looks among the root's direct children for a stream node whose DTO ItemId equals itemId;
        /// returns null when none matches, including while the root is unpopulated.
        /// </summary>
        public ScmTreeItem FindStreamTreeItem(String itemId)
        {
            IEnumerator<TreeItem> enumerator = rootItem.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                TreeItem item = enumerator.Current;
                ScmTreeItem stm = item as ScmTreeItem;
                if (stm != null)
                {
                   if (stm.Handle is StreamWorkingCopy)
                   {
                       StreamWorkingCopy sw = stm.Handle as StreamWorkingCopy;
                       if (sw.DTO.ItemId.Equals(itemId))
                       {
                           return stm;
                       }
                   }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks among the components folder's direct children for a node whose component ItemId
        /// equals itemId; returns null when there is no folder or no match.
        /// </summary>
        public ScmTreeItem FindComponentTreeItemInFolder(String itemId)
        {
            ScmTreeItem folder = GetComponentFolder();
            if (folder == null)
            {
                return null;
            }
            IEnumerator<TreeItem> enumerator = folder.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                TreeItem item = enumerator.Current;
                ScmTreeItem stm = item as ScmTreeItem;
                if (stm != null)
                {
                    if (stm.Handle is ComponentWorkingCopy)
                    {
                        ComponentWorkingCopy cw = stm.Handle as ComponentWorkingCopy;
                        if (cw.ItemId.Equals(itemId))
                        {
                            return stm;
                        }
                    }
                }
            }
            return null;
        }
    }
}
