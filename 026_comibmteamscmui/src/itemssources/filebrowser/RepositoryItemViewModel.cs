/*
 * Presents repository contents as a lazily loaded tree of workspace, component, folder, file and
 * symbolic-link nodes for a file browser. Expanding a node reaches LoadChildItems or, for a
 * workspace through PopulateChildren, the component loader. Both hand a worker to an
 * OperationRunner with a hidden progress viewer. The worker asks ScmClient for the children and
 * returns a list of nodes to WorkerLoadCompleted, which removes the shared pending placeholder and
 * fills Children. Each node carries the browser parameters, a component id and a slash-separated
 * Path that its children extend. The Wrapper property builds, from those values, the component,
 * folder, file or link wrapper for a node.
 */
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using RepositoryItemType = com.ibm.team.scm.ui.filebrowser.RepositoryItemType;

namespace com.ibm.team.scm.ui.itemssources.filebrowser
{
    /// <summary>
    /// Children are RepositoryItemViewModel nodes built from Versionable entries; ItemType decides
    /// the icon, whether a dummy child is added and which wrapper Wrapper builds.
    /// </summary>
    public class RepositoryItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// Type names compared against Versionable.TypeName to classify each child; any other name
        /// becomes an UNKNOWN node.
        /// </summary>
        private const string FILE_TYPE = "com.ibm.team.filesystem.FileItem";

        private const string FOLDER_TYPE = "com.ibm.team.scm.Folder";

        private const string SYMLINK_TYPE = "com.ibm.team.filesystem.SymbolicLink";

        public const string DUMMY = "dummy";

        /// <summary>
        /// Prefixes put in front of the display name in GroupAndName: "1" for folders and "2" for
        /// everything else, so ordering by GroupAndName lists folders first. For example, folder
        /// "src" gives "1src" and file "a.txt" gives "2a.txt".
        /// </summary>
        private string folderIndicator = "1";

        private string fileIndicator = "2";

        private String _path;

        private RepositoryItemType _itemType;

        private ParmsRepositoryFileBrowser input;

        private string _componentId;

        /// <summary>
        /// Raised after a load finishes, on success or failure, once the results or the error node
        /// are in Children.
        /// </summary>
        public EventHandler ChildLoaded;

        /// <summary>
        /// A single shared placeholder shown while children load; RemovePendingItem finds it by
        /// reference at index 0. It has no input and UNKNOWN type.
        /// </summary>
        private static RepositoryItemViewModel _pendingItemNode = new RepositoryItemViewModel(null, null, SCMUILibraryResources.PendingMsg, RepositoryItemType.UNKNOWN, false);
		
		private com.ibm.team.scm.Versionable _versionableItem = null;
		
		private String _displayName;

		private FileItemWrapper _fileItemWrapper;

		private FolderWrapper _folderWrapper;

		private ComponentWrapper _componentWrapper;

        private SymbolicLinkItemWrapper _symlinkWrapper;		

		/// <summary>
		/// This form always adds a dummy child and leaves ItemType at its default value until it is
		/// assigned.
		/// </summary>
		public RepositoryItemViewModel(ParmsRepositoryFileBrowser input, TreeItemViewModel parent)
			: base(parent, true)
		{
            this.input = input;
		}

		public RepositoryItemViewModel(ParmsRepositoryFileBrowser input, TreeItemViewModel parent, RepositoryItemType itemType, bool addDummyItem)
			: base(parent, addDummyItem)
		{
            this.input = input;
			ItemType = itemType;
		}

        private RepositoryItemViewModel(ParmsRepositoryFileBrowser input, TreeItemViewModel parent, string displayName, RepositoryItemType itemType, bool addDummyItem)
			: base(parent, addDummyItem)
		{
            this.input = input;
			Name = displayName;
			ItemType = itemType;			
        }

        public String Name
		{

			get
			{
				return _displayName;
			}

			// Recomputes GroupAndName from the current ItemType. The ItemType setter repeats the
			// same computation from the current Name, so whichever of the two is assigned last
			// leaves the correct prefix.
			private set
			{
                _displayName = value;
                if (ItemType == RepositoryItemType.FOLDER)
                {
                    GroupAndName = folderIndicator + _displayName;
                }
                else
                {
                    GroupAndName = fileIndicator + _displayName;
                }
			}
		}
        private string groupAndName = null;
        public String GroupAndName
        {

            get
            {
                return groupAndName;
            }

            set
            {
                groupAndName = value;
                // Only this property raises PropertyChanged; changes to Name, Path, ItemType and
                // Icon raise no notification of their own.
                OnPropertyChanged("GroupAndName");
            }
        }

