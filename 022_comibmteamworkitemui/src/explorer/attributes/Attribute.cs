/*
 * Holds a work item attribute's id and type, fixed at construction, plus a settable label and
 * flags for bulk editing, list type and enumeration.
 */
using System;

namespace com.ibm.team.workitem.ui.explorer.attributes {
    public class Attribute {
        private readonly string id;
        private readonly string type;

        /// <summary>
        /// The shorter constructors chain to the four-argument one, defaulting the label to empty
        /// and bulk editing to false; the list and enumeration flags start false.
        /// </summary>
        public Attribute(string attributeId, string attributeType) : this(attributeId, attributeType, string.Empty) { }

        public Attribute(string attributeId, string attributeType, string attributeLabel) : this(attributeId, attributeType, attributeLabel, false) { }

        public Attribute(string attributeId, string attributeType, string attributeLabel, bool isBulkEditable) {
            id = attributeId;
            type = attributeType;
            Label = attributeLabel;
            IsBulkEditable = isBulkEditable;
        }

        public string Id {
            get { return id; }
        }

        public string Type {
            get { return type; }
        }

        public string Label {
            get;
            set;
        }

        /// <summary>
        /// Tells whether the attribute is bulk editable.
        /// </summary>
        public bool IsBulkEditable {
            get;
            set;
        }

        public bool IsListAttributeType {
            get;
            set;
        }

        public bool IsEnumeration {
            get;
            set;
        }

        /// <summary>Whether the attribute is a link type (its id is "link:" and the link type).</summary>
        public bool IsLink {
            // The prefix test is ordinal and case-sensitive, so an id of "LINK:x" is not a link,
            // and a null id gives false instead of throwing.
            get { return id != null && id.StartsWith("link:", StringComparison.Ordinal); }
        }
    }
}
