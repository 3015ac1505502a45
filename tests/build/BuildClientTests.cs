using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.client.wrappers.compilation;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.build.common.model;
using com.ibm.team.build.rest;
using com.ibm.team.build.service.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository;
using com.ibm.team.scm;
using Xunit;

namespace Tests.build
{
    [Collection("repository")]
    public class BuildDefinitionAndEngineTests : BuildTestBase
    {
        [Fact]
        public void DefinitionsOfTheRepositoryAndOfAProjectArea()
        {
            // Before anything is seeded, the client reports no definitions as null, not as an
            // empty list.
            Assert.Null(buildClient.GetDefinitions(repo));
            BuildDefinition nightly = Definition("_d1", "nightly", "_pa1", Property("target", "all"));
            // Only nightly gets the "com.ibm.team.build.jazzscm" configuration element, which is
            // what HasScmConfiguration reads as true below.
            nightly.ConfigurationElements = new[] { new BuildConfigurationElement { ElementId = "com.ibm.team.build.jazzscm" } };
            build.AddDefinition(nightly);
            build.AddDefinition(Definition("_d2", "ci", "_pa1"));
            build.AddDefinition(Definition("_d3", "other", "_pa2"));
            build.AddResult(Result("_r1", nightly, null, "COMPLETED", "OK"));
            build.AddResult(Result("_r2", nightly, null, "COMPLETED", "ERROR"));
            build.AddResult(Result("_r3", nightly, null, "IN_PROGRESS", "OK"));

            Assert.Equal(new[] { "nightly", "ci", "other" }, buildClient.GetDefinitions(repo).Select(d => d.Id));
            List<BuildDefinitionWrapper> definitions = buildClient.GetDefinitionsWithReducedProfile(repo, "_pa1");
            Assert.Equal(new[] { "_d1", "_d2" }, definitions.Select(d => d.ItemId));
            // Nightly's status is ERROR, taken from a completed result: _r3 is still IN_PROGRESS
            // and does not count. The ci definition has no results, so its status is INVALID.
            Assert.Equal(new[] { "ERROR", "INVALID" }, definitions.Select(d => d.LastStatus.ToString()));
            Assert.Equal(new[] { true, false }, definitions.Select(d => d.HasScmConfiguration));
            Assert.Equal("all", definitions[0].Properties[0].Value);
            // The wrapper data names the owning project area, so _d2 carries "_pa1" even with the
            // reduced profile.
            Assert.Equal("_pa1", definitions[1].GetWrapperData().OwiningPA);
        }

        [Fact]
        public void EnginesOfAProjectAreaWithTheirState()
        {
            BuildEngine idle = Engine("_e1", "_pa1", true), busy = Engine("_e2", "_pa1", true);
            build.AddEngine(idle);
            build.AddEngine(busy);
            build.AddEngine(Engine("_e3", "_pa1", false));
            build.AddEngine(Engine("_e4", "_pa2", true));
            BuildDefinition definition = Definition("_d1", "nightly", "_pa1");
            build.AddResult(Result("_r1", definition, busy, "IN_PROGRESS"));
            build.AddResult(Result("_r2", definition, idle, "COMPLETED"));

            // _e2 is BUSY because its result is IN_PROGRESS, _e1 is IDLE with only a completed
            // one, and _e3 is INACTIVE from the false flag. _e4 belongs to _pa2, so it is left
            // out, and ids take an "engine" prefix before the item id.
            Assert.Equal(new[] { "engine_e1:IDLE", "engine_e2:BUSY", "engine_e3:INACTIVE" },
                buildClient.GetEngines(repo, "_pa1").Select(e => e.Id + ":" + e.EngineStatus));
        }
    }

