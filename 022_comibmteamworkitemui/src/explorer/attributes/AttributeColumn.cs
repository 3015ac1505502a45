/*
 * Describes table columns for work item attributes and builds the set of columns for a project
 * area. AttributeColumn holds an attribute, a fixed width, a header name that falls back to the
 * attribute's label, and a tooltip that falls back to the header. AttributeColumnFactory asks the
 * attribute factory for the project area's attributes once, at construction. It keeps the columns
 * it can create in a dictionary keyed by attribute id, and its lookup methods only read from that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.workitem.common;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class AttributeColumn
    {
        private readonly Attribute attribute;
        private readonly int width;
        private readonly String headerName;
        /// <summary>
        /// The only mutable member; null means the getter returns the header name instead.
        /// </summary>
        private String headerToolTip;

        /// <summary>
        /// Passes an empty header so the attribute's label becomes the header.
        /// </summary>
        public AttributeColumn(Attribute attribute, int width)
            : this(attribute, String.Empty, width)
        {
        }

        public AttributeColumn(Attribute attribute, int width, String headerToolTip)
            : this(attribute, String.Empty, width, headerToolTip)
        {
        }

        public AttributeColumn(Attribute attribute, String headerName, int width)
        {
            this.attribute = attribute;
            // A null or empty header falls back to the label, so new AttributeColumn(attr, 90)
            // shows attr.Label.
            this.headerName = String.IsNullOrEmpty(headerName) ? attribute.Label : headerName;
            this.width = width;
        }

        public AttributeColumn(Attribute attribute, String headerName, int width, String headerToolTip)
            : this(attribute, headerName, width)
        {
            // A null tooltip is stored as is, so the getter still falls back to the header name.
            HeaderToolTip = headerToolTip;
        }

        public Attribute Attribute
        {
            get { return this.attribute; }
        }

        public string AttributeId
        {
            get { return this.attribute.Id; }
        }

        public int Width
        {
            get { return this.width; }
        }

        public string HeaderName
        {
            get { return this.headerName; }
        }

        public string HeaderToolTip
        {
            get { return this.headerToolTip == null ? this.headerName : this.headerToolTip; }
            set { this.headerToolTip = value; }
        }
    }

    public class AttributeColumnFactory
    {
        /// <summary>
        /// Keyed by attribute id; filled once by Resolve and never changed afterwards.
        /// </summary>
        private readonly Dictionary<string, AttributeColumn> columns;

        public AttributeColumnFactory(ProjectAreaWorkingCopy projectArea)
        {
            this.columns = new Dictionary<string, AttributeColumn>();
            this.Resolve(projectArea);
        }

        public AttributeColumn GetColumn(String attributeIdentifier)
        {
            // Unknown ids give null rather than an exception; a null id still throws from
            // ContainsKey.
            return this.columns.ContainsKey(attributeIdentifier) ? this.columns[attributeIdentifier] : null;
        }

        public List<AttributeColumn> GetColumns()
        {
            // Returns a copy, so callers can change the list without touching the factory; the
            // order follows dictionary enumeration.
            return new List<AttributeColumn>(this.columns.Values);
        }

        public List<string> GetColumnIds()
        {
            return new List<string>(this.columns.Keys);
        }

        private void Resolve(ProjectAreaWorkingCopy projectArea)
        {
            // A null or empty list leaves the factory with no columns.
            List<Attribute> attributes = AttributeFactory.DefaultInstance.GetAttributesList(projectArea);
            if (attributes != null && attributes.Count > 0)
            {
                foreach (Attribute attribute in attributes)
                {
                    AttributeColumn column = AttributeColumnFactory.CreateColumn(attribute);
                    if (column != null)
                    {
                        // Add throws on a duplicate id, which would abort construction.
                        this.columns.Add(column.AttributeId, column);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a width by attribute id first, then by list, enumeration and plain type; null
        /// means the attribute gets no column. For example, a non-list, non-enumeration attribute
        /// of type integer gets 40, a list of comments gets 200, and a reference that is not a link
        /// gets none.
        /// </summary>
        private static AttributeColumn CreateColumn(Attribute attribute)
        {
            string attributeId = attribute.Id;
            switch (attributeId)
            {
                case "all":
                    return null;
                case "internalState":
                    return new AttributeColumn(attribute, 90);
                case "summary":
                    return new AttributeColumn(attribute, 320);
                case "internalPriority":
                    // The header stays the attribute label, while the tooltip comes from a
                    // resource string.
                    return new AttributeColumn(attribute, 40, WorkItemUIResources.QueryViewColumn_PRIORITY_LABEL);
                case "internalSeverity":
                    return new AttributeColumn(attribute, 40, WorkItemUIResources.QueryViewColumn_SEVERITY_LABEL);
                case "workItemType":
                    return new AttributeColumn(attribute, 40);
                case "score":
                    return new AttributeColumn(attribute, 50);
                case "internalTags":
                    return new AttributeColumn(attribute, 70);
                default:
                    bool listType = attribute.IsListAttributeType;
                    string attributeType = attribute.Type;
                    // List types are decided here before the enumeration check, so a list
                    // attribute other than comments or approvals never gets a column.
                    if (listType)
                    {
                        switch (attributeType)
                        {
                            case "comments":
                                // Changes the label on the Attribute object itself, so the new
                                // column's header, and anything else holding a reference to this
                                // attribute, sees the last-comment label.
                                attribute.Label = WorkItemUIResources.LastCommentLivewViewLabel;
                                return new AttributeColumn(attribute, 200);
                            case "approvals":
                                return new AttributeColumn(attribute, 200);
                            default:
                                return null;
                        }
                    }

                    bool enumType = attribute.IsEnumeration;
                    if (enumType)
                    {
                        return new AttributeColumn(attribute, 90);
                    }

                    switch (attributeType)
                    {
                        case "contributor":
                        case "category":
                        case "timestamp":
                        case "smallString":
                        case "mediumString":
                        case "string":
                        case "mediumHtml":
                        case "html":
                            return new AttributeColumn(attribute, 140);
                        case "integer":
                        case "long":
                        case "decimal":
                            return new AttributeColumn(attribute, 40);
                        case "boolean":
                            return new AttributeColumn(attribute, 50);
                        case "duration":
                            return new AttributeColumn(attribute, 90);
                        case "reference":
                            if (!attribute.IsLink)
                            {
                                return null;
                            }
                            return new AttributeColumn(attribute, 250);
                        case "interval":
                        case "tags":
                        case "deliverable":
                        case "projectArea":
                        case "teamArea":
                            return new AttributeColumn(attribute, 70);
                        default:
                            return null;
                    }
            }
        }
    }
}
