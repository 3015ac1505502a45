/*
 * Models one node of a tree view over workspace sync data. Each node holds a name, a TreeItemType,
 * a parent link, a handle DTO and a cfa string, plus image paths, colors and lock sets that the
 * view binds to. Child nodes live in the collection base class, and the parent link lets lookups
 * walk upward. Setters raise PropertyChanged through one private delegate so bindings refresh. The
 * Wrapper property and ToArtifact both walk up the parent chain: wrappers are rebuilt from the
 * nearest ancestor handle of each DTO type, and artifacts nest inside the artifact of a typed
 * ancestor node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Implements IComparable by name length alone, and INotifyPropertyChanged through an explicit
    /// interface event that shares its handler list with the overridden base event.
    /// </summary>
    public class TreeItem : foundation.ui.WorkerThreadObservableCollection<TreeItem>, IComparable, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Background for ordinary nodes; every constructor and Update reset a node to it.
        /// </summary>
        public static readonly Brush DEFAULT     = Brushes.Transparent;
        /// <summary>
        /// Created once when the type is initialized, so later changes to what
        /// GetSameOccurrencesColor returns do not reach this brush.
        /// </summary>
        public static readonly Brush HIGHLIGHTED = new SolidColorBrush(SyncViewSameOccurrences.GetSameOccurrencesColor());
        /// <summary>
        /// Color strings handed out by LockColor and MergeColor; nothing in this class reads them
        /// in any other way.
        /// </summary>
        private const string COLOR_USERLOCK = "#FF0661F0";
        private const string COLOR_TEAMLOCK = "#FFCB6000";
        private const string COLOR_MERGE = "#FF808000";
		
        private string name;
        /// <summary>
        /// Selects the default icon, the wrapper kind and the artifact kind; setting it through the
        /// Type setter does not recompute Icon.
        /// </summary>
        private TreeItemType type;
        private TreeItem parent;
        /// <summary>
        /// The runtime type of this object, not Type, decides what FindHandleOfType matches, and
        /// descendants reach it by walking up the parent chain.
        /// </summary>
        private Object handle;
        /// <summary>
        /// Passed unchanged into artifacts and some wrappers through CFA.
        /// </summary>
        private string cfa;
        private bool expanded;
        private bool selected;

        /// <summary>
        /// Relative image paths bound by the view; null means no image in that slot, which is what
        /// Update restores.
        /// </summary>
        private string icon;
        private string decorator1, decorator2, decorator3, decorator4, decorator5, decorator6;
        private string underlay;
        private string leftFlow, rightFlow;
        private string overlay1, overlay2, overlay3, overlay4;
        private Brush background;
        private string displayNameColor;

        /// <summary>
        /// Plain auto-property, so changing it raises no PropertyChanged, unlike the other display
        /// values.
        /// </summary>
        public int BuildErrorCount { get; set; }
		
		/// <summary>
		/// Recomputed on every read from the current system window text color and formatted as an
		/// HTML color string by ColorTranslator.ToHtml.
		/// </summary>
		public string DefaultDisplayNameColor { get { return System.Drawing.ColorTranslator.ToHtml(System.Drawing.SystemColors.WindowText); } }

        /// <summary>
        /// Gives the team lock color whenever TeamLocks holds at least one entry, otherwise the
        /// user lock color; this holds even when UserLocks is empty too.
        /// </summary>
        public string LockColor {
            get {
                return TeamLocks.Count == 0 ? COLOR_USERLOCK : COLOR_TEAMLOCK;                
            }
        }

        public string MergeColor {
            get {
                return COLOR_MERGE;
            }
        }

        /// <summary>
        /// Update replaces both lock sets with new instances, so code that kept a reference to an
        /// old set no longer sees this node's locks.
        /// </summary>
        public System.Collections.Generic.HashSet<string> UserLocks = new System.Collections.Generic.HashSet<string>();

        public System.Collections.Generic.HashSet<string> TeamLocks = new System.Collections.Generic.HashSet<string>();

        /// <summary>
        /// Leaves name, parent, handle and icon null; the type is UNKNOWN, which would map to no
        /// icon anyway.
        /// </summary>
        public TreeItem()
        {
            this.type = TreeItemType.UNKNOWN;
            this.background = DEFAULT;
			this.displayNameColor = DefaultDisplayNameColor;
            this.BuildErrorCount = 0;
        }

        /// <summary>
        /// The icon comes from the type at construction. Only the upward link is stored, so the
        /// node is not added to the parent's child collection here.
        /// </summary>
        public TreeItem(string name, TreeItemType type, TreeItem parent, Object handle, string cfa)
        {
            this.name = name;
            this.type = type;
            this.parent = parent;
            this.handle = handle;
            this.cfa = cfa;
            this.icon = this.GetDefaultIcon(this.type);
            this.background = DEFAULT;
			this.displayNameColor = DefaultDisplayNameColor;
            this.BuildErrorCount = 0;
        }

        /// <summary>
        /// A node that only shows a text, such as the note of an empty view.
        /// </summary>
        public TreeItem(string name, TreeItemType type) : this(name, type, null, null, null)
        {
        }

        /// <summary>
        /// Reassigns identity and resets every image slot, lock set, color and the error count to
        /// the values a new node gets. Fields are written directly, so no PropertyChanged is
        /// raised; Expanded, Selected and the child collection keep their values.
        /// </summary>
        public void Update(string name, TreeItemType type, TreeItem parent, Object handle, string cfa)
        {
            this.name = name;
            this.type = type;
            this.parent = parent;
            this.handle = handle;
            this.cfa = cfa;
            this.icon = this.GetDefaultIcon(this.type);
            this.underlay = null;
            this.leftFlow = null;
            this.rightFlow = null;
            this.overlay1 = null;
            this.overlay2 = null;
            this.overlay3 = null;
            this.overlay4 = null;
            this.decorator1 = null;
            this.decorator2 = null;
            this.decorator3 = null;
            this.decorator4 = null;
            this.decorator5 = null;
            this.decorator6 = null;
            this.UserLocks = new System.Collections.Generic.HashSet<string>();
            this.TeamLocks = new System.Collections.Generic.HashSet<string>();
            this.background = DEFAULT;
            this.displayNameColor = DefaultDisplayNameColor;
            this.BuildErrorCount = 0;
        }

        /// <summary>
        /// Maps a node type to a relative image path. Several change types share one image, and any
        /// type not listed, such as UNKNOWN, yields null.
        /// </summary>
        private string GetDefaultIcon(TreeItemType type)
        {
            switch (type)
            {
                case TreeItemType.PENDING_PATCHES:
                    return "images\\pending_patch.gif";
                case TreeItemType.PATCH:
                    return "images\\patch_obj.gif";
                case TreeItemType.PATCH_FOLDER:
                    return "images\\folder_obj.gif";
                case TreeItemType.CHANGE_PATCH:
                case TreeItemType.LOCALCHANGE:
                case TreeItemType.CONFLICT:
                case TreeItemType.CHANGE_OUTGOING:
                case TreeItemType.CHANGE_INCOMING:
                case TreeItemType.CHANGE_SUSPENDED:
                    return "images\\file_obj.gif";
                case TreeItemType.WORKSPACE:
                    return "images\\workspace_obj.gif";
                case TreeItemType.COMPONENT:
                    return "images\\compont_obj.gif";
                case TreeItemType.UNRESOLVED:
                    return "images\\pendfold_obj.gif";
                case TreeItemType.OUTGOING:
                    return "images\\out_folder_obj.gif";
                case TreeItemType.OUTGOING_GROUP_DIS:
                    return "images\\outchggroupdis_obj.gif";
                case TreeItemType.INCOMING:
                    return "images\\in_folder_obj.gif";
                case TreeItemType.SUSPENDED:
                    return "images\\suspend_folder.gif";
                case TreeItemType.OUTGOING_BASELINE:
                case TreeItemType.INCOMING_BASELINE:
                    return "images\\baseline_obj.gif";
                case TreeItemType.OUTGOING_CHANGESET:
                case TreeItemType.SUSPENDED_CHANGESET:
                    return "images\\change_obj.gif";
                case TreeItemType.INCOMING_CHANGESET:
                    return "images\\compchange.gif";
                case TreeItemType.UNRESOLVED_FOLDER:
                case TreeItemType.OUTGOING_FOLDER:
                case TreeItemType.INCOMING_FOLDER:
                case TreeItemType.SUSPENDED_FOLDER:
                    return "images\\folder_obj.gif";
                case TreeItemType.WORKITEM:
                case TreeItemType.CHANGE_REQUEST:
                    return "images\\wi_general.gif";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Orders by the length of Name only, so names of equal length compare as 0 whatever their
        /// text: "abc" against "de" gives 1, "ab" against "cd" gives 0. The argument must be a
        /// TreeItem because the cast throws otherwise, and both names must be non-null.
        /// </summary>
        public int CompareTo(Object obj)
        {
            TreeItem rhs = (TreeItem)obj;
            if (this.Name.Length < rhs.Name.Length)
            {
                return -1;
            }
            if (this.Name.Length == rhs.Name.Length)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// This setter and those below share one pattern: store the value, then notify. The
        /// notification fires even when the new value equals the old one.
        /// </summary>
        public string Name
        {
            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
            get
            {
                return this.name;
            }
        }
        public TreeItemType Type
        {
            set
            {
                this.type = value;
                this.OnPropertyChanged("Type");
            }
            get
            {
                return this.type;
            }
        }
        public TreeItem Parent
        {
            set
            {
                this.parent = value;
                this.OnPropertyChanged("Parent");
            }
            get
            {
                return this.parent;
            }
        }
        public Object Handle
        {
            set
            {
                this.handle = value;
                this.OnPropertyChanged("Handle");
            }
            get
            {
                return this.handle;
            }
        }
        public string CFA
        {
            set
            {
                this.cfa = value;
                this.OnPropertyChanged("Cfa");
            }
            get
            {
                return this.cfa;
            }
        }

        public string Icon
        {
            set
            {
                this.icon = value;
                this.OnPropertyChanged("Icon");
            }
            get
            {
                return this.icon;
            }
        }
        public string Decorator1
        {
            set
            {
                this.decorator1 = value;
                this.OnPropertyChanged("Decorator1");
            }
            get
            {
                return this.decorator1;
            }
        }
        public string Decorator2
        {
            set
            {
                this.decorator2 = value;
                this.OnPropertyChanged("Decorator2");
            }
            get
            {
                return this.decorator2;
            }
        }
        public string Decorator3
        {
            set
            {
                this.decorator3 = value;
                this.OnPropertyChanged("Decorator3");
            }
            get
            {
                return this.decorator3;
            }
        }
        public string Decorator4
        {
            set
            {
                this.decorator4 = value;
                this.OnPropertyChanged("Decorator4");
            }
            get
            {
                return this.decorator4;
            }
        }
        public string Decorator5
        {
            set
            {
                this.decorator5 = value;
                this.OnPropertyChanged("Decorator5");
            }
            get
            {
                return this.decorator5;
            }
        }
        public string Decorator6
        {
            set
            {
                this.decorator6 = value;
                this.OnPropertyChanged("Decorator6");
            }
            get
            {
                return this.decorator6;
            }
        }
        public string Underlay
        {
            set
            {
                this.underlay = value;
                this.OnPropertyChanged("Underlay");
            }
            get
            {
                return this.underlay;
            }
        }
        public string LeftFlow
        {
            set
            {
                this.leftFlow = value;
                this.OnPropertyChanged("LeftFlow");
            }
            get
            {
                return this.leftFlow;
            }
        }
        public string RightFlow
        {
            set
            {
                this.rightFlow = value;
                this.OnPropertyChanged("RightFlow");
            }
            get
            {
                return this.rightFlow;
            }
        }
        public string Overlay1
        {
            set
            {
                this.overlay1 = value;
                this.OnPropertyChanged("Overlay1");
            }
            get
            {
                return this.overlay1;
            }
        }
        public string Overlay2
        {
            set
            {
                this.overlay2 = value;
                this.OnPropertyChanged("Overlay2");
            }
            get
            {
                return this.overlay2;
            }
        }
        public string Overlay3
        {
            set
            {
                this.overlay3 = value;
                this.OnPropertyChanged("Overlay3");
            }
            get
            {
                return this.overlay3;
            }
        }
        public string Overlay4
        {
            set
            {
                this.overlay4 = value;
                this.OnPropertyChanged("Overlay4");
            }
            get
            {
                return this.overlay4;
            }
        }
        /// <summary>
        /// Update leaves this and Selected alone, so a reused node keeps its expansion and
        /// selection.
        /// </summary>
        public bool Expanded
        {
            set
            {
                this.expanded = value;
                this.OnPropertyChanged("Expanded");
            }
            get
            {
                return this.expanded;
            }
        }
        public bool Selected
        {
            set
            {
                this.selected = value;
                this.OnPropertyChanged("Selected");
            }
            get
            {
                return this.selected;
            }
        }
        public Brush Background
        {
            set
            {
                this.background = value;
                this.OnPropertyChanged("Background");
            }
            get
            {
                return this.background;
            }
        }
        public string DisplayNameColor
        {
            set
            {
                this.displayNameColor = value;
                this.OnPropertyChanged("DisplayNameColor");
            }
            get
            {
                return this.displayNameColor;
            }
        }

        /// <summary>
        /// One backing delegate for both the overridden event and the interface event, so a handler
        /// added through either route is invoked by OnPropertyChanged.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler chPropertyChanged;

        /// <summary>
        /// Overrides the base collection's event, so subscriptions made through the base type are
        /// stored in chPropertyChanged as well.
        /// </summary>
        protected override event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                chPropertyChanged += value;
            }

            remove
            {
                chPropertyChanged -= value;
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the overridden event, so subscribers
        /// through INotifyPropertyChanged reach the same delegate.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }

            remove
            {
                PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Checks for subscribers first, since invoking a null delegate would throw.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (chPropertyChanged != null)
            {
                chPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds a new wrapper on every read by switching on Type. The group nodes OUTGOING,
        /// INCOMING and SUSPENDED, UNKNOWN and any unlisted type give null. So does any builder
        /// whose required ancestor handles are missing.
        /// </summary>
        public Wrapper Wrapper
        {
            get
            {
                switch (this.Type)
                {
                    case TreeItemType.WORKSPACE:
                        return GetWorkspaceWrapper();
                    case TreeItemType.COMPONENT:
                        return GetComponentWrapper();
                    case TreeItemType.UNRESOLVED:
                        return GetUnresolvedNodeWrapper();
                    case TreeItemType.OUTGOING:
                        return null;
                    case TreeItemType.INCOMING:
                        return null;
                    case TreeItemType.SUSPENDED:
                        return null;
                    case TreeItemType.OUTGOING_CHANGESET:
                        return GetChangeSetWrapper(WrapperContext.OutgoingChangeSet);
                    case TreeItemType.INCOMING_CHANGESET:
                        return GetChangeSetWrapper(WrapperContext.IncomingChangeSet);
                    case TreeItemType.SUSPENDED_CHANGESET:
                        return GetChangeSetWrapper(WrapperContext.SuspendedChangeSet);
                    case TreeItemType.OUTGOING_BASELINE:
                    case TreeItemType.INCOMING_BASELINE:
                        return GetBaselineWrapper();
                    case TreeItemType.UNRESOLVED_FOLDER:
                        return GetUnresolvedFolderNodeWrapper();
                    case TreeItemType.OUTGOING_FOLDER:
                        return GetChangeFolderNodeWrapper(WrapperContext.Outgoing);
                    case TreeItemType.INCOMING_FOLDER:
                        return GetChangeFolderNodeWrapper(WrapperContext.Incoming);
                    case TreeItemType.SUSPENDED_FOLDER:
                        return GetChangeFolderNodeWrapper(WrapperContext.Suspended);
                    case TreeItemType.LOCALCHANGE:
                        return GetChangeWrapper(WrapperContext.Unresolved);
                    case TreeItemType.CONFLICT:
                        return GetChangeWrapper(WrapperContext.Conflict);
                    case TreeItemType.CHANGE_OUTGOING:
                        return GetChangeWrapper(WrapperContext.Outgoing);
                    case TreeItemType.CHANGE_INCOMING:
                        return GetChangeWrapper(WrapperContext.Incoming);
                    case TreeItemType.CHANGE_SUSPENDED:
                        return GetChangeWrapper(WrapperContext.Suspended);
                    case TreeItemType.WORKITEM:
                        return GetWorkItemWrapper();
                    case TreeItemType.CHANGE_REQUEST:
                        return GetChangeRequestWrapper();
                    case TreeItemType.UNKNOWN:
                        return null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Finds the nearest WorkspaceSyncDTO handle on this node or an ancestor. When there is
        /// none it returns null, and every wrapper built on a component is then null too.
        /// </summary>
        private WorkspaceWrapper GetWorkspaceWrapper()
        {
            WorkspaceSyncDTO workspaceDTO = this.FindHandleOfType<WorkspaceSyncDTO>();

            if (workspaceDTO != null)
            {
                WorkspaceWrapper wrapper = new WorkspaceWrapper(workspaceDTO.RepositoryUrl,
                    workspaceDTO.WorkspaceItemId, workspaceDTO.WorkspaceName, null, 
                    workspaceDTO, false);
                wrapper.ViewHint = WrapperViewContext.AdvancedCheckout;
                return wrapper;
            }
            return null;
        }
        
        /// <summary>
        /// Builds the workspace wrapper first and nests the component under it, so both handles
        /// must exist on the path to the root. A change node under a component under a workspace
        /// yields a wrapper; a component with no workspace ancestor yields null.
        /// </summary>
        private ComponentWrapper GetComponentWrapper()
        {
            WorkspaceWrapper workspaceWrapper = GetWorkspaceWrapper();
            ComponentSyncDTO componentDTO = this.FindHandleOfType<ComponentSyncDTO>();

            if (componentDTO != null && workspaceWrapper != null)
            {
                ComponentWrapper wrapper = new ComponentWrapper(workspaceWrapper,
                    componentDTO.ComponentItemId, componentDTO.ComponentName, componentDTO);
                wrapper.ViewHint = WrapperViewContext.AdvancedCheckout;
                return wrapper;
            }
            return null;
        }

        /// <summary>
        /// Wraps the component with this node's CFA. Only the component chain is needed, not any
        /// handle on this node.
        /// </summary>
        private PcUnresolvedNodeWrapper GetUnresolvedNodeWrapper()
        {
            ComponentWrapper componentWrapper = GetComponentWrapper();

            if (componentWrapper != null)
            {
                return new PcUnresolvedNodeWrapper(componentWrapper, this.CFA);
            }
            return null;
        }

        /// <summary>
        /// The wrapper is built with the ChangeSet context, and then ContextHint is overwritten
        /// with the caller's hint. So the passed value, for example IncomingChangeSet, is what
        /// later readers see.
        /// </summary>
        private ChangeSetWrapper GetChangeSetWrapper(WrapperContext contextHint)
        {
            ComponentWrapper componentWrapper = GetComponentWrapper();
            ChangeSetSyncDTO changeSetDTO = this.FindHandleOfType<ChangeSetSyncDTO>();

            if (changeSetDTO != null && componentWrapper != null)
            {
				
				ChangeSetWrapper wrapper = new ChangeSetWrapper(componentWrapper,
					changeSetDTO.ChangeSetItemId, changeSetDTO.ChangeSetComment, null,
					changeSetDTO, WrapperContext.ChangeSet);
				wrapper.ContextHint = contextHint;
				wrapper.ViewHint = WrapperViewContext.AdvancedCheckout;
				
				return wrapper;
            }
            return null;
        }
        /// <summary>
        /// Needs a BaselineSyncDTO on this node or an ancestor, plus a component wrapper. The same
        /// builder serves outgoing and incoming baselines, so the wrapper carries no direction.
        /// </summary>
        private BaselineWrapper GetBaselineWrapper()
        {
            ComponentWrapper componentWrapper = GetComponentWrapper();
            BaselineSyncDTO baselineDTO = this.FindHandleOfType<BaselineSyncDTO>();

            if (baselineDTO != null && componentWrapper != null)
            {
                return new BaselineWrapper(componentWrapper, null,
                        baselineDTO.BaselineItemId, baselineDTO.BaselineName, null, baselineDTO);
            }
            return null;
        }

        /// <summary>
        /// The folder DTO is taken from this node's own handle by a type test, not by an ancestor
        /// search. It is null when the handle has another type, and the wrapper is still built in
        /// that case.
        /// </summary>
        private PcUnresolvedFolderNodeWrapper GetUnresolvedFolderNodeWrapper()
        {
            ComponentWrapper componentWrapper = GetComponentWrapper();

            if (componentWrapper != null)
            {
                UnresolvedFolderSyncDTO handleDTO = Handle as UnresolvedFolderSyncDTO;

                var wrapper = new PcUnresolvedFolderNodeWrapper(componentWrapper, handleDTO, 
                                CFA);
                wrapper.ContextHint = WrapperContext.Unresolved;
                return wrapper;
            }
            return null;
        }

        /// <summary>
        /// Passes the same context hint to the change set wrapper and to the folder wrapper, so
        /// both report one direction. With no change set handle up the chain the result is null.
        /// </summary>
        private PcChangeFolderNodeWrapper GetChangeFolderNodeWrapper(WrapperContext contextHint)
        {
            ChangeSetWrapper changsetWrapper = GetChangeSetWrapper(contextHint);

            if (changsetWrapper != null)
            {
                ChangeFolderSyncDTO changeFolderDTO = Handle as ChangeFolderSyncDTO;

                var wrapper = new PcChangeFolderNodeWrapper(changsetWrapper, changeFolderDTO);
                wrapper.ContextHint = contextHint;
                return wrapper;
            }
            return null;
        }

        /// <summary>
        /// Requires a component wrapper and a non-null handle on this node itself. The handle's
        /// runtime type is tested in the order LocalChangeSyncDTO, ConflictSyncDTO, ChangeSyncDTO,
        /// and FilesystemClient.IsFile then picks a file or a folder wrapper.
        /// </summary>
        private Wrapper GetChangeWrapper(WrapperContext contextHint)
        {
            ComponentWrapper componentWrapper = GetComponentWrapper();

            if (componentWrapper != null && Handle != null)
            {
                Wrapper wrapper = null;

                if (Handle is LocalChangeSyncDTO)
                {
                    LocalChangeSyncDTO localChangeDTO = Handle as LocalChangeSyncDTO;
                    // Local changes use the target item id. File wrappers also receive a name;
                    // folder wrappers do not.
                    if (FilesystemClient.IsFile(localChangeDTO))
                    {
                        wrapper = new FileItemWrapper(componentWrapper, 
                            localChangeDTO.TargetVersionableItemId, localChangeDTO.Name, (String)null, localChangeDTO);                       
                    }
                    else
                    {
                        wrapper = new FolderWrapper(componentWrapper, 
                            localChangeDTO.TargetVersionableItemId, null, localChangeDTO);
                    }
                }
                else if (Handle is ConflictSyncDTO)
                {
                    ConflictSyncDTO conflictDTO = Handle as ConflictSyncDTO;
		     if (FilesystemClient.IsFile(conflictDTO))
                     {
                         wrapper = new FileItemWrapper(componentWrapper,
                            conflictDTO.VersionableItemId, conflictDTO.Name, (String)null, conflictDTO);
                     }
                     else
                     {
                         wrapper = new FolderWrapper(componentWrapper,
                             conflictDTO.VersionableItemId, null, conflictDTO);
                     }
                }
                else if (Handle is ChangeSyncDTO)
                {
                    ChangeSyncDTO changeDTO = Handle as ChangeSyncDTO;
		     if(FilesystemClient.IsFile(changeDTO))
                     {
                             wrapper = new FileItemWrapper(componentWrapper, changeDTO.VersionableItemId, 
                                changeDTO.VersionableName, (String)null, changeDTO);
                     }
                     else
                     {                
                             wrapper = new FolderWrapper(componentWrapper, changeDTO.VersionableItemId, null, 
                                changeDTO);
                     }
                }
                // Context and view hints are set after construction, on whichever wrapper the
                // branches above produced.
                wrapper.ContextHint = contextHint;
                wrapper.ViewHint = WrapperViewContext.AdvancedCheckout;
                return wrapper;
            }
            return null;
        }

        /// <summary>
        /// The change set wrapper is optional here and is passed even when null. Only the work item
        /// handle and the component wrapper must exist. Requesting it with the WorkItem context
        /// means any change set found carries that hint.
        /// </summary>
        private PcWorkItemWrapper GetWorkItemWrapper()
        {
            ComponentWrapper componentWrapper = GetComponentWrapper();
            ChangeSetWrapper changesetWrapper = GetChangeSetWrapper(WrapperContext.WorkItem);
            WorkItemSyncDTO handleDTO = FindHandleOfType<WorkItemSyncDTO>();

            if (handleDTO != null && componentWrapper != null)
            {
                return new PcWorkItemWrapper(componentWrapper, changesetWrapper, handleDTO, this.CFA);
            }
            return null;
        }

        /// <summary>
        /// Needs only an OslcLinkDTO on this node or an ancestor; no workspace or component is
        /// looked up.
        /// </summary>
        private PcChangeRequestWrapper GetChangeRequestWrapper()
        {
            OslcLinkDTO handleDTO = FindHandleOfType<OslcLinkDTO>();

            if (handleDTO != null)
            {
                return new PcChangeRequestWrapper(handleDTO);
            }
            return null;
        }

        /// <summary>
        /// Joins the copy file area from SyncCache with the repository-relative path through
        /// FilesystemClient.GetOSPath. Returns null when the area is null or empty, or when
        /// ResilientPath rejects the path. Validation receives whatever GetFileRelativePath
        /// returned.
        /// </summary>
        private string GetFileAbsolutePath(Object handle)
        {
            string repoPath = GetFileRelativePath(handle);
            string copyFileArea = SyncCache.Instance.GetCopyFileArea();
            if (copyFileArea == null || copyFileArea.Length == 0)
            {
                return null;
            }
            if (!foundation.core.io.ResilientPath.ValidateRepositoryPath(repoPath))
            {
                return null;
            }
            return FilesystemClient.DefaultInstance.GetOSPath(copyFileArea, repoPath, null);
        }

        /// <summary>
        /// Local changes expose a full Path, while conflicts and changes only give a PathHint. A
        /// null handle or any other handle type gives null.
        /// </summary>
        private string GetFileRelativePath(Object handle)
        {
            if (handle == null)
            {
                return null;
            }
            if (handle is LocalChangeSyncDTO)
            {
                return ((LocalChangeSyncDTO)handle).Path;
            }
            else if (handle is ConflictSyncDTO)
            {
                return ((ConflictSyncDTO)handle).PathHint;
            }
            else if (handle is ChangeSyncDTO)
            {
                return ((ChangeSyncDTO)handle).PathHint;
            }
            return null;
        }

        /// <summary>
        /// Starts with this node itself, so a node whose own type matches returns itself. Returns
        /// null once the walk passes the root without a match.
        /// </summary>
        public TreeItem FindParent(TreeItemType targetType)
        {
            TreeItem searchItem = this;

            while (searchItem != null && searchItem.Type != targetType)
            {
                searchItem = searchItem.Parent;
            }

            return searchItem;
        }

        /// <summary>
        /// Walks from this node up to the root and returns the first handle that is an instance of
        /// T. IsInstanceOfType is false for a null handle, so nodes without one are skipped and do
        /// not end the search. On a change node under a change set under a component, asking for
        /// ComponentSyncDTO skips two levels and returns the component's handle.
        /// </summary>
        public T FindHandleOfType<T>() where T : class
        {
            Type targetType = typeof(T);
            TreeItem searchItem = this;

            while (searchItem != null && !targetType.IsInstanceOfType(searchItem.Handle))
            {
                searchItem = searchItem.Parent;
            }

            return searchItem == null ? null : searchItem.Handle as T;
        }        

        /// <summary>
        /// Gets the ancestor handle of type T for each item and drops nulls. The HashSet removes
        /// duplicates under its default equality, so ten files in one component give one
        /// ComponentSyncDTO. The list order need not match the input order.
        /// </summary>
        public static List<T> FindHandleOfType<T>(ICollection<TreeItem> treeItems) where T : class
        {
            HashSet<T> objects = new HashSet<T>();
            T handle;

            foreach (TreeItem item in treeItems)
            {
                handle = item.FindHandleOfType<T>();
                if (handle != null)
                {
                    objects.Add(handle);
                }
            }

            return new List<T>(objects);
        }

        /// <summary>
        /// Builds an artifact recursively: most types find a typed ancestor with FindParent, call
        /// ToArtifact on it and nest their own DTO inside the result. A CHANGE_INCOMING node builds
        /// its INCOMING_CHANGESET artifact, which builds its COMPONENT artifact, which builds the
        /// WORKSPACE artifact from that node's handle and cfa. Types not handled here return null.
        /// </summary>
        public PendingChangesArtifact ToArtifact()
        {
            if (this.Type == TreeItemType.PENDING_PATCHES)
            {
                // Copies the patch list into a new List, so the artifact holds its own collection.
                var pendingP = this.Handle as PendingPatchesDTO;
                return new PendingPatchesArtifact(this.cfa, new System.Collections.Generic.List<ChangeSetSyncDTO>(pendingP.Patches)); 
            }
            else if (this.Type == TreeItemType.PATCH)
            {
                var csSyncDTO = this.Handle as ChangeSetSyncDTO;
                return new PatchArtifact(this.cfa, csSyncDTO);
            }
            else if (this.Type == TreeItemType.PATCH_FOLDER)
            {
                ChangeFolderSyncDTO folder = this.Handle as ChangeFolderSyncDTO;
                TreeItem patch = this.FindParent(TreeItemType.PATCH);
                // The patch artifact is rebuilt from the nearest PATCH ancestor and cast;
                // CHANGE_PATCH below does the same.
                return new PatchFolderArtifact(
                    patch.ToArtifact() as PatchArtifact,
                    new System.Collections.Generic.List<ChangeSyncDTO>(folder.Changes));
            }
            else if (this.Type == TreeItemType.CHANGE_PATCH)
            {
                ChangeSyncDTO changeDTO = this.Handle as ChangeSyncDTO;
                TreeItem patch = this.FindParent(TreeItemType.PATCH);
                return new PatchChangeArtifact(
                    patch.ToArtifact() as PatchArtifact, 
                    changeDTO);
            }
            else if (this.Type == TreeItemType.WORKSPACE)
            {
                // The workspace artifact is the root of every component-based chain, built from
                // this node's own handle and cfa.
                WorkspaceSyncDTO workspaceDTO = this.Handle as WorkspaceSyncDTO;
                return new WorkspaceArtifact(this.cfa, workspaceDTO);
            }
            else if (this.Type == TreeItemType.COMPONENT ||
                     this.Type == TreeItemType.UNRESOLVED ||
                     this.Type == TreeItemType.OUTGOING ||
                     this.Type == TreeItemType.OUTGOING_GROUP_DIS ||
                     this.Type == TreeItemType.INCOMING ||
                     this.Type == TreeItemType.SUSPENDED)
            {
                // Group nodes such as OUTGOING or UNRESOLVED hold no component DTO themselves, so
                // the component handle is found by walking upward. All these types yield an
                // equivalent component artifact.
                ComponentSyncDTO componentDTO = this.FindHandleOfType<ComponentSyncDTO>();
                TreeItem workspace = this.FindParent(TreeItemType.WORKSPACE);
                return new ComponentArtifact(
                    workspace.ToArtifact() as WorkspaceArtifact, 
                    componentDTO);
            }
            else if (this.Type == TreeItemType.OUTGOING_BASELINE)
            {
                // Outgoing and incoming baselines differ only in the ArtifactStatus they attach.
                BaselineSyncDTO baselineDTO = this.Handle as BaselineSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new BaselineArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    baselineDTO, ArtifactStatus.Outgoing);
            }
            else if (this.Type == TreeItemType.INCOMING_BASELINE)
            {
                BaselineSyncDTO baselineDTO = this.Handle as BaselineSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new BaselineArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    baselineDTO, ArtifactStatus.Incoming);
            }
            else if (this.Type == TreeItemType.OUTGOING_CHANGESET)
            {
                var changesetDTO = this.Handle as ChangeSetSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new ChangeSetArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    changesetDTO, ArtifactStatus.Outgoing);
            }
            else if (this.Type == TreeItemType.INCOMING_CHANGESET)
            {
                var changesetDTO = this.Handle as ChangeSetSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new ChangeSetArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    changesetDTO, ArtifactStatus.Incoming);
            }
            else if (this.Type == TreeItemType.SUSPENDED_CHANGESET)
            {
                var changesetDTO = this.Handle as ChangeSetSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new ChangeSetArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    changesetDTO, ArtifactStatus.Suspended);
            }
            else if (this.Type == TreeItemType.UNRESOLVED_FOLDER)
            {
                var unresolvedFolderDTO = this.Handle as UnresolvedFolderSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                // At least one of the two lists must be present. When both are null no branch
                // matches, and control falls through to the final return null. A missing list is
                // passed as null, not as an empty list.
                if (!(unresolvedFolderDTO.LocalChanges == null) && 
                    !(unresolvedFolderDTO.Conflicts == null))
                {
                    return new UnresolvedFolderArtifact(
                        component.ToArtifact() as ComponentArtifact,
                        new System.Collections.Generic.List<LocalChangeSyncDTO>(
                            unresolvedFolderDTO.LocalChanges), 
                        new System.Collections.Generic.List<ConflictSyncDTO>(
                            unresolvedFolderDTO.Conflicts));
                }
                else if (!(unresolvedFolderDTO.LocalChanges == null))
                {
                    return new UnresolvedFolderArtifact(
                        component.ToArtifact() as ComponentArtifact, 
                        new System.Collections.Generic.List<LocalChangeSyncDTO>(
                            unresolvedFolderDTO.LocalChanges), null);
                }
                else if (!(unresolvedFolderDTO.Conflicts == null))
                {
                    return new UnresolvedFolderArtifact(
                        component.ToArtifact() as ComponentArtifact, null,
                        new System.Collections.Generic.List<ConflictSyncDTO>(
                            unresolvedFolderDTO.Conflicts));
                }
            }
            else if (this.Type == TreeItemType.OUTGOING_FOLDER)
            {
                var changeFolderDTO = this.Handle as ChangeFolderSyncDTO;
                // Each folder type looks only for the change set type of its own direction.
                TreeItem changeSet = this.FindParent(TreeItemType.OUTGOING_CHANGESET);
                return new ChangeFolderArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    new System.Collections.Generic.List<ChangeSyncDTO>(changeFolderDTO.Changes));
            }
            else if (this.Type == TreeItemType.INCOMING_FOLDER)
            {
                var changeFolderDTO = this.Handle as ChangeFolderSyncDTO;
                TreeItem changeSet = this.FindParent(TreeItemType.INCOMING_CHANGESET);
                return new ChangeFolderArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    new System.Collections.Generic.List<ChangeSyncDTO>(changeFolderDTO.Changes));
            }
            else if (this.Type == TreeItemType.SUSPENDED_FOLDER)
            {
                var changeFolderDTO = this.Handle as ChangeFolderSyncDTO;
                TreeItem changeSet = this.FindParent(TreeItemType.SUSPENDED_CHANGESET);
                return new ChangeFolderArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    new System.Collections.Generic.List<ChangeSyncDTO>(changeFolderDTO.Changes));
            }
            else if (this.Type == TreeItemType.LOCALCHANGE)
            {
                LocalChangeSyncDTO localChangeDTO = this.Handle as LocalChangeSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new LocalChangeArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    localChangeDTO);
            }
            else if (this.Type == TreeItemType.CONFLICT)
            {
                ConflictSyncDTO conflictDTO = this.Handle as ConflictSyncDTO;
                TreeItem component = this.FindParent(TreeItemType.COMPONENT);
                return new ConflictArtifact(
                    component.ToArtifact() as ComponentArtifact, 
                    conflictDTO);
            }
            else if (this.Type == TreeItemType.CHANGE_OUTGOING)
            {
                ChangeSyncDTO changeDTO = this.Handle as ChangeSyncDTO;
                TreeItem changeSet = this.FindParent(TreeItemType.OUTGOING_CHANGESET);
                return new ChangeArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    changeDTO);
            }
            else if (this.Type == TreeItemType.CHANGE_INCOMING)
            {
                ChangeSyncDTO changeDTO = this.Handle as ChangeSyncDTO;
                TreeItem changeSet = this.FindParent(TreeItemType.INCOMING_CHANGESET);
                return new ChangeArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    changeDTO);
            }
            else if (this.Type == TreeItemType.CHANGE_SUSPENDED)
            {
                ChangeSyncDTO changeDTO = this.Handle as ChangeSyncDTO;
                TreeItem changeSet = this.FindParent(TreeItemType.SUSPENDED_CHANGESET);
                return new ChangeArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    changeDTO);
            }
            else if (this.Type == TreeItemType.WORKITEM)
            {
                WorkItemSyncDTO workitemDTO = this.Handle as WorkItemSyncDTO;
                // Tries the outgoing, then the incoming, then the suspended change set ancestor,
                // and keeps the first one found.
                TreeItem changeSet = this.FindParent(TreeItemType.OUTGOING_CHANGESET);
                if (changeSet == null)
                {
                    changeSet = this.FindParent(TreeItemType.INCOMING_CHANGESET);
                }
                if (changeSet == null)
                {
                    changeSet = this.FindParent(TreeItemType.SUSPENDED_CHANGESET);
                }
                return new WorkItemArtifact(
                    changeSet.ToArtifact() as ChangeSetArtifact, 
                    workitemDTO);
            }
            // Reached for types that no branch handles, and for an unresolved folder with neither
            // list.
            return null;
        }
    }

}
