/*
 * Runs the change-set work item operations against a RepositoryServer that holds two work items.
 * These are AddWorkItemsOperation, RemoveWorkItemsOperation, ResolveWorkItemOperation,
 * DeliverAndResolveWorkItemOperation and SubmitChangeSetForReviewOperation. Each test checks both
 * the value Run returns and the requests the server recorded. Requests filters the shared request
 * log by endpoint under FilesystemWorkItemService.PATH. The JSON body of a single request shows
 * which parameters an operation sent. Each test gets a fresh server, user and logged-in
 * connection, and Dispose removes the connection before the server.
 */
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.workitems.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.workitem.ui.explorer.attributes;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmworkitem
{
    /// <summary>
    /// The work item jobs on change sets (038) through its operations, against the stand-in's
    /// file system work item and work item services.
    /// </summary>
    [Collection("repository")]
    public class ScmWorkItemTests : System.IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly WorkItemService workItems;
        private readonly FilesystemWorkItemService service;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repo;

        public ScmWorkItemTests()
        {
            server.AddUser("dev", "pw", "Developer");
            workItems = new WorkItemService(server);
            service = new FilesystemWorkItemService(server, workItems);
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 1, ItemId = "_wi1", ProjectAreaId = "_pa1", Summary = "One" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 2, ItemId = "_wi2", ProjectAreaId = "_pa1", Summary = "Two" });
            repo = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dev", Password = "pw" });
            repo.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repo);
            server.Dispose();
        }

        /// <summary>
        /// ToList runs inside the lock, so callers work on a copy rather than on the live log.
        /// </summary>
        private List<StandInRequest> Requests(string name)
        {
            lock (server.Requests) { return server.Requests.Where(r => r.Path == FilesystemWorkItemService.PATH + name).ToList(); }
        }

        /// <summary>
        /// Sync data with only the work item's item id set.
        /// </summary>
        private static WorkItemSyncDTO Synced(string itemId)
        {
            return new WorkItemSyncDTO { WorkItemItemId = itemId };
        }

        [Fact]
        public void AssociatingLinksEachWorkItemToEachChangeSetOfItsWorkspace()
        {
            // One change set of "_ws" flowing to "_stream", with no work items yet.
            List<ChangeSetData> changeSets = new List<ChangeSetData> { new ChangeSetData(server.Url, "_ws", "_stream", "_cs1", new WorkItemSyncDTO[0]) };

            Assert.True(new AddWorkItemsOperation(changeSets, new List<WorkItemSummary> { new WorkItemSummary { ItemId = "_wi1" }, new WorkItemSummary { ItemId = "_wi2" } }).Run(new NullProgressMonitor()));

            // One add request per work item for the single change set, carrying its workspace.
            Assert.Equal(new[] { "_cs1|_ws|_wi1", "_cs1|_ws|_wi2" }, Requests("addWorkItem").Select(r => r["changeSetId"] + "|" + r["workspaceId"] + "|" + r["workItemItemId"]));
        }

        [Fact]
        public void RemovingUnlinksOnlyTheChosenWorkItems()
        {
            // The change set already lists "_wi1" and "_wi2".
            List<ChangeSetData> changeSets = new List<ChangeSetData> { new ChangeSetData(server.Url, "_ws", "_stream", "_cs1", new[] { Synced("_wi1"), Synced("_wi2") }) };

            Assert.True(new RemoveWorkItemsOperation(changeSets, new List<string> { "_wi2" }).Run(new NullProgressMonitor()));

            // Only "_wi2" is sent for removal; "_wi1" gets no request.
            Assert.Equal(new[] { "_cs1|_wi2" }, Requests("removeWorkItem").Select(r => r["changeSetId"] + "|" + r["workItemItemId"]));
        }

        [Fact]
        public void ResolvingTwoWorkItemsRunsTheResolveActionOnEach()
        {
            // Both work items below sit on this component, so they belong to the one connected
            // repository.
            ComponentWrapper component = new ComponentWrapper(server.Url, "_c1", "Core", "_ws", null);
            ResolveWorkItemOperation operation = new ResolveWorkItemOperation(new List<PcWorkItemWrapper>
            {
                new PcWorkItemWrapper(component, null, Synced("_wi1"), null), new PcWorkItemWrapper(component, null, Synced("_wi2"), null)
            });

            Assert.True(operation.Run(new NullProgressMonitor()));

            List<StandInRequest> saves;
            // Matched by path suffix rather than by FilesystemWorkItemService.PATH as the other
            // tests do.
            lock (server.Requests) { saves = server.Requests.Where(r => r.Path.EndsWith("saveWorkItem")).ToList(); }
            // Each work item is saved once with the resolve action, in list order.
            Assert.Equal(new[] { "_wi1|resolve", "_wi2|resolve" }, saves.Select(r => r["itemId"] + "|" + r["action"]));
            // One result entry per resolved work item.
            Assert.Equal(2, operation.Result.Count);
        }

        [Fact]
        public void WorkItemsOfTwoRepositoriesAreNotResolved()
        {
            // The second component names a different repository URL from the first.
            ResolveWorkItemOperation operation = new ResolveWorkItemOperation(new List<PcWorkItemWrapper>
            {
                new PcWorkItemWrapper(new ComponentWrapper(server.Url, "_c1", "Core", "_ws", null), null, Synced("_wi1"), null),
                new PcWorkItemWrapper(new ComponentWrapper("https://other.invalid/ccm", "_c2", "Other", "_ws2", null), null, Synced("_wi2"), null)
            });

            // Run returns false, and no save reaches this server, not even for "_wi1".
            Assert.False(operation.Run(new NullProgressMonitor()));
            lock (server.Requests) { Assert.DoesNotContain(server.Requests, r => r.Path.EndsWith("saveWorkItem")); }
        }

        [Fact]
        public void DeliverAndResolveSendsTheChangeSetsWorkItemsAndReviewersAndReadsTheAnswer()
        {
            // Every value the assertions below read back from the request body is passed here,
            // down to the due date as a long.
            DeliverAndResolveWorkItemOperation operation = new DeliverAndResolveWorkItemOperation(server.Url, server.Url, "_ws", "_stream",
                new[] { "_cs1", "_cs2" }, new HashSet<string> { "_wi1" }, "Fixed", true, new[] { "_rev" }, "Please review", true, 86400000L);

            Assert.True(operation.Run(new NullProgressMonitor()));

            // Single: all change sets and work items go in one deliverAndResolve request.
            JObject parms = Requests("deliverAndResolve").Single().Json;
            Assert.Equal("_ws", (string)parms["source"]["workspaceItemId"]);
            Assert.Equal("_stream", (string)parms["target"]["workspaceItemId"]);
            Assert.Equal(new[] { "_cs1", "_cs2" }, parms["changeSets"].Select(t => (string)t));
            Assert.Equal("_wi1", (string)parms["workItemIds"][0]["workItemId"]);
            Assert.True((bool)parms["shouldResolve"]);
            Assert.Equal(new[] { "_rev" }, parms["reviewers"]["contributorItemIds"].Select(t => (string)t));
            Assert.Equal("Please review", (string)parms["approvalSubject"]);
            Assert.Equal(86400000L, (long)parms["dueDate"]);
            // The server's answer is read into Result, counting the one work item.
            Assert.Equal(1, ((DeliverAndResolveResultDTO)operation.Result).WorkItemResult.TotalWorkItems);
        }

        [Fact]
        public void AnUnreachableWorkItemCancelsTheDeliverAndIsCounted()
        {
            // "_gone" names no work item on the server; reviewers are null and the two trailing
            // arguments of the call above are left out.
            DeliverAndResolveWorkItemOperation operation = new DeliverAndResolveWorkItemOperation(server.Url, server.Url, "_ws", "_stream",
                new[] { "_cs1" }, new HashSet<string> { "_wi1", "_gone" }, "Fixed", false, null, "unused");

            // Run returns false because the unreachable work item cancels the delivery.
            Assert.False(operation.Run(new NullProgressMonitor()));

            JObject parms = Requests("deliverAndResolve").Single().Json;
            // The request tells the server to cancel when a work item cannot be reached.
            Assert.Equal("cancel", (string)parms["workItemHandler"]["unreachableWorkItemInstruction"]);
            // With null reviewers, the field is either absent or JSON null.
            Assert.True(parms["reviewers"] == null || parms["reviewers"].Type == JTokenType.Null);
            WorkItemResultDTO counted = ((DeliverAndResolveResultDTO)operation.Result).WorkItemResult;
            // One of the two work items was unreachable, out of two in total.
            Assert.Equal(new[] { 1, 2 }, new[] { counted.NumberOfUnreachableWorkItems, counted.TotalWorkItems });
        }

        [Fact]
        public void SubmittingForReviewSendsTheChangeSetsOfTheWorkspaceAndSuspendsThem()
        {
            // An empty reviewers array rather than null.
            SubmitChangeSetForReviewOperation operation = new SubmitChangeSetForReviewOperation(server.Url, "_ws", new[] { "_cs1" },
                new HashSet<string> { "_wi2" }, "Review it", true, new string[0], "ignored without reviewers");

            Assert.True(operation.Run(new NullProgressMonitor()));

            JObject parms = Requests("submitForReview").Single().Json;
            // The change sets travel grouped under their source workspace.
            Assert.Equal("_ws", (string)parms["changeSetsToReview"][0]["source"]["workspaceItemId"]);
            Assert.Equal(new[] { "_cs1" }, parms["changeSetsToReview"][0]["changeSetIds"].Select(t => (string)t));
            Assert.True((bool)parms["suspendChangeSets"]);
            // The subject passed in is not sent, as the reviewers array is empty.
            Assert.True(parms["approvalSubject"] == null || parms["approvalSubject"].Type == JTokenType.Null);
            Assert.False(operation.Result.Cancelled);
        }
    }
}
