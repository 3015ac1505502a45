namespace com.ibm.team.workitem.ui.teamdashboard
{
    /// <summary>
    /// Grouping options for Section Preferences
    /// </summary>
    public enum ViewGroupingEnum
    { 
        /// <summary>
        /// NOGROUPING leaves the section items ungrouped.
        /// </summary>
        NOGROUPING, APPROVAL, ITERATION
    }
}
