/*
 * Runs WorkItemClient, QueryClient and the history and web-location helpers against a local
 * RepositoryServer whose WorkItemService is seeded in the constructor with four work items and two
 * queries. Each test first logs in as carol through a fresh connection, so user-relative values
 * such as currentUser and the creator come out as carol. Tests check two things: the JSON or form
 * fields the client sent, read back through LastRequest, and the DTOs the client parsed from the
 * replies. Dispose removes the connection from the platform client before the server shuts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.preferences;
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
using com.ibm.team.workitem.web.location;
using TeamRepository = com.ibm.team.repository.client.internalimpl.TeamRepository;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.workitem.ui.wrappers;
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
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own server, seed data
        /// and recorded requests.
        /// </summary>
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly WorkItemService workItems;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        /// <summary>
        /// Built straight from a DTO rather than read from the server; its item id "_pa" matches
        /// the ProjectAreaId of every seeded work item and query.
        /// </summary>
        private readonly ProjectAreaWorkingCopy projectArea;

        public WorkItemClientTests()
        {
            // The login below uses these credentials, so every request runs as carol.
            server.AddUser("carol", "pw", "Carol");
            // Items 1, 2 and 4 target "_m1", the current iteration; item 3 targets "_m2".
            workItems = new WorkItemService(server) { CurrentIteration = "_m1" };
            // Items 1, 3 and 4 belong to carol, only item 4 is in the closed state group, and only
            // item 3 carries a type and type name.
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 1, ProjectAreaId = "_pa", Summary = "Crash on start", Owner = "carol", Target = "_m1" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 2, ProjectAreaId = "_pa", Summary = "Slow search", Owner = "bob", Target = "_m1" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 3, ProjectAreaId = "_pa", Summary = "Crash on exit", Owner = "carol", Target = "_m2", Type = "defect", TypeName = "Defect" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 4, ProjectAreaId = "_pa", Summary = "Old crash", Owner = "carol", Target = "_m1", StateGroup = "closed", StateName = "Resolved" });
            // "_mine" belongs to carol and stores an expression matching owner is currentUser;
            // "_all" has neither an owner nor an expression.
            workItems.AddQuery(new WorkItemService.Query { ItemId = "_mine", Name = "Mine", ProjectAreaId = "_pa", Owner = "carol", Expression = JObject.Parse(
                "{ 'operator': 'AND', 'attributeExpressions': [ { 'attribute': { 'id': 'owner' }, 'operator': { 'id': 'is' }, 'values': [], 'variables': [ { 'id': 'currentUser' } ] } ], 'termExpressions': [] }") });
            workItems.AddQuery(new WorkItemService.Query { ItemId = "_all", Name = "All", ProjectAreaId = "_pa" });

            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "carol";
            info.Password = "pw";
            // The connection is registered with the platform client; Dispose removes it again.
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
            // The working copy is handed to the query and work item calls, which take the project
            // area id from it.
            projectArea = new ProjectAreaWorkingCopy(repository, new ProjectAreaDTO { ItemId = "_pa", Name = "Project" }, ProjectAreaState.LIVE);
        }

        public void Dispose()
        {
            // Removing the connection comes before disposing the server.
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        private static object Attribute(WorkItemDTO workItem, string key)
        {
            // Single throws when the key is missing or appears twice, so either case fails the
            // calling test.
            return workItem.Attributes.Single(a => a.Key == key).Value;
        }

        /// <summary>The last request the client sent to the path of the service.</summary>
        private StandInRequest LastRequest(string path)
        {
            // The list is read under a lock on itself. Matching on "/" + path means "resultSet"
            // matches only a last path segment equal to it, not one like "xresultSet". Last throws
            // when no such request was sent.
            lock (server.Requests)
            {
                return server.Requests.Last(r => r.Path.EndsWith("/" + path));
            }
        }

        /// <summary>Each condition of the term and of its nested terms, as "attribute operator value...".</summary>
        private static IEnumerable<string> Conditions(JObject term)
        {
            // Each attribute expression becomes "attribute operator value,value" with the plain
            // values first, then the ids of the variables; a missing variables array counts as
            // empty. Nested terms are flattened after the term's own conditions, depth first.
            // Example: attribute owner, operator is, no values, variable currentUser gives "owner
            // is currentUser". The term must carry both arrays, or the Select and SelectMany calls
            // fail.
            return term["attributeExpressions"].Select(c => c["attribute"]["id"] + " " + c["operator"]["id"] + " "
                    + String.Join(",", c["values"].Concat(c["variables"] ?? new JArray()).Select(v => (string)(v is JObject ? v["id"] : v))))
                .Concat(term["termExpressions"].SelectMany(t => Conditions((JObject)t)));
        }

        [Fact]
        public void AWorkItemIsReadByItemIdOrNumberWithItsValues()
        {
            // "_wi1" is the item id of work item 1; the other call passes the number 3 as a
            // string.
            WorkItemDTO byItemId = WorkItemClient.DefaultInstance.GetWorkItem("_wi1", repository, true, false, false, false, null);
            WorkItemDTO byNumber = WorkItemClient.DefaultInstance.GetWorkItemById("3", repository, true, false, false, false, null);

            Assert.Equal(1, byItemId.Id);
            Assert.Equal("Crash on start", ((ContentDTO)Attribute(byItemId, "summary")).Content);
            Assert.Equal("carol", ((ContributorDTO)Attribute(byItemId, "owner")).UserId);
            // Only item 3 was seeded with a type name, so the label proves the read found item 3.
            Assert.Equal("Defect", ((UIItemDTO)Attribute(byNumber, "workItemType")).Label);
        }

        [Fact]
        public void ASaveSendsTheValuesWithTheStateTheWorkItemWasReadIn()
        {
            // The read supplies the StateId that the save must send back with the item id.
            WorkItemDTO read = WorkItemClient.DefaultInstance.GetWorkItem("_wi2", repository, false, false, false, false, null);
            // The owner is saved as the contributor's item id, not as the user id "carol".
            string carol = (string)server.Contributor("carol")["itemId"];

            OperationReportDTO saved = WorkItemClient.DefaultInstance.SaveWorkItem(read.ItemId, read.StateId, repository,
                new[] { "summary", "owner" }, new[] { "Faster search", carol }, null, null, null, null);

            JObject sent = LastRequest("saveWorkItem").Json;
            Assert.Equal(new[] { "_wi2", read.StateId }, new[] { (string)sent["itemId"], (string)sent["stateId"] });
            // Attributes and values travel as two parallel arrays in the same order, so the index
            // pairs each attribute with its value.
            Assert.Equal(new[] { "summary", "owner" }, sent["attributes"].Values<string>());
            Assert.Equal(new[] { "Faster search", carol }, sent["values"].Values<string>());
            // A successful save is expected to report severity 0 and to return the work item with
            // the new summary.
            Assert.Equal(0, saved.Severity);
            Assert.Equal("Faster search", ((ContentDTO)Attribute(saved.WorkItem, "summary")).Content);
        }

        [Fact]
        public void ANewWorkItemIsCreatedInTheProjectAreaWithItsType()
        {
            // The new work item already has an item id before it is saved; the save below reuses
            // it, so the created item keeps that id.
            WorkItemDTO fresh = WorkItemClient.DefaultInstance.GetNewWorkItem(projectArea, "defect", null);

            OperationReportDTO report = WorkItemClient.DefaultInstance.SaveWorkItem(projectArea, "defect", fresh.ItemId,
                new[] { "summary", "description" }, new[] { "Made here", "Steps" }, null, null, null, null);

            Assert.Equal(0, report.Severity);
            WorkItemService.WorkItem created = workItems.GetWorkItem(report.WorkItem.Id);
            Assert.Equal(fresh.ItemId, created.ItemId);
            Assert.Equal("defect", created.Type);
            // The creator is the logged-in user, not a value passed to the save.
            Assert.Equal("carol", created.Creator);
        }

        [Fact]
        public void ResolvingTheWorkItemsOfChangeSetsClosesThem()
        {
            // One change-set entry for work item 1 should yield exactly one report and move the
            // item into the closed state group.
            List<OperationReportDTO> reports = WorkItemClient.DefaultInstance.ResolveWorkItems(
                new List<WorkItemSyncDTO> { new WorkItemSyncDTO { WorkItemItemId = "_wi1" } }, repository, null);

            Assert.Equal(0, Assert.Single(reports).Severity);
            Assert.Equal("closed", workItems.GetWorkItem(1).StateGroup);
        }

        [Fact]
        public void AStoredQueryIsAskedForWithTheColumnsAndItsRowsAreRead()
        {
            // Start index 0 with at most 2 results: the rows hold items 1 and 2, while TotalCount
            // still counts all 4 items of "_all".
            ResultSetDTO result = QueryClient.DefaultInstance.PostGetResultSetByQueryItemId(0, 2, "_all", projectArea,
                new[] { "id", "summary" }, new string[0], new string[0], null, null);

            JObject sent = LastRequest("resultSet").Json;
            // The numbers are compared as strings because the JSON values are read back through
            // string casts.
            Assert.Equal(new[] { "_all", "_pa", "0", "2" }, new[] { "queryItemId", "projectAreaItemId", "startIndex", "maxResults" }.Select(key => (string)sent[key]));
            Assert.Equal(new[] { "id", "summary" }, sent["columns"].Values<string>());
            Assert.Equal(4, result.TotalCount);
            Assert.Equal(new[] { "1", "2" }, result.Rows.Select(row => row.Id));
            // A row's labels follow the requested column order, id first, then summary.
            Assert.Equal(new[] { "1", "Crash on start" }, result.Rows[0].Labels);
        }

        [Fact]
        public void CurrentWorkAsksForTheUsersOpenWorkOfTheCurrentIteration()
        {
            Statement currentWork = QueryUtils.CreateCurrentWorkExpression();

            QueryClient.DefaultInstance.PostGetResultSetByJsonExpression(0, 50, currentWork.GetConditions(), projectArea,
                new[] { "id", "summary" }, new string[0], new string[0], null);

            // This request carries the expression as a JSON string field, so it is parsed before
            // its conditions are listed.
            JObject expression = JObject.Parse(LastRequest("resultSet")["expression"]);
            // Upper-casing accepts the operator in any letter case.
            Assert.Equal("AND", ((string)expression["operator"]).ToUpperInvariant());
            // Order matters: the three conditions must arrive in exactly this sequence.
            Assert.Equal(new[] { "owner is currentUser", "stateGroup isNot closed", "target is currentIteration" }, Conditions(expression));
        }

        [Fact]
        public void TheQueriesOfAProjectAreaAreAskedForByScopeAndDeletedByItemId()
        {
            // Scope 0 is sent as a field; the null scope in the next call leaves the field out of
            // the request.
            ScopedQueriesDTO[] mine = QueryClient.DefaultInstance.GetScopedQueries(projectArea, 0, false, null);
            StandInRequest scoped = LastRequest("scopedQueries");
            QueryClient.DefaultInstance.GetScopedQueries(projectArea, null, false, null);
            StandInRequest all = LastRequest("scopedQueries");
            QueryClient.DefaultInstance.PostDeleteQuery("_all", projectArea, null);

            Assert.Equal(new[] { "_pa", "0" }, new[] { scoped["projectAreaItemId"], scoped["scope"] });
            Assert.Null(all["scope"]);
            // Scope 0 returns one group holding one query, carol's "Mine".
            Assert.Equal("Mine", Assert.Single(Assert.Single(mine).Queries).Name);
            Assert.Equal("_all", LastRequest("deleteQuery")["itemId"]);
        }

        [Fact]
        public void TheWorkItemHistoryReadsTheSummariesOfItsWorkItems()
        {
            // Numbers 3, null and 1 give summaries for items 1 and 3 in ascending order; the null
            // entry yields no summary.
            WorkItemSummaryPage page = QueryClient.DefaultInstance.GetResults(0, 50, new int?[] { 3, null, 1 }, repository, null);

            Assert.Equal(new[] { 1, 3 }, page.WorkItemSummaryDTOs.Select(s => s.Id));
            Assert.Equal("Defect", page.WorkItemSummaryDTOs[1].TypeName);
            // Item 3, at index 1, carries its type name and its owner's contributor item id.
            Assert.Equal((string)server.Contributor("carol")["itemId"], page.WorkItemSummaryDTOs[1].OwnerItemId);
        }

        [Fact]
        public void StoringTheHistoryListDropsTheEntriesItNoLongerHolds()
        {
            // A fresh file name per run keeps stored preferences from leaking between runs.
            string file = "workitem-" + Guid.NewGuid().ToString("N") + ".prefs";
            WIHistoryPersistenceManager history = new WIHistoryPersistenceManager(file);
            WorkItemHistoryWrapper first = new WorkItemHistoryWrapper(server.Url, "_wi1", "Crash on start", 1, null, "2");
            WorkItemHistoryWrapper second = new WorkItemHistoryWrapper(server.Url, "_wi2", "Slow search", 2, null, "1");

            history.StoreWorkItemHistoryEntry(new List<WorkItemHistoryWrapper> { first, second });
            // The second store holds only the first entry, so the entry for "_wi2" must disappear
            // from the file.
            history.StoreWorkItemHistoryEntry(new List<WorkItemHistoryWrapper> { first });

            // Reloading reads the file again, so the check sees what was written rather than
            // values held in memory.
            Assert.Equal(new[] { "_wi1" }, UserPreferences.ReloadCurrentPreferences(file).GetPreferences("historyentry").Select(p => p.Get("itemid")));
        }

        [Fact]
        public void SearchingWorkItemsByTextAsksForMineAndResolvedOnesOnlyWhenWanted()
        {
            // The first search sends both flags false; the second sends both true, and the request
            // fields must follow them.
            QueryClient.DefaultInstance.GetResults(0, 50, "crash", projectArea, false, false, null);
            JObject open = LastRequest("workItemSummaries").Json;
            QueryClient.DefaultInstance.GetResults(0, 50, "crash", projectArea, true, true, null);
            JObject all = LastRequest("workItemSummaries").Json;

            Assert.Equal(new[] { "crash", "_pa" }, new[] { (string)open["text"], (string)open["projectAreaItemId"] });
            Assert.Equal(new[] { false, false }, new[] { (bool)open["currentUserOnly"], (bool)open["includeResolved"] });
            Assert.Equal(new[] { true, true }, new[] { (bool)all["currentUserOnly"], (bool)all["includeResolved"] });
        }

        [Fact]
        public void AnAttributeIdWithoutAWorkItemIsNullAlsoWithoutAMonitor()
        {
            // With no work item given, the lookup yields null even though no monitor is passed.
            Assert.Null(WorkItemsUtil.GetAttributeId(repository, null, "category", "Reading", null));
        }

        [Fact]
        public void AWebLocationOfARepositoryWithoutAnAddressHasNoWebUrl()
        {
            // The connection info carries no repository address, so there is nothing to build a
            // web address from.
            ProjectLocation location = new ProjectLocation(new TeamRepository(new TeamRepositoryConnectionInfo(), null), "Project", null, null);

            Assert.Null(location.WebURL);
        }
    }
}
