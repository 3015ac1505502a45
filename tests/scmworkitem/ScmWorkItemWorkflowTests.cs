using System;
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
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmworkitem
{
    /// <summary>
    /// 038's operations on the work items themselves: deliver and resolve puts each work item in
    /// the resolved state of its own type's workflow; associating refuses a work item the
    /// repository does not hold.
    /// </summary>
    [Collection("repository")]
    public class ScmWorkItemWorkflowTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly WorkItemService workItems;
        private readonly FilesystemWorkItemService service;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repo;

        public ScmWorkItemWorkflowTests()
        {
            server.AddUser("dev", "pw", "Developer");
            workItems = new WorkItemService(server);
            workItems.ResolvedStates["defect"] = new[] { "4", "Fixed", "closed" };
            service = new FilesystemWorkItemService(server, workItems);
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 1, ItemId = "_wi1", ProjectAreaId = "_pa1", Summary = "One" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 2, ItemId = "_wi2", ProjectAreaId = "_pa1", Summary = "Two", Type = "defect", TypeName = "Defect" });
            repo = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dev", Password = "pw" });
            repo.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repo);
            server.Dispose();
        }

        [Fact]
        public void DeliverAndResolvePutsEachWorkItemInTheResolvedStateOfItsOwnWorkflow()
        {
            Assert.True(new DeliverAndResolveWorkItemOperation(server.Url, server.Url, "_ws", "_stream",
                new[] { "_cs1" }, new HashSet<string> { "_wi1", "_wi2" }, "Done", true, null, "unused").Run(new NullProgressMonitor()));

            Assert.Equal("3 Resolved closed", workItems.GetWorkItem(1).State + " " + workItems.GetWorkItem(1).StateName + " " + workItems.GetWorkItem(1).StateGroup);
            Assert.Equal("4 Fixed closed", workItems.GetWorkItem(2).State + " " + workItems.GetWorkItem(2).StateName + " " + workItems.GetWorkItem(2).StateGroup);
        }

        [Fact]
        public void AssociatingAWorkItemTheRepositoryDoesNotHoldIsRefused()
        {
            List<ChangeSetData> changeSets = new List<ChangeSetData> { new ChangeSetData(server.Url, "_ws", "_stream", "_cs1", new WorkItemSyncDTO[0]) };

            Assert.True(new AddWorkItemsOperation(changeSets, new List<WorkItemSummary> { new WorkItemSummary { ItemId = "_wi1" }, new WorkItemSummary { ItemId = "_wi2" } }).Run(new NullProgressMonitor()));
            Assert.ThrowsAny<Exception>(() => new AddWorkItemsOperation(changeSets, new List<WorkItemSummary> { new WorkItemSummary { ItemId = "_gone" } }).Run(new NullProgressMonitor()));

            Assert.Equal(new[] { "_cs1|_wi1", "_cs1|_wi2" }, service.Links.OrderBy(l => l));
        }
    }
}
