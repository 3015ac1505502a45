/*
 * Presents a stored work item query, known only by its descriptor handle, as a work item source
 * for the explorer. Resolve must run first. It fetches the read-only query record and its editable
 * form by the handle's item id, then sets the resolved flag. Until then most members throw
 * InvalidOperationException; only TeamRepository, Definition and IsResolved answer before
 * resolution. Query-building members work from the editable form, while Name and IsEditable read
 * the fetched query record.
 */
using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.process.common;
using com.ibm.team.process.client.internalimpl;

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{
    public class QueryDescriptorWorkItemSource : AbstractWorkItemSource
    {
        /// <summary>
        /// Supplies both the item id used by the two fetches in Resolve and the project area; it is
        /// set once in the constructor.
        /// </summary>
        private readonly QueryDescriptorHandle queryHandle;
        private QueryDTO query;
        private EditableQueryDTO editableQuery;
        private bool isResolved;
        /// <summary>
        /// Built lazily from editableQuery on the first RetrievalStrategy read and reused
        /// afterwards; nothing here clears it.
        /// </summary>
        private WorkItemRetrievalStrategy retrievalStrategy;

        public QueryDescriptorWorkItemSource(QueryDescriptorHandle handle)
        :base()
        {
            queryHandle = handle;
        }

        #region WorkItemSource implementation

        public override string Name
        {
            get
            {
                if (!IsResolved)
                {
                    throw new InvalidOperationException();
                }
                return query.Name;
            }
        }

        public override ITeamRepository TeamRepository
        {
            get
            {
                // Reads the project area's Parent as the repository, so it works before Resolve;
                // with no project area on the handle it returns null, and Resolve then passes that
                // null to both fetches.
                return queryHandle.ProjectArea == null ? null
                        : queryHandle.ProjectArea.Parent;
            }
        }

        public override ProjectAreaWorkingCopy ProjectArea
        {
            get
            {
                if (!IsResolved)
                {
                    throw new InvalidOperationException();
                }
                return queryHandle.ProjectArea;
            }
        }

        public override object Definition
        {
            get
            {
                return queryHandle;
            }
        }

        public override WorkItemRetrievalStrategy RetrievalStrategy
        {
            get
            {
                if (!IsResolved)
                {
                    throw new InvalidOperationException();
                }
                if (retrievalStrategy == null)
                {
                    // Built once from the editable form of the query, not the read-only record;
                    // later reads return the same instance.
                    retrievalStrategy = new WorkItemRetrievalStrategy(QueryUtils.CreateStatement(editableQuery));
                }
                return retrievalStrategy;
            }
        }

        public override bool IsEditable
        {
            get
            {
                if (!IsResolved)
                {
                    throw new InvalidOperationException();
                }
                bool? result = query.IsEditable;
                // IsEditable on the fetched query is nullable and an unset value counts as not
                // editable: null gives false, false gives false, and only true gives true.
                return result.GetValueOrDefault() && result != null;
            }
        }

        public override bool IsScored
        {
            get
            {
                if (!IsResolved)
                {
                    throw new InvalidOperationException();
                }
                // Turns the editable query's stored expression into a term expression so the
                // full-text check can inspect it; a full-text query is reported as scored.
                Expression exp = QueryUtils.CreateTermExpression(editableQuery.Expression);
                return QueryUtils.IsFullTextExpression(exp);
            }
        }

        public override bool IsResolved
        {
            get
            {
                return isResolved;
            }
        }

        public override void Resolve(IProgressMonitor monitor)
        {
            if (IsResolved)
            {
                return;
            }
            // Plans two units of work, one per fetch; the monitor returned by BeginWork replaces
            // the caller's for the rest of the method.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY, 2);
            try
            {
                IQueryClient queryClient = QueryClient.DefaultInstance;
                query = queryClient.GetQuery(queryHandle.ItemId, TeamRepository, monitor);
                // Marks the first unit done, then checks for cancellation so that a cancel stops
                // the method before the second fetch starts.
                monitor.Worked(1);
                ProgressMonitorUtil.CheckCancel(monitor);
                IQueryEditorClient queryEditorClient = QueryEditorClient.DefaultInstance;
                editableQuery = queryEditorClient.GetEditableQuery(queryHandle.ItemId, TeamRepository, monitor);
                // Set only after both fetches return; if either throws or the monitor is
                // cancelled, the flag stays false and a later Resolve fetches both again,
                // overwriting any query already stored.
                isResolved = true;
            }
            finally
            {
                // Runs on success and on failure, so the monitor is finished either way.
                ProgressMonitorUtil.Done(monitor);
            }
        }

        public override QueryView GetView(string defaultId)
        {
            if (!IsResolved)
            {
                throw new InvalidOperationException();
            }
            // The view is computed from the cached strategy's expression, the caller's default id
            // and the fetched query's item id.
            return ComputeView(RetrievalStrategy.Expression, defaultId, query.ItemId);
        }

        #endregion
    }
}
