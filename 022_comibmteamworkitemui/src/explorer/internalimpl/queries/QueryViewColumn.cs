namespace  com.ibm.team.workitem.ui.explorer.internalimpl.queries
{
	/// <summary>   A query view column. </summary>
    public class QueryViewColumn
    {
        /// <summary>   Identifier for the attribute. </summary>
        private readonly string attributeIdentifier;

        /// <summary>   Initializes a new instance of the QueryViewColumn class. </summary>
        /// <param name="attributeIdentifier">  Identifier for the attribute. </param>
        /// <param name="sorting">              The sorting. </param>
        /// <param name="sortOrder">            The sort order. </param>
        /// <param name="width">                The width. </param>
        /// <param name="visible">              True to visible. </param>
        public QueryViewColumn(string attributeIdentifier, QueryViewColumnSortDirection sorting,
             int sortOrder, int width, bool visible)
        {
            // The identifier is fixed after construction. It is the key that QueryView uses to
            // find and order columns.
            this.attributeIdentifier = attributeIdentifier;
            // Only a direction other than NONE makes this column part of the sort criteria.
            Sorting = sorting;
            // The sort order matters only while Sorting is not NONE. Lower values sort first, and
            // 1 is the highest priority that SetSorting assigns.
            SortOrder = sortOrder;
            Width = width;
            // Visibility and width are layout state only and have no effect on sorting.
            Visible = visible;
        }

        /// <summary>   Gets the attribute identifier. </summary>
        /// <value> The attribute identifier. </value>
        public string AttributeIdentifier
        {
            get
            {
                return attributeIdentifier;
            }
        }

        /// <summary>   Gets or sets the sorting. </summary>
        /// <value> The sorting. </value>
        public QueryViewColumnSortDirection Sorting { get; set; }

        /// <summary>   Gets or sets the sort order. </summary>
        /// <value> The sort order. </value>
        public int SortOrder { get; set; }

        /// <summary>   Gets or sets a value indicating whether this instance is visible. </summary>
        /// <value> True if visible, false if not. </value>
        public bool Visible { get; set; }

        /// <summary>   Gets or sets the width. </summary>
        /// <value> The width. </value>
        public int Width { get; set; }

    }
}
