/*
 * Wraps a stored query as a work item source, optionally with values chosen for its parameters.
 * Resolve must run first: it fetches the editable form of the query through the repository of the
 * project area, and RetrievalStrategy, GetView and IsScored all read that fetched form. On its
 * first read, RetrievalStrategy is built from the query's statement and cached. Parameter values
 * are attached to it only when a dictionary was given to the constructor.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.client.util;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using System;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.foundation.json;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{

    public class QueryWorkItemSource : AbstractWorkItemSource
    {

        private readonly QueryDTO query;

        private readonly ProjectAreaWorkingCopy projectArea;

        private EditableQueryDTO editableQuery;

        private bool isResolved;

        private WorkItemRetrievalStrategy retrievalStrategy;

        private System.Collections.Generic.Dictionary<string, AttributeExpression> parameterExpressions;

        public QueryWorkItemSource(QueryDTO query, ProjectAreaWorkingCopy projectArea)
        {
            if (query == null)
            {
                throw new System.ArgumentNullException("query");
            }
            this.query = query;
            this.projectArea = projectArea;
            isResolved = false;
            parameterExpressions = null;
        }

        public QueryWorkItemSource(QueryDTO query, ProjectAreaWorkingCopy projectArea, System.Collections.Generic.Dictionary<string, AttributeExpression> selectedValues)
        {
            if (query == null)
            {
                throw new System.ArgumentNullException("query");
            }
            this.query = query;
            this.projectArea = projectArea;
            isResolved = false;
            // Stores the caller's dictionary reference; it is read only once, when the retrieval
            // strategy is first built and the dictionary is turned into the JSON parameter values.
            parameterExpressions = selectedValues;
        }

        public override String Name
        {
            get {
                return query.Name;
            }
        }

        public override ITeamRepository TeamRepository {
            get {
                // No project area means no repository, and Resolve passes this value to the query
                // editor client.
                if (projectArea == null) {
                    return null;
                }
                return projectArea.Parent;
            }
        }

        public override ProjectAreaWorkingCopy ProjectArea {
            get {
                return projectArea;
            }
        }

        public override object Definition
        {
            get {
                return query;
            }
         }

        public override WorkItemRetrievalStrategy RetrievalStrategy
        {
            get {
                // The statement comes from editableQuery, which only Resolve sets, so reading this
                // property before then throws.
                if (!IsResolved) {
                    throw new System.InvalidOperationException();
                }
                if (retrievalStrategy == null) {
                    retrievalStrategy = new WorkItemRetrievalStrategy(QueryUtils.CreateStatement(editableQuery));
                    if( parameterExpressions != null)
                        retrievalStrategy.ParameterValueExpression = QueryUtils.CreatejsonParameterValues(parameterExpressions);
                }
                return retrievalStrategy;
            }
         }

        public override bool IsEditable
        {
            get {
                // Only an explicit true counts as editable.
                return query.IsEditable == true;
            }
         }

        public override bool IsScored
        {
            get
            {
                // Reads editableQuery, so Resolve must have run; a query with no expression is
                // never scored.
                return (editableQuery.Expression != null && QueryUtils.IsFullTextExpression(QueryUtils.CreateTermExpression(editableQuery.Expression)));
            }
        }

        public override bool IsResolved
        {
            get {
                return isResolved;
            }
        }

        public override void Resolve(IProgressMonitor monitor)
        {
            // Already resolved: the fetched query is kept and no server call is made.
            if (IsResolved)
            {
                return;
            }
            // Reports one unit of work; the finally block ends the monitor even when the fetch
            // throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor,com.ibm.team.workitem.ui.resources.WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY, 1);
            try {
                IQueryEditorClient client = QueryEditorClient.DefaultInstance;
                editableQuery = client.GetEditableQuery(query.ItemId, TeamRepository, monitor);
                // Set only after the fetch returns, so a failed fetch leaves the source unresolved
                // and a later Resolve tries again.
                isResolved = true;
            } finally {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        public override QueryView GetView(String defaultId)
        {
            // Goes through the RetrievalStrategy property, so this also throws before Resolve; the
            // query item id is the third argument.
            return ComputeView(RetrievalStrategy.Expression, defaultId, query.ItemId);
        }
    }
}
