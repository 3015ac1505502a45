namespace com.ibm.team.workitem.ui.explorer
{
    /// <summary>
    ///  A global registry for page IDs.
    /// </summary>
    public static class WorkItemPageRegistry
    {
        /// <summary>
        /// ID of the initial page (aka the page that allows selecting a work item source)
        /// </summary>
        public const string INITIAL_PAGE = "com.ibm.team.workitem.ui.explorer.page.initial";

        /// <summary>
        /// ID of the work item view page.
        /// </summary>
        public const string WORKITEM_VIEW_PAGE = "com.ibm.team.workitem.ui.explorer.page.workItemView";
    }
}
