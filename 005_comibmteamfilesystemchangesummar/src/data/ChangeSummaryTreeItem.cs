using System.ComponentModel;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.changesummary.data
{
    /// <summary>
    /// A node of the change summary's tree: it is the collection of its children and holds one
    /// entry (a component, a folder or a changed item) as its handle.
    /// </summary>
    public class ChangeSummaryTreeItem : WorkerThreadObservableCollection<ChangeSummaryTreeItem>
    {
        private bool isExpanded;

        public ChangeSummaryTreeItem(ChangeSummaryTreeItem parent, object handle)
        {
            Parent = parent;
            Handle = handle;
        }

        public ChangeSummaryTreeItem Parent { get; private set; }

        public object Handle { get; private set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsExpanded"));
            }
        }
    }

    public class ChangeSummaryTreeItems : WorkerThreadObservableCollection<ChangeSummaryTreeItem>
    {
    }
}
