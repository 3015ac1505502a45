/*
 * Each test starts its own repository server and sets up on it one user, a project area, a stream
 * with two components, and a workspace owned by that user. It then logs a client connection in and
 * drives the SCM operations, searches and FilesystemClient calls against that connection. The SCM
 * and pending changes services share the server, so the items, change sets and locks seeded
 * through them are what the client calls see. Results are read back through the same connection,
 * mostly through Details. Dispose removes the connection from the shared client before it disposes
 * the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.service.rest;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm.repositoryjobs
{
    /// <summary>
    /// The source-control jobs that go to the repository (the stand-in server with its SCM store
    /// and pending changes paths): baselines, promoting a snapshot, the lock and workspace
    /// and change set searches, and the workspace and component calls of the SCM UI library.
    /// </summary>
    [Collection("repository")]
    public class RepositoryScmJobsTests : IDisposable
    {
        /// <summary>
        /// Owner type passed when a stream is owned by the process area "_pa". Dana's workspace
        /// passes the contributor type instead.
        /// </summary>
        private const string PROJECT_AREA = "com.ibm.team.process.ProjectArea";
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly PendingChangesService pending;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        /// <summary>
        /// Item id the server gave the user dana. It serves as the owner of her workspace, the
        /// author of seeded change sets and a key in the lock search's names.
        /// </summary>
        private readonly string dana;
        /// <summary>
        /// Ids of the stream Main, dana's workspace, and the stream's two components Core and Docs.
        /// The constructor adds components only to the stream, so the workspace starts with none.
        /// </summary>
        private readonly string stream, workspace, core, docs;

        public RepositoryScmJobsTests()
        {
            server.AddUser("dana", "pw", "Dana");
            // Reading the contributor's item id needs the user to exist, so this line follows
            // AddUser.
            dana = (string)server.Contributor("dana")["itemId"];
            scm = new ScmService(server);
            pending = new PendingChangesService(server, scm);
            // Creates the process area "_pa" that Main, and the streams some tests add, name as
            // their owner.
            new ProcessService(server).AddProcessArea("_pa", "Project", null, false);
            stream = scm.AddWorkspace("Main", true, "_pa", PROJECT_AREA);
            core = scm.AddComponent(stream, "Core");
            docs = scm.AddComponent(stream, "Docs");
            // The false flag makes this a workspace rather than a stream, and it is owned by
            // dana's contributor item.
            workspace = scm.AddWorkspace("Dana's workspace", false, dana, "com.ibm.team.repository.Contributor");
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        /// <summary>
        /// Wraps a workspace id and a component id in the artifact objects that
        /// CreateBaselineOperation takes. Only the repository URL and the ids are set on the sync
        /// DTOs.
        /// </summary>
        private ComponentArtifact Component(string workspaceId, string componentId)
        {
            WorkspaceArtifact owner = new WorkspaceArtifact(null, new WorkspaceSyncDTO { RepositoryUrl = server.Url, WorkspaceItemId = workspaceId });
            return new ComponentArtifact(owner, new ComponentSyncDTO { ComponentItemId = componentId });
        }

        /// <summary>
        /// Fetches the details of a workspace or stream by item id through the default
        /// FilesystemClient on this connection. After DeleteWorkspace the call throws
        /// TeamRepositoryException.
        /// </summary>
        private WorkspaceDetailsDTO Details(string workspaceId)
        {
            return FilesystemClient.DefaultInstance.GetWorkspaceDetails(repository, workspaceId, true, false, new NullProgressMonitor());
        }

        [Fact]
        public void ANewBaselineIsMadeOfEachComponent()
        {
            // One artifact per component of Main, so the result holds one baseline named Beta for
            // each, in the order given: Core, then Docs.
            CreateBaselineOperation create = new CreateBaselineOperation(new List<ComponentArtifact> { Component(stream, core), Component(stream, docs) }, "Beta", "first cut");

            Assert.True(create.Run(null));

            Assert.Equal(new[] { "Beta " + core, "Beta " + docs }, create.Result.Baselines.Select(b => b.Name + " " + b.ComponentItemId));
        }

        [Fact]
        public void APromotedSnapshotIsListedWithTheStreamItWasPromotedTo()
        {
            WorkspaceWrapper mine = new WorkspaceWrapper(server.Url, workspace, "Dana's workspace", null, null, false);
            // Takes snapshot Release 1 of dana's workspace. Its result carries the baseline set
            // that the wrapper below is built from.
            CreateSnapshotOperation create = new CreateSnapshotOperation(mine, null, "Release 1", "first release");
            Assert.True(create.Run(null));
            SnapshotWrapper snapshot = new SnapshotWrapper(server.Url, mine, create.Result.BaselineSet.ItemId, "Release 1", null, create.Result.BaselineSet);
            // Promotes the snapshot to Main, given by item id alone. The result is that stream,
            // whose name and stream flag are checked next.
            PromoteSnapshotOperation promote = new PromoteSnapshotOperation(snapshot, new com.ibm.team.scm.Workspace { ItemId = stream });

            Assert.True(promote.Run(null));

            Assert.Equal("Main", promote.Result.Name);
            Assert.True(promote.Result.Stream);
            com.ibm.team.scm.Workspace main = new com.ibm.team.scm.Workspace { ItemId = stream, Name = "Main", Stream = true };
            // After the promotion the snapshot is listed both for Main and for the workspace it
            // was taken from.
            Assert.Equal(new[] { "Release 1" }, FilesystemClient.DefaultInstance.GetSnapshots(repository, main, null).Select(s => s.Name));
            Assert.Equal(new[] { "Release 1" }, FilesystemClient.DefaultInstance.GetSnapshots(repository, new com.ibm.team.scm.Workspace { ItemId = workspace }, null).Select(s => s.Name));
        }

        [Fact]
        public void TheWorkspaceSearchFindsWorkspacesAndStreamsByNameOrByTheirOwner()
        {
            // A second stream whose name also starts with Main, so the pattern "Main%" matches two
            // streams.
            scm.AddWorkspace("Maintenance", true, "_pa", PROJECT_AREA);
            WorkspaceStreamSearchData streams = new WorkspaceStreamSearchData("streams", repository, null, null, "Main%", false, true, 10);
            // Searches by owner rather than by name, with dana's id and display name and no
            // pattern. Only her workspace comes back, since both streams are owned by "_pa".
            WorkspaceStreamSearchData owned = new WorkspaceStreamSearchData("mine", repository, dana, "Dana", null, true, true, 10);
            WorkspaceStreamSearchData none = new WorkspaceStreamSearchData("none", repository, null, null, "Nothing%", true, true, 10);

            streams.Compute(new NullProgressMonitor());
            owned.Compute(new NullProgressMonitor());
            none.Compute(new NullProgressMonitor());

            // Matches come back in name order, so Main comes before Maintenance.
            Assert.Equal(new[] { "Main", "Maintenance" }, streams.SearchEntries.Select(e => ((WorksapceStreamViewObject)e).Name));
            Assert.Equal(new[] { "Dana's workspace|Dana" }, owned.SearchEntries.Select(e => ((WorksapceStreamViewObject)e).Name + "|" + ((WorksapceStreamViewObject)e).Owner));
            Assert.Empty(none.SearchEntries);
        }

        [Fact]
        public void TheLockSearchNamesTheLockedFilesTheirComponentStreamAndHolder()
        {
            string a = scm.AddItem(stream, core, "/src/a.cs", ScmService.FILE, "a");
            string b = scm.AddItem(stream, core, "/src/b.cs", ScmService.FILE, "b");
            pending.Locks[stream + "|" + core + "|" + a] = "dana";
            pending.Locks[stream + "|" + core + "|" + b] = "dana";
            // Only the stream is set, so every lock in Main matches.
            ParmsLockSearchCriteria criteria = new ParmsLockSearchCriteria { streamItemIds = new[] { stream } };

            // GetLocks returns the locks grouped by stream, then component, then holder, along
            // with Keys, which maps item ids to display names.
            LocksSearchData.LocksInfo info = LocksSearchData.GetLocks(repository, criteria, new NullProgressMonitor());

            // Both locks share one stream, one component and one holder, so each level has exactly
            // one entry and Single succeeds. The versionables are the two locked files.
            string[] versionables = info.Locks.Single().ComponentLocks.Single().ContributorLocks.Single().Versionables.Select(v => v.ItemId).ToArray();
            Assert.Equal(new[] { "a.cs", "b.cs" }, versionables.Select(v => info.Keys[v]).OrderBy(n => n));
            // Keys also names the stream, component and contributor ids, which here resolve to
            // Main, Core and Dana.
            Assert.Equal(new[] { "Main", "Core", "Dana" }, new[] { info.Keys[stream], info.Keys[core], info.Keys[dana] });
        }

        /// <summary>
        /// The change set search (ChangeSetSearchData, as the search command computes it) finds the
        /// change sets of the component in the repository and reads them from the sandbox's daemon,
        /// which gets no workspace context for them; a criterion that matches none finds nothing.
        /// </summary>
        [Fact]
        public void TheChangeSetSearchShowsTheChangeSetsItFinds()
        {
            // The change sets are read through a sandbox's daemon, so this test starts one for a
            // fresh sandbox. The finally block disposes both even when an assertion fails.
            ScmSandbox tool = new ScmSandbox();
            SandboxDaemon daemon = scm.StartDaemon(tool.Sandbox);
            try
            {
                SyncCache.Instance.SetCurrentCopyFileArea(tool.Sandbox, new NullProgressMonitor());
                string a = scm.AddItem(stream, core, "/src/a.cs", ScmService.FILE, "a");
                string readme = scm.AddItem(stream, docs, "/readme.txt", ScmService.FILE, "r");
                // Three change sets by dana at increasing times. AddState ties the first two to
                // a.cs in Core and the third to readme.txt in Docs.
                string first = scm.AddChangeSet(dana, "Add a", new DateTime(2020, 1, 6, 9, 0, 0));
                string second = scm.AddChangeSet(dana, "Fix a", new DateTime(2020, 2, 3, 9, 0, 0));
                string other = scm.AddChangeSet(dana, "Docs", new DateTime(2020, 3, 2, 9, 0, 0));
                scm.AddState(stream, core, a, first);
                scm.AddState(stream, core, a, second);
                scm.AddState(stream, docs, readme, other);
                // Filtering by Core finds only the two change sets on a.cs, not the Docs one.
                ChangeSetSearchData found = new ChangeSetSearchData("core", new ParmsChangeSetSearchCriteria { componentItemId = core }, repository, null);
                // Same component, with an author id that no contributor has, so nothing matches.
                ChangeSetSearchData none = new ChangeSetSearchData("none", new ParmsChangeSetSearchCriteria { componentItemId = core, authorContributorItemId = "_nobody" }, repository, null);

                found.Compute(new NullProgressMonitor());
                none.Compute(new NullProgressMonitor());

                // Newest first: Fix a has the later time, so it comes before Add a.
                Assert.Equal(new[] { "Fix a", "Add a" }, found.SearchEntries.Select(e => ((ChangesetViewObject)e).Comment));
                Assert.Empty(none.SearchEntries);
            }
            finally
            {
                daemon.Dispose();
                tool.Dispose();
            }
        }

        [Fact]
        public void ComponentsAreAddedFromAStreamCreatedRenamedGivenOwnerAndAccessAndRemoved()
        {
            FilesystemClient fs = FilesystemClient.DefaultInstance;
            com.ibm.team.scm.Workspace mine = new com.ibm.team.scm.Workspace { ItemId = workspace, Name = "Dana's workspace" };
            com.ibm.team.scm.Workspace main = new com.ibm.team.scm.Workspace { ItemId = stream, Name = "Main", Stream = true };
            // One working copy per component as it stands in Main, named by its id, for
            // AddComponentsToWorkspace to bring into dana's workspace.
            List<ComponentWorkingCopy> fromStream = new[] { core, docs }.Select(c => new ComponentWorkingCopy(c, c == core ? "Core" : "Docs", main, repository, null, -1, null, new SourceArtifactVisibility(null, null))).ToList();

            // The returned components come back as Core then Docs, the order of the working
            // copies.
            Assert.Equal(new[] { "Core", "Docs" }, fs.AddComponentsToWorkspace(repository, workspace, new List<string>(), stream, fromStream, null).Select(c => c.Name));
            // Creates a new component Tools in the workspace and keeps its id for the owner
            // change.
            string created = fs.CreateComponents(repository, mine, new[] { "Tools" }, null).Single().ItemId;
            fs.RenameComponent(repository, docs, "Documentation", null);
            // Gives Tools to team area "_team" with team-private visibility.
            fs.ChangeComponentOwner(repository, created, "Tools", "_team", FilesystemClient.TEAM_AREA, VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, null);
            // Core's new visibility is checked on Main, because the next line removes Core from
            // the workspace.
            fs.ChangeComponentAccess(repository, core, VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE, "_pa", null);
            fs.DeleteComponentFromWorkspace(repository, mine, core, null);

            WorkspaceComponentDTO[] components = Details(workspace).Components;
            // With Core removed, Documentation and Tools remain in that order, which puts Tools at
            // index 1.
            Assert.Equal(new[] { "Documentation", "Tools" }, components.Select(c => c.Name));
            Assert.Equal("_team " + VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, components[1].Owner.ItemId + " " + components[1].Visibility);
            // Changing a component's owner leaves the workspace itself owned by dana.
            Assert.Equal(dana, Details(workspace).Owner.ItemId);
            WorkspaceComponentDTO mainCore = Details(stream).Components.First();
            Assert.Equal(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE + " _pa", mainCore.Visibility + " " + mainCore.ProjectAreaVisibility);
        }

        [Fact]
        public void AWorkspaceFlowsToItsDefaultTargetAndItsComponentsToTheirOwn()
        {
            // A second stream owned by "_pa", used as the flow target for Docs alone.
            string other = scm.AddWorkspace("Release", true, "_pa", PROJECT_AREA);
            // Main becomes the workspace's target, and the assertion shows it flagged both default
            // and current.
            FilesystemClient.DefaultInstance.AddOrChangeWorkspaceFlowTarget(repository, workspace, repository, stream, true, true, false, null);
            // Adds Release as a target scoped to Docs only; that entry is neither default nor
            // current.
            FilesystemClient.DefaultInstance.ChangeComponentFlowTarget(repository, workspace, repository, other, new[] { docs }, null);

            WorkspaceFlowEntryDTO[] flows = Details(workspace).FlowEntries;
            // Each entry is written as target id, both flags, then the scoped component ids joined
            // by commas. Trim removes the trailing space when none are scoped, so Main's entry
            // ends at "True True".
            Assert.Equal(new[] { stream + " True True", other + " False False " + docs },
                flows.Select(f => (f.WorkspaceItemId + " " + f.DefaultFlow + " " + f.CurrentFlow + " " + String.Join(",", f.ScopedComponentItemIds ?? new string[0])).Trim()));
        }

        [Fact]
        public void DeletedWorkspacesAndStreamsAreGone()
        {
            // The boolean after the name is false here and true for Main below, matching the
            // stream flag each was created with.
            FilesystemClient.DefaultInstance.DeleteWorkspace(repository, workspace, "Dana's workspace", null, false, null);
            FilesystemClient.DefaultInstance.DeleteWorkspace(repository, stream, "Main", null, true, null);

            // Reading them again fails with the repository's refusal, as the transport reports it.
            Assert.Throws<TeamRepositoryException>(() => Details(workspace));
            Assert.Throws<TeamRepositoryException>(() => Details(stream));
        }
    }
}
