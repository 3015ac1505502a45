/*
 * Exercises the build result editor's tabs and the results view against a server seeded per test.
 * OpenResult registers a completed result "_r1" whose contributions and activities live in
 * separate items "_c1" and "_a1", then opens editor data on the wrapper the build client reads
 * back. A test fills or replaces those items and then calls the tab's Set method, so data added
 * after opening is seen as long as the tab reads it afterwards. The download and results view
 * tests work on the build client and view objects directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.common.model;
using com.ibm.team.build.data;
using com.ibm.team.build.rest;
using com.ibm.team.build.service.rest;
using com.ibm.team.build.ui.editors.buildresult;
using com.ibm.team.build.util;
using com.ibm.team.foundation.core.operationrunner;
using Xunit;

namespace Tests.build
{
    /// <summary>
    /// The build UI's data jobs (004) as its views and editor tabs run them, against the stand-in.
    /// </summary>
    [Collection("repository")]
    public class BuildUITests : BuildTestBase
    {
        private static readonly ContributionProperty[] None = new ContributionProperty[0];

        private BuildResultEditorData OpenResult(params BuildResultContribution[] contributions)
        {
            // Definition "_d1" in project area "_pa1", with no engine.
            BuildResultRecordDTO record = Result("_r1", Definition("_d1", "nightly", "_pa1"), null, "COMPLETED");
            // The result refers to its contributions and activities only by handle; the items
            // behind the handles are added separately, so a test can add or replace them later.
            record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c1" };
            record.BuildResult.BuildActivities = new BuildItemHandle { ItemId = "_a1" };
            build.AddResult(record);
            build.AddItem("_c1", new BuildResultContributions { Contributions = contributions });
            // The wrapper is read through the client here, before any tab is filled.
            return new BuildResultEditorData(null, buildClient.GetBuildResultWrapper(repo, "_r1", null));
        }

        private static ContributionProperty Prop(string name, string value)
        {
            return new ContributionProperty { Name = name, Value = value };
        }

        [Fact]
        public void ActivitiesTabListsChildrenUnderTheirParentAndCopiesTabSeparated()
        {
            BuildResultEditorData data = OpenResult();
            // Activity "3" is listed at the top level and also as a child of "1"; the view has to
            // show it once, under its parent, instead of after "2".
            build.AddItem("_a1", new BuildActivities { Activities = new[] {
                new BuildActivity { UniqueId = "1", Label = "fetch", TimeTaken = 61000, ChildActivityIds = new[] { new BuildActivityId { Id = "3" } } },
                new BuildActivity { UniqueId = "2", Label = "test" },
                new BuildActivity { UniqueId = "3", Label = "compile" } } });

            // Reads the activities item only now, after it was added above.
            data.SetActivitiesTabData(new NullProgressMonitor());

            // A child is indented by four spaces and follows its parent, so the order is fetch,
            // compile, test rather than the input order.
            Assert.Equal(new[] { "fetch", "    compile", "test" }, data.BrActivityViewObject.Activities.Select(a => a.Label));
            // Copying the first two rows gives tab-separated columns with one row per line.
            string copy = BuildActivityViewObject.getCopyStrings(data.BrActivityViewObject.Activities.Take(2).ToList());
            // The first row's label, then its third column where 61000 ms reads as 00:01:01, then
            // the second line's label, which is copied without the indentation shown in the view.
            Assert.Equal(new[] { "fetch", "00:01:01", "compile" }, new[] { copy.Split('\t')[0], copy.Split('\t')[2].Split('\r', '\n')[0], copy.Split('\n')[1].Split('\t')[0] });
        }

        [Fact]
        public void LogsTabListsTheLogContributionsSortedByLabelThenName()
        {
            // Two logs and one artifact; only the two logs should reach the tab.
            BuildResultEditorData data = OpenResult(
                Contribution(IBuildResultContribution.LOG, "core", "_l1", "_log1", Prop(BuildContributionExtendedPropType.FILE_NAME, "b.log")),
                Contribution(IBuildResultContribution.ARTIFACT, "core", "_x1", "_zip"),
                Contribution(IBuildResultContribution.LOG, "ui", "_l2", null, Prop(BuildContributionExtendedPropType.EXTERNAL_LINK, "http://logs/ui")));

            data.SetLogContributorTabData(null, new NullProgressMonitor());

            var logs = data.LogViewObject.Downloads;
            // The first log takes its name from FILE_NAME and its content id from the
            // contribution, the second has neither but carries the external link; the description
            // is the component name.
            Assert.Equal(new[] { "b.log|core|_log1|", "|ui||http://logs/ui" }, logs.Select(d => d.Name + "|" + d.Description + "|" + d.ContentId + "|" + d.URL));
            // The sorter orders these two by label, and the labels come from the item ids as
            // label_l1 and label_l2.
            logs.Sort(new DownloadItemSorter());
            Assert.Equal(new[] { "label_l1", "label_l2" }, logs.Select(d => d.Label));
        }

        [Fact]
        public void TestsTabHasErrorItemsOnlyWhenAComponentFails()
        {
            string junit = IBuildResultContribution.JUNITTESTSUITE;
            BuildResultEditorData data = OpenResult(Contribution(junit, "core", "_s1"), Contribution(junit, "ui", "_s2"));
            // Component core runs 3 tests with no errors, while ui runs 2 tests with 1 error.
            build.AddItem("_s1", new JUnitTestSuiteContribution { TestCount = 3 });
            build.AddItem("_s2", new JUnitTestSuiteContribution { TestCount = 2, ErrorCount = 1 });

            // Reading the test data and applying it to the view are two separate steps.
            data.SetTestContributorData(null, data.GetTestContributionData(new NullProgressMonitor()));

            Assert.Equal(new[] { "core", "ui" }, data.TestsViewObject.ComponentWrappers.Select(c => c.ComponentName));
            Assert.True(data.TestsViewObject.HasErrorItems());
            // Applying only the core wrapper drops the failing component, so no error items
            // remain.
            data.SetTestContributorData(null, data.TestsViewObject.ComponentWrappers.Take(1).ToList());
            Assert.False(data.TestsViewObject.HasErrorItems());
        }

        [Fact]
        public void WorkItemsTabFollowsTheLinksOfTheResultAsReadAgain()
        {
            // At first there is only an included link and the reported list is empty.
            BuildResultEditorData data = OpenResult(
                Contribution(IBuildResultContribution.INCLUDED_WORKITEMS, null, null, null, Prop(IBuildResultContribution.URL, "wi/7")));
            Assert.Equal(new[] { "wi/7" }, data.WorkItemIncludedViewObj.WorkItemsList.Select(w => w.URL));
            Assert.Empty(data.WorkItemReportedViewObj.WorkItemsList);

            // Replaces the contributions item after the editor opened; the tab sees the change
            // only once the result is fetched again.
            build.AddItem("_c1", new BuildResultContributions { Contributions = new[] {
                Contribution(IBuildResultContribution.REPORTED_WORKITEMS, null, null, null, Prop(IBuildResultContribution.URL, "wi/8")) } });
            // Both work item lists are rebuilt from the refetched result, which also empties the
            // included list.
            data.SetWorkItemContributionData(null, data.RefetchBuildResultWrapper(new NullProgressMonitor()));

            Assert.Empty(data.WorkItemIncludedViewObj.WorkItemsList);
            Assert.Equal(new[] { "wi/8" }, data.WorkItemReportedViewObj.WorkItemsList.Select(w => w.URL));
        }

        [Fact]
        public void DownloadWritesTheContentToTheStreamAndKeepsAWriteError()
        {
            // "line1\nline2" is 11 bytes, the length the downloader is given below.
            build.AddContent("_log", "line1\nline2");
            MemoryStream file = new MemoryStream();
            ContentDownloader downloader = new ContentDownloader(11, file, new NullProgressMonitor());
            buildClient.GetContent(repo, "_log", null, downloader);
            Assert.Equal("line1\nline2", Encoding.UTF8.GetString(file.ToArray()));
            Assert.Null(downloader.StreamException);

            // A read-only memory stream makes the write throw NotSupportedException; ReportBytes
            // returns false and keeps the exception in StreamException instead of throwing.
            downloader = new ContentDownloader(11, new MemoryStream(new byte[0], false), new NullProgressMonitor());
            Exception error;
            Assert.False(downloader.ReportBytes(new byte[] { 1 }, out error));
            Assert.IsType<NotSupportedException>(downloader.StreamException);
        }

        [Fact]
        public void ResultsViewShowsTheDefinitionsResultsLatestFirstOrThoseWithATag()
        {
            BuildDefinition nightly = Definition("_d1", "nightly", "_pa1");
            // Three nightly results with start times 10, 30 and 20, tagged "rc1, final", not
            // tagged, and "RC1".
            foreach (var r in new[] { Tuple.Create("_r1", 10L, "rc1, final"), Tuple.Create("_r2", 30L, (string)null), Tuple.Create("_r3", 20L, "RC1") })
            {
                BuildResultRecordDTO record = Result(r.Item1, nightly, null, "COMPLETED");
                record.BuildResult.BuildStartTime = r.Item2;
                record.BuildResult.Tags = r.Item3;
                build.AddResult(record);
            }
            // A result of another definition, which must not appear in either list.
            build.AddResult(Result("_r4", Definition("_d2", "ci", "_pa1"), null, "COMPLETED"));
            BuildDefinitionWrapper definition = new BuildDefinitionWrapper(server.Url, "nightly", "_d1", "_pa1");

            // With no tag, all three nightly results come back, latest start first: 30, 20, 10.
            Assert.Equal(new[] { "_r2", "_r3", "_r1" }, BuildResultViewObject.GetResults(definition, null, null).Select(r => r.Wrapper.ItemId));
            // The tag "rc1" matches "RC1" and one entry of the comma-separated "rc1, final", so
            // the match ignores case and looks inside tag lists; the untagged _r2 drops out.
            Assert.Equal(new[] { "_r3", "_r1" }, BuildResultViewObject.GetResults(definition, "rc1", null).Select(r => r.Wrapper.ItemId));
        }
    }
}