    [Collection("repository")]
    public class BuildResultAndQueueTests : BuildTestBase
    {
        [Fact]
        public void ResultsOfADefinitionAndOfAnEngine()
        {
            BuildDefinition nightly = Definition("_d1", "nightly", "_pa1"), ci = Definition("_d2", "ci", "_pa1");
            BuildEngine first = Engine("_e1", "_pa1", true), second = Engine("_e2", "_pa1", true);
            BuildResultRecordDTO record = Result("_r1", nightly, first, "COMPLETED", "OK", 40);
            record.BuildResult.Label = "L1";
            record.BuildResult.Tags = "a";
            record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c1" };
            record.BuildResult.BuildActivities = new BuildItemHandle { ItemId = "_a1" };
            record.Requestor = new RequestorDTO { Name = "Alice" };
            // A negative PercentComplete is asserted below to come back as 0.
            record.PercentComplete = -5;
            // "test" starts at 9, after "compile" at 5, and is the activity expected as
            // CurrentActivity.
            record.CurrentBuildActivities = new[] { new BuildActivity { Label = "compile", StartTime = 5 }, new BuildActivity { Label = "test", StartTime = 9 } };
            record.BuildRequests = new[] { new BuildRequest { BuildDefinitionInstance = new BuildDefinitionInstance { Properties = new[] { Property("target", "all") } } } };
            build.AddResult(record);
            build.AddResult(Result("_r2", nightly, second, "COMPLETED", "OK", 60));
            build.AddResult(Result("_r3", ci, first, "IN_PROGRESS"));

            List<BuildResultWrapper> ofDefinition = buildClient.GetBuildResultsWithReducedProfile(repo, "_d1", true);
            Assert.Equal(new[] { "_r1", "_r2" }, Ids(ofDefinition));
            BuildResultWrapper result = ofDefinition[0];
            // EstimatedCompletion 50 equals the mean of the 40 and 60 given to nightly's two
            // completed results, and History 2 counts those results. Requestor is the requestor's
            // name, and the definition, engine, project area, contributions and activities come
            // through as ids.
            Assert.Equal(new object[] { "L1", "a", "Alice", "test", 0, 50L, 2, "nightly", "engine_e1", "_pa1", "_c1", "_a1" },
                new object[] { result.Label, result.Tags, result.Requestor, result.CurrentActivity, result.PercentComplete, result.EstimatedCompletion,
                    result.History, result.BuildDefinitonId, result.BuildEngineId, result.OwningProjectAreaUUID, result.BuildResultContributionsItemId, result.BuildActivityId });
            Assert.Equal("target", result.BuildResultProperties.Single().Name);

            // With false the id is read as an engine: _e1 ran _r1 of nightly and _r3 of ci.
            Assert.Equal(new[] { "_r1", "_r3" }, Ids(buildClient.GetBuildResultsWithReducedProfile(repo, "_e1", false)));
            // The id list narrows the definition's results to _r2 alone.
            Assert.Equal(new[] { "_r2" }, Ids(BuildClient.GetBuildResults(repo, "_d1", new[] { "_r2" }, null)));
            // An empty id list gives null rather than an empty list.
            Assert.Null(buildClient.GetBuildResultsWithReducedProfile(repo, "_d1", new string[0]));
            Assert.Equal(new[] { "_r1", "_r3" }, Ids(buildClient.GetBuildResultItemIds(repo, "_e1", false)));
        }

        [Fact]
        public void QueueOfAProjectAreaAndActivityOfAnEngine()
        {
            BuildDefinition nightly = Definition("_d1", "nightly", "_pa1"), other = Definition("_d2", "other", "_pa2");
            BuildEngine first = Engine("_e1", "_pa1", true), second = Engine("_e2", "_pa1", true);
            build.AddResult(Result("_r1", nightly, first, "NOT_STARTED"));
            build.AddResult(Result("_r2", nightly, second, "IN_PROGRESS"));
            build.AddResult(Result("_r3", nightly, first, "COMPLETED"));
            build.AddResult(Result("_r4", other, first, "IN_PROGRESS"));

            List<BuildResultWrapper> queue = buildClient.GetBuildQueue(repo, "_pa1");
            // The queue of _pa1 holds its NOT_STARTED and IN_PROGRESS results: _r3 is completed,
            // and _r4 belongs to a definition of _pa2.
            Assert.Equal(new[] { "_r1", "_r2" }, Ids(queue));
            Assert.True(BuildResultWrapper.IsPending(queue[0]) && BuildResultWrapper.InProgress(queue[1]));
            // An engine's activity crosses project areas (_r4 is of _pa2) but still leaves out the
            // completed _r3.
            Assert.Equal(new[] { "_r1", "_r4" }, Ids(buildClient.GetBuildActivity(repo, "_e1")));
            // A project area without queued results gives null.
            Assert.Null(buildClient.GetBuildQueue(repo, "_pa3"));
        }

