/*
 * Checks that associating two build results with the same work item saves one reported-work-items
 * link for each. The comment of each link is that result's label, and both links come back when
 * the work item is read again. The base class supplies the server, build service, build client and
 * connection. The constructor adds project area "_pa1" and work item 5 there.
 */
using System.Linq;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.rest;
using com.ibm.team.workitem.build.commands;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.client.internalimpl;
using stubs.RepositoryServer;
using Tests.build;
using Xunit;

namespace Tests.workitembuild
{
    /// <summary>
    /// 042's association of a work item with a build result: the reported work items link saved
    /// on the work item is there when the work item is read again.
    /// </summary>
    [Collection("repository")]
    public class WorkItemBuildLinkTests : BuildTestBase
    {
        private readonly WorkItemService workItems;

        public WorkItemBuildLinkTests()
        {
            workItems = new WorkItemService(server);
            new ProcessService(server).AddProcessArea("_pa1", "Project", null, false);
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 5, ItemId = "_wi5", ProjectAreaId = "_pa1", Summary = "Broken build" });
        }

        /// <summary>
        /// Stores a completed result whose definition and label are derived from the id, then opens
        /// it through the build client. For "_r1" the definition is "_d_r1", named "nightly_r1",
        /// and the label is "Nightly _r1".
        /// </summary>
        private BuildResultWrapper OpenResult(string id)
        {
            BuildResultRecordDTO record = Result(id, Definition("_d" + id, "nightly" + id, "_pa1"), null, "COMPLETED");
            record.BuildResult.Label = "Nightly " + id;
            build.AddResult(record);
            return buildClient.GetBuildResultWrapper(repo, id, null);
        }

        [Fact]
        public void TwoResultsAssociatedWithAWorkItemStayLinkedToItWhenItIsReadAgain()
        {
            BuildResultWrapper first = OpenResult("_r1"), second = OpenResult("_r2");

            WorkItemBuildCommandHandler.AssociateWorkItem(first, "_wi5", null);
            WorkItemBuildCommandHandler.AssociateWorkItem(second, "_wi5", null);

            WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem("_wi5", repo, false, false, false, false, null);
            // The links are in the attribute named REPORTED_WORKITEMS with a ":source" suffix;
            // Single fails if that attribute is missing or repeated.
            ListDTO links = (ListDTO)workItem.Attributes.Single(a => a.Key == IBuildResultContribution.REPORTED_WORKITEMS + ":source").Value;
            // One link per association, in the order they were made, each commented with its
            // result's label.
            Assert.Equal(new[] { first.Label, second.Label }, links.Items.Cast<LinkDTO>().Select(l => l.Comment));
        }
    }
}
