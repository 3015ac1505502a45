/*
 * Keeps a WPF tree of streams and components for one project area in step with repository events.
 * The constructor builds a root "Streams" node holding only a placeholder, registers the project
 * area with the shared WorkspaceRegistry, and subscribes handlers on the process and SCM event
 * mediators; RemoveSubscriptions detaches the same handlers. Children are produced lazily: the
 * root and each stream node carry an UnresolvedChildrenPlaceholderItem until
 * RepopulateStreamsAndComponents, RepopulateStream, PopulateComponentsForFolder or
 * PopulateInBackground returns the real items. Most handlers first update the registry cache and
 * then patch the tree, skipping tree edits while the root still holds its placeholder, and several
 * run their registry fetches through an OperationRunner with a HiddenProgressViewer. Handlers that
 * change a stream's component list lock that stream working copy before editing the registry and
 * the stream's node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Diagnostics;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.scm.ui.teamartifact.stream
{
    /// <summary>
    /// Supplies the children of the Streams node under one project area item and reacts to stream
    /// and component events by filtering them against that project area, either by item id, by
    /// ProjectAreaComparer or by the repository it belongs to.
    /// </summary>
    public class StreamDataProvider
    {
        /// <summary>
        /// Assigned in the constructor only when the project area item's handle is a
        /// ProjectAreaWorkingCopy; every handler and fetch below reads it to decide whether an
        /// event or a registry lookup concerns this tree.
        /// </summary>
        private ProjectAreaWorkingCopy projectArea;
        private ScmTreeViewItems items;
        /// <summary>
        /// The Streams node whose direct children are the stream items and the Components folder;
        /// PopulateStreams replaces the object, while refresh events clear it back to a single
        /// placeholder.
        /// </summary>
        private TreeItem rootItem;
        /// <summary>
        /// The two mediators keep references to this provider's handlers after the constructor
        /// subscribes, until RemoveSubscriptions takes them off again.
        /// </summary>
        private ProcessEventMediator mediator = ProcessEventMediator.DefaultInstance;
        private ScmEventMediator scmEventMediator = ScmEventMediator.DefaultInstance;
        /// <summary>
        /// Shared cache of streams and components per project area; handlers update it before
        /// touching tree items so later lazy fetches read the new state.
        /// </summary>
        private WorkspaceRegistry registry = WorkspaceRegistry.DefaultInstance;
        /// <summary>
        /// Chooses in RepopulateStreamsAndComponents between a server refresh and the cached stream
        /// list; it starts true, is cleared after the first successful refresh and is set again by
        /// ProjectAreas_Refreshed.
        /// </summary>
        private bool firstTimeStreamsFetch = true;

        /// <summary>
        /// Display label for the root node, used both here and when PopulateStreams rebuilds it.
        /// </summary>
        internal static String STREAMS = SCMUILibraryResources.STREAMS;

        /// <summary>
        /// The root must exist before any handler runs, so it is built first; project area
        /// registration only happens when the item's handle really is a working copy of a project
        /// area.
        /// </summary>
        public StreamDataProvider(TATreeItem projectAreaItem, IProgressMonitor monitor)
        {
            items = new ScmTreeViewItems();
            // StreamsDummyHandle marks the root; PopulateInBackground compares the parent's handle
            // against it by reference to recognise a request for the root's children.
            rootItem = new ScmTreeItem(STREAMS, ScmTreeItemType.STREAMS, projectAreaItem, ScmTreeItem.StreamsDummyHandle);
            // The placeholder gives the node an expander and tells PendingChildrenComputer that
            // its children are still unresolved.
            rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
            Object havePA = projectAreaItem.Handle;
            if (havePA is ProjectAreaWorkingCopy)
            {
                projectArea = havePA as ProjectAreaWorkingCopy;
                // Registers the project area so the registry's later stream and component queries
                // for it have an entry to work on.
                registry.AddProjectArea(projectArea, monitor);
            }

            // Each subscription builds a new delegate; RemoveSubscriptions can still detach it
            // because delegate equality compares the target object and the method.
            mediator.ProjectAreasLoggedIn += new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreas_LoggedIn);
            mediator.ProjectAreasRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreas_Refreshed);

            scmEventMediator.ComponentCreated += new EventHandler<ComponentOperationEventArgs>(Component_Created);
            scmEventMediator.ComponentAdded += new EventHandler<ComponentOperationEventArgs>(Component_Added);
            // A component rename is handled by the same method as a general component update.
            scmEventMediator.ComponentRenamed += new EventHandler<ComponentOperationEventArgs>(Component_Updated);
            scmEventMediator.ComponentDeleted+= new EventHandler<ComponentOperationEventArgs>(Component_Deleted);
            scmEventMediator.ComponentOwnerChanged += new EventHandler<ChangeComponentOwnerOperationEventArgs>(Component_OwnerChanged);

            // Stream creation is routed to Stream_Added, which hands off to AddStream.
            scmEventMediator.StreamCreated += new EventHandler<StreamOperationEventArgs>(Stream_Added);
            scmEventMediator.StreamDeleted += new EventHandler<StreamOperationEventArgs>(Stream_Deleted);            
            scmEventMediator.StreamRefreshed += new EventHandler<StreamOperationEventArgs>(Stream_Refreshed);
            scmEventMediator.StreamRenamed += new EventHandler<StreamOperationEventArgs>(Stream_Renamed);
            scmEventMediator.StreamOwnerChanged += new EventHandler<StreamOwnerChangedEventArgs>(Stream_OwnerChanged);
            scmEventMediator.StreamsRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(Streams_Refreshed);
        }
        /// <summary>
        /// Moves a stream between trees when its owner changes: the area it leaves removes it and
        /// the area it joins adds it. Example: old owner A, new parent B; the provider for A takes
        /// the first branch and removes, the provider for B takes the second and adds, and a move
        /// from A to A takes neither.
        /// </summary>
        private void Stream_OwnerChanged(Object sender, StreamOwnerChangedEventArgs e)
        {
            if (e.stream != null && e.oldProjectArea != null)
            {
                if (projectArea.DTO.ItemId.Equals(e.oldProjectArea.DTO.ItemId) && !projectArea.DTO.ItemId.Equals(e.stream.ParentProjectArea.DTO.ItemId))
                {
                    // Forced, because RemoveStream otherwise requires the stream's current parent
                    // to equal this area, and after the move it is already the new area.
                    RemoveStream(e.stream, true);                    
                }
                else if (!projectArea.DTO.ItemId.Equals(e.oldProjectArea.DTO.ItemId) && projectArea.DTO.ItemId.Equals(e.stream.ParentProjectArea.DTO.ItemId))
                {
                    // The event carries no component list, so an empty one is registered; the node
                    // AddStream creates still gets a placeholder for its children.
                    AddStream(e.stream, new List<ComponentWorkingCopy>());
                }
            }

        }

        /// <summary>
        /// Returns whichever root object is current; PopulateStreams swaps in a new one, so a
        /// reference fetched earlier may no longer be the displayed root.
        /// </summary>
        public TreeItem GetRootStreamItem()
        {
            return rootItem;
        }
        
        /// <summary>
        /// Discards the current root's children and builds a fresh root parented to the given
        /// project area item with a single placeholder, so its contents are fetched again on
        /// demand.
        /// </summary>
        public void PopulateStreams(TreeItem projectAreaItem)
        {
            lock (rootItem)
            {
                // The swap is done while holding the lock on the old root object, the same kind of
                // lock Streams_Refreshed takes before resetting the root.
                rootItem.Clear();
                rootItem = new ScmTreeItem(STREAMS, ScmTreeItemType.STREAMS, projectAreaItem, ScmTreeItem.StreamsDummyHandle);
                rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));            
            }

        }
 
        /// <summary>
        /// Rebuilds a stream node's component children from the registry, sorted with
        /// ScmTreeItemComparator. If the registry lookup throws TeamRepositoryException, the
        /// exception is traced as a warning before the node is cleared, so the node keeps its old
        /// children.
        /// </summary>
        private void PopulateChildrenComponentItems(ScmTreeItem streamTreeItem, IProgressMonitor monitor)
        {
            try
            {
                // The cast requires the node's handle to be a StreamWorkingCopy; callers pass only
                // nodes found by ScmTreeItemUtil.FindStream.
                List<ComponentWorkingCopy> componentsOfStream = registry.GetComponentsForStream((StreamWorkingCopy)streamTreeItem.Handle, monitor);

                // Cleared only after the fetch has succeeded, so a failed lookup never leaves an
                // empty stream node.
                streamTreeItem.Clear();
                List<ScmTreeItem> children = new List<ScmTreeItem>();
                foreach (ComponentWorkingCopy componentOfStream in componentsOfStream)
                {
                    ScmTreeItem streamComponent = new ScmTreeItem(componentOfStream.DisplayName, ScmTreeItemType.COMPONENT, streamTreeItem, componentOfStream);
                    children.Add(streamComponent);
                }

                // Sorting a separate list first means the node receives its children already in
                // order, one Add each.
                children.Sort(new ScmTreeItemComparator());
                foreach (ScmTreeItem s in children)
                {
                    streamTreeItem.Add(s);
                }
            }
            catch (TeamRepositoryException e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
            }
        }

        // Events

        private void ProjectAreas_LoggedIn(object sender, ProjectAreaOperationEventArgs e)
        {
           // After a login, streams are refreshed into the registry for this project area only;
           // the tree is not touched here, since later expansions read the registry.
           List<ProjectAreaWorkingCopy> projAreas = e.GetProjectAreas();

            // Runs the delegate through OperationRunner with a hidden progress viewer, so nothing
            // is shown to the user while the refresh runs.
            OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
            operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
            {                
                // Of the 100 units, 80 go to the stream refresh and 10 are reported in the finally
                // block before Done, which runs even if the refresh throws.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REFRESHING_STREAMS, 100);

                try
                {
                    foreach (ProjectAreaWorkingCopy projAreaRefreshed in projAreas)
                    {
                        // Matched with == on the working-copy objects, unlike the id and comparer
                        // checks the other handlers use.
                        if (projectArea == projAreaRefreshed)
                        {
                            registry.RefreshStreams(projAreaRefreshed, new SubProgressMonitor(monitor, 80));
                        }
                    }

                }
                finally
                {
                    monitor.Worked(10);
                    monitor.Done();
                }
                
                return null;
            },
                            new Object(),
                            null);
        }

        /// <summary>
        /// When this project area is refreshed, the root drops all stream and folder items and goes
        /// back to one placeholder, and the first-fetch flag is set so the next expansion refreshes
        /// streams from the server.
        /// </summary>
        private void ProjectAreas_Refreshed(object sender, ProjectAreaOperationEventArgs e)
        {
            List<ProjectAreaWorkingCopy> projAreas = e.GetProjectAreas();

            foreach (ProjectAreaWorkingCopy teamArea in projAreas)
            {
                if (projectArea == teamArea)
                {
                    rootItem.Clear();
                    rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));
                    firstTimeStreamsFetch = true;
 
                    // At most one reset per event, even if the list names this project area more
                    // than once.
                    break;
                }
            }
        }
        /// <summary>
        /// Events without a stream object are ignored; the components sent with the event are
        /// passed along to the registry.
        /// </summary>
        private void Stream_Added(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null)
            {
                AddStream(e.stream, e.components);
            }
        }

        /// <summary>
        /// Adds a stream only when its parent project area equals this one by ProjectAreaComparer.
        /// The registry is updated in any such case, but the tree only once the root is resolved;
        /// while the root still holds its placeholder, inserting a single stream is skipped and the
        /// later fetch builds the full list.
        /// </summary>
        private void AddStream(StreamWorkingCopy stream, List<ComponentWorkingCopy> components)
        {
            ProjectAreaWorkingCopy mystreamsprojectArea = stream.ParentProjectArea;
            ProjectAreaComparer projAreacomparer = new ProjectAreaComparer();
            if (projAreacomparer.Equals(mystreamsprojectArea, projectArea))
            {
                registry.AddNewStream(projectArea, stream, components);

                if (!PendingChildrenComputer.HasUnresolvedChildren(rootItem))
                {                    
                    TreeItem parent = rootItem;                    
                    ScmTreeItem newStreamItem = new ScmTreeItem(stream.DisplayName, ScmTreeItemType.STREAM, parent, stream);
                    // Clears the new node and gives it a placeholder, so its components are
                    // resolved only when it is expanded.
                    newStreamItem.Clear();
                    newStreamItem.Add(new UnresolvedChildrenPlaceholderItem(newStreamItem));
                    // InsertBySortAttribute places the node at its sorted position among the
                    // existing streams without re-sorting them.
                    parent.InsertBySortAttribute(newStreamItem);
                }
            }
        }

        /// <summary>
        /// Refreshes one stream in the background when the event names this project area's
        /// repository and the stream is cached for this area. It refreshes the stream (40 units)
        /// and its components (30), renames and re-sorts the node if the display name changed, then
        /// rebuilds the node's children (30); the finally block adds 10 and calls Done on every
        /// path, including the early returns.
        /// </summary>
        private void Stream_Refreshed(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null || e.streamId != null)
            {                    
                OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
                operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REFRESHING_STREAMS, 100);
                    try
                    {
                        // The lookup is by the event's stream id against the registry's cache for
                        // this area.
                        StreamWorkingCopy currentMyStream = registry.GetStreamInProjectArea(projectArea, e.streamId);
                        if (currentMyStream == null)
                        {
                            return null;  // must not belong to this project area
                        }

                        if (e.repository != null)
                        {
                            RepositoryComparer comparer = new RepositoryComparer();
                            // Only events from the repository that owns this project area are
                            // applied.
                            if (comparer.Equals(e.repository, projectArea.Parent))
                            {                              
                                StreamWorkingCopy stream = registry.RefreshSteam(projectArea, e.streamId, new SubProgressMonitor(monitor, 40));

                                if (stream != null)
                                {
                                    // Locks the stream working copy, as the component handlers do,
                                    // so changes to one stream's component list and node don't
                                    // interleave.
                                    lock (stream)
                                    {
                                        registry.RefreshComponentsForStream(stream, new SubProgressMonitor(monitor, 30));

                                        // Update the stream  item
                                        ScmTreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, stream);
                                        if (streamItem != null)
                                        {
                                            String streamCurrentName = streamItem.Name;
                                            // A rename is applied only when the event carries a
                                            // stream object and the node's label differs from the
                                            // refreshed display name.
                                            if (e.stream != null && !(streamCurrentName).Equals(stream.DisplayName))
                                            {
                                                registry.UpdateStream(stream);
                                                streamItem.Name = stream.DisplayName;                                        

                                                TreeItem parentStreamItem = streamItem.Parent;
                                                // Removing and reinserting moves the renamed node to
                                                // its new sorted position under its parent.
                                                parentStreamItem.Remove(streamItem);
                                                parentStreamItem.InsertBySortAttribute(streamItem);
                                            }
                                            // Tooltip and children are refreshed whether or not
                                            // the name changed.
                                            streamItem.SetTooltip();
                                            PopulateChildrenComponentItems(streamItem, new SubProgressMonitor(monitor, 30));
                                        }
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        monitor.Worked(10);
                        monitor.Done();
                    }
                    
                    return null;
                },
                              new Object(),
                              null);
            }
        }

        /// <summary>
        /// Not forced: RemoveStream only acts if the stream's parent is still this project area.
        /// </summary>
        private void Stream_Deleted(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null)
            {
                RemoveStream(e.stream, false);
            }
        }

        /// <summary>
        /// Removes the stream from the registry and, when the root's children are resolved, removes
        /// its node if present; the force flag bypasses the project area check for streams that
        /// have just moved away.
        /// </summary>
        private void RemoveStream(StreamWorkingCopy stream, Boolean force)
        {
            if ((new ProjectAreaComparer()).Equals(stream.ParentProjectArea, projectArea) || force)
            {
                registry.RemoveStream(projectArea, stream);
                // With the root still unresolved there is no stream node to remove; the later
                // fetch reads the registry, which no longer holds the stream.
                if (!PendingChildrenComputer.HasUnresolvedChildren(rootItem))
                {
                    TreeItem item = ScmTreeItemUtil.FindStream(rootItem, stream);
                    if (item != null)
                    {
                        rootItem.Remove(item);
                    }
                }
            }


        }

        /// <summary>
        /// Renames the node only if this tree actually contains the stream, which keeps other
        /// project areas' trees out of it; then the registry entry is updated and the node is moved
        /// to its new sorted place.
        /// </summary>
        private void Stream_Renamed(object sender, StreamOperationEventArgs e)
        {
            if (e.stream != null)
            {
                TreeItem item = ScmTreeItemUtil.FindStream(rootItem, e.stream);
                if (item != null)
                {
                    registry.UpdateStream(e.stream);   
                    item.Name = e.stream.DisplayName;
                    TreeItem parent = item.Parent;
                    parent.Remove(item);
                    parent.InsertBySortAttribute(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds the root asynchronously when a TreeView reports a stream refresh for this
        /// project area. A new PendingChildrenComputer bound to the tree's dispatcher gets
        /// PopulateInBackground as its children provider; the root is reset to a placeholder and
        /// then computed.
        /// </summary>
        private void Streams_Refreshed(object sender, ProjectAreaOperationEventArgs e)
        {
            lock (rootItem)
            {
                List<ProjectAreaWorkingCopy> projAreas = e.GetProjectAreas();
                ProjectAreaWorkingCopy mystreamsprojectArea = null;
                if (projAreas != null && projAreas.Count != 0)
                {
                    // Only the first project area in the event is compared with this one.
                    mystreamsprojectArea = projAreas[0];
                    ProjectAreaComparer projAreacomparer = new ProjectAreaComparer();                
                    if (sender is TreeView && projAreacomparer.Equals(mystreamsprojectArea, projectArea))
                    {
                        TreeView tree = sender as TreeView;

                        // The dispatcher lets the computer hand the background results back to the
                        // tree's UI thread.
                        PendingChildrenComputer pendingChildrenWorker = new PendingChildrenComputer(tree.Dispatcher);
                        pendingChildrenWorker.ChildrenProviders +=
                            new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);

                        // The root must hold a placeholder before StartPendingChildrenComputation
                        // so there are unresolved children for it to compute.
                        rootItem.Clear();
                        rootItem.Add(new UnresolvedChildrenPlaceholderItem(rootItem));

                        pendingChildrenWorker.StartPendingChildrenComputation(rootItem);                                               

                    }
                }
            }
        }

        // Called on a background thread
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING, 120);
                monitor.Worked(10);
                Object handle = parent.Handle;

                // Compared by reference with the marker handle the root was built with.
                if (handle == ScmTreeItem.StreamsDummyHandle)
                {
                    registry.RefreshComponentsForProjectArea(projectArea, new SubProgressMonitor(monitor, 40));
                    children.Add(CreateComponentsFolder(parent));

                    List<StreamWorkingCopy> streamsRefreshed = registry.RefreshStreams(projectArea, new SubProgressMonitor(monitor, 60));
                    foreach (StreamWorkingCopy streamRefreshed in streamsRefreshed)
                    {
                        ScmTreeItem streamItem = new ScmTreeItem(streamRefreshed.DisplayName, ScmTreeItemType.STREAM, parent, streamRefreshed);
                        streamItem.Add(new UnresolvedChildrenPlaceholderItem(streamItem));
                        children.Add(streamItem);
                    }
                    
                }
                else if (handle is StreamWorkingCopy)
                {
                    StreamWorkingCopy streamOpened = handle as StreamWorkingCopy;
                    if (streamOpened != null)
                    {
                        // The stream path passes the whole monitor to the refresh rather than a
                        // sub-monitor.
                        List<ComponentWorkingCopy> componentsInStream = registry.RefreshComponentsForStream(streamOpened, monitor);

                        if (componentsInStream != null && componentsInStream.Count != 0)
                        {
                            foreach (ComponentWorkingCopy compConnected in componentsInStream)
                            {
                                ScmTreeItem c = new ScmTreeItem(compConnected.DisplayName, ScmTreeItemType.COMPONENT, parent, compConnected);
                                children.Add(c);
                            }
                        }
                    }                                      
                }

                // The Components folder is sorted together with the stream items, so it takes its
                // place by the comparator rather than staying first.
                children.Sort(new TreeItemComparator());                
                
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

            return children;
        }

        /// <summary>
        /// Returns the project area's components as sorted leaf items labelled with
        /// DisplayNameWithAccess, each with the component icon and a tooltip. Budget: 10 + 80 + 10
        /// of 120. If projectArea is null the list is empty, but Done is still called in finally.
        /// </summary>
        public List<TreeItem> PopulateComponentsForFolder(ScmTreeItem parentItem, IProgressMonitor monitor)
        {
            List<TreeItem> children;
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS, 120);
            try
            {
                monitor.Worked(10);
                children = new List<TreeItem>();

                List<ComponentWorkingCopy> componentsOfProjArea = null;
                if (projectArea != null)
                {
                    componentsOfProjArea = registry.GetComponentsForProjectArea(projectArea, new SubProgressMonitor(monitor, 80));
                    foreach (ComponentWorkingCopy component in componentsOfProjArea)
                    {
                        ScmTreeItem item = new ScmTreeItem(component.DisplayNameWithAccess, ScmTreeItemType.COMPONENT, parentItem, component);
                        item.Icon = ScmTreeItemUtil.GetIconUri("compont_obj.gif");//$NON-NLS-1$
                        item.SetTooltip();
                        children.Add(item);
                    }
                }

                children.Sort(new TreeItemComparator());
                
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

            return children;
        }

        // The parent must be either stream items folder or project area item
        private TreeItem CreateComponentsFolder(TreeItem parent)
        {

            ProjectAreaWorkingCopy myProjectarea = parent.Parent.Handle as ProjectAreaWorkingCopy;
            ScmTreeItem item = new ScmTreeItem(SCMUILibraryResources.COMPONENTS, ScmTreeItemType.COMPONENT_FOLDER, parent, new ComponentFolderWorkingCopy(myProjectarea));
            item.Clear();
            item.Add(new UnresolvedChildrenPlaceholderItem(item));
            return item;
        }

        /// <summary>
        /// Handles new components from this project area's repository. When the event names a
        /// workspace and has no editor context, a hidden operation stores the full component list
        /// for that stream and rebuilds its node. The folder update below runs for every event that
        /// passes the repository check.
        /// </summary>
        private void Component_Created(object sender, ComponentOperationEventArgs e)
        {
            RepositoryComparer comparer = new RepositoryComparer();
            if (e.repository != null && comparer.Equals(e.repository, projectArea.Parent))
            {
                if (e.workspace != null && !e.optionalEditorContext)
                { 
                    OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS, 100);

                        try
                        {
                            // The workspace id is looked up among this area's streams; a workspace
                            // that is not a stream here gives null and nothing is changed.
                            StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.workspace.ItemId);
                            if (stream != null)
                            {
                                lock (stream)
                                {
                                    registry.SetAllComponentsForStream(stream, e.components);

                                    // update the stream's tree item
                                    TreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, stream);                                    
                                    if (streamItem != null)
                                    {
                                        PopulateChildrenComponentItems((streamItem as ScmTreeItem), new SubProgressMonitor(monitor, 80));
                                    }
                                }
                            }
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                        return null;
                    },
                                  new Object(),
                                  null);
                }

                // this should always be done
                AddNewComponentsToFolder(e.components);
            }
        }

        /// <summary>
        /// Keeps only components owned by this project area or one of its team areas, registers
        /// them for the area and, if the root already has a Components folder, rebuilds that folder
        /// from the registry. Example: of three components owned by this area, one of its team
        /// areas and another project area, the first two are kept.
        /// </summary>
        private void AddNewComponentsToFolder(List<ComponentWorkingCopy> comps)
        {
            List<ComponentWorkingCopy> componentsOfProjArea = new List<ComponentWorkingCopy>();

            foreach (ComponentWorkingCopy component in comps)
            {
                if (projectArea.DTO.ItemId.Equals(component.OwnerId) || IsChildTeamArea(component.OwnerId))
                {
                    componentsOfProjArea.Add(component);
                }
            }

            registry.AddComponentsForProjectArea(projectArea, componentsOfProjArea);

            // Null when the root is still unresolved, in which case only the registry is updated.
            ScmTreeItem folderItem = GetComponentFolder();

            if (folderItem != null)
            {
                OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
                operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS, 100);
                    try
                    {
                        // Cleared first because PopulateComponentsForFolder only returns items and
                        // does not modify the folder; this also removes the folder's placeholder.
                        folderItem.Clear();

                        // fetch the components - this option also removes the unresolved                        
                        List<TreeItem> children = PopulateComponentsForFolder(folderItem, new NullProgressMonitor());
                        children.Sort(new TreeItemComparator());

                        foreach (TreeItem item in children)
                        {
                            folderItem.Add(item);
                        }
                    }
                    finally
                    {
                        monitor.Worked(10);
                        monitor.Done();
                    }
                    return null;
                },
                              new Object(),
                              null);

            }
        }

        /// <summary>
        /// Stores the event's full component list for a stream of this project area and, if its
        /// node is in the tree, rebuilds the node's children in a hidden operation. The lock on the
        /// stream is held only while the operation is started.
        /// </summary>
        private void Component_Added(object sender, ComponentOperationEventArgs e)
        {
            RepositoryComparer comparer = new RepositoryComparer();
            if (e.workspace != null && e.repository != null && comparer.Equals(e.repository, projectArea.Parent))
            {
                StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.workspace.ItemId);
                if (stream != null)
                {
                    lock (stream)
                    {
                        registry.SetAllComponentsForStream(stream, e.components);

                        // update the stream's tree item
                        TreeItem streamItem = ScmTreeItemUtil.FindStream(rootItem, stream);
                        if (streamItem != null)
                        {
                            OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS, 100);

                                try
                                {
                                    PopulateChildrenComponentItems((streamItem as ScmTreeItem), new SubProgressMonitor(monitor, 80));
                                }
                                finally
                                {
                                    monitor.Worked(10);
                                    monitor.Done();
                                }
                                return null;
                            },
                                  new Object(),
                                  null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes components from a stream of this project area, by working copies or by ids
        /// according to IdsOnly, then rebuilds the stream's node. Registry removal happens only
        /// when the stream's node is present in the tree.
        /// </summary>
        private void Component_Deleted(object sender, ComponentOperationEventArgs e)
        {
            RepositoryComparer comparer = new RepositoryComparer();
            if (e.workspace != null && e.repository != null && comparer.Equals(e.repository, projectArea.Parent))
            {
                StreamWorkingCopy stream = registry.GetStreamInProjectArea(projectArea, e.workspace.ItemId);
                if (stream != null)
                {
                    lock (stream)
                    {
                        TreeItem item = ScmTreeItemUtil.FindStream(rootItem, stream);
                        if (item != null)
                        {
                            if (!e.IdsOnly)
                            {
                                registry.RemoveComponentsFromStream(stream, e.components);
                            }
                            else
                            {
                                registry.RemoveComponentsFromStream(stream, e.componentIds);
                            }

                            OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
                            operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
                            {
                                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS, 100);

                                try
                                {
                                    PopulateChildrenComponentItems((item as ScmTreeItem), new SubProgressMonitor(monitor, 80));
                                }
                                finally
                                {
                                    monitor.Worked(10);
                                    monitor.Done();
                                }
                                return null;
                            },
                                  new Object(),
                                  null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles renames: updates the components in every cached stream of this project area,
        /// then relabels their tree nodes.
        /// </summary>
        private void Component_Updated(object sender, ComponentOperationEventArgs e)
        {
            RepositoryComparer comparer = new RepositoryComparer();
            if (e.components != null && e.repository != null && comparer.Equals(e.repository, projectArea.Parent))
            {
                registry.UpdateComponentsInAllStreams(projectArea, e.components);
                foreach (ComponentWorkingCopy updatedComp in e.components)
                {
                    UpdateComponent(e.repository, updatedComp);
                }
            }
        }

        /// <summary>
        /// Scans the root's direct children, meaning stream nodes and the Components folder. Each
        /// child that has a child with this component's id relabels it, using the name with access
        /// under the folder and the plain name under streams, then moves it to its sorted place.
        /// </summary>
        private void UpdateComponent(ITeamRepository repository, ComponentWorkingCopy component)
        {
            IEnumerator<TreeItem> iter = rootItem.GetEnumerator();
            iter.Reset();
            while (iter.MoveNext())
            {
                Object o = iter.Current;
                ScmTreeItem item = o as ScmTreeItem;
                if (item != null)
                {
                    ScmTreeItem targetComponentChild = item.FindComponentChild(component.ItemId);
                    if (targetComponentChild != null)
                    {
                        if (item.Handle is ComponentFolderWorkingCopy)
                        {
                            targetComponentChild.Name = component.DisplayNameWithAccess;
                            targetComponentChild.SetTooltip();
                        }
                        else
                        {
                            targetComponentChild.Name = component.DisplayName;
                            targetComponentChild.SetTooltip();
                        }
                        item.Remove(targetComponentChild);
                        item.InsertBySortAttribute(targetComponentChild);                        
                    }
                }
            }
        }



        /// <summary>
        /// Tracks a component whose owner changed. After updating the registry's workspaces and
        /// streams, the event is ignored unless the new owner's project area is this one or the old
        /// owner is this area or one of its team areas. A move that stays within this area relabels
        /// the folder item in place; other moves rebuild the folder in a hidden operation. Example:
        /// A to B removes it from A's folder, and B to A adds it to A's folder.
        /// </summary>
        private void Component_OwnerChanged(object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            RepositoryComparer comparer = new RepositoryComparer();
            if (e.repository != null && comparer.Equals(e.repository, projectArea.Parent))
            {
                List<ComponentWorkingCopy> comps = new List<ComponentWorkingCopy>();
                comps.Add(e.component);
                registry.UpdateComponentsInAllWorkspaces(comps);             
                registry.UpdateComponentsInAllStreams(projectArea, comps);

                // uses basic SCM "ownership" available in 1.0            
                if (!projectArea.DTO.ItemId.Equals(e.projectAreaForNewOwner) && !projectArea.DTO.ItemId.Equals(e.oldOwnerId) 
                    && ! IsChildTeamArea(e.oldOwnerId))
                {
                    return;
                }

                // optimization when changing from team area to one of its child team areas
                // OR from a team area to project area  
                if (projectArea.DTO.ItemId.Equals(e.projectAreaForNewOwner))
                {
                    // Both old and new owners belong to this area, so the component stays in the
                    // folder and only its handle, label and tooltip change.
                    if (projectArea.DTO.ItemId.Equals(e.oldOwnerId) || IsChildTeamArea(e.oldOwnerId))
                    {                        
                        ScmTreeItem item = FindComponentTreeItemInFolder(e.component.ItemId);
                        if (item != null)
                        {
                            item.Handle = e.component;
                            item.Name = e.component.DisplayNameWithAccess;
                            item.SetTooltip();
                            return;
                        }
                    }
                }
                    // Reached when the shortcut did not apply, including a move within this area
                    // while the folder item is not in the tree.
                    OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(new HiddenProgressViewer());
                    operationRunner.Run(delegate(Object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS, 100);
                        try
                        {
                            // even if this is displayed - it should be fine since fetching will just replace?
                            if (projectArea.DTO.ItemId.Equals(e.oldOwnerId) || IsChildTeamArea(e.oldOwnerId))
                            {
                                // The old owner was here: the registry drops the component and the
                                // folder, if present, is rebuilt from what the registry now holds.
                                registry.RemoveComponentsForProjectArea(projectArea, comps);
                                ScmTreeItem folderItem = GetComponentFolder();

                                if (folderItem != null)
                                {
                                    folderItem.Clear();

                                    // fetch the components - this option also removes the unresolved
                                    List<TreeItem> children = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 40));
                                    children.Sort(new TreeItemComparator());

                                    foreach (TreeItem item in children)
                                    {
                                        folderItem.Add(item);
                                    }
                                }
                            }

                            // The new owner's project area is this one: the component is
                            // registered and the folder is rebuilt again, so its 40-unit
                            // sub-monitor follows the previous one.
                            if (projectArea.DTO.ItemId.Equals(e.projectAreaForNewOwner))
                            {
                                registry.AddComponentsForProjectArea(projectArea, comps);
                                ScmTreeItem folderItem = GetComponentFolder();

                                if (folderItem != null)
                                {
                                    folderItem.Clear();

                                    // fetch the components - this option also removes the unresolved
                                    List<TreeItem> children = PopulateComponentsForFolder(folderItem, new SubProgressMonitor(monitor, 40));
                                    children.Sort(new TreeItemComparator());

                                    foreach (TreeItem item in children)
                                    {
                                        folderItem.Add(item);
                                    }
                                }                       
                            }                            
                        }
                        finally
                        {
                            monitor.Worked(10);
                            monitor.Done();
                        }
                        return null;
                    },
                                  new Object(),
                                  null);

            }
        }
        
        /// <summary>
        /// Linear scan of projectArea.teamAreas by item id; it returns false for an empty list and
        /// only recognises team areas in that list.
        /// </summary>
        private Boolean IsChildTeamArea(String teamAreaId)
        {
            List<TeamAreaWorkingCopy> childTeamAreas = projectArea.teamAreas;
            foreach (TeamAreaWorkingCopy childTeamArea in childTeamAreas)
            {
                if(childTeamArea.ItemId.Equals(teamAreaId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first direct child of the root whose handle is a ComponentFolderWorkingCopy,
        /// or null while the root is unresolved or has no folder.
        /// </summary>
        private ScmTreeItem GetComponentFolder()
        {
            IEnumerator<TreeItem> iter = rootItem.GetEnumerator();
            iter.Reset();
            while (iter.MoveNext())
            {
                Object o = iter.Current;
                ScmTreeItem item = o as ScmTreeItem;
                if (item != null && item.Handle is ComponentFolderWorkingCopy)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first direct child of the folder whose handle is a component with the given
        /// id; nothing happens if none matches.
        /// </summary>
        private void RemoveComponent(ScmTreeItem folder, String componentId)
        {
            IEnumerator<TreeItem> iter = folder.GetEnumerator();
            iter.Reset();
            ScmTreeItem compChildToDelete = null;
            while (iter.MoveNext())
            {
                Object o = iter.Current.Handle;
                ComponentWorkingCopy comp = o as ComponentWorkingCopy;
                if (comp != null && comp.ItemId.Equals(componentId))
                {
                    // The matching child is captured and removal happens after the loop, so the
                    // collection isn't changed while it is being enumerated.
                    compChildToDelete = iter.Current as ScmTreeItem;
                    break;
                }
            }

            if (compChildToDelete != null)
            {
                folder.Remove(compChildToDelete);
            }
        }

        /// <summary>
        /// Detaches every handler the constructor attached; call it before dropping the provider,
        /// or the mediators keep invoking it.
        /// </summary>
        public void RemoveSubscriptions()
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

        #region Reconnect and Stream Deletion
        /// <summary>
        /// Returns sorted component leaves for a stream node read from the registry, without
        /// modifying the node; unlike PopulateChildrenComponentItems, exceptions from the lookup
        /// reach the caller.
        /// </summary>
        public List<TreeItem> RepopulateStream(ScmTreeItem streamTreeItem, IProgressMonitor monitor)
        {
            List<ComponentWorkingCopy> componentsOfStream = registry.GetComponentsForStream((StreamWorkingCopy)streamTreeItem.Handle, monitor);
            
            List<TreeItem> children = new List<TreeItem>();            
            foreach (ComponentWorkingCopy componentOfStream in componentsOfStream)
            {
                ScmTreeItem streamComponent = new ScmTreeItem(componentOfStream.DisplayName, ScmTreeItemType.COMPONENT, streamTreeItem, componentOfStream);
                children.Add(streamComponent);
            }

            children.Sort(new TreeItemComparator());
            return children;
        }

        /// <summary>
        /// Returns the root's children: one item per stream, each with a placeholder, plus the
        /// Components folder, sorted together with TreeItemComparator. The first call after
        /// creation or a project area refresh asks the registry to refresh streams, and later calls
        /// read its cached list; 10 + 80 of 120 units are used before Done.
        /// </summary>
        public List<TreeItem> RepopulateStreamsAndComponents(ScmTreeItem streamsTreeItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING, 120);
            try
            {
                List<TreeItem> children = new List<TreeItem>();
                monitor.Worked(10);

                List<StreamWorkingCopy> streams;
                if (firstTimeStreamsFetch)
                {
                    streams = registry.RefreshStreams(projectArea, new SubProgressMonitor(monitor, 80));
                    // Cleared only after RefreshStreams returns, so if it throws the next call
                    // tries the refresh again.
                    firstTimeStreamsFetch = false;
                }
                else
                {
                    streams = registry.GetStreamsInProjectArea(projectArea, new SubProgressMonitor(monitor, 80));
                }
                
                List<TreeItem> streamItems = new List<TreeItem>();
                foreach (StreamWorkingCopy myStream in streams)
                {
                    ScmTreeItem streamItem = new ScmTreeItem(myStream.DisplayName, ScmTreeItemType.STREAM, streamsTreeItem, myStream);
                    streamItem.Clear();
                    streamItem.Add(new UnresolvedChildrenPlaceholderItem(streamItem));
                    streamItems.Add(streamItem);
                }

                children.AddRange(streamItems);
                children.Add(CreateComponentsFolder(streamsTreeItem));

                children.Sort(new TreeItemComparator());
                return children;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }
        #endregion

        #region Helper functions for the Contribute Actions attached to the pref page
        /// <summary>
        /// Looks only at the root's direct children and matches the stream's DTO item id; returns
        /// null when the root is unresolved or no stream matches.
        /// </summary>
        public ScmTreeItem FindStreamTreeItem(String itemId)
        {
            IEnumerator<TreeItem> iter = rootItem.GetEnumerator();
            iter.Reset();

            while (iter.MoveNext())
            {
                TreeItem o = iter.Current;
                ScmTreeItem item = o as ScmTreeItem;
                if (item != null && item.Handle is StreamWorkingCopy)
                {
                    StreamWorkingCopy myStream = item.Handle as StreamWorkingCopy;
                    if (myStream.DTO.ItemId.Equals(itemId))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only the Components folder's direct children by component item id; returns null
        /// if there is no folder or no match.
        /// </summary>
        public ScmTreeItem FindComponentTreeItemInFolder(String itemId)
        {
            ScmTreeItem folder = GetComponentFolder();
            if (folder == null)
            {
                return null;
            }

            IEnumerator<TreeItem> iter = folder.GetEnumerator();
            iter.Reset();
            while (iter.MoveNext())
            {
                TreeItem item = iter.Current;
                ScmTreeItem i = item as ScmTreeItem;
                if (i != null && i.Handle is ComponentWorkingCopy)
                {
                    ComponentWorkingCopy myCompont = i.Handle as ComponentWorkingCopy;
                    if (myCompont.ItemId.Equals(itemId))
                    {
                        return i;
                    }
                }
            }
            return null;
        }
        #endregion
    }
   
}