        [Fact]
        public void ActivityOfAnEngineWithAResultThatHasNoAverageData()
        {
            BuildEngine engine = Engine("_e1", "_pa1", true);
            // A result with no definition has no history to average, yet it must still be listed
            // next to one that has.
            build.AddResult(Result("_r1", null, engine, "IN_PROGRESS"));
            build.AddResult(Result("_r2", Definition("_d1", "nightly", "_pa1"), engine, "NOT_STARTED"));

            Assert.Equal(new[] { "_r1", "_r2" }, Ids(buildClient.GetBuildActivity(repo, "_e1")));
        }
    }

    [Collection("repository")]
    public class BuildRequestTests : BuildTestBase
    {
        [Fact]
        public void ARequestWithPropertyOverridesIsQueued()
        {
            build.AddDefinition(Definition("_d1", "nightly", "_pa1", Property("target", "all"), Property("debug", "false"), Property("extra", "x")));
            build.AddEngine(Engine("_e1", "_pa1", true));

            // Properties keep the definition's order: target, debug, extra.
            List<BuildPropertyData> properties = buildClient.getBuildPropertiesFromDefinition(repo, "_d1");
            BuildPropertyData target = properties[0];
            // With the value set to the hidden marker, the internal value "release" is what the
            // request must carry.
            target.Value = BuildPropertyData.DEFAULT_HIDDEN_VALUE;
            target.InternalValue = "release";
            // "added" is a new property and "extra" (properties[2]) is in the list of properties
            // to remove, so neither keeps its definition form.
            buildClient.PostBuildRequest(repo, "nightly", true,
                new List<BuildPropertyData> { target, new BuildPropertyData("added", "1", "") }, new List<BuildPropertyData> { properties[2] });

            BuildResultWrapper queued = Assert.Single(buildClient.GetBuildQueue(repo, "_pa1"));
            Assert.True(queued.PersonalBuild);
            Assert.Equal("builder", queued.Requestor);
            // The untouched debug comes first, then the overridden target, then the added
            // property, and extra is gone.
            Assert.Equal(new[] { "debug=false", "target=release", "added=1" }, queued.BuildResultProperties.Select(p => p.Name + "=" + p.Value));
        }

        [Fact]
        public void ARequestThatTheServerRefusesFails()
        {
            // No engine is added for _pa1 here, unlike the test above, so the server has no engine
            // to take a request.
            build.AddDefinition(Definition("_d1", "nightly", "_pa1"));
            List<BuildPropertyData> none = new List<BuildPropertyData>();

            buildClient.BuildRequestCheck(repo, "_d1");
            // The request check only calls the definition's requestcheck resource; its path is
            // what is checked.
            Assert.Equal("resource/virtual/build/definition/_d1/requestcheck", LastRequest().Path);
            // The server's refusal comes back as the exception's message.
            Assert.Equal("NO_SUPPORT_ENGINES", Assert.Throws<TeamRepositoryException>(() => buildClient.PostBuildRequest(repo, "nightly", false, none, none)).Message);
            // A definition id the repository does not have fails the same way.
            Assert.Throws<TeamRepositoryException>(() => buildClient.PostBuildRequest(repo, "unknown", false, none, none));
            // No refused request leaves a result in the queue.
            Assert.Null(buildClient.GetBuildQueue(repo, "_pa1"));
        }
    }

    [Collection("repository")]
    public class BuildResultChangeTests : BuildTestBase
    {
        private readonly BuildDefinition definition = Definition("_d1", "nightly", "_pa1");

