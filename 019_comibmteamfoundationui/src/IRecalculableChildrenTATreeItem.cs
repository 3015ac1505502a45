namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// Marks an item of the team artifacts tree whose children are computed again when its
    /// data changes, rather than kept.
    /// </summary>
    public interface IRecalculableChildrenTATreeItem
    {
    }
}
