namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// Marks an item of the work item history in the team artifacts tree, which the tree shows
    /// with the work item history template.
    /// </summary>
    public interface IWorkItemHistoryTreeItem
    {
    }
}