        [Fact]
        public void CancelAbandonAndTagResults()
        {
            BuildResultRecordDTO running = Result("_r1", definition, null, "IN_PROGRESS");
            running.BuildResult.Tags = "a";
            build.AddResult(running);
            build.AddResult(Result("_r2", definition, null, "NOT_STARTED"));

            // Abandoning the running _r1 makes it INCOMPLETE, while cancelling the not started _r2
            // makes it CANCELED.
            buildClient.AbandonBuild(repo, "_r1");
            buildClient.CancelBuild(repo, "_r2");
            buildClient.TagBuildResult(repo, "_r1", "b, a");
            // The tags "b, a" merge with the existing "a" into "a,b": spaces are trimmed,
            // duplicates dropped and the result sorted.
            Assert.Equal(new[] { "_r1 INCOMPLETE a,b", "_r2 CANCELED " },
                BuildClient.GetBuildResults(repo, "_d1", null, null).Select(r => r.ItemId + " " + r.BuildState + " " + r.Tags));

            // With true the tags are replaced outright, so "a,b" becomes "c".
            buildClient.UpdateBuildResult(repo, "_r1", "c", true);
            Assert.Equal("c", BuildClient.GetBuildResults(repo, "_d1", new[] { "_r1" }, null)[0].Tags);
        }

        [Fact]
        public void DeleteAResultUnlessItIsKept()
        {
            build.AddResult(Result("_r1", definition, null, "COMPLETED"));
            BuildResultRecordDTO kept = Result("_r2", definition, null, "COMPLETED");
            kept.BuildResult.DeleteAllowed = false;
            build.AddResult(kept);

            buildClient.DeleteBuildResult(repo, "_r1");
            // A delete is sent as an HTTP DELETE on the result's resource.
            Assert.Equal("DELETE resource/virtual/build/result/_r1", LastRequest().Method + " " + LastRequest().Path);
            // A refused delete raises.
            Assert.Throws<TeamRepositoryException>(() => buildClient.DeleteBuildResult(repo, "_r2"));
        }
    }

    [Collection("repository")]
    public class BuildResultDetailTests : BuildTestBase
    {
        /// <summary>
        /// Seeds one completed result _r1 of nightly whose contributions item _c1 holds the given
        /// contributions, and whose build request carries target=all for
        /// GetBuildPropertiesFromResult.
        /// </summary>
        private void AddResult(params BuildResultContribution[] contributions)
        {
            BuildResultRecordDTO record = Result("_r1", Definition("_d1", "nightly", "_pa1"), null, "COMPLETED");
            record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c1" };
            record.BuildRequests = new[] { new BuildRequest { BuildDefinitionInstance = new BuildDefinitionInstance { Properties = new[] { Property("target", "all") } } } };
            build.AddResult(record);
            build.AddItem("_c1", new BuildResultContributions { Contributions = contributions });
        }

        [Fact]
        public void PropertiesContributionsSnapshotWorkspaceAndWorkItems()
        {
            // Five contributions: a log with a file name property, a snapshot, a workspace, and
            // the included and reported work items, each work item given by its URL property.
            AddResult(Contribution(IBuildResultContribution.LOG, null, "_l1", "_log",
                    new ContributionProperty { Name = BuildContributionExtendedPropType.FILE_NAME, Value = "build.log" }),
                Contribution("buildSnapshot", null, "_ss"),
                Contribution("buildWorkspace", null, "_ws"),
                Contribution(IBuildResultContribution.INCLUDED_WORKITEMS, null, null, null, new ContributionProperty { Name = IBuildResultContribution.URL, Value = "wi/7" }),
                Contribution(IBuildResultContribution.REPORTED_WORKITEMS, null, null, null, new ContributionProperty { Name = IBuildResultContribution.URL, Value = "wi/8" }));
            build.AddItem("_ss", new BaselineSet { ItemId = "_ss" });

            BuildResultWrapper result = buildClient.GetBuildResultWrapper(repo, "_r1", null);
            Assert.Equal(5, result.BuildResultContributionWrappers.Count);
            // The log is the first wrapper of the presentation list.
            BuildResultContributionWrapper log = result.PresentationBuildResultContributionWrappers[0];
            // The log's content URI is the server URL followed by "resource/content/" and the
            // content id.
            Assert.Equal(new[] { "build.log", server.Url + "resource/content/_log" }, new[] { log.getFileNamePropVal(), log.getContentURI() });
            Assert.Equal("target=all", buildClient.GetBuildPropertiesFromResult(repo, "_r1", null).Select(p => p.Name + "=" + p.Value).Single());

            BuildSnapshotWrapper snapshot = buildClient.GetBuildSnapshotWrapper(repo, "_c1");
            Assert.Equal("_ss/_ws", snapshot.ItemId + "/" + snapshot.OwningWorkspaceItemId);
            // The snapshot can be found from the contributions item id or from the result's
            // contribution wrappers, and both give the same snapshot and workspace ids.
            snapshot = buildClient.GetBuildSnapshotWrapper(repo, result.BuildResultContributionWrappers, null);
            Assert.Equal("_ss/_ws", snapshot.ItemId + "/" + snapshot.OwningWorkspaceItemId);
            Assert.Equal("_ws", buildClient.GetBuildWorkspace(repo, "_c1"));
            Assert.Equal("_ss", buildClient.GetBuildSnapshot(repo, "_ss").ItemId);
            Assert.Equal(new[] { "wi/7" }, buildClient.GetWorkItemsIncludedInBuild(repo, "_r1", null));
            Assert.Equal(new[] { "wi/8" }, buildClient.GetWorkItemsReportedInBuild(repo, "_r1", null));
        }

