namespace com.ibm.team.workitem.ui.explorer.internalimpl.queries
{
    /// <summary>
    /// Sort direction of a column specified in a query view.
    /// </summary>
    public enum QueryViewColumnSortDirection {
        /// <summary>
        /// NONE means the column is not sorted.
        /// </summary>
        ASCENDING, DESCENDING, NONE
    }
}