		public String Path
		{
			get
			{
				return _path;
			}
			set
			{
				_path = value;
			}
		}

		public RepositoryItemType ItemType
		{
			get
			{
				return _itemType;
			}
			set
			{
				_itemType = value;
                if (_itemType == RepositoryItemType.FOLDER)
                {
                    GroupAndName = folderIndicator + Name;
                }
                else
                {
                    GroupAndName = fileIndicator + Name;
                }
			}
		}

		public String ComponentId
		{
			get
			{
				return _componentId;
			}
			set
			{
				_componentId = value;
			}
		}

		/// <summary>
		/// Returns an empty string rather than null until ResourceHandle is assigned, as ItemId
		/// does.
		/// </summary>
		public String StateId
		{
			get
			{
				return (ResourceHandle == null) ? "" : ResourceHandle.StateId;
			}
		}

		public String ItemId
		{
			get
			{
				return (ResourceHandle == null) ? "" : ResourceHandle.ItemId;
			}	
		}

		public com.ibm.team.scm.Versionable ResourceHandle
		{
			get
			{
				return _versionableItem;
			}
			private set
			{
				_versionableItem = value;
			}
		}

        public ParmsRepositoryFileBrowser Input
        {
            get
            {
                return input;
            }
        }

        private string icon;
        public string Icon
        {
            get 
            {
                return icon;
            }
        }

