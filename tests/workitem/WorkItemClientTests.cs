using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.process.common;
using com.ibm.team.workitem.common.expression;
using ProjectAreaDTO = com.ibm.team.process.@internal.common.rest.ProjectAreaDTO;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.workitem
{
    /// <summary>
    /// The work item jobs that run without the views: reading and saving work items, running
    /// queries (stored ones and the current work conditions), the queries of a project area, and
    /// the summaries the work item history and the work item search read.
    /// </summary>
    [Collection("repository")]
    public class WorkItemClientTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly WorkItemService workItems;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly ProjectAreaWorkingCopy projectArea;

        public WorkItemClientTests()
        {
            server.AddUser("carol", "pw", "Carol");
            workItems = new WorkItemService(server) { CurrentIteration = "_m1" };
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 1, ProjectAreaId = "_pa", Summary = "Crash on start", Owner = "carol", Target = "_m1" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 2, ProjectAreaId = "_pa", Summary = "Slow search", Owner = "bob", Target = "_m1" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 3, ProjectAreaId = "_pa", Summary = "Crash on exit", Owner = "carol", Target = "_m2", Type = "defect", TypeName = "Defect" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 4, ProjectAreaId = "_pa", Summary = "Old crash", Owner = "carol", Target = "_m1", StateGroup = "closed", StateName = "Resolved" });
            workItems.AddQuery(new WorkItemService.Query { ItemId = "_mine", Name = "Mine", ProjectAreaId = "_pa", Owner = "carol", Expression = JObject.Parse(
                "{ 'operator': 'AND', 'attributeExpressions': [ { 'attribute': { 'id': 'owner' }, 'operator': { 'id': 'is' }, 'values': [], 'variables': [ { 'id': 'currentUser' } ] } ], 'termExpressions': [] }") });
            workItems.AddQuery(new WorkItemService.Query { ItemId = "_all", Name = "All", ProjectAreaId = "_pa" });

            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "carol";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
            projectArea = new ProjectAreaWorkingCopy(repository, new ProjectAreaDTO { ItemId = "_pa", Name = "Project" }, ProjectAreaState.LIVE);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        private static object Attribute(WorkItemDTO workItem, string key)
        {
            return workItem.Attributes.Single(a => a.Key == key).Value;
        }

        [Fact]
        public void AWorkItemIsReadByItemIdOrNumberWithItsValues()
        {
            WorkItemDTO byItemId = WorkItemClient.DefaultInstance.GetWorkItem("_wi1", repository, true, false, false, false, null);
            WorkItemDTO byNumber = WorkItemClient.DefaultInstance.GetWorkItemById("3", repository, true, false, false, false, null);

            Assert.Equal(1, byItemId.Id);
            Assert.Equal("Crash on start", ((ContentDTO)Attribute(byItemId, "summary")).Content);
            Assert.Equal("carol", ((ContributorDTO)Attribute(byItemId, "owner")).UserId);
            Assert.Equal("Defect", ((UIItemDTO)Attribute(byNumber, "workItemType")).Label);
        }

        [Fact]
        public void ASaveChangesTheWorkItemOnlyFromTheStateItWasRead()
        {
            WorkItemDTO read = WorkItemClient.DefaultInstance.GetWorkItem("_wi2", repository, false, false, false, false, null);

            OperationReportDTO saved = WorkItemClient.DefaultInstance.SaveWorkItem(read.ItemId, read.StateId, repository,
                new[] { "summary", "owner" }, new[] { "Faster search", (string)server.Contributor("carol")["itemId"] }, null, null, null, null);
            OperationReportDTO stale = WorkItemClient.DefaultInstance.SaveWorkItem(read.ItemId, read.StateId, repository,
                new[] { "summary" }, new[] { "Lost" }, null, null, null, null);

            Assert.Equal(0, saved.Severity);
            Assert.Equal("Faster search", workItems.GetWorkItem(2).Summary);
            Assert.Equal("carol", workItems.GetWorkItem(2).Owner);
            Assert.Equal(4, stale.Severity);
        }

        [Fact]
        public void ANewWorkItemIsCreatedInTheProjectAreaWithItsType()
        {
            WorkItemDTO fresh = WorkItemClient.DefaultInstance.GetNewWorkItem(projectArea, "defect", null);

            OperationReportDTO report = WorkItemClient.DefaultInstance.SaveWorkItem(projectArea, "defect", fresh.ItemId,
                new[] { "summary", "description" }, new[] { "Made here", "Steps" }, null, null, null, null);

            Assert.Equal(0, report.Severity);
            WorkItemService.WorkItem created = workItems.GetWorkItem(report.WorkItem.Id);
            Assert.Equal(fresh.ItemId, created.ItemId);
            Assert.Equal("defect", created.Type);
            Assert.Equal("carol", created.Creator);
        }

        [Fact]
        public void ResolvingTheWorkItemsOfChangeSetsClosesThem()
        {
            List<OperationReportDTO> reports = WorkItemClient.DefaultInstance.ResolveWorkItems(
                new List<WorkItemSyncDTO> { new WorkItemSyncDTO { WorkItemItemId = "_wi1" } }, repository, null);

            Assert.Equal(0, Assert.Single(reports).Severity);
            Assert.Equal("closed", workItems.GetWorkItem(1).StateGroup);
        }

        [Fact]
        public void AStoredQueryGivesItsWorkItemsWithTheColumnsAskedFor()
        {
            ResultSetDTO result = QueryClient.DefaultInstance.PostGetResultSetByQueryItemId(0, 50, "_mine", projectArea,
                new[] { "id", "summary" }, new string[0], new string[0], null, null);

            Assert.Equal(3, result.TotalCount);
            Assert.Equal(new[] { "1", "3", "4" }, result.Rows.Select(row => row.Id));
            Assert.Equal(new[] { "1", "Crash on start" }, result.Rows[0].Labels);
        }

        [Fact]
        public void CurrentWorkIsTheUsersOpenWorkOfTheCurrentIteration()
        {
            Statement currentWork = QueryUtils.CreateCurrentWorkExpression();

            ResultSetDTO result = QueryClient.DefaultInstance.PostGetResultSetByJsonExpression(0, 50, currentWork.GetConditions(), projectArea,
                new[] { "id", "summary" }, new string[0], new string[0], null);

            Assert.Equal("1", Assert.Single(result.Rows).Id);
        }

        [Fact]
        public void TheQueriesOfAProjectAreaComeByScopeAndCanBeDeleted()
        {
            ScopedQueriesDTO[] mine = QueryClient.DefaultInstance.GetScopedQueries(projectArea, 0, false, null);
            QueryClient.DefaultInstance.PostDeleteQuery("_all", projectArea, null);
            ScopedQueriesDTO[] all = QueryClient.DefaultInstance.GetScopedQueries(projectArea, null, false, null);

            Assert.Equal("Mine", Assert.Single(Assert.Single(mine).Queries).Name);
            Assert.Equal(new[] { "Mine" }, all.SelectMany(scope => scope.Queries).Select(q => q.Name));
        }

        [Fact]
        public void TheWorkItemHistoryReadsTheSummariesOfItsWorkItems()
        {
            WorkItemSummaryPage page = QueryClient.DefaultInstance.GetResults(0, 50, new int?[] { 3, null, 1 }, repository, null);

            Assert.Equal(new[] { 1, 3 }, page.WorkItemSummaryDTOs.Select(s => s.Id));
            Assert.Equal("Defect", page.WorkItemSummaryDTOs[1].TypeName);
            Assert.Equal((string)server.Contributor("carol")["itemId"], page.WorkItemSummaryDTOs[1].OwnerItemId);
        }

        [Fact]
        public void SearchingWorkItemsByTextLeavesOutResolvedOnesUnlessAsked()
        {
            WorkItemSummaryPage open = QueryClient.DefaultInstance.GetResults(0, 50, "crash", projectArea, false, false, null);
            WorkItemSummaryPage all = QueryClient.DefaultInstance.GetResults(0, 50, "crash", projectArea, true, true, null);

            Assert.Equal(new[] { 1, 3 }, open.WorkItemSummaryDTOs.Select(s => s.Id));
            Assert.Equal(new[] { 1, 3, 4 }, all.WorkItemSummaryDTOs.Select(s => s.Id));
        }
    }
}
