namespace com.ibm.team.workitem.ui.explorer.internalimpl
{
    using System;
    using System.Collections.Generic;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.explorer.internalimpl.queries;

    /// <summary>
    /// Simple container for information needed to display the query results.
    /// </summary>
    public class WorkItemViewerInput : IWorkItemQuery
    {
        /// <summary>
        /// Set once from the constructor argument and never null, so every member can dereference
        /// it without checks.
        /// </summary>
        private readonly IWorkItemSource source;
        private QueryView view;
        private Status status;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemViewerInput"/> class.
        /// </summary>
        /// <param name="sourceDefinition">The source definition.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="sourceDefinition"/> is null.</exception>
        public WorkItemViewerInput(IWorkItemSource sourceDefinition)
        {
            if (sourceDefinition == null)
            {
                throw new ArgumentNullException("sourceDefinition");
            }

            this.source = sourceDefinition;
            // A new input starts in the OK status, before any resolve attempt.
            this.status = Status.OK;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Until the source has resolved, its name may be unavailable, so a generic unknown
                // label is shown instead.
                return this.source.IsResolved ?
                    this.source.Name :
                    com.ibm.team.workitem.ui.resources.WorkItemUIResources.WorkItemExplorer_UNKNOWN;
            }
        }

        /// <summary>
        /// Gets the source definition.
        /// </summary>
        /// <value>The source definition.</value>
        public IWorkItemSource WorkItemSource
        {
            get { return this.source; }
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        public QueryView View
        {
            get
            {
                // The view is created lazily from DefaultViewIdentifier on first read. That
                // identifier should therefore be set before View is first read, or the default
                // lookup uses null.
                if (this.view == null)
                {
                    this.view = this.source.GetView(DefaultViewIdentifier);
                    this.UpdateViewDependencies();
                }

                return this.view;
            }

            set
            {
                this.view = value;
                // Both paths push the view's columns and sort order into the source's retrieval
                // strategy, so the data fetched always matches the view shown.
                this.UpdateViewDependencies();
            }
        }

        /// <summary>
        /// Gets or sets the default view identifier.
        /// </summary>
        /// <value>The default view identifier.</value>
        public string DefaultViewIdentifier
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public Status Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Gets the constraints.
        /// </summary>
        /// <value>The constraints.</value>
        public List<Constraint> Constraints
        {
            get
            {
                var constraints = new List<Constraint>();

                // With relationships, column 0 is fixed to the work item type and column 1 to the
                // summary. Otherwise no constraints are returned.
                if (this.HasRelationShips())
                {
                    constraints.Add(new Constraint(0, "workItemType"));
                    constraints.Add(new Constraint(1, "summary"));
                }

                return constraints;
            }
        }

        /// <summary>
        /// Determines whether this instance has relationSHips.
        /// </summary>
        /// <returns><c>true</c> if this instance has relationships; otherwise, <c>false</c>.</returns>
        public bool HasRelationShips()
        {
            return this.source.HasRelationShips;
        }

        /// <summary>
        /// Determines whether this instance is resolved.
        /// </summary>
        /// <returns><c>true</c> if this instance is resolved; otherwise, <c>false</c>.</returns>
        public bool IsResolved()
        {
            // Also true after a failed resolve, so callers stop waiting and can show the error
            // rather than retrying forever.
            return this.source.IsResolved || 
                !this.status.Equals(Status.OK);
        }

        /// <summary>
        /// Resolves the specified monitor.
        /// </summary>
        /// <param name="monitor">The monitor.</param>
        public void Resolve(IProgressMonitor monitor)
        {
            try
            {
                this.source.Resolve(monitor);
            }
            catch (Exception)
            {
                // The error status is recorded before rethrowing, so IsResolved reports true and
                // Status reports the failure.
                this.status = Status.ERROR;
                throw;
            }

            // Reached only on success, which clears an earlier error.
            this.status = Status.OK;
        }

        private void UpdateViewDependencies()
        {
            source.RetrievalStrategy.ColumnIdentifiers = GetColumnIdentifiers(this.view);
            source.RetrievalStrategy.SortColumns = GetSortColumns(this.view);
            source.RetrievalStrategy.SortDirections = GetSortDirections(this.view);
        }

        private static List<string> GetColumnIdentifiers(QueryView queryView)
        {
            var columns = new List<string>();
            foreach (QueryViewColumn column in queryView.Columns)
            {
                columns.Add(column.AttributeIdentifier);
            }
            return columns;
        }

        private static List<string> GetSortColumns(QueryView queryView)
        {
            var columns = new List<string>();
            foreach (var entry in queryView.SortCriteria)
            {
                columns.Add(entry.AttributeIdentifier);
            }
            return columns;
        }

        /// <summary>
        /// Directions are returned as "true"/"false" strings, in the same order as GetSortColumns,
        /// so index i of each list describes the same sort entry.
        /// </summary>
        private static List<string> GetSortDirections(QueryView queryView)
        {
            var columns = new List<string>();
            foreach (var entry in queryView.SortCriteria)
            {
                columns.Add(entry.IsAscending ? "true" : "false");
            }
            return columns;
        }
    }
}
