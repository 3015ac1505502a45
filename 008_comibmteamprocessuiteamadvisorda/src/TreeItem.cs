/*
 * Builds a two-level tree for display from an OperationData and its sub-operations.
 * CreateTreeItem(OperationData) makes an expanded root, then the private array overload makes one
 * expanded child per sub-operation through CreateTreeItem(SubOperationData, TreeItem) and adds it
 * to the root. Severity picks each node's label, icon and overlay. Name, Icon, Expanded and
 * Selected raise PropertyChanged when set.
 */
using System;
using System.ComponentModel;

using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.teamadvisor.resources;
using com.ibm.team.process.ui.teamadvisor.util;

namespace com.ibm.team.process.ui.teamadvisor.data
{
    /// <summary>
    /// Class for an item in a 2-level advise tree.
    /// </summary>
    public class TreeItem : WorkerThreadObservableCollection<TreeItem>, IComparable, INotifyPropertyChanged
    {
        private string name;
        private Uri icon;
        private Uri overlay;
        private TreeItem parent;
        /// <summary>
        /// The data record this node was built from: the OperationData for a root, or the
        /// SubOperationData for a child.
        /// </summary>
        private AdviseData handle;
        private bool expanded;
        private bool selected;

        public TreeItem()
            : this(string.Empty, null, null, null, null)
        {
        }

        public TreeItem(string name, Uri icon, TreeItem parent)
            : this(name, icon, null, parent, null)
        {
        }

        /// <summary>
        /// Values go through the property setters, so Name and Icon call OnPropertyChanged; that
        /// call does nothing while no handler is attached.
        /// </summary>
        public TreeItem(string name, Uri icon, Uri overlay, TreeItem parent, AdviseData handle)
        {
            this.Name = name;
            this.Icon = icon;
            this.Overlay = overlay;
            // Parent is only a back-link and does not put this item into the parent's collection;
            // callers add it themselves, as the array overload of CreateTreeItem does.
            this.Parent = parent;
            this.Handle = handle;
        }

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        public Uri Icon
        {
            get { return icon; }
            set { icon = value; OnPropertyChanged("Icon"); }
        }

        /// <summary>
        /// Unlike Name and Icon, the Overlay, Parent and Handle setters raise no change
        /// notification.
        /// </summary>
        public Uri Overlay
        {
            get { return overlay; }
            set { overlay = value; }
        }

        public TreeItem Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public AdviseData Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        public bool Expanded
        {
            get { return expanded;  }
            set { expanded =  value; OnPropertyChanged("Expanded"); }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; OnPropertyChanged("Selected"); }
        }

        public int CompareTo(object obj)
        {
            return 0;
        }

        protected override event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Subscribers attached through INotifyPropertyChanged are forwarded to the overriding
        /// PropertyChanged event, so they receive the same notifications that OnPropertyChanged
        /// raises.
        /// </summary>
        event PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add { PropertyChanged += value; }
            remove { PropertyChanged -= value; }
	    }

        protected void OnPropertyChanged(string propertyName)
        {
            // If there are no subscribers, the event field is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null for null input. Otherwise it builds an expanded root with no parent, an
        /// operation icon and a severity overlay, then fills in its children.
        /// </summary>
        public static TreeItem CreateTreeItem(OperationData operationData)
        {
            TreeItem treeItem = null;
            if (operationData != null)
            {
                treeItem = new TreeItem(GetOperationTitle(operationData), GetURI(operationData), GetOverlay(operationData), null, operationData);
                treeItem.Expanded = true;
                CreateTreeItem(operationData.SubOperations, treeItem);
            }
            return treeItem;
        }

        /// <summary>
        /// A null array leaves the parent with no children. Null entries are skipped because the
        /// single-item overload returns null for them.
        /// </summary>
        private static void CreateTreeItem(SubOperationData[] subOperations, TreeItem parent)
        {
            if (subOperations != null)
            {
                foreach (SubOperationData subOperationData in subOperations)
                {
                    TreeItem treeItem = CreateTreeItem(subOperationData, parent);
                    if (treeItem != null)
                    {
                        parent.Add(treeItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the child with its Parent link but does not add it to the parent; the array
        /// overload does that.
        /// </summary>
        public static TreeItem CreateTreeItem(SubOperationData subOperationData, TreeItem parent)
        {
            TreeItem treeItem = null;
            if (subOperationData != null)
            {
                // The message becomes the label, the severity sets the icon, and no overlay is
                // used.
                treeItem = new TreeItem(subOperationData.Message, GetURI(subOperationData), null, parent, subOperationData);
                treeItem.Expanded = true;
            }
            return treeItem;
        }

        /// <summary>
        /// An ERROR operation titled "Deliver" gets the label "Deliver (" +
        /// TeamAdvisorResources.Failed + ")". Any other severity keeps the bare title.
        /// </summary>
        private static string GetOperationTitle(OperationData operationData)
        {
            Severity severity = operationData.Severity;
            switch (severity)
            {
                case Severity.ERROR:
                    return string.Format("{0} ({1})", operationData.OperationTitle, TeamAdvisorResources.Failed);
                default:
                    return operationData.OperationTitle;
            }
        }

        /// <summary>
        /// Only ERROR, WARNING and SUCCESS get an overlay; any other severity returns null, so no
        /// overlay is set.
        /// </summary>
        private static Uri GetOverlay(OperationData operationData)
        {
            Severity severity = operationData.Severity;
            switch (severity)
            {
                case Severity.ERROR:
                    return ImageUtil.GetImageUri(ImageUtil.ERROR_OVR);
                case Severity.WARNING:
                    return ImageUtil.GetImageUri(ImageUtil.WARN_OVR);
                case Severity.SUCCESS:
                    return ImageUtil.GetImageUri(ImageUtil.SUCCESS_OVR);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The root icon is the same for every operation; severity shows only through the overlay
        /// and the title suffix.
        /// </summary>
        private static Uri GetURI(OperationData operationData)
        {
            return ImageUtil.GetImageUri(ImageUtil.OPERATION_OBJ);
        }

        /// <summary>
        /// For children the severity is shown by the main icon itself. A severity outside the three
        /// cases gives a null icon.
        /// </summary>
        private static Uri GetURI(SubOperationData subOperationData)
        {
            Severity severity = subOperationData.Severity;
            switch (severity)
            {
                case Severity.ERROR:
                    return ImageUtil.GetImageUri(ImageUtil.ERROR_OBJ);
                case Severity.WARNING:
                    return ImageUtil.GetImageUri(ImageUtil.WARNING_OBJ);
                case Severity.SUCCESS:
                    return ImageUtil.GetImageUri(ImageUtil.SUCCESS_OBJ);
                default:
                    return null;
            }
        }

    }
}
