/*
 * Models one node of the repository file tree (a workspace, component, folder, file or symbolic
 * link) and loads its children in the background. Loading starts from PopulateChildren or from
 * expanding the node, because TreeItemViewModel.IsExpanded calls the LoadChildItems override. A
 * workspace node lists its components, taken from sync data in the input or asked of the server.
 * Any other node asks ScmClient for the versionable at its path and turns that versionable's
 * children into nodes. WorkerLoadCompleted then swaps the shared pending node for the results or
 * an error node, raises ChildLoaded and sets isOpComplete back to true, so expand and collapse are
 * accepted again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.filebrowser.resources;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.ui.filebrowser{
    public class RepositoryItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// Each child's TypeName is compared with these names to choose its node type; any other
        /// name gives an UNKNOWN node.
        /// </summary>
        private const string FILE_TYPE = "com.ibm.team.filesystem.FileItem";
        private const string FOLDER_TYPE = "com.ibm.team.scm.Folder";
        private const string SYMLINK_TYPE = "com.ibm.team.filesystem.SymbolicLink";
        
        /// <summary>
        /// Root and component nodes use "/"; each child appends its own name to its parent's path.
        /// </summary>
        private string _path;
        private RepositoryItemType _itemType;
        /// <summary>
        /// Every node in one tree shares the same input; it is handed to each child and to the
        /// background workers.
        /// </summary>
        private ParmsRepositoryFileBrowser input;
        private string _componentId;
        /// <summary>
        /// Public delegate field, raised after every completed load, whether the load gave results
        /// or an error.
        /// </summary>
        public EventHandler ChildLoaded;

        /// <summary>
        /// Stays null on the root and on message nodes, so StateId and ItemId give "" for them.
        /// </summary>
        private Versionable _versionableItem; // file or Folder Object
        private string _displayName;
        private FileItemWrapper _fileItemWrapper;
        private FolderWrapper _folderWrapper;
        private ComponentWrapper _componentWrapper;
        private SymbolicLinkItemWrapper _symlinkWrapper;
        /// <summary>
        /// One placeholder instance is shared by every node; RemovePendingItem finds it by
        /// reference, not by value.
        /// </summary>
        private static RepositoryItemViewModel _pendingItemNode = new RepositoryItemViewModel(null, null,RepositoryBrowserResources.PendingMsg, RepositoryItemType.UNKNOWN,false);
        private string icon;        

        /// <summary>
        /// The base constructor adds a dummy child; _itemType keeps the enum default WORKSPACE
        /// until the caller sets it.
        /// </summary>
        public RepositoryItemViewModel(ParmsRepositoryFileBrowser input, TreeItemViewModel parent): base(parent, true)
        {
            this.input = input;
        }

        public RepositoryItemViewModel(ParmsRepositoryFileBrowser input, TreeItemViewModel parent, RepositoryItemType _itemType, bool _addDummyItem): base(parent, _addDummyItem)
        {
            this.input = input;
            this._itemType = _itemType;
        }

        /// <summary>
        /// Builds the pending and error nodes, whose message text becomes the display name.
        /// </summary>
        private RepositoryItemViewModel(ParmsRepositoryFileBrowser input, TreeItemViewModel parent, String _displayName, RepositoryItemType _itemType, bool _addDummyItem): base(parent, _addDummyItem)
        {
            this.input = input;
            this._displayName = _displayName;
            this._itemType = _itemType;
        }

        public String Name
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// Get the File or Folder Path
        /// </summary>
        public String Path
        {
            get { return _path; }
            set { this._path = value; }
        }

        /// <summary>
        /// Get the Item of this Node
        /// </summary>
        public RepositoryItemType ItemType
        {
            get { return _itemType; }
            set { this._itemType = value; }
        }

        /// <summary>
        /// Get the Component Id of this Node
        /// </summary>
        public String ComponentId
        {
            get { return _componentId; }
            set { this._componentId = value; }
        }

        public String StateId
        {
            get
            {
                return (_versionableItem != null) ? _versionableItem.StateId : "";
            }
        }

        public String ItemId
        {
            get
            {
                return (_versionableItem != null) ? _versionableItem.ItemId : "";
            }
        }
        public Versionable ResourceHandle
        {
            get { return _versionableItem; }
        }

        public ParmsRepositoryFileBrowser Input
        {
            get { return input; }
        }

        public String Icon
        {
            get { return icon; }
        }

        /// <summary>
        /// Retrieve Wrapper based on Node type
        /// </summary>
        /// <return>Return the Wrapper object for the node.</return>
        public Wrapper Wrapper
        {
            // Component, folder and file wrappers are built once and then cached. A symbolic link
            // gets a new wrapper on every read. WORKSPACE and UNKNOWN nodes return null.
            get
            {
                switch (_itemType)
                {
                    case RepositoryItemType.COMPONENT:
                        return _componentWrapper ??
                                (_componentWrapper = GetComponentWrapper());
                    case RepositoryItemType.FOLDER:
                        return _folderWrapper ??
                                (_folderWrapper = GetFolderWrapper());
                    case RepositoryItemType.FILE:
                        if (_fileItemWrapper != null)
                        {
                            return _fileItemWrapper;
                        }
                        _fileItemWrapper = new FileItemWrapper(GetComponentWrapper(), ItemId,
                                 Name, _versionableItem as com.ibm.team.filesystem.FileItem, null);
                        _fileItemWrapper.ViewHint = WrapperViewContext.Wide;
                        return _fileItemWrapper;
                    case RepositoryItemType.SYM_LINK:
                        return _symlinkWrapper = new SymbolicLinkItemWrapper(GetComponentWrapper(), ItemId,
                                Name, _versionableItem as com.ibm.team.filesystem.SymbolicLink, null)
                        {
                            ViewHint = WrapperViewContext.Wide
                        };
                    default:
                        return null;
                }
            }
        }

        public static RepositoryItemViewModel PendingNode
        {
            get
            {
                return _pendingItemNode;
            }
        }

        /// <summary>
        /// Get the Folder Wrapper
        /// </summary>
        private FolderWrapper GetFolderWrapper()
        {
            // The `as` cast gives null when the stored versionable is not a Folder, and the
            // wrapper is built with that null.
            FolderWrapper folderWrapper = new FolderWrapper(GetComponentWrapper(), ItemId, _versionableItem as Folder, null);
            folderWrapper.ViewHint = WrapperViewContext.Wide;
            return folderWrapper;
        }

        /// <summary>
        /// Get the Component Wrapper
        /// </summary>
        private ComponentWrapper GetComponentWrapper()
        {
            // When the input has no component, a wrapper is built from this node's _componentId
            // and _displayName; on component nodes the display name is the component name.
            return input.Component
                    ?? new ComponentWrapper(GetWorkspaceWrapper(), _componentId, _displayName, null);
        }

        private WorkspaceWrapper GetWorkspaceWrapper()
        {
            // When the input has no workspace, a wrapper is built from the repository URI and
            // workspaceId, with a fixed name.
            return input.Workspace
                    ?? new WorkspaceWrapper(input.repository.ConnectionInfo.RepositoryURI, input.workspaceId, "dummy", null, null, false);
        }

        /// <summary>
        /// Populate the children of this node.
        /// </summary>
        public void PopulateChildren()
        {
            // A root made by RepositoryFileTree takes its type from input.sourceItemType, so a
            // workspace root lists components and a component root lists the files at "/".
            if (Equals(_itemType, RepositoryItemType.WORKSPACE))
            {
                LoadComponentAsChildItem();
                return;
            }

            LoadChildItems();
        }

        /// <summary>
        /// Worker Method to load Children, or pending or informational nodes
        /// </summary>
        protected override void LoadChildItems()
        {
            // The pending node replaces the current children before the call, so the tree shows
            // progress until WorkerLoadCompleted removes it.
            AddPendingItem();
            HiddenProgressViewer progressViewer = new HiddenProgressViewer();
            OperationRunner<ParmsRepositoryFileBrowser, Object> runner
                        = new OperationRunner<ParmsRepositoryFileBrowser, Object>(progressViewer);
            // The worker's return value reaches WorkerLoadCompleted as its result argument.
            runner.Run(WorkerLoadChildItems, input, WorkerLoadCompleted);

        }

        /// <summary>
        /// Worker Method to load component as Child items, or pending or informational nodes
        /// </summary>
        private void LoadComponentAsChildItem()
        {
            // load it in the background
            HiddenProgressViewer progressViewer = new HiddenProgressViewer();
            OperationRunner<ParmsRepositoryFileBrowser, Object> runner
                        = new OperationRunner<ParmsRepositoryFileBrowser, Object>(progressViewer);
            // No pending node is added here; RepositoryFileTree puts its own pending node in
            // FileBrowser for this case.
            runner.Run(WorkerLoadComponentAsChild, input, WorkerLoadCompleted);
        }

        /// <summary>
        /// Collapsing throws away the loaded children. A node that had any gets a dummy child back,
        /// so it still shows as expandable and is reloaded on the next expand. A node with none
        /// stays empty. No background work runs, so isOpComplete is reset at once.
        /// </summary>
        protected override void UnloadChildItems()
        {
            int count = Children.Count;
            Children.Clear();
            if (count > 0) AddDummyChild();
            isOpComplete = true;
        }

        /// <summary>
        /// Fetches the versionable at _path in the given workspace and component. Work is begun
        /// with 100 units and one unit goes to the server call. A null Children array gives an
        /// empty list.
        /// </summary>
        private List<TreeItemViewModel> LoadChildItems (ITeamRepository repository, ScmClient scmclient, String workspaceId, String componentId, IProgressMonitor monitor)
        {
            List<TreeItemViewModel> viewModelChildren = new List<TreeItemViewModel>();
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor,RepositoryBrowserResources.LoadingChildren, 100);
            
                VersionableDTO versionableDTO = scmclient.GetVersionableForPath(repository,
                    workspaceId, componentId, _path, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 1));
                Versionable[] children = versionableDTO.Children;
                if (children == null)
                {
                    return viewModelChildren;
                }
                RepositoryItemViewModel childNode=null;
                foreach (Versionable child in children)
                {         
                    // Only folders get a dummy child, because only folders can be expanded
                    // further.
                    if (string.Equals(FOLDER_TYPE, child.TypeName))
                    {
                        childNode = new RepositoryItemViewModel(input, this, RepositoryItemType.FOLDER, true)
                                {icon =RepositoryBrowserResources.ICON_FOLDER};
                    }
                    else if (string.Equals(FILE_TYPE, child.TypeName))
                    {
                        childNode = new RepositoryItemViewModel(input, this, RepositoryItemType.FILE, false)
                                {icon = RepositoryBrowserResources.ICON_FILE};                        
                    }
                    else if (string.Equals(SYMLINK_TYPE, child.TypeName))
                    {
                        childNode = new RepositoryItemViewModel(input, this, RepositoryItemType.SYM_LINK, false)
                                {icon = RepositoryBrowserResources.ICON_SYM_LINK};                        
                    }
                    else
                    {
                        childNode = new RepositoryItemViewModel(input, this, RepositoryItemType.UNKNOWN, false);
                    }
                    childNode._componentId = componentId;
                    // Example: under "/" a child named "src" gets "/src"; under "/src" a child
                    // "Main.cs" gets "/src/Main.cs".
                    if (_path.Equals("/"))
                    {
                        childNode.Path = _path + child.Name;
                    }
                    else
                    {
                        childNode.Path = _path + "/" + child.Name;
                    }
                    childNode._displayName = child.Name;
                    childNode._versionableItem = child;
                    viewModelChildren.Add(childNode);
                }
            }
            finally
            {
                // Done runs even when the server call throws; the exception still leaves this
                // method.
                monitor.Done();
            }
            return viewModelChildren;
        }

        /// <summary>
        /// Builds component nodes, each rooted at "/". When the input carries sync data, that data
        /// is used with no server call. When the context is an editor (a document window), unloaded
        /// components are skipped.
        /// </summary>
        private List<TreeItemViewModel> LoadComponentAsChildItem(ITeamRepository repository, ScmClient scmclient, String workspaceId, IProgressMonitor monitor)
        {
            List<TreeItemViewModel> viewModelChildren = new List<TreeItemViewModel>();
            bool isContentLoaded = false;
            // In a Document context, isContentLoaded is true and components not loaded are skipped
            // below.
            if (input.ContextHint != null && input.ContextHint == WrapperViewContext.Document)
            {
                isContentLoaded = true;
            }
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryBrowserResources.LoadingChildren, 100);
                // With sync data no server call is made. If the data has no Components, the code
                // falls through to the server query.
                if (input.describingDTO != null && input.describingDTO is WorkspaceSyncDTO)
                {
                    WorkspaceSyncDTO syncdto = (WorkspaceSyncDTO)input.describingDTO;
                    if (syncdto.Components !=null)
                    {
                        foreach (ComponentSyncDTO comp in syncdto.Components)
                        {
                            if (isContentLoaded)
                            {
                                if (!comp.Loaded)
                                {
                                    continue;
                                }
                            }
                            Versionable compAsChild = new Versionable();
                            compAsChild.Name = comp.ComponentName;
                            RepositoryItemViewModel compAsChildItem = new RepositoryItemViewModel(input, this);
                            compAsChildItem._path = "/";
                            compAsChildItem._itemType = RepositoryItemType.COMPONENT;
                            compAsChildItem._componentId = comp.ComponentItemId;
                            compAsChildItem._displayName = comp.ComponentName;
                            compAsChildItem._versionableItem = compAsChild;
                            // Loaded components get their own icon; in a Document context only
                            // loaded ones reach this line.
                            if (comp.Loaded)
                            {
                                compAsChildItem.icon = RepositoryBrowserResources.ICON_COMPONENT_LOADED;
                            }
                            else
                            {
                                compAsChildItem.icon = RepositoryBrowserResources.ICON_COMPONENT;
                            }
                            viewModelChildren.Add(compAsChildItem);
                        }
                        return viewModelChildren;
                    }
                }
                // Load Repository as child items from workspace without WorkspaceSyncDTO describing dto info.
                Component[] components = scmclient.GetComponentsByWorkspace(repository, workspaceId, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 1));
                // Components from the server are all given the plain component icon, and the
                // Document filter is not applied to them.
                foreach (Component comp in components)
                {
                    Versionable compAsChild = new Versionable();
                    compAsChild.Name = comp.Name;
                    RepositoryItemViewModel compAsChildItem = new RepositoryItemViewModel(input, this);
                    compAsChildItem._path = "/";
                    compAsChildItem._itemType = RepositoryItemType.COMPONENT;
                    compAsChildItem._componentId = comp.ItemId;
                    compAsChildItem._displayName = comp.Name;
                    compAsChildItem._versionableItem = compAsChild;
                    compAsChildItem.icon = RepositoryBrowserResources.ICON_COMPONENT;
                    viewModelChildren.Add(compAsChildItem);
                }
            }
            finally
            {
                monitor.Done();
            }
            return viewModelChildren;
        }

        /// <summary>
        /// Runs on the runner's worker and uses this node's _componentId, which is null on a
        /// workspace root.
        /// </summary>
        private Object WorkerLoadChildItems(ParmsRepositoryFileBrowser input, IProgressMonitor monitor)
        {
            ScmClient scmclient = ScmClient.DefaultInstance;
            return LoadChildItems(input.repository, scmclient, input.workspaceId, _componentId, monitor);
        }

        private Object WorkerLoadComponentAsChild(ParmsRepositoryFileBrowser input, IProgressMonitor monitor)
        {
            ScmClient scmclient = ScmClient.DefaultInstance;
            return LoadComponentAsChildItem(input.repository, scmclient, input.workspaceId, monitor);
        }

        /// <summary>
        /// Runs once the worker finishes. The pending node is removed, then either one error node
        /// or the loaded children are added. ChildLoaded fires in both cases, and isOpComplete lets
        /// IsExpanded act again. Exceptions thrown here are traced and swallowed.
        /// </summary>
        private void WorkerLoadCompleted(ParmsRepositoryFileBrowser input, Object result, bool isCancelled, Exception error)
        {
            try
            {
                RemovePendingItem();
                if (error != null)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Failed to retrieve child items: " + error);
                    RepositoryItemViewModel errorItem = new RepositoryItemViewModel(null, this, RepositoryBrowserResources.ProblemFetchingChildren,
                            RepositoryItemType.UNKNOWN, false);
                    AddErrorItem(errorItem);
                }
                else if (result != null)
                {
                    // Both workers return a List<TreeItemViewModel>, so this cast matches either
                    // one.
                    List <TreeItemViewModel> children = (List<TreeItemViewModel>)result;
                    foreach (TreeItemViewModel childItem in children)
                    {
                            Children.Add(childItem);
                    }
                }
                if(ChildLoaded!= null)
                {
                    // Raised only after Children is filled, so a handler that reads Children (as
                    // RepositoryFileTree's does) sees the loaded nodes.
                    ChildLoaded(this, new EventArgs());
                }
                isOpComplete = true;                
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "RepositoryItemViewModel::WorkerLoadCompleted: error " + e);
            }
        }

        /// <summary>
        /// Synchronized locks this instance, so the three Children edits do not interleave on one
        /// node.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void AddPendingItem()
        {
            Children.Clear();
            Children.Add(_pendingItemNode);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void RemovePendingItem()
        {
            if (Children == null || Children.Count < 1)
            {
                return;
            }
            // The placeholder is removed only when it is the first child; if the children were
            // replaced meanwhile, nothing is removed.
            if (Children[0] == _pendingItemNode)
            {
                Children.RemoveAt(0);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void AddErrorItem(RepositoryItemViewModel errorItem)
        {
            // The error replaces all children with a single message node.
            Children.Clear();
            Children.Add(errorItem);
        }
    }
}
