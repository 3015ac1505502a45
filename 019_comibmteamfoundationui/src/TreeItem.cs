using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// A node of the trees of the views: a name and an icon to show, the object it stands for
    /// (its handle) and its children, which it holds itself. Children may be added from worker
    /// threads.
    /// </summary>
    public class TreeItem : WorkerThreadObservableCollection<TreeItem>, IComparable, INotifyPropertyChanged
    {
        private string name;
        private Uri icon;
        private string decorator;
        private object handle;
        private bool expanded;
        private bool selected;

        public TreeItem()
        {
        }

        public TreeItem(string name)
            : this(name, null, null, null)
        {
        }

        public TreeItem(string name, Uri icon, TreeItem parent)
            : this(name, icon, parent, (string)null, null)
        {
        }

        public TreeItem(string name, Uri icon, TreeItem parent, object handle)
            : this(name, icon, parent, (string)null, handle)
        {
        }

        public TreeItem(string name, Uri icon, TreeItem parent, string decorator, object handle)
        {
            this.name = name;
            this.icon = icon;
            this.decorator = decorator;
            this.handle = handle;
            Parent = parent;
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NameChanged();
                OnPropertyChanged("Name");
            }
        }

        public Uri Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Text shown after the name, such as a state.
        /// </summary>
        public string Decorator
        {
            get { return decorator; }
            set
            {
                decorator = value;
                OnPropertyChanged("Decorator");
            }
        }

        private string tooltip;

        /// <summary>
        /// The text shown when the pointer rests on the item.
        /// </summary>
        public string Tooltip
        {
            get { return tooltip; }
            set
            {
                tooltip = value;
                OnPropertyChanged("Tooltip");
            }
        }

        public TreeItem Parent { get; set; }

        public object Handle
        {
            get { return handle; }
            set
            {
                handle = value;
                OnPropertyChanged("Handle");
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                OnPropertyChanged("Expanded");
            }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// Items with a lower group order come first where items are inserted by group.
        /// </summary>
        public TreeItemGroupOrder GroupOrder { get; set; }

        /// <summary>
        /// The key that InsertBySortAttribute sorts by; the name when it is not set.
        /// </summary>
        public string SortAttribute { get; set; }

        /// <summary>
        /// The children.
        /// </summary>
        public IList<TreeItem> SubItems
        {
            get { return this; }
        }

        /// <summary>
        /// The children, with each child that has children of its own (a folder) replaced by
        /// its children, down to the items that have none.
        /// </summary>
        public IList<TreeItem> SubItemsExpandFolders
        {
            get
            {
                List<TreeItem> result = new List<TreeItem>();
                foreach (TreeItem child in this)
                {
                    if (child.Count > 0)
                    {
                        result.AddRange(child.SubItemsExpandFolders);
                    }
                    else
                    {
                        result.Add(child);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The first child whose handle is key or whose name is key; null if there is none.
        /// </summary>
        public TreeItem FindSubItem(object key)
        {
            foreach (TreeItem child in this)
            {
                if (key != null && (key.Equals(child.Handle) || key.Equals(child.Name)))
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts the item among the children where its sort attribute keeps them sorted.
        /// </summary>
        public void InsertBySortAttribute(TreeItem item)
        {
            string key = item.SortAttribute ?? item.Name;
            int index = 0;
            while (index < Count && String.Compare(this[index].SortAttribute ?? this[index].Name, key, StringComparison.CurrentCultureIgnoreCase) <= 0)
            {
                index++;
            }
            item.Parent = this;
            Insert(index, item);
        }

        /// <summary>
        /// Called when the name has been set.
        /// </summary>
        protected virtual void NameChanged()
        {
        }

        protected override event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// By name, ignoring case.
        /// </summary>
        public int CompareTo(object obj)
        {
            TreeItem other = obj as TreeItem;
            return other == null ? 1 : String.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The handle of this item or of the nearest parent that is of type T.
        /// </summary>
        public T FindHandleOfType<T>() where T : class
        {
            for (TreeItem item = this; item != null; item = item.Parent)
            {
                T found = item.Handle as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The handles of type T of the items, or of their nearest parents, each once.
        /// </summary>
        public static List<T> FindHandleOfType<T>(ICollection<TreeItem> items) where T : class
        {
            List<T> result = new List<T>();
            foreach (TreeItem item in items)
            {
                T found = item.FindHandleOfType<T>();
                if (found != null && !result.Contains(found))
                {
                    result.Add(found);
                }
            }
            return result;
        }

        public static void InsertByName(IList<TreeItem> items, TreeItem item)
        {
            InsertByName(items, item, 0);
        }

        /// <summary>
        /// Inserts the item among items[startIndex..] where its name keeps them sorted; the items
        /// before startIndex stay first.
        /// </summary>
        public static void InsertByName(IList<TreeItem> items, TreeItem item, int startIndex)
        {
            int index = Math.Min(Math.Max(startIndex, 0), items.Count);
            while (index < items.Count && item.CompareTo(items[index]) >= 0)
            {
                index++;
            }
            items.Insert(index, item);
        }

        /// <summary>
        /// Inserts the item after the items of a lower or equal group order.
        /// </summary>
        public static void InsertByGroup(IList<TreeItem> items, TreeItem item)
        {
            int index = 0;
            while (index < items.Count && items[index].GroupOrder.CompareTo(item.GroupOrder) <= 0)
            {
                index++;
            }
            items.Insert(index, item);
        }

        public static void SortByName(List<TreeItem> items)
        {
            items.Sort(delegate(TreeItem a, TreeItem b) { return a.CompareTo(b); });
        }

        private bool? isTicked;

        public TreeItem(string name, Uri icon, TreeItem parent, bool? isTicked, object handle)
            : this(name, icon, parent, isTicked, null, handle)
        {
        }

        public TreeItem(string name, Uri icon, TreeItem parent, bool? isTicked, string decorator, object handle)
            : this(name, icon, parent, decorator, handle)
        {
            this.isTicked = isTicked;
        }

        /// <summary>
        /// The state of the item's check box: null when only some of its children are ticked.
        /// </summary>
        public bool? IsTicked
        {
            get { return isTicked; }
            set
            {
                isTicked = value;
                OnPropertyChanged("IsTicked");
            }
        }
    }
}
