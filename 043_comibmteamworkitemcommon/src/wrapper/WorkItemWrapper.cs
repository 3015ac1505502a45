using System;

using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.workitem.common.wrapper
{
    /// <summary>
    /// A work item as the views hand it around: the repository it lives in, its item id (UUID)
    /// and its numeric id.
    /// </summary>
    public class WorkItemWrapper : Wrapper
    {
        private readonly string repositoryURL;
        private readonly string workItemItemID;
        private readonly int workItemId;

        public WorkItemWrapper(string repositoryURL, string itemId, int id)
        {
            this.repositoryURL = repositoryURL;
            this.workItemItemID = itemId;
            this.workItemId = id;
        }

        public override string RepositoryURL
        {
            get { return repositoryURL; }
        }

        /// <summary>
        /// The work item's item id (UUID).
        /// </summary>
        public string WorkItemItemID
        {
            get { return workItemItemID; }
        }

        /// <summary>
        /// The work item's numeric id.
        /// </summary>
        public int WorkItemID
        {
            get { return workItemId; }
        }

        public override WrapperData GetWrapperData()
        {
            WrapperData data = base.GetWrapperData();
            data.ItemId = workItemItemID;
            data.Name = workItemId.ToString();
            return data;
        }
    }
}
