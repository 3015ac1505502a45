using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.changeset.data
{
    /// <summary>
    /// Observable collection of ChangesetTreeItem objects
    /// </summary>
    public class TreeItems : WorkerThreadObservableCollection<ChangesetTreeItem>
    {
        /// <summary>
        /// Adds no members; this gives a collection of ChangesetTreeItem its own type.
        /// </summary>
        public TreeItems()
        {
        }
    }
}