		/// <summary>
		/// Wrapper chosen by item type. COMPONENT, FOLDER and FILE wrappers are cached in fields
		/// after the first read, while SYM_LINK builds a new wrapper on every read. WORKSPACE and
		/// UNKNOWN give null.
		/// </summary>
		public Wrapper Wrapper
		{
			get
			{
				RepositoryItemViewModel _this;

                switch (ItemType)
                {
                    case RepositoryItemType.COMPONENT:
                        return _componentWrapper ?? (_componentWrapper = GetComponentWrapper());

                    case RepositoryItemType.FOLDER:
                        return _folderWrapper ?? (_folderWrapper = GetFolderWrapper());                    

                    case RepositoryItemType.FILE:
                        if (_fileItemWrapper != null)
                            return _fileItemWrapper;
                        // The state id is passed only when the handle is a FileItem; otherwise it
                        // is null.
                        string sharedItemState = (ResourceHandle is FileItem) ? ((FileItem)ResourceHandle).StateId : null;
                        _fileItemWrapper = new FileItemWrapper(GetComponentWrapper(), ItemId, Name, sharedItemState, null);                        
                        _fileItemWrapper.ViewHint = WrapperViewContext.LABEL | WrapperViewContext.ICON;
                        return _fileItemWrapper;

                    case RepositoryItemType.SYM_LINK:
                        _this = this;
                        SymbolicLinkItemWrapper symbolicLinkItemWrapper1 = new SymbolicLinkItemWrapper(GetComponentWrapper(), ItemId, Name, ResourceHandle as SymbolicLink, null);
                        symbolicLinkItemWrapper1.ViewHint = WrapperViewContext.LABEL | WrapperViewContext.ICON;
                        SymbolicLinkItemWrapper itemWrapper = symbolicLinkItemWrapper1;
                        _this._symlinkWrapper = symbolicLinkItemWrapper1;                     
                        return itemWrapper;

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

		private FolderWrapper GetFolderWrapper()
		{
			FolderWrapper fw = new FolderWrapper(GetComponentWrapper(), ItemId, ResourceHandle as Folder, null);
            fw.ViewHint = WrapperViewContext.LABEL | WrapperViewContext.ICON;
            return fw;
		}

		/// <summary>
		/// Prefers the component given in the browser parameters; otherwise builds one from
		/// ComponentId and this node's own Name on top of the workspace wrapper.
		/// </summary>
		private ComponentWrapper GetComponentWrapper()
		{
            return input.Component ?? new ComponentWrapper(GetWorkspaceWrapper(), ComponentId, Name, null);
		}

		private WorkspaceWrapper GetWorkspaceWrapper()
		{
            // Falls back to a wrapper built from the repository URI and workspaceId, with DUMMY as
            // its name.
            return input.Workspace ??
                new WorkspaceWrapper(input.repository.ConnectionInfo.RepositoryURI,
                                     input.workspaceId, DUMMY, null, null, false);

		}
		
		/// <summary>
		/// Workspace nodes list their components without showing the pending placeholder; every
		/// other type loads its folder contents with it.
		/// </summary>
		public void PopulateChildren()
		{
			if (ItemType.Equals(RepositoryItemType.WORKSPACE))
			{             
                LoadComponentAsChildItem();
			}
			else 
			{               
                LoadChildItems();
			}
		}

		protected override void LoadChildItems()
		{
			// The placeholder replaces whatever was in Children until WorkerLoadCompleted removes
			// it.
			AddPendingItem();

			OperationRunner<ParmsRepositoryFileBrowser, Object> runner = new OperationRunner<ParmsRepositoryFileBrowser, Object>(new HiddenProgressViewer());

            runner.Run(new OperationRunner<ParmsRepositoryFileBrowser, object>.RunWithProgress(WorkerLoadChildItems), input,
                new OperationRunner<ParmsRepositoryFileBrowser, object>.RunCompleted(WorkerLoadCompleted));
		}

        private void LoadComponentAsChildItem()
        {
            OperationRunner<ParmsRepositoryFileBrowser, Object> runner = new OperationRunner<ParmsRepositoryFileBrowser, Object>(new HiddenProgressViewer());

            runner.Run(new OperationRunner<ParmsRepositoryFileBrowser, object>.RunWithProgress(WorkerLoadComponentAsChild), input,
                new OperationRunner<ParmsRepositoryFileBrowser, object>.RunCompleted(WorkerLoadCompleted));
        }

		/// <summary>
		/// Collapsing discards the loaded children. A node that had any gets the dummy back, so the
		/// next expansion reloads from the server; for example, a folder with three children
		/// collapses to a single dummy. A node with no children stays empty and will not reload.
		/// isOpComplete is reset here because unloading finishes without a worker.
		/// </summary>
		protected override void UnloadChildItems()
		{
            int childrenCount = Children.Count;

            Children.Clear();

            if (childrenCount > 0)
            {
                AddDummyChild();
            }

            isOpComplete = true;
		}	

		/// <summary>
		/// Fetches the versionable at this node's Path and turns each of its Children into a node.
		/// Folders get a dummy child so they show as expandable; files, links and unknown types do
		/// not. Returns an empty list when the server reports no children. Path must not be null,
		/// because Equals is called on it.
		/// </summary>
		private List<TreeItemViewModel> LoadChildItems(ITeamRepository repository, ScmClient scmclient, String workspaceId, String componentId, IProgressMonitor monitor)
        {
			List<TreeItemViewModel> children = new List<TreeItemViewModel>();

			try
			{
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.LoadingChildren, 100);

                VersionableDTO vDTO = scmclient.GetVersionableForPath(repository, workspaceId, componentId, Path, new SubProgressMonitor(monitor, 1));
                Versionable[] items = vDTO.Children;
				if (items == null)
				{
					return children;
				}

				foreach (Versionable childItem in items)
				{
					RepositoryItemViewModel child;

					if (FOLDER_TYPE.Equals(childItem.TypeName))                    
                    {
                        child = new RepositoryItemViewModel(input, this, RepositoryItemType.FOLDER, true) { icon = "folder_obj.gif" };
                    }
                    else if (FILE_TYPE.Equals(childItem.TypeName))                    
					{
                        child = new RepositoryItemViewModel(input, this, RepositoryItemType.FILE, false) { icon = "file_obj.gif" };
                    }
                    else if (SYMLINK_TYPE.Equals(childItem.TypeName))                    
					{
                        child = new RepositoryItemViewModel(input, this, RepositoryItemType.SYM_LINK, false) { icon = SCMImageCollection.SYM_LINK_ICON };
					}                 
					else 
					{
						child = new RepositoryItemViewModel(input, this, RepositoryItemType.UNKNOWN, false);
					}

					child.ComponentId = componentId;
					
					// Avoids a double slash under the root: "/" plus "src" gives "/src", and
					// "/src" plus "Main.cs" gives "/src/Main.cs".
					if (Path.Equals("/"))
					{
						child.Path = Path + childItem.Name;
					}
					else
					{
						child.Path = Path + "/" + childItem.Name;
					}
										
					// ItemType was already set by the constructor, so this assignment gives
					// GroupAndName the right prefix.
					child.Name= childItem.Name;
					child.ResourceHandle = childItem;

					children.Add(child);
				}
			}
			finally
			{
				// Done runs even when the server call throws.
				monitor.Done();
			}

			return children;
        }

        /// <summary>
        /// Builds component nodes for a workspace. When the parameters carry a WorkspaceSyncDTO
        /// with a component list, that list is used, and the icon shows whether each component is
        /// loaded. Otherwise the components are fetched from the server and all get the unloaded
        /// icon. Each component node starts at Path "/" with a dummy child from the two-argument
        /// constructor.
        /// </summary>
        private List<TreeItemViewModel> LoadComponentAsChildItem(ITeamRepository repository, ScmClient scmclient, String workspaceId, IProgressMonitor monitor)
        {            
            List<TreeItemViewModel> children = new List<TreeItemViewModel>();
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.LoadingChildren, 100);

                if(input.describingDTO != null && input.describingDTO is WorkspaceSyncDTO)
                {
                    WorkspaceSyncDTO workspaceSyncDTO = (WorkspaceSyncDTO)input.describingDTO;
                    if (workspaceSyncDTO.Components != null)
                    {
                        foreach (ComponentSyncDTO component in workspaceSyncDTO.Components)
                        {
                            // The handle holds only the component name; the component's id is kept
                            // in ComponentId instead.
                            Versionable childItem = new Versionable();
                            childItem.Name = component.ComponentName;
                            RepositoryItemViewModel child = new RepositoryItemViewModel(input, this);
                            child.Path = "/";
                            // ItemType is set before Name, so the later Name assignment computes
                            // GroupAndName with the non-folder prefix.
                            child.ItemType = RepositoryItemType.COMPONENT;
                            child.ComponentId = component.ComponentItemId;
                            child.Name = component.ComponentName;
                            child.ResourceHandle = childItem;
                            if (component.Loaded)
                            {
                                child.icon = "compont_obj.gif";
                            }
                            else
                            {
                                child.icon = "compont_unld_obj.gif";
                            }
                            children.Add(child);
                        }
                        return children;
                    }
                }

                Component[] components = scmclient.GetComponentsByWorkspace(repository, workspaceId, new SubProgressMonitor(monitor, 1)); 
                foreach (Component component in components)
                {
                    Versionable childItem = new Versionable();
                    childItem.Name = component.Name;
                    RepositoryItemViewModel child = new RepositoryItemViewModel(input, this);
                    child.Path = "/";
                    child.ItemType = RepositoryItemType.COMPONENT;
                    child.ComponentId = component.ItemId;
                    child.Name = component.Name;
                    child.ResourceHandle = childItem;
                    child.icon = "compont_unld_obj.gif";
                    children.Add(child);
                }
            }
            finally
            {
                monitor.Done();
            }
            return children;
        }

