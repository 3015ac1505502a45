using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.workitem.common.wrapper
{
    /// <summary>
    /// A saved work item query as the views hand it around (menus, favorites): the repository,
    /// the query's item id, its name and the item id (UUID) of the project area it belongs to.
    /// </summary>
    public class WorkItemQueryWrapper : Wrapper
    {
        private readonly string repositoryURL;

        public WorkItemQueryWrapper(string repositoryURL, string itemId, string name, string projectAreaUUID)
        {
            this.repositoryURL = repositoryURL;
            ItemId = itemId;
            Name = name;
            ProjectAreaUUID = projectAreaUUID;
        }

        public override string RepositoryURL
        {
            get { return repositoryURL; }
        }

        /// <summary>The query's item id.</summary>
        public string ItemId { get; private set; }

        public string Name { get; private set; }

        /// <summary>The item id (UUID) of the query's project area.</summary>
        public string ProjectAreaUUID { get; private set; }

        /// <summary>Whether the user may edit the query (false unless set).</summary>
        public bool IsEditable { get; set; }

        /// <summary>The favorites store a query with the type "workitemquery".</summary>
        public override WrapperData GetWrapperData()
        {
            WrapperData data = base.GetWrapperData();
            data.ItemId = ItemId;
            data.Name = Name;
            data.OwiningPA = ProjectAreaUUID;
            data.TypeId = "workitemquery";
            return data;
        }
    }
}
