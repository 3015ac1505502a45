namespace com.ibm.team.workitem.ui.explorer
{
    /// <summary>
    /// A list of IDs to identifying some predefined queries.
    /// </summary>
    public static class PredefinedQueryIdentifiers
    {
        /// <summary>
        /// The ID of the predefined open assigned to me query.
        /// </summary>
        public const string OPEN_ASSIGNED_TO_ME = "com.ibm.team.workitem.queries.predefined.myOpen";

        /// <summary>
        /// The ID of the predefined recently created query.
        /// </summary>
        public const string RECENTLY_CREATED = "com.ibm.team.workitem.queries.predefined.recentlyCreated";
    }
}
