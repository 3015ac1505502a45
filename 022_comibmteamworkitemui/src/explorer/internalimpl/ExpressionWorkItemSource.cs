/*
 * Wraps a fixed query expression as a work item source for the explorer, for a given repository
 * and an optional display name. The constructor rejects a null repository or expression and builds
 * the retrieval strategy at once, so RetrievalStrategy and GetView work before Resolve is called.
 * Resolve only looks up the project area from the expression, and ProjectArea is null until it
 * runs. The source is never editable, and it counts as scored when the expression is a full-text
 * expression.
 */
using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.client.util;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{

    public class ExpressionWorkItemSource : AbstractWorkItemSource    
    {

        private readonly com.ibm.team.workitem.common.expression.Expression expression;

        private readonly com.ibm.team.repository.common.ITeamRepository repository;

        private ProjectAreaWorkingCopy projectArea;

        private readonly String name;

        private bool isResolved;

        private readonly WorkItemRetrievalStrategy retrievalStrategy;

        public ExpressionWorkItemSource(ITeamRepository repository, Expression expression, String name)
        {
            if (repository == null)
            {
                throw new System.ArgumentNullException("repository");
            }
            if (expression == null)
            {
                throw new System.ArgumentNullException("expression");
            }
            this.repository = repository;
            this.expression = expression;
            this.name = name;
            // Built eagerly from the expression alone, with no columns, sort or parameter values
            // set; the same instance is returned on every read.
            this.retrievalStrategy = new WorkItemRetrievalStrategy(expression);
            this.isResolved = false;
        }

        public override String Name
        {
            get {
                return name;
            }
        }

        public override ITeamRepository TeamRepository {
            get {
                return repository;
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
                return expression;
            }
         }

        public override WorkItemRetrievalStrategy RetrievalStrategy
        {
            get {
                return retrievalStrategy;
            }
         }

        public override bool IsEditable
        {
            get {
                return false;
            }
         }

        public override bool IsScored
        {
            get {
                return QueryUtils.IsFullTextExpression(this.expression);
            }
        }

        public override bool IsResolved
        {
            get {
                return isResolved;
            }
        }

        /// <summary>
        /// There is no already-resolved guard, so every call repeats the project area lookup and
        /// replaces the stored value.
        /// </summary>
        public override void Resolve(IProgressMonitor monitor)
        {
            bool isDisconnected;
            projectArea = QueryUtils.GetProjectArea(
                expression,
                repository,
                out isDisconnected,
                monitor);

            isResolved = true;
        }


        public override QueryView GetView(String defaultId)
        {
            // Passes the display name as the third argument, where the query-backed source passes
            // the query item id.
            return ComputeView(expression, defaultId, name);
        }
    }
}
