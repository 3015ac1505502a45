namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// The top items of a tree, as a view's items source.
    /// </summary>
    public class TreeItems : WorkerThreadObservableCollection<TreeItem>
    {
    }
}
