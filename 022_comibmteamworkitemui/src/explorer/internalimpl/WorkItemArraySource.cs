/*
 * Presents a named list of work item ids as an explorer source in a project area. Resolve turns
 * the id list into a matching expression once. RetrievalStrategy then wraps that expression, is
 * built on its first read and cached, and refuses to run before Resolve. The source is never
 * editable or scored, and Definition hands back the list given to the constructor.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.client.util;
using com.ibm.team.process.common;
using System.Collections.Generic;
using System;

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{

    public class WorkItemArraySource : AbstractWorkItemSource
    {

        private readonly string name;

        private readonly List<string> workItemIds;

        private readonly ProjectAreaWorkingCopy projectArea;

        private bool isResolved;

        private WorkItemRetrievalStrategy retrievalStrategy;

        private Expression expression;

        public WorkItemArraySource(string name, List<string> workItemIds, ProjectAreaWorkingCopy projectArea)
        {
            if (name == null)
            {
                throw new System.ArgumentNullException("name");
            }
            this.name = name;
            // Neither the id list nor the project area is checked for null; both go unchanged to
            // QueryUtils when Resolve builds the expression.
            this.workItemIds = workItemIds;
            this.projectArea = projectArea;
            isResolved = false;
        }

        public override string Name
        {
            get {
                return name;
            }
        }

        public override ITeamRepository TeamRepository {
            get {
                if (projectArea == null)
                {
                    return null;
                }
                // The repository is the parent of the project area, or null when there is no
                // project area.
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
                return workItemIds;
            }
         }

        public override WorkItemRetrievalStrategy RetrievalStrategy
        {
            get {
                if (!IsResolved) {
                    throw new System.InvalidOperationException();
                }
                if (retrievalStrategy == null) {
                    // Only the expression is set; columns, sort and parameter values stay unset.
                    retrievalStrategy = new WorkItemRetrievalStrategy(expression);
                }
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
                // no full text source -> not scored
                return false;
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
            if (IsResolved)
            {
                return;
            }
            // The expression is built only here, so the id list is read at the first Resolve;
            // later changes to that list are not picked up, because later calls return early.
            expression = QueryUtils.CreateMatchingWorkItemsExpression(workItemIds,projectArea);
            isResolved = true;
        }


        public override QueryView GetView(String defaultId)
        {
            // Reads the expression field directly, so unlike RetrievalStrategy this does not throw
            // before Resolve; it passes a null expression instead.
            return ComputeView(expression, defaultId, name);

        }
    }
}
