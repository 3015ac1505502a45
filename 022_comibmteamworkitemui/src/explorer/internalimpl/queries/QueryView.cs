using System;
using System.Collections.Generic;
using System.Linq;

using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.ui.utils.comparer;

namespace  com.ibm.team.workitem.ui.explorer.internalimpl.queries
{
    /// <summary>   A query view. </summary>
    public class QueryView
    {
        /// <summary>   Repository used to load the shared query. </summary>
        private readonly ITeamRepository repository;

        /// <summary>   
        /// Identifier of the query view or the shared query if this view is based on a shared
        /// query. 
        /// </summary>
        private readonly string id;

        /// <summary>   List of columns in sorted order. </summary>
        private List<QueryViewColumn> columns;

        /// <summary>   The original list of columns. </summary>
        private List<QueryViewColumn> originalColumns;

        /// <summary>   List of sort criteria used for this query view. </summary>
        private List<SortCriteria> sortCriteria;

        /// <summary>   Initializes a new instance of the QueryView class. </summary>
        /// <param name="repository">   Repository used to load the shared query. </param>
        /// <param name="id">   
        /// Identifier of the query view or shared query if this view is based on a shared query. 
        /// </param>
        /// <param name="name"> The name. </param>
        /// <param name="columns">  Columns of the query view. </param>
        public QueryView(ITeamRepository repository, string id, string name, List<QueryViewColumn> columns)
        {
            this.repository = repository;
            this.id = id;
            Name = name;
            originalColumns = columns;
            // A null order copies originalColumns into a new list in their given sequence. The
            // column objects themselves are shared with originalColumns.
            UpdateOrderedColumns(null);
        }

        /// <summary>   Initializes a new instance of the QueryView class. </summary>
        /// <param name="repository">   Repository used to load the shared query. </param>
        /// <param name="id">   
        /// Identifier of the query view or shared query if this view is based on a shared query. 
        /// </param>
        /// <param name="name"> The name. </param>
        /// <param name="columns">  Columns of the query view. </param>
        /// <param name="sortCriteria"> List of sort criteria. </param>
        public QueryView(ITeamRepository repository, string id, string name, List<QueryViewColumn> columns, List<SortCriteria> sortCriteria)
            : this(repository, id, name, columns)
        {
            // This runs after the column setup in the chained constructor. Explicit criteria take
            // precedence over any sorting defined on the columns.
            this.sortCriteria = sortCriteria;
        }

        /// <summary>   Gets the repository. </summary>
        /// <value> The repository. </value>
        public ITeamRepository Repository
        {
            get
            {
                return repository;
            }
        }

        /// <summary>   Gets the identifier. </summary>
        /// <value> The identifier. </value>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>   Gets or sets the name. </summary>
        /// <value> The name. </value>
        public string Name { get; set; }

        /// <summary>   Gets or sets the columns. </summary>
        /// <value> The columns. </value>
        public List<QueryViewColumn> Columns
        {
            get
            {
                return columns;
            }
            set
            {
                originalColumns = value;
                UpdateOrderedColumns(null);
            }
        }

        /// <summary>   Gets the sort criteria. </summary>
        /// <value> The sort criteria. </value>
        public List<SortCriteria> SortCriteria
        {
            get
            {
                // Explicit criteria, or criteria derived earlier from the columns, are returned
                // unchanged. Later changes to column sorting do not show up here until this
                // property is set to null again.
                if (sortCriteria != null)
                {
                    return sortCriteria;
                }
                // default set from columns
                List<QueryViewColumn> cols = Columns;
                // This collects the sorted columns, and the comparer then orders them by priority.
                // If no column is sorted, a single "id" criterion is returned. That default is not
                // stored, so it is rebuilt on every read.
                List<QueryViewColumn> crit = new List<QueryViewColumn>();
                foreach (QueryViewColumn col in cols)
                {
                    // The enum value is boxed and compared by value, so only columns whose
                    // direction is not NONE become sort keys.
                    if (!(Object.Equals(col.Sorting, QueryViewColumnSortDirection.NONE)))
                    {
                        crit.Add(col);
                    }
                }
                List<QueryViewColumn> columns = crit;
                // sort them according to their sorting order
                columns.Sort(new QueryViewColumnComparer());
                // build List<SortCriteria>
                if (columns.Count == 0)
                {
                    // there is at least one sort criteria
                    return new List<SortCriteria> { new SortCriteria("id", false) };
                }
                else
                {
                    // The derived list is stored in the field, so later reads return this same
                    // instance.
                    sortCriteria = new List<SortCriteria>();
                    foreach (QueryViewColumn col in columns)
                    {
                        // The second argument is true only for ASCENDING. Every other direction
                        // that is not NONE passes false.
                        sortCriteria.Add(new SortCriteria(col.AttributeIdentifier,
                                col.Sorting.Equals(QueryViewColumnSortDirection.ASCENDING)));

                    }
                }
                return sortCriteria;
            }
            set
            {
                sortCriteria = value;
            }
        }

