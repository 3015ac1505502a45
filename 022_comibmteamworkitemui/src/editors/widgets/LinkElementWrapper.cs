using System;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// A link of a work item to something that is not a work item (a change set, a build, a
    /// resource of another application), as the menu contributions see it: the repository, the
    /// link type, the id of the linked item where it has one, and the link's address.
    /// </summary>
    public class LinkElementWrapper : Wrapper
    {
        private readonly string repositoryURL;

        public LinkElementWrapper(string repositoryURL, string linkTypeId, string itemId, Uri linkUri)
        {
            this.repositoryURL = repositoryURL;
            LinkTypeId = linkTypeId;
            ItemId = itemId;
            LinkUri = linkUri;
        }

        public override string RepositoryURL
        {
            get { return repositoryURL; }
        }

        public string LinkTypeId { get; private set; }

        /// <summary>The linked item's id (null for a plain URL link).</summary>
        public string ItemId { get; private set; }

        public Uri LinkUri { get; private set; }

        public override WrapperData GetWrapperData()
        {
            WrapperData data = base.GetWrapperData();
            data.ItemId = ItemId;
            data.TypeId = LinkTypeId;
            data.Name = LinkUri != null ? LinkUri.ToString() : null;
            return data;
        }
    }
}
