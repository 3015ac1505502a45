namespace com.ibm.team.workitem.ui.navigator
{
    /// <summary>
    /// The root a tree data provider builds. The upper-case names are other names of the same
    /// roots, used by the team artifacts menu and the query pickers.
    /// </summary>
    public enum RootNodeType
    {
        WorkItem = 0,
        ProjectArea = 1,
        WORKITEM_QUERIES = WorkItem,
        ALL_QUERIES = WorkItem,
    }

    /// <summary>
    /// Numeric values are explicit; keep them stable if any are stored or compared as integers.
    /// The tree data providers create the first five kinds. Several parts of the views name the
    /// same kind differently (QUERY_ITEM, query, WORK_ITEM_QUERY, TRANSIENT_QUERY for QUERY;
    /// WORKITEM_FOLDER for the work items folder; MYQUERIES_FOLDER, MY_QUERIES, PRIVATE_QUERIES for
    /// the personal queries folder; TEAMAREA_FOLDER, TEAM_QUERIES for a team's folder;
    /// PUBLIC_QUERIES for the shared folder): those names are the same values. The three shared
    /// sub-folders have their own values.
    /// </summary>
    public enum WorkItemTreeItemType
    {
        WORK_ITEM_QUERIES_FOLDER = 0,
        PERSONAL_QUERIES_FOLDER = 1,
        SHARED_QUERIES_FOLDER = 2,
        TEAM_QUERIES_FOLDER = 3,
        QUERY = 4,
        PREDEFINED_QUERIES_FOLDER = 5,
        INDIVIUALLYSHARED_FOLDER = 6,
        TEAMAREA_SHAREDQUERIES_FOLDER = 7,

        QUERY_ITEM = QUERY,
        query = QUERY,
        WORK_ITEM_QUERY = QUERY,
        TASK_QUERY = QUERY,
        TRANSIENT_QUERY = QUERY,
        WORKITEM_FOLDER = WORK_ITEM_QUERIES_FOLDER,
        MYQUERIES_FOLDER = PERSONAL_QUERIES_FOLDER,
        MY_QUERIES = PERSONAL_QUERIES_FOLDER,
        PRIVATE_QUERIES = PERSONAL_QUERIES_FOLDER,
        PRIVATE_QUERIES_CONTAINER = PERSONAL_QUERIES_FOLDER,
        TEAMAREA_FOLDER = TEAM_QUERIES_FOLDER,
        TEAM_QUERIES = TEAM_QUERIES_FOLDER,
        TEAM_QUERIES_CONTAINER = TEAM_QUERIES_FOLDER,
        PUBLIC_QUERIES = SHARED_QUERIES_FOLDER,
        PUBLIC_QUERIES_CONTAINER = SHARED_QUERIES_FOLDER,
    }
}