        /// <summary>
        /// Sets the sorting for the column with the given attribute identifier. The sort order of
        /// all other columns with sorting != NONE is updated accordingly that the column with the
        /// given attribute identifier has always the highest priority (sort order)
        /// </summary>
        /// <param name="attributeIdentifier">  Identifier for the attribute. </param>
        /// <param name="sorting">              The sorting to set. When NONE is given the appropriate
        ///                                     column is removed from the sort order. </param>
        public void SetSorting(String attributeIdentifier, QueryViewColumnSortDirection sorting)
        {
            // An unknown identifier leaves everything unchanged.
            QueryViewColumn col = GetColumn(attributeIdentifier);
            if (col != null)
            {
                // get min sort order
                int minSortOrder = GetMinSortOrder();
                // set sort order to min value - 1 or 1 if no column has sorting != NONE
                if (minSortOrder == int.MaxValue) // no column found
                {
                    // int.MaxValue is the marker from GetMinSortOrder meaning that no column is
                    // currently sorted.
                    col.SortOrder = 1;
                }
                else if (minSortOrder > 1)
                {
                    col.SortOrder = minSortOrder - 1;
                }
                else
                {
                    // shift sort order of all columns with sorting by 1
                    for (int i = 0; i < columns.Count; i++)
                    {
                        // If the target column is already sorted, it is shifted too, and then it
                        // is overwritten with 1 below.
                        if (!(columns[i].Sorting).Equals(QueryViewColumnSortDirection.NONE))
                        {
                            columns[i].SortOrder = columns[i].SortOrder + 1;
                        }
                    }
                    col.SortOrder = 1;
                }
                // set sorting
                col.Sorting = sorting;

            }
        }

        /// <summary>   Gets the column. </summary>
        /// <param name="attributeIdentifier">  Identifier for the attribute. </param>
        /// <returns>   The column. </returns>
        public QueryViewColumn GetColumn(String attributeIdentifier)
        {
            int index = GetColumnIndex(attributeIdentifier);
            if (index > -1)
                return GetColumn(index);

            return null;
        }

        /// <summary>   Gets the column. </summary>
        /// <param name="index">    Zero-based index of the column. </param>
        /// <returns>   The column. </returns>
        public QueryViewColumn GetColumn(int index)
        {
            // An out-of-range index returns null instead of throwing.
            if (index >= 0 && index < columns.Count)
            {
                return columns[index];
            }
            return null;
        }

        /// <summary>   Gets the index of the column. </summary>
        /// <param name="attributeIdentifier">  Identifier for the attribute. </param>
        /// <returns>   The column index. </returns>
        public int GetColumnIndex(String attributeIdentifier)
        {

            foreach (QueryViewColumn col in columns)
            {
                // The match is exact and case-sensitive. With duplicate identifiers, the first one
                // wins.
                if (col.AttributeIdentifier.Equals(attributeIdentifier))
                {
                    // IndexOf finds the position of this same column instance, which is the first
                    // match.
                    return columns.IndexOf(col);
                }
            }
            return -1;
        }

        /// <summary>   Updates the ordered columns described by columnOrder. </summary>
        /// <param name="columnOrder">  The column order. </param>
        private void UpdateOrderedColumns(List<string> columnOrder)
        {
            // The existing list is reused only while its length matches originalColumns. Otherwise
            // a new list is started.
            if (columns == null || columns.Count != originalColumns.Count)
            {
                columns = new List<QueryViewColumn>();
            }

            // check if no order given
            if (columnOrder == null || columnOrder.Count < 1)
            {
                columns.Clear();
                columns.AddRange(originalColumns);
                return;
            }
            // put columns in order given by columnOrder
            int index = 0;
            for (int i = 0; i < columnOrder.Count; i++)
            {
                QueryViewColumn col = GetOriginalColumn(columnOrder[i]);
                // Identifiers that have no matching original column are skipped. Writes never go
                // past the current list length, and positions that are not written keep their
                // previous column.
                if (col != null && index < columns.Count)
                {
                    columns[index] = col;
                    index++;
                }
            }
        }

        /// <summary>   Gets the original column. </summary>
        /// <param name="columnId"> Identifier for the column. </param>
        /// <returns>   The original column. </returns>
        private QueryViewColumn GetOriginalColumn(string columnId)
        {
            foreach (QueryViewColumn col in originalColumns)
            {
                // Calling Equals on columnId means a null entry in columnOrder would throw here.
                if (columnId.Equals(col.AttributeIdentifier))
                {
                    return col;
                }
            }
            return null;
        }

        /// <summary>   Gets the minimum sort order. </summary>
        /// <returns>   The minimum sort order. </returns>
        private int GetMinSortOrder()
        {
            // This returns int.MaxValue when no column has a direction other than NONE.
            int minSortOrder = int.MaxValue;
            for (int i = 0; i < columns.Count; i++)
            {
                if (!columns[i].Sorting.Equals(QueryViewColumnSortDirection.NONE)
                        && columns[i].SortOrder < minSortOrder)
                {
                    minSortOrder = columns[i].SortOrder;
                }
            }
            return minSortOrder;
        }

        /// <summary>
        /// Determines if two objects represent the same query view. Two query views are the same
        /// if they have identical ids.
        /// </summary>
        /// <param name="obj">  The object to be compared. </param>
        /// <returns>   True if the objects are equal, false if not. </returns>
        public override bool Equals(object obj)
        {

            // Two views are equal only when their ids match. Name, columns and sort criteria are
            // not compared.
            return (obj is QueryView) && (((QueryView)obj).Id.Equals(this.Id));

        }

        /// <summary>   Hashs the object. </summary>
        /// <returns>   The hash-code value. </returns>
        public override int GetHashCode()
        {
            return id != null ? id.GetHashCode() : 0;
        }

    }
}
