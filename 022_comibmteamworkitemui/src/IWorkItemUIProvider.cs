/*
 * Declares the calls used to show work items from a query DTO or a query descriptor handle, an
 * expression, a named list of ids, or a result set that has already been fetched. Every method
 * returns nothing.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui
{
    /// <summary>
    /// This interface is visible to COM under a fixed GUID. COM callers bind to that GUID, so it
    /// must stay the same.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("124DB786-58A0-47ca-A10A-5905806EA12F")]
    public interface IWorkItemUIProvider
    {

        /// <param name="query">a queryDTO object returned from IWorkItemREST interface </param>
        /// <param name="projectArea">a project area to run the query against</param>
        /// <exception cref="com.ibm.team.foundation.common.TeamRepositoryException" />
        void ShowQuery(QueryDTO query, ProjectAreaWorkingCopy projectArea);

        /// <summary>
        /// This overload takes only the descriptor handle, with no project area argument.
        /// </summary>
        void ShowQuery(QueryDescriptorHandle queryDescriptorHandle);
 
        void ShowExpression(ITeamRepository repository, Expression expression, string name);

        void ShowWorkItemIds(string name, List<string> workItemIds, ProjectAreaWorkingCopy projectArea);

        void ShowPreFetchedResult(ResultSetDTO resultSetDto, ProjectAreaWorkingCopy projectArea, string name);
    }
}