        [Fact]
        public void ActivitiesLogAndDownload()
        {
            build.AddItem("_a1", new BuildActivities { Activities = new[] {
                new BuildActivity { UniqueId = "1", Label = "fetch", StartTime = 10, TimeTaken = 5, ChildActivityIds = new[] { new BuildActivityId { Id = "2" } } } } });
            BuildActivityWrapper activity = buildClient.GetBuildResultActivityWrappers(repo, "_a1", null).Single();
            // EndTime 15 is the start time 10 plus the 5 taken, and child ids come from
            // ChildActivityIds.
            Assert.Equal("1 fetch 15 2", activity.Id + " " + activity.Label + " " + activity.EndTime + " " + string.Join(",", activity.ChildActivityIds));

            build.AddContent("_log", "line1\nline2");
            // Content is split into lines, while GetContentString keeps the newline between them.
            Assert.Equal(new[] { "line1", "line2" }, buildClient.GetContent(repo, "_log"));
            Assert.Equal("line1\nline2", buildClient.GetContentString(repo, "_log"));
            Reporter reporter = new Reporter();
            // The same content streams as bytes to the reporter, which decodes them as UTF-8.
            buildClient.GetContent(repo, "_log", null, reporter);
            Assert.Equal("line1\nline2", reporter.Text.ToString());
            // Content that the repository does not have raises.
            Assert.Throws<TeamRepositoryException>(() => buildClient.GetContentString(repo, "_missing"));
        }

        [Fact]
        public void JUnitTestsByComponentSuiteAndClass()
        {
            string junit = IBuildResultContribution.JUNITTESTSUITE;
            AddResult(Contribution(junit, "core", "_s1"), Contribution(junit, "core", "_s2"), Contribution(junit, null, "_s3"));
            build.AddItem("_s1", new JUnitTestSuiteContribution { TestSuiteClassName = "ASuite", TestCount = 3, FailureCount = 1,
                TestClasses = new[] { new JUnitTestClass { ItemId = "_k1" } } });
            build.AddItem("_s2", new JUnitTestSuiteContribution { TestCount = 2, ErrorCount = 1 });
            build.AddItem("_s3", new JUnitTestSuiteContribution { TestCount = 1 });
            build.AddItem("_k1", new JUnitTestClass { ItemId = "_k1", ClassName = "ATest", TestCount = 2, FailureCount = 1, TestCases = new[] {
                new JUnitTestCase { Name = "t1", Failure = true, FailureData = new BuildContent { ContentId = "_f1" } }, new JUnitTestCase { Name = "t2" } } });
            BuildResultWrapper result = buildClient.GetBuildResultWrapper(repo, "_r1", null);

            List<JUnitTestComponentWrapper> components = buildClient.GetBuildResultJUnitTestComponents(repo, "_c1", result.BuildResultContributionWrappers, null);
            // Suites group by component: core sums _s1 and _s2 to 3+2 tests, 1 failure and 1
            // error. _s3 has no component and is named "no component".
            Assert.Equal(new[] { "core 5/1/1 _s1,_s2", "no component 1/0/0 _s3" }, components.Select(c =>
                c.ComponentName + " " + c.TestCount + "/" + c.FailureCount + "/" + c.ErrorCount + " " + string.Join(",", c.ItemIds)));
            JUnitTestContributionWrapper suite = buildClient.GetBuildResultJUnitTestContributions(repo, components[0].ItemIds, null)[0];
            Assert.Equal("ASuite _k1", suite.TestContributionName + " " + string.Join(",", suite.JUnitTestClassItemIds));
            JUnitTestClassWrapper testClass = buildClient.GetBuildResultJUnitTestClassWrappers(repo, suite.JUnitTestClassItemIds, null).Single();
            // Only t1 failed and has failure content _f1, so t2 has no content id.
            Assert.Equal(new[] { "ATest t1 True _f1", "ATest t2 False " },
                testClass.TestCaseWrappers.Select(t => testClass.TestClassName + " " + t.Name + " " + t.Failure + " " + t.FailureContentId));
        }

