namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// Describes a work item linked to a changeset.
    /// </summary>
    public class WorkItemDataInChangeset
    {
        public int Id
        {
            get;
            set;
        }

        public string Summary
        {
            get;
            set;
        }

        public string WorkItemItemId
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }
    }
}
