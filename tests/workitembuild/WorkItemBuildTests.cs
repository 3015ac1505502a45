/*
 * Drives WorkItemBuildCommandHandler on a build result built from chosen contributions. One path
 * reads work item numbers out of the link URLs of one contribution type. The other associates work
 * items so the result editor lists them after refetching. OpenResult stores a completed result
 * whose contributions sit in a separate item, "_c1", that the result points to, then opens it
 * through the build client. Work items live in a WorkItemService on the same server, under project
 * area "_pa1".
 */
using System.Linq;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.common.model;
using com.ibm.team.build.rest;
using com.ibm.team.build.service.rest;
using com.ibm.team.build.ui.editors.buildresult;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.build.commands;
using com.ibm.team.workitem.ui.web.handler;
using stubs.RepositoryServer;
using Tests.build;
using Xunit;

namespace Tests.workitembuild
{
    /// <summary>
    /// The work item jobs of the build result editor (042) as its click handlers run them,
    /// against the stand-in.
    /// </summary>
    [Collection("repository")]
    public class WorkItemBuildTests : BuildTestBase
    {
        private readonly WorkItemService workItems;

        public WorkItemBuildTests()
        {
            workItems = new WorkItemService(server);
            new ProcessService(server).AddProcessArea("_pa1", "Project", null, false);
        }

        private static ContributionProperty Url(string url)
        {
            // A contribution property carrying a link under IBuildResultContribution.URL.
            return new ContributionProperty { Name = IBuildResultContribution.URL, Value = url };
        }

        /// <summary>
        /// Reuses the ids "_r1", "_d1" and "_c1" on every call, so each test opens a result only
        /// once.
        /// </summary>
        private BuildResultWrapper OpenResult(params BuildResultContribution[] contributions)
        {
            BuildResultRecordDTO record = Result("_r1", Definition("_d1", "nightly", "_pa1"), null, "COMPLETED");
            // The result refers to its contributions by handle, and AddItem stores them under that
            // same id.
            record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c1" };
            build.AddResult(record);
            build.AddItem("_c1", new BuildResultContributions { Contributions = contributions });
            return buildClient.GetBuildResultWrapper(repo, "_r1", null);
        }

        [Fact]
        public void TheWorkItemsOfAResultAreTheNumbersInItsLinksOfTheType()
        {
            string included = IBuildResultContribution.INCLUDED_WORKITEMS;
            // Five links: 7 by name, 9 inside a web view URL, 7 again, one by item id rather than
            // number, and 8 under the reported type.
            BuildResultWrapper result = OpenResult(
                Contribution(included, null, null, null, Url(server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/7")),
                Contribution(included, null, null, null, Url(server.Url + "web/projects/p#action=com.ibm.team.workitem.viewWorkItem&id=9")),
                Contribution(included, null, null, null, Url(server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/7")),
                Contribution(included, null, null, null, Url(server.Url + "resource/itemOid/com.ibm.team.workitem.WorkItem/_wi3")),
                Contribution(IBuildResultContribution.REPORTED_WORKITEMS, null, null, null, Url(server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/8")));

            WorkItemBuildCommandHandler.BuildWorkItems includedItems = WorkItemBuildCommandHandler.GetWorkItems(result, included, null);
            WorkItemBuildCommandHandler.BuildWorkItems reported = WorkItemBuildCommandHandler.GetWorkItems(result, IBuildResultContribution.REPORTED_WORKITEMS, null);

            // The repeated 7 appears once, the itemOid link gives no number, and the reported link
            // is left out.
            Assert.Equal(new[] { "7", "9" }, includedItems.Ids);
            // The project area is the one of the result's definition.
            Assert.Equal("_pa1", includedItems.ProjectArea.DTO.ItemId);
            Assert.Equal(new[] { "8" }, reported.Ids);
        }

        [Fact]
        public void WorkItemsAssociatedWithTheResultAreListedWhenTheEditorReadsItAgain()
        {
            // Given to the build service before the editor is created from the result.
            build.WorkItems = workItems;
            BuildResultEditorData editor = new BuildResultEditorData(null, OpenResult(
                Contribution(IBuildResultContribution.REPORTED_WORKITEMS, null, null, null, Url(server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/3"))));
            // Added after the editor exists; only the associations below use them.
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 5, ItemId = "_wi5", ProjectAreaId = "_pa1", Summary = "Broken build" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 6, ItemId = "_wi6", ProjectAreaId = "_pa1", Summary = "Flaky test" });

            WorkItemBuildCommandHandler.AssociateWorkItem(editor.GetBuildResultWrapper(), "_wi5", null);
            WorkItemBuildCommandHandler.AssociateWorkItem(editor.GetBuildResultWrapper(), "_wi6", null);
            // A work item that is gone is not associated (the handler reports the error).
            Record.Exception(() => WorkItemBuildCommandHandler.AssociateWorkItem(editor.GetBuildResultWrapper(), "_gone", null));
            // As the work items tab does on the associated event.
            editor.SetWorkItemContributionData(null, editor.RefetchBuildResultWrapper(new NullProgressMonitor()));

            // Numbers parsed from each listed URL: 3 from the original contribution, then 5 and 6;
            // "_gone" added nothing.
            Assert.Equal(new int?[] { 3, 5, 6 }, editor.WorkItemReportedViewObj.WorkItemsList.Select(w => WorkItemURIUtil.GetId(w.URL)));
            // The handler reads the same numbers, as strings, from the refetched result.
            Assert.Equal(new[] { "3", "5", "6" }, WorkItemBuildCommandHandler.GetWorkItems(editor.GetBuildResultWrapper(), IBuildResultContribution.REPORTED_WORKITEMS, null).Ids);
        }
    }
}
