using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.changeset.data
{
    /// <summary>
    /// Observable collection of TreeItem objects
    /// </summary>
    public class TreeItems : WorkerThreadObservableCollection<TreeItem>
    {
        /// <summary>
        /// Adds no members; this gives a collection of TreeItem its own type.
        /// </summary>
        public TreeItems()
        {
        }
    }
}
