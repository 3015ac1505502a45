/*
 * Runs the private static workers of ScmBuildCommandHandler through reflection against a build
 * service on a repository server. The workers cover requesting a build, tagging a result, getting
 * a build's snapshot and showing a build's changes. The server, repo, build service, clients and
 * the Definition, Result and Contribution helpers come from the base class and are used to seed
 * data. Tests that need snapshots first create a PendingChangesService on the server, then take
 * snapshots of workspace _ws through the filesystem client and link them to results as
 * contributions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.rest;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.build.service.rest;
using com.ibm.team.build.data;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.scm;
using BuildResultContributionType = com.ibm.team.build.client.BuildResultContributionType;
using stubs.RepositoryServer;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.build.commands;
using Tests.build;
using Xunit;

namespace Tests.scmbuild
{
    /// <summary>
    /// The build actions of 010 as its command handler's workers run them (after the dialogs),
    /// against the stand-in's build service.
    /// </summary>
    [Collection("repository")]
    public class ScmBuildTests : BuildTestBase
    {
        /// <summary>
        /// Finds a non-public static method by name and invokes it with the argument and a
        /// NullProgressMonitor, so each worker must take exactly those two parameters; exceptions
        /// the worker throws arrive wrapped in TargetInvocationException.
        /// </summary>
        private static T Run<T>(string worker, object argument)
        {
            MethodInfo method = typeof(ScmBuildCommandHandler).GetMethod(worker, BindingFlags.NonPublic | BindingFlags.Static);
            return (T)method.Invoke(null, new[] { argument, new NullProgressMonitor() });
        }

        [Fact]
        public void RequestingABuildQueuesAPersonalBuildWithTheChangedProperties()
        {
            build.AddDefinition(Definition("_d1", "nightly", "_pa1", Property("target", "all"), Property("extra", "x")));
            build.AddEngine(Engine("_e1", "_pa1", true));
            // The request changes target from all to release and deletes extra; only the changed
            // property should reach the queued build.
            BuildReqDataWrapper request = new BuildReqDataWrapper(new BuildDefinitionWrapper(server.Url, "nightly", "_d1", "_pa1"))
            {
                PersonalBuild = true,
                NewModifiedProperties = new List<BuildPropertyData> { new BuildPropertyData("target", "release", "release", "", null, null, null) { Status = BuildPropertyStatus.MODIFY } },
                RemovedProperties = new List<BuildPropertyData> { new BuildPropertyData("extra", "x", "") { Status = BuildPropertyStatus.DELETE } }
            };

            Run<object>("NewBuildRun", request);

            // Assert.Single also checks that exactly one build was queued for the project area.
            BuildResultWrapper queued = Assert.Single(buildClient.GetBuildQueue(repo, "_pa1"));
            Assert.True(queued.PersonalBuild);
            // The removed property is gone, and the modified one carries its new value.
            Assert.Equal(new[] { "target=release" }, queued.BuildResultProperties.Select(p => p.Name + "=" + p.Value));
        }

        [Fact]
        public void TaggingFetchesTheResultAgainAndTagsIt()
        {
            BuildDefinition definition = Definition("_d1", "nightly", "_pa1");
            build.AddResult(Result("_r1", definition, null, "COMPLETED"));
            BuildResultWrapper shown = BuildClient.GetBuildResults(repo, "_d1", new[] { "_r1" }, null)[0];
            TaggingBuildDataWrapper tagging = new TaggingBuildDataWrapper { Wrapper = shown, Tag = "release" };

            // The worker returns true on success and replaces the wrapper in the tagging data with
            // a freshly fetched one, as the NotSame check shows.
            Assert.True(Run<bool>("WorkerRunTagBuildResult", tagging));

            Assert.NotSame(shown, tagging.Wrapper);
            // The tag is read back from a new fetch, not from either wrapper.
            Assert.Equal("release", BuildClient.GetBuildResults(repo, "_d1", new[] { "_r1" }, null)[0].Tags);
        }

        [Fact]
        public void AResultThatIsGoneIsNotTagged()
        {
            BuildDefinition definition = Definition("_d1", "nightly", "_pa1");
            build.AddResult(Result("_r1", definition, null, "COMPLETED"));
            BuildResultWrapper shown = BuildClient.GetBuildResults(repo, "_d1", new[] { "_r1" }, null)[0];
            // Deleting the result after its wrapper was fetched leaves the wrapper pointing at a
            // result that no longer exists.
            buildClient.DeleteBuildResult(repo, "_r1");

            Assert.False(Run<bool>("WorkerRunTagBuildResult", new TaggingBuildDataWrapper { Wrapper = shown, Tag = "release" }));
            // The request list is read under its lock; no path contains "tag", so the worker stops
            // before tagging and returns false.
            lock (server.Requests) { Assert.DoesNotContain(server.Requests, r => r.Path.Contains("tag")); }
        }

        /// <summary>
        /// Seeds result _r1 of definition nightly, whose contributions item _c1 holds the given
        /// contributions, and returns the wrapper that a fetch of that result gives.
        /// </summary>
        private BuildResultWrapper ResultWithContributions(params BuildResultContribution[] contributions)
        {
            BuildResultRecordDTO record = Result("_r1", Definition("_d1", "nightly", "_pa1"), null, "COMPLETED");
            record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c1" };
            build.AddResult(record);
            build.AddItem("_c1", new BuildResultContributions { Contributions = contributions });
            return BuildClient.GetBuildResults(repo, "_d1", new[] { "_r1" }, null)[0];
        }

        private string Snapshot(string workspace, string name)
        {
            ParmsCreateSnapshot parms = new ParmsCreateSnapshot { workspace = new ParmsWorkspace { repositoryUrl = server.Url, workspaceItemId = workspace }, name = name };
            // Returns the item id of the new snapshot's baseline set so tests can compare ids.
            return FilesystemClient.DefaultInstance.CreateSnapshot(repo, parms, new NullProgressMonitor()).BaselineSet.ItemId;
        }

        [Fact]
        public void ANewWorkspaceOrStreamFromABuildStartsFromItsSnapshotAmongThoseOfItsWorkspace()
        {
            new PendingChangesService(server);
            Snapshot("_ws", "before");
            // The workspace has two snapshots, so the worker must pick the one named by the
            // result's snapshot contribution rather than any snapshot of the workspace.
            string taken = Snapshot("_ws", "build 7");
            BuildResultWrapper result = ResultWithContributions(
                Contribution(BuildResultContributionType.SNAPSHOT, null, taken), Contribution(BuildResultContributionType.BUILD_WORKSPACE, null, "_ws"));

            BaselineSet snapshot = Run<BaselineSet>("WorkerRunGetBuildSnapshot", result);

            Assert.Equal(taken, snapshot.ItemId);
        }

        [Fact]
        public void ShowChangesOfABuildComparesItsSnapshotWithThatOfTheDefinitionsPreviousCompletedBuild()
        {
            new PendingChangesService(server);
            BuildDefinition nightly = Definition("_d1", "nightly", "_pa1");
            Dictionary<string, string> snapshots = new Dictionary<string, string>();
            // The builds in order, an abandoned one between the two completed ones.
            foreach (string[] b in new[] { new[] { "_r1", "10", "COMPLETED" }, new[] { "_r2", "20", "INCOMPLETE" }, new[] { "_r3", "30", "COMPLETED" } })
            {
                // Start times 10, 20 and 30 set the build order; each build gets its own
                // contributions item, "_c" plus its id, holding its own snapshot and workspace
                // _ws.
                BuildResultRecordDTO record = Result(b[0], nightly, null, b[2]);
                record.BuildResult.BuildStartTime = long.Parse(b[1]);
                record.BuildResult.BuildResultContributions = new BuildItemHandle { ItemId = "_c" + b[0] };
                build.AddResult(record);
                snapshots[b[0]] = Snapshot("_ws", "build " + b[0]);
                build.AddItem("_c" + b[0], new BuildResultContributions { Contributions = new[] {
                    Contribution(BuildResultContributionType.SNAPSHOT, null, snapshots[b[0]]), Contribution(BuildResultContributionType.BUILD_WORKSPACE, null, "_ws") } });
            }
            // As the results view lists them, the latest first.
            List<BuildResultWrapper> shown = BuildResultViewObject.GetResults(new BuildDefinitionWrapper(server.Url, "nightly", "_d1", "_pa1"), null, null).Select(r => r.Wrapper).ToList();
            // Listed latest first as _r3, _r2, _r1: _r3 points back to _r1 because the incomplete
            // _r2 is skipped, _r2 also points to _r1, and _r1 has no previous build.
            Assert.Equal(new[] { "_r1", "_r1", null }, shown.Select(r => r.PreviousBuild));

            // shown[0] is _r3, the latest build.
            ChangeSetConfigInput changes = Run<ChangeSetConfigInput>("WorkerRunShowChanges", shown[0]);

            // Context A is _r3's snapshot and context B is _r1's, passing over _r2's; the
            // workspace context is the build workspace _ws.
            Assert.Equal(new[] { snapshots["_r3"], snapshots["_r1"], "_ws" }, new[] { changes.ContextA.itemId, changes.ContextB.itemId, changes.WorkspaceStreamContextID });
        }

        [Fact]
        public void ABuildWithoutASnapshotGivesNone()
        {
            new PendingChangesService(server);
            // The result has only a build workspace contribution and no snapshot.
            BuildResultWrapper result = ResultWithContributions(Contribution(BuildResultContributionType.BUILD_WORKSPACE, null, "_ws"));

            Assert.Null(Run<BaselineSet>("WorkerRunGetBuildSnapshot", result));
            // The worker gives null without sending any request whose path ends in "snapshots".
            lock (server.Requests) { Assert.DoesNotContain(server.Requests, r => r.Path.EndsWith("snapshots")); }
        }
    }
}
