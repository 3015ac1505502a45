namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    /// <summary>
    /// The nodes of the work item history tree: a day folder or a work item. WORK_ITEM and FOLDER
    /// are other names of the same two kinds.
    /// </summary>
    public enum WIHistoryTreeItemType
    {
        WORK_ITEM_HISTORY_OBJECT_FOLDER = 0,
        WORK_ITEM_HISTORY_OBJECT_ITEM = 1,
        FOLDER = WORK_ITEM_HISTORY_OBJECT_FOLDER,
        WORK_ITEM = WORK_ITEM_HISTORY_OBJECT_ITEM,
    }

    /// <summary>
    /// The keys of WIHistoryManager.GetMapOnDays: the number of days since a work item was last
    /// opened, 5 and more all under TwoWeeksAgo.
    /// </summary>
    public enum Day
    {
        Today = 0,
        Yesterday = 1,
        DayBeforeYesterday = 2,
        DaysEarlier = 3,
        WeekAgo = 4,
        TwoWeeksAgo = 5,
    }
}
