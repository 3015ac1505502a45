/*
 * Runs the change summary steps in the order the view does: read the consolidated changes of two
 * change sets, parse them, ask for the paths of the changed parent folders in a context workspace,
 * resolve those paths, then build the tree of components, folders and files. The constructor seeds
 * one workspace with a component holding three files and three change sets: fix changes a.cs and
 * b.cs, cleanup changes a.cs again, and docs changes readme.txt, which is never summarized. Tests
 * either read through Summarize or call the validation helpers directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.util;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.changeset
{
    /// <summary>
    /// The change summary's steps (005's ChangeSummaryUtil) on the consolidated changes and parent
    /// paths that the SCM client reads from the stand-in.
    /// </summary>
    [Collection("repository")]
    public class ChangeSummaryTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        /// <summary>
        /// Item ids set once by the constructor and shared by all the tests of an instance.
        /// </summary>
        private readonly string workspace, component, fileA, fileB, fix, cleanup, docs;

        public ChangeSummaryTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" };
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);

            string dana = (string)server.Contributor("dana")["itemId"];
            workspace = scm.AddWorkspace("Dana's workspace", false);
            component = scm.AddComponent(workspace, "Core");
            // b.cs is added before a.cs, so the a.cs, b.cs order checked later does not come from
            // insertion order.
            fileB = scm.AddItem(workspace, component, "/src/b.cs", ScmService.FILE, "b");
            fileA = scm.AddItem(workspace, component, "/src/a.cs", ScmService.FILE, "a");
            string readme = scm.AddItem(workspace, component, "/doc/readme.txt", ScmService.FILE, "r");
            fix = scm.AddChangeSet(dana, "fix the parser", new DateTime(2021, 1, 4));
            cleanup = scm.AddChangeSet(dana, "clean up", new DateTime(2021, 1, 5));
            docs = scm.AddChangeSet(dana, "docs", new DateTime(2021, 1, 6));
            // a.cs gets two states, first from fix and then from cleanup; b.cs gets one.
            scm.AddState(workspace, component, fileA, fix);
            scm.AddState(workspace, component, fileB, fix);
            scm.AddState(workspace, component, fileA, cleanup);
            scm.AddState(workspace, component, readme, docs);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        /// <summary>The report, read and with its parent paths resolved in the workspace, as the view computes it.</summary>
        private List<object> Summarize(string contextWorkspace, out ConsolidatedChangeSetsParseResult parsed)
        {
            // Only fix and cleanup are summarized, so docs and readme.txt stay out.
            string[] changeSets = { fix, cleanup };
            // One page of PAGE_SIZE starting at index 0 covers these few changes.
            ScmConsolidatedChangesReport report = ScmClient.DefaultInstance.GetConsolidatedChanges(repository, changeSets, ChangeSummaryUtil.PAGE_SIZE, 0, null);
            parsed = ChangeSummaryUtil.ParseConsolidatedChangesReport(report);
            // Asks for the paths of the parent folders found by parsing, with their components, as
            // the context workspace holds them.
            List<ScmConsolidatedChangeSetsPathReport> paths = ScmClient.DefaultInstance.GetConsolidatedParentPaths(repository, contextWorkspace, changeSets,
                parsed.ParentId2ComponentIdMap.Keys.ToArray(), parsed.ChangedParentIds.ToArray(), null).ToList();
            // Resolving paths must succeed even when some parents stay unresolved, as the
            // other-workspace test shows.
            Assert.True(ChangeSummaryUtil.ParseConsolidatedChangesPathReport(parsed, paths));
            List<object> roots = new List<object>();
            // Fills roots with one entry per component.
            Assert.True(ChangeSummaryUtil.BuildChangeSummaryDataModel(report, parsed, contextWorkspace, roots));
            return roots;
        }

        [Fact]
        public void TheFilesOfTheChangeSetsAreListedByComponentAndFolderWithEachChangeSetsChange()
        {
            ConsolidatedChangeSetsParseResult parsed;
            // Only Core and only /src, because readme's /doc folder is touched by neither fix nor
            // cleanup.
            ChangeSummaryComponentEntry core = Assert.IsType<ChangeSummaryComponentEntry>(Assert.Single(Summarize(workspace, out parsed)));
            Assert.Equal("Core", core.Name);
            ChangeSummaryParentEntry src = Assert.Single(core.Children);
            Assert.Equal("/src", src.Name);
            // In the seeded workspace every parent path resolves.
            Assert.Empty(parsed.UnresolvedParentIds);
            Assert.Equal(new[] { "a.cs", "b.cs" }, src.Children.Select(item => item.Name));

            ChangeSummaryItemEntry a = src.Children[0];
            Assert.Equal(ChangeSummaryUtil.ITEM_TYPE_FILE, a.ItemHandle.ItemType);
            // a.cs has one review entry per change set that touched it, in order.
            Assert.Equal(new[] { "fix the parser", "clean up" }, a.ReviewEntries.Select(entry => entry.Comment));
            Assert.Equal(new[] { fix, cleanup }, a.ReviewEntries.Select(entry => entry.ItemId));
            // The states chain: cleanup's before state is fix's after state, and the last after
            // state is the file's final state.
            Assert.Equal(a.ReviewEntries[0].AfterStateId, a.ReviewEntries[1].BeforeStateId);
            Assert.Equal(a.ReviewEntries[1].AfterStateId, a.AggregatedFinalStateId);
            // Items point back to the very same component entry instance.
            Assert.Same(core, a.ParentComponent);
        }

        [Fact]
        public void FoldersTheContextWorkspaceDoesNotHoldAreUnresolved()
        {
            // A new workspace that holds none of the changed folders.
            string other = scm.AddWorkspace("Other", false);
            ConsolidatedChangeSetsParseResult parsed;
            ChangeSummaryComponentEntry core = (ChangeSummaryComponentEntry)Assert.Single(Summarize(other, out parsed));
            // The parent cannot be resolved there, yet the folder is still listed, and its name
            // contains the item id instead of a path.
            string parentId = Assert.Single(parsed.UnresolvedParentIds);
            ChangeSummaryParentEntry folder = Assert.Single(core.Children);
            Assert.Equal(parentId, folder.ItemId);
            Assert.Contains(parentId, folder.Name);
            // Null inputs make both steps return false rather than throw.
            Assert.False(ChangeSummaryUtil.ParseConsolidatedChangesPathReport(null, new List<ScmConsolidatedChangeSetsPathReport>()));
            Assert.False(ChangeSummaryUtil.BuildChangeSummaryDataModel(null, parsed, other, new List<object>()));
        }

        [Fact]
        public void InputChangeSetsMustShareARepositoryAndTheirWorkspaceIsTheContext()
        {
            // Two change sets from the same repository but in different workspaces, and one from
            // another repository.
            ChangeSetWrapper first = new ChangeSetWrapper(server.Url, workspace, component, "Core", fix, "fix the parser", null, null, null, null, com.ibm.team.foundation.core.wrappers.WrapperContext.CHANGE_OUTGOING, null);
            ChangeSetWrapper second = new ChangeSetWrapper(server.Url, "_other", component, "Core", cleanup, "clean up", null, null, null, null, com.ibm.team.foundation.core.wrappers.WrapperContext.CHANGE_OUTGOING, null);
            ChangeSetWrapper elsewhere = new ChangeSetWrapper("https://elsewhere/jazz/", workspace, component, "Core", docs, "docs", null, null, null, null, com.ibm.team.foundation.core.wrappers.WrapperContext.CHANGE_OUTGOING, null);
            // Validation needs at least one change set and a single repository for all of them;
            // differing workspaces are accepted.
            Assert.True(ChangeSummaryUtil.ValidateInputChangeSets(new[] { first, second }));
            Assert.False(ChangeSummaryUtil.ValidateInputChangeSets(new[] { first, elsewhere }));
            Assert.False(ChangeSummaryUtil.ValidateInputChangeSets(new ChangeSetWrapper[0]));

            bool inconsistent;
            string name;
            // The workspace returned here is that of first; inconsistent becomes true once another
            // change set names a different workspace.
            Assert.Equal(workspace, ChangeSummaryUtil.GetWorkspaceInfoFromChangeSets(new[] { first }, out inconsistent, out name));
            Assert.False(inconsistent);
            Assert.Equal(workspace, ChangeSummaryUtil.GetWorkspaceInfoFromChangeSets(new[] { first, second }, out inconsistent, out name));
            Assert.True(inconsistent);
        }
    }
}
