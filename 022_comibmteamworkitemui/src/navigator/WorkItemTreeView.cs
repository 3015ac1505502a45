namespace com.ibm.team.workitem.ui.navigator
{
    public enum RootNodeType
    {
        WorkItem = 0,
        ProjectArea = 1,
    }

    /// <summary>
    /// Numeric values are explicit; keep them stable if any are stored or compared as integers.
    /// </summary>
    public enum WorkItemTreeItemType
    {
        WORK_ITEM_QUERIES_FOLDER = 0,
        PERSONAL_QUERIES_FOLDER = 1,
        SHARED_QUERIES_FOLDER = 2,
        TEAM_QUERIES_FOLDER = 3,
        QUERY = 4,
    }
}
