/*
 * Shows a query, query descriptor, expression, list of work item ids or prefetched result set in
 * the work item explorer hosted by the package's tool window. Each public method first brings the
 * tool window up through one shared helper, then passes its arguments unchanged to the explorer's
 * matching method when an explorer was found.
 */
using System.Windows;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer;
using System.Collections.Generic;
using Expression = com.ibm.team.workitem.common.expression.Expression;

namespace com.ibm.team.workitem.ui
{
    /// <summary>
    /// Keeps no state besides the package reference, so every call looks up the tool window and
    /// explorer again.
    /// </summary>
    public class WorkItemUIProvider : IWorkItemUIProvider, SWorkItemUIProvider
    {
        /// <summary>
        /// Package that owns the work item tool window; it is set once by the constructor and never
        /// replaced.
        /// </summary>
        private readonly WorkItemUI workItemUIPackage;

        public WorkItemUIProvider(WorkItemUI workItemUIPackage)
        {
            this.workItemUIPackage = workItemUIPackage;
        }

        public void ShowQuery(QueryDTO query, ProjectAreaWorkingCopy projectArea)
        {
            WorkItemExplorer explorer = FindAndShowExplorer();
            if (explorer != null)
            {
                explorer.ShowQuery(query, projectArea);
            }
        }

        public void ShowQuery(QueryDescriptorHandle queryDescriptorHandle)
        {
            WorkItemExplorer explorer = FindAndShowExplorer();
            if (explorer != null)
            {
                explorer.ShowQuery(queryDescriptorHandle);
            }
        }

        public void ShowExpression(ITeamRepository repository, Expression expression, string name)
        {
            WorkItemExplorer explorer = FindAndShowExplorer();
            if (explorer != null)
            {
                explorer.ShowExpression(repository, expression, name);
            }
        }

        public void ShowWorkItemIds(string name, List<string> workItemIds, ProjectAreaWorkingCopy projectArea)
        {
            WorkItemExplorer explorer = FindAndShowExplorer();
            if (explorer != null)
            {
                explorer.ShowWorkItemIds(name, workItemIds, projectArea);
            }
        }

        public void ShowPreFetchedResult(ResultSetDTO resultSetDto, ProjectAreaWorkingCopy projectArea, string name)
        {
            WorkItemExplorer explorer = FindAndShowExplorer();
            if (explorer != null)
            {
                explorer.ShowPrefetchedResult(resultSetDto, projectArea, name);
            }
        }

        /// <summary>
        /// Gets the explorer before showing the window and returns it even when it is null. The
        /// window is still shown in that case, so callers skip only the forwarding step, not the
        /// display.
        /// </summary>
        private WorkItemExplorer FindAndShowExplorer()
        {
            WorkItemToolWindow workItemToolWindow = workItemUIPackage.GetWorkItemToolWindow();
            WorkItemExplorer explorer = workItemToolWindow.GetWorkItemExplorer();
            WorkItemUI.ShowToolWindow(workItemToolWindow);
            return explorer;
        }
    }
}