		/// <summary>
		/// Uses the shared ScmClient and this node's ComponentId; the repository and workspace come
		/// from the parameters.
		/// </summary>
		private object WorkerLoadChildItems(ParmsRepositoryFileBrowser input, IProgressMonitor monitor)
		{
			ScmClient scmclient = ScmClient.DefaultInstance;

			return LoadChildItems(input.repository, scmclient, input.workspaceId, ComponentId, monitor);

		}

        private object WorkerLoadComponentAsChild(ParmsRepositoryFileBrowser input, IProgressMonitor monitor)
        {
            ScmClient scmclient = ScmClient.DefaultInstance;

            return LoadComponentAsChildItem(input.repository, scmclient, input.workspaceId, monitor);
        }

		/// <summary>
		/// Runs after either worker. The pending placeholder is removed first. On error, the
		/// children are replaced by a single UNKNOWN node showing the problem message; otherwise
		/// the returned nodes are appended. Setting isOpComplete lets IsExpanded accept changes
		/// again. Exceptions thrown here are traced and not rethrown.
		/// </summary>
		private void WorkerLoadCompleted(ParmsRepositoryFileBrowser input, Object result, Boolean isCancelled, Exception error)
		{
            try
            {
                RemovePendingItem();

                if (error != null)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Failed to retrieve child items: " + error.ToString());
                    RepositoryItemViewModel childItem = new RepositoryItemViewModel(null, this, SCMUILibraryResources.ProblemFetchingChildren, RepositoryItemType.UNKNOWN, false);
                    AddErrorItem(childItem);
                }
                else if (result != null)
                {
                    // The result is the list returned by LoadChildItems or
                    // LoadComponentAsChildItem.
                    foreach (TreeItemViewModel child in ((List<TreeItemViewModel>)result))
                    {
                        Children.Add(child);
                    }
                }

                if (ChildLoaded != null)
                {
                    ChildLoaded.Invoke(this, new EventArgs());
                }

                isOpComplete = true;
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "RepositoryItemViewModel::WorkerLoadCompleted: error " + ex);
            }
		}

		/// <summary>
		/// Synchronized locks on this instance, so the Children edits in these three methods do not
		/// interleave with each other.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void AddPendingItem()
		{
			Children.Clear();
            Children.Add(PendingNode);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private void RemovePendingItem()
		{
			if (Children == null || Children.Count < 1)
			{
				return;
			}

			// Only index 0 is checked, which is where AddPendingItem puts the placeholder.
			if (Children[0] == PendingNode)
			{
				Children.RemoveAt(0);
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private void AddErrorItem(RepositoryItemViewModel errorItem)
		{
			Children.Clear();
			Children.Add(errorItem);
		}

	}
}