        [Fact]
        public void CompileResultsByComponentContributionAndPackage()
        {
            string compile = IBuildResultContribution.COMPILATION;
            AddResult(Contribution(compile, "core", "_cc1"), Contribution(compile, "core", "_cc2"), Contribution(compile, "", "_cc3"));
            build.AddItem("_cc1", new CompileContribution { CompilePackages = new[] { new CompilePackage { ItemId = "_p1", ErrorCount = 2, WarningCount = 1 } },
                Errors = new BuildContent { ContentId = "_err" } });
            build.AddItem("_cc2", new CompileContribution { CompilePackages = new[] { new CompilePackage { ItemId = "_p2", WarningCount = 3 } } });
            build.AddItem("_cc3", new CompileContribution());
            build.AddItem("_p1", new CompilePackage { PackageName = "com.a", ErrorCount = 2, WarningCount = 1, SubCompilePackages = new[] { new CompilePackage { ItemId = "_p3" } },
                CompileSources = new[] { new CompileSource { SourceName = "A.cs", ErrorCount = 2, Errors = new[] { new CompileProblem { LineNumber = 4, MessageText = "bad" } } } } });
            build.AddItem("_p2", new CompilePackage { PackageName = "com.b", WarningCount = 3 });
            build.AddContent("_err", "2 errors");

            List<CompileComponentWrapper> components = buildClient.GetBuildResultCompileContributionWrappers(repo, "_c1", null);
            // Core sums its packages to 2 errors and 1+3 warnings, and an empty component name
            // also becomes "no component". The lines are sorted first, so the assertion does not
            // rest on the order of components.
            Assert.Equal(new[] { "core 2/4 _cc1,_cc2", "no component 0/0 _cc3" }, components.Select(c =>
                c.Name + " " + c.ErrorCount + "/" + c.WarningCount + " " + string.Join(",", c.CompileContributionWrappers.Select(w => w.ItemId))).OrderBy(s => s));
            List<CompileContributionWrapper> contributions = components.Single(c => c.Name == "core").CompileContributionWrappers;
            // Only after the update do the contribution wrappers hold their package ids and the
            // text of their error content.
            buildClient.UpdateCompileContributionWrappers(repo, contributions, null);
            // _cc1 shows its errors content "2 errors", and _cc2, which has no errors content,
            // shows none.
            Assert.Equal(new[] { "_p1 2 errors", "_p2 " }, contributions.Select(c => string.Join(",", c.CompilePackageItemIds) + " " + c.ErrorData));

            List<CompilePackageWrapper> packages = buildClient.GetBuildResultCompilePackagesFromContributions(repo, contributions, null);
            Assert.Equal(new[] { "com.a", "com.b" }, packages.Select(p => p.PackageName));
            CompileSourceWrapper source = packages[0].SourceWrappers.Single();
            // A package's sources carry their problems with line and message, and its sub-packages
            // are given by id.
            Assert.Equal("A.cs 4 bad _p3", source.FileName + " " + source.ErrorsWrappers[0].LineNumber + " " + source.ErrorsWrappers[0].MessageText + " " + packages[0].SubCompilePackageIds.Single());
        }

        /// <summary>
        /// Collects what GetContent streams, appending each chunk as UTF-8 text and returning true
        /// with no exception.
        /// </summary>
        private class Reporter : IBytesReporter
        {
            public readonly StringBuilder Text = new StringBuilder();

            public bool ReportBytes(byte[] bytes, out Exception exp)
            {
                exp = null;
                Text.Append(Encoding.UTF8.GetString(bytes));
                return true;
            }
        }
    }
}
