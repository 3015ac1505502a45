/*
 * Drives pending-changes operations, locked-resource caching, SCM searches and code-analysis
 * configuration against local test services and asserts what they record. PendingChangesTests
 * operations run against the daemon field and the sandbox folder, then read back the requests,
 * accepted change sets and patches the daemon keeps. LockedResourcesTests fills the shared
 * LockedResourcesCache in its constructor, so every test starts from the same three locks.
 * ScmSearchTests logs in to a fresh RepositoryServer, creates three snapshots, and removes the
 * connection again in Dispose. CodeAnalysisTests only parses tool XML through CodeAnalysisFactory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.codeanalysis;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.filesystem.pendingchanges
{
    public partial class PendingChangesTests
    {
        [Fact]
        public void NewChangeSetStartsAnEmptyCurrentChangeSetInEachComponent()
        {
            // The list also holds a null component, and Run still reports success.
            Assert.True(new CreateChangeSetOperation(new List<ComponentArtifact> { Core(), null }).Run(null));

            Assert.Equal(new[] { ":" }, daemon.Outgoing("_ws", "_core"));
            // The last request the daemon received names the workspace and component that got the
            // new change set.
            Assert.Equal(daemon.Requests.Last().Json["workspaceItemId"] + " " + daemon.Requests.Last().Json["componentItemId"], "_ws _core");
        }

        [Fact]
        public void ChangeSetsFoundElsewhereAreAcceptedIntoTheWorkspaceThatLoadsTheirComponent()
        {
            // The sandbox is made the current copy file area first, so the accept can work out
            // which workspace loads the change set's component.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            ChangeSetWrapper found = new ChangeSetWrapper(REPOSITORY, "_stream", "_core", "Core", "_x", "fix", "_lee", null, WrapperContext.COLLAPSED);

            Assert.True(new ContentAcceptOperation(sandbox, new List<ChangeSetWrapper> { found }).Run(null));
            // The daemon records the accept as workspace id and change set id joined by a bar.
            Assert.Equal(new[] { "_ws|_x" }, daemon.Accepted);

            ChangeSetWrapper other = new ChangeSetWrapper(REPOSITORY, "_stream", "_docs", "Docs", "_y", "doc", "_lee", null, WrapperContext.COLLAPSED);
            // No workspace in the sandbox loads component Docs, so the accept fails with a message
            // naming that component.
            Exception refused = Assert.ThrowsAny<Exception>(() => new ContentAcceptOperation(sandbox, new List<ChangeSetWrapper> { other }).Run(null));
            Assert.Contains("Docs", refused.Message);
        }

        [Fact]
        public void GapsAreAcceptedAsPatchesInTheWorkspaceAndMerged()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            // The hunks of the gap are the changes of its change set, matched with the sandbox's files.
            string gap = daemon.CheckInToNewChangeSet("_ws", "_core", "gap");
            // Core/a.cs must exist in the sandbox for the gap's hunks to match a file.
            Directory.CreateDirectory(Path.Combine(sandbox, "Core"));
            File.WriteAllText(Path.Combine(sandbox, "Core", "a.cs"), "a");
            ContentAcceptAsPatchOperation accept = new ContentAcceptAsPatchOperation(null, new[] { new GapChangeSetsDTO { RepositoryURL = REPOSITORY, ChangeSetItemIds = new[] { gap } } });

            MergePatchDTO merged = accept.RunWithProgress(new AcceptAsPatchContext(AcceptAsPatchContextEnum.Workspace, "_ws"), null);

            Assert.True(merged.SomeHunksMatched);
            // Merged hunks leave no pending patch behind in the daemon.
            Assert.Empty(daemon.Patches);
            // Single also checks that exactly one acceptAsPatch request was sent.
            StandInRequest acceptAsPatch = daemon.Requests.Single(r => r.Path.EndsWith("acceptAsPatch"));
            Assert.Equal("workspace _ws", acceptAsPatch.Json["context"]["type"] + " " + acceptAsPatch.Json["context"]["itemId"]);
        }

        [Fact]
        public void ReversingChangeSetsMakesAReversedPendingPatch()
        {
            ReverseChangeSetOperation reverse = new ReverseChangeSetOperation(sandbox, REPOSITORY, new[] { "_cs1", "_cs2" });

            Assert.True(reverse.Run(null));
            // Both change sets go into one pending patch, whose content the daemon records as
            // their ids followed by "reversed".
            Assert.Equal("_cs1,_cs2 reversed", daemon.Patches[reverse.Result.PendingPatchIds.Single()]);
        }
    }

    /// <summary>
    /// The lock search's data and the locks that decorate the view, read from what the last
    /// refresh of the pending changes view put in the locked resources cache.
    /// </summary>
    [Collection("repository")]
    public class LockedResourcesTests
    {
        /// <summary>
        /// Builds one lock on a file of component Core. Every item id is the name with a leading
        /// underscore, which is how the tests below look locks up.
        /// </summary>
        private static LockedShareableDTO Lock(string file, string stream, string contributor, bool user)
        {
            return new LockedShareableDTO
            {
                FileItemId = "_" + file, FileName = file, ComponentItemId = "_core", ComponentName = "Core",
                StreamItemId = "_" + stream, StreamName = stream, ContributorItemId = "_" + contributor, ContributorName = contributor, UserLock = user
            };
        }

        public LockedResourcesTests()
        {
            // The cache is a singleton, and one test empties it, so each test instance fills it
            // again: a user lock held by Dana and two team locks held by Lee, in streams Main and
            // Old.
            LockedResourcesCache.Instance.Update(new LockedResourcesDTO
            {
                LockedShareables = new[] { Lock("a.cs", "Main", "Dana", true), Lock("b.cs", "Main", "Lee", false), Lock("c.cs", "Old", "Lee", false) }
            }, null);
        }

        [Fact]
        public void TheLockSearchListsTheFlowTargetLocksWithTheirOwnersAndStreams()
        {
            // Only stream _Main is mapped to a repository URL.
            LocksSearchData search = new LocksSearchData("locks", new Dictionary<string, string> { { "_Main", "https://repository.example/jazz/" } });
            search.Compute(null);

            // Sorted by name so the comparison does not depend on the order the search returns.
            LocksViewObject[] found = search.SearchEntries.Cast<LocksViewObject>().OrderBy(l => l.Name).ToArray();
            Assert.Equal(new[] { "a.cs Dana Main", "b.cs Lee Main", "c.cs Lee Old" }, found.Select(l => l.Name + " " + l.Owner + " " + l.Stream).ToArray());
            // A stream of no known repository is still listed, without a lock to release.
            Assert.Equal("_b.cs", found[1].Wrapper.FileItemId);
            // c.cs sits in stream Old, which has no repository in the map, so its entry has no
            // wrapper.
            Assert.Null(found[2].Wrapper);
        }

        [Fact]
        public void AComponentCountsTheUsersAndTheTeamsLocksAndEachLockNamesItsHolder()
        {
            LockedResourcesCache.ComponentLockInfo core = LockedResourcesCache.Instance.GetLockInfoForComponent("_core");
            // Core has one user lock, Dana's on a.cs, and two team locks, Lee's on b.cs and c.cs.
            Assert.Equal("1 2", core.UserLocksCount + " " + core.TeamLocksCount);

            LockedResourcesCache.LockedResourcesInfo lee = LockedResourcesCache.Instance.GetLockInfo("_b.cs", "_core", "_Main");
            Assert.False(lee.IsUserLock);
            Assert.Contains("Lee", LockedResourcesCache.Instance.GetLockDecoration(lee));
            // The team lock lookup takes file, component and stream ids concatenated with no
            // separator and returns the same object as GetLockInfo.
            Assert.Same(lee, LockedResourcesCache.Instance.GetTeamLockInfo("_b.cs" + "_core" + "_Main"));
            // b.cs is locked only in stream Main, so the same file in stream Old has no lock info.
            Assert.Null(LockedResourcesCache.Instance.GetLockInfo("_b.cs", "_core", "_Old"));
        }

        [Fact]
        public void ARefreshWithoutLocksEmptiesTheCache()
        {
            LockedResourcesCache.Instance.Update(null, null);

            Assert.Empty(LockedResourcesCache.Instance.AllLockedResourcesKeys);
            // An emptied cache still returns component info for Core, with counts of zero.
            Assert.Equal(0, LockedResourcesCache.Instance.GetLockInfoForComponent("_core").TeamLocksCount);
        }
    }

    /// <summary>
    /// The SCM searches of snapshots and components, against the stand-in server.
    /// </summary>
    [Collection("repository")]
    public class ScmSearchTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly WorkspaceWrapper workspace;

        private readonly ScmService scm;

        public ScmSearchTests()
        {
            // The user and both services are set up on the server before the login that follows.
            server.AddUser("dana", "pw", "Dana");
            new PendingChangesService(server);
            scm = new ScmService(server);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
            workspace = new WorkspaceWrapper(server.Url, "_ws", "Dana's workspace", null, null, false);
            foreach (string name in new[] { "Release 1", "Nightly", "Release 2" })
            {
                // Three snapshots of the workspace, two of whose names start with "Release".
                new CreateSnapshotOperation(workspace, null, name, null).Run(null);
            }
        }

        public void Dispose()
        {
            // The connection is removed from the client on teardown, so later tests do not find it
            // registered.
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void TheSearchListsTheWorkspacesSnapshotsWhoseNameStartsWithThePrefix()
        {
            SnapshotSearchData search = new SnapshotSearchData("snapshots", "Release", workspace);
            search.Compute(null);

            // Sorted before comparing, because only the set of names matters here.
            Assert.Equal(new[] { "Release 1", "Release 2" }, search.SearchEntries.Cast<SnapshotViewObject>().Select(s => s.Name).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void TheComponentSearchListsTheOwnersComponentsWhoseNameStartsWithThePrefix()
        {
            string dana = (string)server.Contributor("dana")["itemId"];
            string stream = scm.AddWorkspace("Main", true);
            foreach (string name in new[] { "Core", "Core Tests", "Docs" })
            {
                scm.AddComponent(stream, name, dana, "Contributor");
            }
            // This name also starts with "Core" but is owned by _lee, so the search for Dana's
            // components leaves it out.
            scm.AddComponent(stream, "Core of Lee", "_lee", "Contributor");

            ComponentSearchData search = new ComponentSearchData("components", repository, dana, OwnerType.CONTRIBUTOR, "Core");
            search.Compute(null);

            // Docs fails the prefix and Core of Lee fails the owner, leaving Dana's two components
            // in the order they were added.
            Assert.Equal(new[] { "Core Dana", "Core Tests Dana" }, search.SearchEntries.Cast<ComponentViewObject>().Select(c => c.Name + " " + c.Owner).ToArray());
        }

        [Fact]
        public void TheSearchDialogsComponentListKeepsItsAnyAndBrowseEntriesOnceFilled()
        {
            string stream = scm.AddWorkspace("Main", true);
            scm.AddComponent(stream, "Core");
            RepositoryInfo info = new RepositoryInfo(repository);

            info.FillComponents(new NullProgressMonitor(), null);

            // The list starts with the "any component" node and the browse node, and the
            // repository's components follow from index 2.
            Assert.True(info.Components[0].IsAnyComponentNode);
            Assert.True(info.Components[1].IsBrowseNode);
            Assert.Equal(new[] { "Core" }, info.Components.Skip(2).Select(c => c.Name).ToArray());
        }

        [Fact]
        public void TheSearchForAnotherOwnerFindsNone()
        {
            // Every snapshot was made by the constructor in Dana's workspace, so a search under
            // another owner's id returns nothing.
            SnapshotSearchData search = new SnapshotSearchData("snapshots", server.Url, "_someoneElse", "_ws", "Dana's workspace", null, false);
            search.Compute(null);

            Assert.Empty(search.SearchEntries);
        }
    }

    /// <summary>
    /// The pre-deliver check's code analysis: the configuration that a precondition's tool data
    /// gives FxCop.
    /// </summary>
    public class CodeAnalysisTests
    {
        [Fact]
        public void FxCopsConfigurationComesFromItsToolData()
        {
            // The empty entry between the two commas in excludeprojects is dropped from the
            // excluded projects.
            string xml = "<tool name=\"FxCop\" home=\"C:\\FxCop\" command=\"FxCopCmd.exe\" excludeprojects=\"Tests,,Setup\" arguments=\"\" />";

            var config = CodeAnalysisFactory.DefaultInstance.GetConfigData(ToolFxCop.TOOL_ID, false, xml);

            Assert.IsType<FxCopConfigData>(config);
            Assert.Equal(ToolFxCop.TOOL_ID + " C:\\FxCop FxCopCmd.exe", config.ToolID + " " + config.ToolHome + " " + config.Command);
            Assert.Equal(new[] { "Tests", "Setup" }, config.ExcludedProjects);
            Assert.False(config.IsOverrulable);
        }

        [Fact]
        public void AGenericToolsConfigurationIsReadFromItsElementAfterAComment()
        {
            // The comment in front of the tool element does not stop its attributes from being
            // read.
            string xml = "<!-- custom tool --><tool name=\"Lint\" home=\"C:\\Lint\" command=\"lint.exe\" arguments=\"\" />";

            var config = CodeAnalysisFactory.DefaultInstance.GetConfigData(ToolGeneric.TOOL_ID, true, xml);

            Assert.Equal("Lint C:\\Lint lint.exe", config.ToolName + " " + config.ToolHome + " " + config.Command);
        }
    }
}
