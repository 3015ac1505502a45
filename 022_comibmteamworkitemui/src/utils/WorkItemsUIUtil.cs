/*
 * Static helpers that let other UI code open work items in editors or show lists of them in the
 * explorer. Opening goes one item at a time through WorkItemEditorProviderUtil. Each showing
 * method looks up the IWorkItemUIProvider package service and hands it ids, a prefetched result
 * set, a query expression or a query descriptor handle; when that service is not available, the
 * call does nothing and reports nothing. The iteration-based overload first assembles a sorted
 * query statement from QueryUtils expressions.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.ui;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.client.internalimpl;
using System.Windows;
using com.ibm.team.workitem.ui.resources;
using Expression = com.ibm.team.workitem.common.expression.Expression;

namespace com.ibm.team.workitem.ui.utils
{
    public class WorkItemsUIUtil
    {
        #region Support for opening a single work item in a editor

        public static void OpenWorkItems(DependencyObject control, List<int> workItemIdList, ITeamRepository repository)
        {
            // A null list is a no-op; each entry, duplicates included, gets its own call to the
            // editor util.
            if (workItemIdList != null)
            {
                foreach (int id in workItemIdList)
                {
                    WorkItemEditorProviderUtil.OpenWorkIteminEditor(control, repository, id);
                }
            }
        }

        public static void OpenWorkItem(int workItemId, ITeamRepository repository)
        {
            List<int> workItemIdList = new List<int>();
            workItemIdList.Add(workItemId);
            // Wraps the single id in a one-element list and passes no control.
            OpenWorkItems(null, workItemIdList, repository);
        }

        public static void OpenWorkItems(DependencyObject control, string[] itemIds, ITeamRepository repository)
        {
            if (itemIds != null)
            {
                foreach (string itemId in itemIds)
                {
                    // String ids go to the string overload of the editor util; as with the int
                    // version, a null array is a no-op.
                    WorkItemEditorProviderUtil.OpenWorkIteminEditor(control, repository, itemId);
                }
            }
        }

        #endregion

        #region Support for opening a list of work items in an explorer
        public static void ShowWorkItems(string title, List<string> workItemId, ProjectAreaWorkingCopy projectArea)
        {
            // The provider is an optional package service; the as-cast yields null if it is
            // missing or of another type, and then nothing is shown.
            IWorkItemUIProvider provider = Package.GetGlobalService(typeof(SWorkItemUIProvider)) as IWorkItemUIProvider;
            if (provider != null)
            {
                provider.ShowWorkItemIds(title, workItemId, projectArea);
            }
        }
        #endregion


        /// <summary>
        /// This method shows the results of an already executed query.
        /// </summary>
        /// <param name="resultSetDto">dto which contains the result set</param>
        /// <param name="projectArea">the projectArea for which we ran the prior query</param>
        /// <param name="name">the name to be used for the explorer</param>
        public static void ShowWorkItems(ResultSetDTO resultSetDto, ProjectAreaWorkingCopy projectArea, string name)
        {
            IWorkItemUIProvider provider = Package.GetGlobalService(typeof(SWorkItemUIProvider)) as IWorkItemUIProvider;
            if (provider != null)
            {
                provider.ShowPreFetchedResult(resultSetDto, projectArea, name);
            }
        }

        #region Support methods for displaying work items in an explorer view

        public static void ShowWorkItems(ProjectAreaWorkingCopy projectArea, string iterationID, string teamAreaID, string ownerID,
               string title)
        {
            // Builds the pieces of the query: matching iteration, state filter, project area and
            // team area. An owner term is added only when an owner id is given, so a null or empty
            // owner id leaves the owner unconstrained.
            Expression expression = QueryUtils.CreateMatchingIterationIdExpression(iterationID);
            Expression stateExpression = QueryUtils.CreateStateExpression(false);
            Expression projectAreaExpression = QueryUtils.CreateProjectAreaExpression(projectArea);
            Expression teamAreaExpression = QueryUtils.CreateTeamAreaExpression(teamAreaID);
            Expression ownerExpression = null;
            if (!String.IsNullOrEmpty(ownerID))
            {
                ownerExpression = QueryUtils.CreateMatchingOwnerIdExpression(ownerID);
            }
            ShowExpression(projectArea, expression, stateExpression, projectAreaExpression, teamAreaExpression, ownerExpression, title);
        }

        private static void ShowExpression(ProjectAreaWorkingCopy projectArea, Expression expression,
            Expression stateExpression, Expression projectAreaExpression, Expression teamAreaExpression,
            Expression ownerExpression, string queryName)
        {
            Expression exp2;
            // Chooses the filter to add to the base expression. With both a state and a project
            // area term, the state, project area, team area and, if present, owner terms are ANDed
            // together. With a state but no project area, only the state term is kept and the team
            // and owner terms are dropped. With no state term, only the project area term is used.
            if (stateExpression != null)
            {
                if (projectAreaExpression != null)
                {
                    List<Expression> operator2Args = null;
                    if (ownerExpression != null)
                    {
                        operator2Args = new List<Expression> { stateExpression, projectAreaExpression, teamAreaExpression, ownerExpression };
                    }
                    else
                    {
                        operator2Args = new List<Expression> { stateExpression, projectAreaExpression, teamAreaExpression };
                    }
                    exp2 = new Term(Operator.And, operator2Args);
                }
                else
                {
                    exp2 = stateExpression;
                }
            }
            else
            {
                exp2 = projectAreaExpression;
            }
            if (exp2 != null)
            {
                List<Expression> operatorArgs = new List<Expression> { expression, exp2 };
                expression = new Term(Operator.And, operatorArgs);
            }
            // Results are sorted on the score field with the flag set to false, and the select
            // clause is left empty.
            SortCriteria criteria = new SortCriteria("score", false);
            Statement statement = new Statement(expression, new SelectClause(), new List<SortCriteria> { criteria });
            IWorkItemUIProvider provider = ((IWorkItemUIProvider)Package.GetGlobalService(typeof(SWorkItemUIProvider)));
            if (provider != null)
            {
                // The project area's Parent is passed as the repository, so projectArea must be
                // non-null by this point.
                provider.ShowExpression(projectArea.Parent, statement, queryName);
            }
        }

        public static void ShowWorkItemsFromExpression(ITeamRepository repo, Expression expression, string name)
        {
            IWorkItemUIProvider provider = Package.GetGlobalService(typeof(SWorkItemUIProvider)) as IWorkItemUIProvider;
            if (provider != null)
            {
                // Passes the expression through as given, with no state, area or sort added.
                provider.ShowExpression(repo, expression, name);
            }
        }

        #endregion

        #region Support methods for showing named queries

        internal static void ShowQuery(WorkItemQueryWrapper wrapper)
        {
            // Each lookup can come back null, and any null ends the method silently: no wrapper,
            // no repository for the URL, no provider, or no connected project area for the UUID.
            if (wrapper != null)
            {
                ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                if (repo != null)
                {
                    IWorkItemUIProvider provider = Package.GetGlobalService(typeof(SWorkItemUIProvider)) as IWorkItemUIProvider;
                    if (provider != null)
                    {
                        ProjectAreaWorkingCopy projectArea = ProcessClient.DefaultInstance.GetConnectedProjectArea(repo, wrapper.ProjectAreaUUID);
                        if (projectArea != null)
                        {
                            // Only the handle is built here; the query itself is not fetched in
                            // this method.
                            QueryDescriptorHandle queryHandle = new QueryDescriptorHandle(wrapper.ItemId, projectArea);
                            provider.ShowQuery(queryHandle);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
