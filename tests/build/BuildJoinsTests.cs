using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.ibm.team.build;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.client;
using com.ibm.team.build.common.model;
using com.ibm.team.build.data;
using com.ibm.team.build.events;
using com.ibm.team.build.rest;
using com.ibm.team.build.service.rest;
using com.ibm.team.build.ui.editors.buildresult;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.build.commands;
using stubs.RepositoryServer;
using Xunit;
using BuildResultContributionType = com.ibm.team.build.client.BuildResultContributionType;

namespace Tests.build
{
    /// <summary>
    /// The build jobs as the build UI (004) starts them: the work item links of the build result
    /// editor (whose clicks 042 handles), and the web page of a build's snapshot (010); against
    /// the stand-in.
    /// </summary>
    [Collection("repository")]
    public class BuildJoinsTests : BuildTestBase
    {
        public BuildJoinsTests()
        {
            new ProcessService(server).AddProcessArea("_pa1", "My Project", null, false);
        }

        private BuildResultEditorData OpenResult(params BuildResultContribution[] contributions)
        {
            BuildResultRecordDTO record = Result("_r1", Definition("_d1", "nightly", "_pa1"), null, "COMPLETED");
            record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c1" };
            build.AddResult(record);
            build.AddItem("_c1", new BuildResultContributions { Contributions = contributions });
            return new BuildResultEditorData(null, buildClient.GetBuildResultWrapper(repo, "_r1", null));
        }

        private static ContributionProperty Url(string url)
        {
            return new ContributionProperty { Name = IBuildResultContribution.URL, Value = url };
        }

        [Fact]
        public void AWorkItemLinkOfTheResultEditorAsksForTheWorkItemsOfItsKindOfTheResultAsLastRead()
        {
            BuildResultEditorData data = OpenResult(
                Contribution(IBuildResultContribution.INCLUDED_WORKITEMS, null, null, null, Url(server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/7")),
                Contribution(IBuildResultContribution.REPORTED_WORKITEMS, null, null, null, Url(server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/8")));
            URLItem included = data.WorkItemIncludedViewObj.WorkItemsList.Single();
            URLItem reported = data.WorkItemReportedViewObj.WorkItemsList.Single();
            // The events that 042's BRWorkItemClickEventSubscriber handles (it shows them in the
            // work item explorer, which needs the IDE).
            List<string> clicks = new List<string>();
            EventHandler<BuildResultEditorClickEventArgs> onIncluded = (s, e) => clicks.Add("included " + e.Wrapper.ItemId + " " + e.Wrapper.Tags);
            EventHandler<BuildResultEditorClickEventArgs> onReported = (s, e) => clicks.Add("reported " + e.Wrapper.ItemId + " " + e.Wrapper.Tags);
            BuildsEventMediator.DefaultInstance.WorkItemsIncludedClickEvent += onIncluded;
            BuildsEventMediator.DefaultInstance.WorkItemsReportedClickEvent += onReported;
            try
            {
                included.Handler(null);
                reported.Handler(null);
                // A link still shown after the result was tagged and read again asks about the
                // result as read again.
                buildClient.TagBuildResult(repo, "_r1", "rc1");
                data.SetWorkItemContributionData(null, data.RefetchBuildResultWrapper(new NullProgressMonitor()));
                included.Handler(null);
            }
            finally
            {
                BuildsEventMediator.DefaultInstance.WorkItemsIncludedClickEvent -= onIncluded;
                BuildsEventMediator.DefaultInstance.WorkItemsReportedClickEvent -= onReported;
            }

            Assert.Equal(new[] { "included _r1 ", "reported _r1 ", "included _r1 rc1" }, clicks);
        }

        [Fact]
        public void TheSnapshotPageOfABuildIsInItsProjectAreaUnderTheRepository()
        {
            MethodInfo worker = typeof(ScmBuildCommandHandler).GetMethod("WorkerGetBuildSnapshot", BindingFlags.NonPublic | BindingFlags.Static);
            BuildResultWrapper result = OpenResult(Contribution(BuildResultContributionType.SNAPSHOT, null, "_ss1")).GetBuildResultWrapper();

            // The stand-in's URL ends with "/", as a repository URL may.
            Assert.Equal(server.Url + "web/projects/My%20Project#action=com.ibm.team.scm.viewSnapshot&id=_ss1", worker.Invoke(null, new object[] { result, new NullProgressMonitor() }));

            // Once the build holds no snapshot, there is no page.
            build.AddItem("_c1", new BuildResultContributions { Contributions = new BuildResultContribution[0] });
            Assert.Null(worker.Invoke(null, new object[] { result, new NullProgressMonitor() }));
        }
    }
}
