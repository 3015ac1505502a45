/*
 * A node of the change set trees: it holds its own children in the worker-thread collection it
 * derives from and links to its parent, which in this class only the constructors and the Parent
 * setter assign. Most settable display properties raise PropertyChanged through OnPropertyChanged,
 * and the explicit INotifyPropertyChanged event passes subscribers to that same event. Lookups
 * climb the Parent chain: FindHandleOfType by handle type, FindItemOfType by node type, and
 * OwningWorkspaceID through the nearest COMPONENT node, which ShouldEnableMenuItem reads in turn.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.changeset.ui;
using System;
using System.ComponentModel;

namespace com.ibm.team.filesystem.changeset.data
{
    public class ChangesetTreeItem : WorkerThreadObservableCollection<ChangesetTreeItem>, IComparable, INotifyPropertyChanged
    {
        private String name;
        private ChangesetTreeItem parent;
        private ChangesetTreeItemType type;
        private Object handle;
        private String icon;
        private String property1;
        private String property2;
        private String underlay;
        private String overlay1;
        private String overlay2;
        private String owningWorkspaceID;
        private bool expanded;
        private readonly String changesetID;
        private readonly String componentID;
		/// <summary>
		/// A static field, so one value is shared by every item rather than held per node.
		/// </summary>
		public static com.ibm.team.filesystem.changeset.ui.ChangeSetBaseControl control;

        /// <summary>
        /// This is the event that OnPropertyChanged raises for the property setters below.
        /// </summary>
        protected override event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subscribing through the interface adds the handler to the protected event above, so
        /// those listeners receive the same notifications.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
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
        /// The change set and component IDs stay null with this constructor. The icon comes from
        /// the type, and IsIncoming starts false.
        /// </summary>
        public ChangesetTreeItem(String name, ChangesetTreeItem parent, ChangesetTreeItemType type, Object handle)
        {
            this.name = name;
            this.parent = parent;
            this.type = type;
            this.handle = handle;
            changesetID = null;
            componentID = null;
            icon = GetDefaultIcon(this.type);
            IsIncoming = false;
        }

        /// <summary>
        /// This is the only place the readonly change set and component IDs are set; the icon and
        /// IsIncoming are set as in the other constructor.
        /// </summary>
        public ChangesetTreeItem(String name, ChangesetTreeItem parent, ChangesetTreeItemType type, Object handle, String changesetID, String componentID)
        {
            this.name = name;
            this.parent = parent;
            this.type = type;
            this.handle = handle;
            this.changesetID = changesetID;
            this.componentID = componentID;
            icon = GetDefaultIcon(this.type);
            IsIncoming = false;
        }

        /// <summary>
        /// Orders by name length alone: "ab" sorts before "abc", and "ab" and "cd" compare as
        /// equal. obj must be a non-null ChangesetTreeItem, or the cast or the Name access throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            ChangesetTreeItem item = (ChangesetTreeItem)obj;

            if (this.Name.Length < item.Name.Length) { return -1; }
            if (this.Name.Length == item.Name.Length) { return 0; }
            return 1;
        }

        /// <summary>
        /// Returns a relative image path for eight of the node types. OUTGOING_CHANGESET,
        /// INCOMING_CHANGESET, UNRESOLVED, GROUP and UNKNOWN get null.
        /// </summary>
        public static String GetDefaultIcon(ChangesetTreeItemType type)
        {
            switch (type)
            {
                case ChangesetTreeItemType.FOLDER: return "..\\images\\folder_obj.gif";
                case ChangesetTreeItemType.IN_FOLDER: return "..\\images\\in_folder_obj.gif";
                case ChangesetTreeItemType.OUT_FOLDER: return "..\\images\\out_folder_obj.gif";
                case ChangesetTreeItemType.FILE: return "..\\images\\file_obj.gif";
                case ChangesetTreeItemType.CHANGESET: return "..\\images\\compchange_obj.gif";
                case ChangesetTreeItemType.COMPONENT: return "..\\images\\compont_obj.gif";
                case ChangesetTreeItemType.BASELINE: return "..\\images\\baseline_obj.gif";
                case ChangesetTreeItemType.SYMLINK: return "..\\images\\symbolic_link.gif";
                default: return null;
            }
        }

        /// <summary>
        /// Setting Type does not recompute Icon, which the constructors derive from the type only
        /// once.
        /// </summary>
        public ChangesetTreeItemType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Computed on each read from the handle as a ChangeSetSyncDTO. For any other handle, null
        /// is passed on, and with no setter it never raises PropertyChanged.
        /// </summary>
        public String ToolTip
        {
            get
            {
                return com.ibm.team.scm.ui.util.ChangeSetUtil.GetToolTip(handle as com.ibm.team.filesystem.rest.client.sync.ChangeSetSyncDTO);
            }
        }

        /// <summary>
        /// Changing the parent does not move this item between child collections; it only changes
        /// where the upward lookups climb.
        /// </summary>
        public ChangesetTreeItem Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                OnPropertyChanged("Parent");
            }
        }

        public String Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public Object Handle
        {
            get
            {
                return handle;
            }
            set
            {
                handle = value;
                OnPropertyChanged("Handle");
            }
        }

        public String Property1
        {
            get
            {
                return property1;
            }
            set
            {
                property1 = value;
                OnPropertyChanged("Property1");
            }
        }

        public String Property2
        {
            get
            {
                return property2;
            }
            set
            {
                property2 = value;
                OnPropertyChanged("Property2");
            }
        }

        public String Underlay
        {
            get
            {
                return underlay;
            }
            set
            {
                underlay = value;
                OnPropertyChanged("Underlay");
            }
        }

        public String Overlay1
        {
            get
            {
                return overlay1;
            }
            set
            {
                overlay1 = value;
                OnPropertyChanged("Overlay1");
            }
        }

        public String Overlay2
        {
            get
            {
                return overlay2;
            }
            set
            {
                overlay2 = value;
                OnPropertyChanged("Overlay2");
            }
        }

        /// <summary>
        /// The getter ignores this item's own field unless the item is itself the nearest COMPONENT
        /// on its parent chain. For example, a file under a component whose field is "W" returns
        /// "W", and an item with no component above it returns null. The setter stores on this item
        /// and raises no PropertyChanged.
        /// </summary>
        public String OwningWorkspaceID
        {
            get
            {
                ChangesetTreeItem comp = FindItemOfType(ChangesetTreeItemType.COMPONENT);
                return comp == null ? null : comp.owningWorkspaceID;
            }
            set
            {
                this.owningWorkspaceID = value;
            }
        }

        /// <summary>
        /// True only when the nearest COMPONENT node up the chain has a non-empty workspace ID.
        /// </summary>
        public Boolean ShouldEnableMenuItem
        {
            get
            {
                return (!String.IsNullOrEmpty(this.OwningWorkspaceID));
            }
        }

        /// <summary>
        /// A plain property that raises no PropertyChanged when set.
        /// </summary>
        public Boolean IsIncoming
        {
            get;
            set;
        }

        public bool Expanded
        {
            get
            {
                return expanded;
            }
            set
            {
                expanded = value;
                OnPropertyChanged("Expanded");
            }
        }

        public string ChangeSetID
        {
            get
            {
                return changesetID;
            }
        }

        public string ComponentID
        {
            get
            {
                return componentID;
            }
        }

        /// <summary>
        /// ContextID and ContextIDType are plain properties that raise no change notification.
        /// </summary>
        public string ContextID
        {
            get;
            set;
        }

        public string ContextIDType
        {
            get;
            set;
        }

        public override String ToString()
        {
            return name;
        }

        /// <summary>
        /// Does nothing when no handler is attached. The name passed is the property name the
        /// setters use.
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starts at this item and climbs through the parents. A null handle is never an instance,
        /// so items without a handle are passed over. If only the grandparent holds a T, that
        /// handle is returned; if none on the chain does, the result is null.
        /// </summary>
        public T FindHandleOfType<T>() where T : class
        {
            Type typeToFind = typeof(T);
            ChangesetTreeItem item = this;
            while (item != null && !typeToFind.IsInstanceOfType(item.Handle))
            {
                item = item.Parent;
            }
            return item == null ? null : (T) item.Handle;
        }

        /// <summary>
        /// This item counts when its own type matches. The result is null when neither it nor any
        /// ancestor has the type.
        /// </summary>
        public ChangesetTreeItem FindItemOfType(ChangesetTreeItemType type)
        {
            ChangesetTreeItem item = this;
            while (item != null && item.Type != type)
            {
                item = item.Parent;
            }
            return item;
        }
    }
}
