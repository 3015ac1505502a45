using System;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    /// <summary>
    /// Immutable pairing of an attribute with the label and icon used to show one of its values;
    /// any field may be null.
    /// </summary>
    public class AttributeValue
    {
        private readonly Attribute attribute;
        private readonly String label;
        private readonly Uri iconUrl;

        public AttributeValue(Attribute attribute, String label, Uri iconUrl)
        {
            this.attribute = attribute;
            this.label = label;
            this.iconUrl = iconUrl;
        }

        /// <summary>
        /// A list value (approvals, links) of a work item: the list, the repository and the work
        /// item it belongs to.
        /// </summary>
        public AttributeValue(Attribute attribute, com.ibm.team.workitem.rest.dto.ListDTO listInfo, String repositoryId, String workitemId)
            : this(attribute, null, null)
        {
            ListInfo = listInfo;
            RepositoryId = repositoryId;
            WorkitemId = workitemId;
        }

        /// <summary>The values of a list attribute (null for a single value).</summary>
        public com.ibm.team.workitem.rest.dto.ListDTO ListInfo { get; private set; }

        /// <summary>The URL of the work item's repository.</summary>
        public String RepositoryId { get; private set; }

        /// <summary>The item id of the work item the value belongs to.</summary>
        public String WorkitemId { get; private set; }

        public Attribute Attribute
        {
            get
            {
                return attribute;
            }
        }

        public String Label
        {
            get
            {
                return label;
            }
        }

        public Uri IconUrl
        {
            get
            {
                return iconUrl;
            }
        }
    }
}
