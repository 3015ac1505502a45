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
