/*
 * Runs each source control job against a sandbox daemon that holds workspace "_ws", which flows to
 * "_stream". The workspace has component "_core", loaded at "Core", with local changes to a.cs and
 * b.cs. The constructor starts a repository server with two users, logs a connection in as the
 * first user and seeds the daemon. Dispose tears these down in reverse order. The helpers re-read
 * the daemon's sync view on every call, so each artifact they build reflects the state left by the
 * previous operation. Each test runs an operation, checks its return value and Result, then checks
 * what the daemon recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.util;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.filesystem.pendingchanges
{
    /// <summary>
    /// The source control jobs that go to the daemon of the sandbox (the stand-in of
    /// stubs/RepositoryServer/SandboxDaemon.cs) through their own operations and clients:
    /// checking in to a new change set, resolving conflicts, undoing checked-in changes,
    /// unloading, replacing, discarding suspended change sets, merging patches and the locks of
    /// the flow targets. The daemon's workspace is on the stand-in server.
    /// </summary>
    [Collection("repository")]
    public class SandboxDaemonJobsTests : IDisposable
    {
        /// <summary>
        /// Supplies the sandbox folder; Dispose releases it last, after the daemon, the connection
        /// and the server.
        /// </summary>
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly RepositoryServer server = new RepositoryServer();
        /// <summary>
        /// Passed to daemon.LogIn by the tests that need the repository side; its Locks dictionary
        /// seeds the lock test.
        /// </summary>
        private readonly PendingChangesService service;
        /// <summary>
        /// One client per test instance; Dispose removes this test's repository connection from it.
        /// </summary>
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly SandboxDaemon daemon;

        public SandboxDaemonJobsTests()
        {
            sandbox = tool.Sandbox;
            // The folder must exist up front because "_core" is loaded at "Core" and the tests
            // write files there.
            Directory.CreateDirectory(Path.Combine(sandbox, "Core"));
            server.AddUser("dana", "pw", "Dana");
            server.AddUser("lee", "pw", "Lee");
            service = new PendingChangesService(server);
            // The connection logs in as the first user before any operation runs.
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
            // Every test starts from this state: one workspace, one component and two local
            // changes, whose item ids "_a" and "_b" the assertions use.
            daemon = new SandboxDaemon(sandbox);
            daemon.AddWorkspace(server.Url, "_ws", "Dana's workspace", "_stream");
            daemon.AddComponent("_ws", "_core", "Core");
            daemon.AddLocalChange("_ws", "_core", "_a", "/Core/a.cs");
            daemon.AddLocalChange("_ws", "_core", "_b", "/Core/b.cs");
        }

        public void Dispose()
        {
            // Stops the daemon before the server it talks to and before the sandbox folder it
            // serves goes away.
            daemon.Dispose();
            client.RemoveTeamRepository(repository);
            server.Dispose();
            tool.Dispose();
        }

        /// <summary>
        /// Fetches a fresh sync view and wraps its only workspace and the component with the given
        /// id. Single throws if the daemon reports a number of workspaces other than one, or if the
        /// id is missing or duplicated.
        /// </summary>
        private ComponentArtifact Component(string componentItemId = "_core")
        {
            WorkspaceSyncDTO workspace = FilesystemClient.DefaultInstance.GetRefreshSyncView(sandbox, null).Workspaces.Single();
            return new ComponentArtifact(new WorkspaceArtifact(sandbox, workspace), workspace.Components.Single(c => c.ComponentItemId == componentItemId));
        }

        /// <summary>
        /// Checks in the core component's pending changes and then re-reads the component. The
        /// returned artifact wraps the component's only outgoing change set after the basis; Single
        /// throws if the check-in left none or several.
        /// </summary>
        private ChangeSetArtifact CheckedIn()
        {
            new CheckInOperation(null, new List<ComponentArtifact> { Component() }, null, null).Run(null);
            ComponentArtifact core = Component();
            return new ChangeSetArtifact(core, core.component.OutgoingChangeSetsAfterBasis.Single(), ArtifactStatus.Outgoing);
        }

        private List<ConflictArtifact> Conflicts(params string[] itemIds)
        {
            ComponentArtifact core = Component();
            // Each id is looked up across the conflicts of all unresolved folders. An id with no
            // conflict still yields an artifact, holding a bare ConflictSyncDTO with only that id
            // set.
            return itemIds.Select(id => new ConflictArtifact(core, core.component.Unresolved.SelectMany(f => f.Conflicts).SingleOrDefault(c => c.VersionableItemId == id)
                ?? new ConflictSyncDTO { VersionableItemId = id })).ToList();
        }

        private string[] ConflictsLeft()
        {
            ComponentSyncDTO core = Component().component;
            // Unresolved can be null, for example on an unloaded component, and then this gives an
            // empty array instead of throwing. Ids come in folder order, then conflict order, as
            // the daemon reports them.
            return (core.Unresolved ?? new UnresolvedFolderSyncDTO[0]).SelectMany(f => f.Conflicts).Select(c => c.VersionableItemId).ToArray();
        }

        [Fact]
        public void CheckingInFilesToANewChangeSetMakesItInTheirComponentUnlessItsShareIsOutOfSync()
        {
            // Registers the sandbox with the sync cache before the check-in reads it.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            // The daemon now reaches the repository as the first user.
            daemon.LogIn(server, service, "dana");
            // same.cs exists on disk but is no local change the daemon knows of, so the check-in
            // leaves it out of the change set.
            File.WriteAllText(Path.Combine(sandbox, "Core", "same.cs"), "unchanged");
            string[] files = { Path.Combine(sandbox, "Core", "a.cs"), Path.Combine(sandbox, "Core", "b.cs"), Path.Combine(sandbox, "Core", "same.cs") };

            CheckInResultDTO result = FilesystemUtil.CheckInChangesToNewChangeset(sandbox, files, "Fix the parser", null);
            // Each Outgoing entry reads as the comment, a colon, then the comma-joined paths of
            // its changes.
            Assert.Equal(new[] { "Fix the parser:/Core/a.cs,/Core/b.cs" }, daemon.Outgoing("_ws", "_core"));
            // The id the check-in returns is the one the component now reports as its current
            // outgoing change set.
            Assert.Equal(Component().component.CurrentOutgoingChangeSetItemId, result.ChangeSetsCommitted.Single());

            daemon.AddLocalChange("_ws", "_core", "_c", "/Core/c.cs");
            // A new local change followed by a change in the repository puts the share out of
            // sync.
            daemon.ChangeInRepository("_ws", "_core");
            // The check-in must throw, and the outgoing list still holds only the change set made
            // earlier.
            Assert.Throws<WorkspaceOutofSyncException>(() => FilesystemUtil.CheckInChangesToNewChangeset(sandbox, new[] { Path.Combine(sandbox, "Core", "c.cs") }, null, null));
            Assert.Single(daemon.Outgoing("_ws", "_core"));
        }

        [Fact]
        public void AutoResolveMergesTheContentConflictsAndAsksForTheFoldersAbove()
        {
            // The setup holds four conflicts. a.cs and g.cs have content conflicts
            // (modify/modify), d.cs is delete/modify, and the folder lib, which holds g.cs, is
            // move/move.
            daemon.AddConflict("_ws", "_core", "_a", "/Core/a.cs", "file", "modify", "modify");
            daemon.AddConflict("_ws", "_core", "_d", "/Core/d.cs", "file", "delete", "modify");
            daemon.AddConflict("_ws", "_core", "_lib", "/Core/lib", "folder", "move", "move");
            daemon.AddConflict("_ws", "_core", "_g", "/Core/lib/g.cs", "file", "modify", "modify");

            // Of a and d, auto-resolve merges only the content conflict on a, so the count is 1
            // and d stays.
            AutoResolveOperation both = new AutoResolveOperation(Conflicts("_a", "_d"));
            Assert.True(both.Run(null));
            Assert.Equal(1, both.Result.NumberConflictsResolved);
            Assert.Equal(new[] { "_d", "_lib", "_g" }, ConflictsLeft());

            // Resolving g alone fails because its parent folder lib is still in conflict; lib
            // comes back as a missing required change.
            AutoResolveOperation below = new AutoResolveOperation(Conflicts("_g"));
            Assert.False(below.Run(null));
            Assert.Equal("_lib", below.Result.MissingRequiredChanges.Single().VersionableItemId);
            // With the dilemma handler set to CONTINUE, a second run resolves g even though lib
            // stays unresolved.
            below.MissingRequiredChangesDilemmaHandler = PendingChangesOperation.CONTINUE;
            Assert.True(below.Run(null));
            Assert.Equal(new[] { "_d", "_lib" }, ConflictsLeft());
        }

        [Fact]
        public void ResolvingAsMergedKeepsTheSandboxContentOnceItsMarkersAreGone()
        {
            daemon.AddConflict("_ws", "_core", "_a", "/Core/a.cs", "file", "modify", "modify");
            daemon.AddConflict("_ws", "_core", "_d", "/Core/d.cs", "file", "delete", "modify");
            // d.cs in the sandbox still contains conflict markers.
            File.WriteAllText(Path.Combine(sandbox, "Core", "d.cs"), "<<<<<<< mine\n=======\n>>>>>>> proposed\n");

            // The run returns false and reports d as unmerged, because its file still has markers;
            // a resolves.
            ResolveAsMergedOperation merged = new ResolveAsMergedOperation(Conflicts("_a", "_d"));
            Assert.False(merged.Run(null));
            Assert.Equal("_d", merged.Result.UnmergedChanges.Single().VersionableItemId);
            // With CONTINUE both resolve, and d.cs is kept from the sandbox as a local change.
            merged.UnmergedChangesDilemmaHandler = PendingChangesOperation.CONTINUE;
            Assert.True(merged.Run(null));
            Assert.Empty(ConflictsLeft());
            Assert.Contains("/Core/d.cs", Component().component.Unresolved.Single().LocalChanges.Select(l => l.Path));
        }

        [Fact]
        public void ResolvingWithProposedNeedsAParentForAProposedVersionWhoseFolderIsGone()
        {
            daemon.AddConflict("_ws", "_core", "_a", "/Core/a.cs", "file", "modify", "modify");
            // d's proposed path is under /Docs, which is no folder of the loaded component.
            daemon.AddConflict("_ws", "_core", "_d", "/Docs/d.txt", "file", "delete", "modify");

            // The evaluation succeeds but lists d as needing a parent, with path segments "Docs"
            // and "d.txt".
            EvaluateResolveWithProposedOperation evaluate = new EvaluateResolveWithProposedOperation(Conflicts("_a", "_d"));
            Assert.True(evaluate.Run(null));
            Assert.Equal(new[] { "Docs", "d.txt" }, evaluate.Result.NeedParentForResolution.Single().Path.Segments);

            // The parent is set on the evaluated conflict itself, and the resolve operation takes
            // those edited conflicts together with the evaluation's Cfa.
            evaluate.Conflicts.conflictsToResolve.Single(c => c.versionableItemId == "_d").newParentFolderItemId = "_coreRoot";
            Assert.True(new ResolveWithProposedOperation(evaluate.Conflicts, evaluate.Cfa).Run(null));
            Assert.Empty(ConflictsLeft());
            // Afterwards no conflicts remain, and the local changes are still just a.cs and b.cs;
            // d.txt does not appear among them.
            Assert.Equal(new[] { "/Core/a.cs", "/Core/b.cs" }, Component().component.Unresolved.Single().LocalChanges.Select(l => l.Path).ToArray());
        }

        [Fact]
        public void UndoTakesTheChosenChangesOutOfTheirChangeSet()
        {
            // Gives one outgoing change set holding both a.cs and b.cs.
            ChangeSetArtifact changeSet = CheckedIn();

            // The change to undo is named only by its item id, inside a bare ChangeSyncDTO.
            Assert.True(new UndoCheckedInChangesOperation(new List<ChangeArtifact> { new ChangeArtifact(changeSet, new ChangeSyncDTO { VersionableItemId = "_a" }) }).Run(null));
            // Only b.cs remains; the text before the colon is empty because this check-in had no
            // comment.
            Assert.Equal(new[] { ":/Core/b.cs" }, daemon.Outgoing("_ws", "_core"));
        }

        [Fact]
        public void UnloadingAComponentDeletesItsFolderAndLeavesTheOthersLoaded()
        {
            // A second component "Docs" is added, so the test can show that unloading one
            // component leaves the other loaded.
            daemon.AddComponent("_ws", "_docs", "Docs");
            daemon.AddLocalChange("_ws", "_docs", "_r", "/Docs/readme.txt");
            File.WriteAllText(Path.Combine(sandbox, "Core", "a.cs"), "a");
            // The workspace is wrapped directly from the server URL and ids rather than read from
            // a sync view.
            WorkspaceWrapper workspace = new WorkspaceWrapper(server.Url, "_ws", "Dana's workspace", null, null, false);

            // Only "_core" is unloaded.
            Assert.True(new UnloadComponentsOperation(sandbox, workspace, new[] { "_core" }, true).Run(null));
            Assert.False(Directory.Exists(Path.Combine(sandbox, "Core")));
            Assert.False(Component("_core").component.Loaded);
            // An unloaded component reports no unresolved changes at all (null, not an empty
            // list).
            Assert.Null(Component("_core").component.Unresolved);
            Assert.True(Component("_docs").component.Loaded);
        }

        [Fact]
        public void DiscardingASuspendedChangeSetDropsIt()
        {
            // Check in, then suspend; the suspended change set is re-read from a fresh sync view
            // because its status changed.
            ChangeSetArtifact changeSet = CheckedIn();
            new SuspendOperation(new List<ChangeSetArtifact> { changeSet }).Run(null);
            ComponentArtifact core = Component();
            ChangeSetArtifact suspended = new ChangeSetArtifact(core, core.component.Suspended.Single(), ArtifactStatus.Suspended);

            Assert.True(new DiscardSuspendedChangeSetOperation(new List<ChangeSetArtifact> { suspended }).Run(null));
            // The component's Suspended list is empty, not null, after the discard.
            Assert.Empty(Component().component.Suspended);
        }

        [Fact]
        public void ReplacingTakesTheComponentsChangeSetsOutOrIntoTheFlowTarget()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            // The first check-in gives the change set that the replace in the flow target must
            // carry.
            string first = CheckedIn().changeSet.ChangeSetItemId;
            WorkspaceWrapper workspace = new WorkspaceWrapper(server.Url, "_ws", "Dana's workspace", null, null, false);

            Assert.True(new WorkspaceUpdateByReplaceInFlowTargetOperation(null, new List<ComponentWrapper> { new ComponentWrapper(workspace, "_core", "Core", null) }).Run(null));
            // Delivered records the target stream and the change set id, joined by a bar.
            Assert.Equal(new[] { "_stream|" + first }, daemon.Delivered);

            daemon.AddLocalChange("_ws", "_core", "_c", "/Core/c.cs");
            // A second check-in gives the workspace a new outgoing change set, which replacing
            // from the stream must drop.
            CheckedIn();
            // The workspace's component "_core" is replaced with the one in "_stream".
            ParmsWorkspaceReplaceWithWorkspace latest = new ParmsWorkspaceReplaceWithWorkspace
            {
                workspace = new ParmsWorkspace { repositoryUrl = server.Url, workspaceItemId = "_ws" },
                sourceWorkspace = new ParmsWorkspace { repositoryUrl = server.Url, workspaceItemId = "_stream" },
                componentItemIds = new[] { "_core" }
            };
            Assert.True(new WorkspaceUpdateByReplaceComponentOperation(null, new List<ParmsWorkspaceReplaceWithWorkspace> { latest }).Run(null));
            Assert.Empty(daemon.Outgoing("_ws", "_core"));
            // The daemon records both replaces in order: first the one into the stream, then the
            // one into the workspace.
            Assert.Equal(new[] { "_stream|_core|_ws", "_ws|_core|_stream" }, daemon.Replaced);
        }

        [Fact]
        public void MergingAPatchTakesItIntoTheSandbox()
        {
            // The daemon makes a change set directly, without going through CheckInOperation.
            string changeSet = daemon.CheckInToNewChangeSet("_ws", "_core", "here");
            // Reversing the change set leaves a pending patch, whose id the merge below uses.
            ReverseChangeSetOperation reverse = new ReverseChangeSetOperation(sandbox, server.Url, new[] { changeSet });
            reverse.Run(null);

            // The patch is named only by its pending patch id, inside a bare ChangeSetSyncDTO.
            MergePatchOperation merge = new MergePatchOperation(new List<PatchArtifact> { new PatchArtifact(sandbox, new ChangeSetSyncDTO { ChangeSetItemId = reverse.Result.PendingPatchIds.Single() }) });
            Assert.True(merge.Run(null));
            // Once merged, the patch no longer appears among the daemon's pending patches.
            Assert.Empty(daemon.Patches);
        }

        [Fact]
        public void TheLocksOfTheFlowTargetComeFromTheRepository()
        {
            // Keys are stream, component and item id joined by bars, and each value is the user
            // who holds the lock. The writes are made while holding a lock on the dictionary
            // itself.
            lock (service.Locks)
            {
                service.Locks["_stream|_core|_a"] = "dana";
                service.Locks["_stream|_core|_b"] = "lee";
                // This lock is on a stream the workspace does not flow to.
                service.Locks["_elsewhere|_core|_c"] = "lee";
            }
            // The logged-in user decides which locks count as the user's own.
            daemon.LogIn(server, service, "dana");

            // As the pending changes view's refresh fills the cache.
            LockedResourcesCache.Instance.Update(FilesystemClient.DefaultInstance.GetLockedResources(sandbox, null), null);
            LockedResourcesCache.ComponentLockInfo core = LockedResourcesCache.Instance.GetLockInfoForComponent("_core");
            // One user lock (the first user's on a.cs) and one team lock (the second user's on
            // b.cs); the lock on "_elsewhere" is in neither count.
            Assert.Equal("1 1", core.UserLocksCount + " " + core.TeamLocksCount);
            // The lock on b is reported with the holder's display name and the file's name.
            Assert.Equal("Lee b.cs", LockedResourcesCache.Instance.GetLockInfo("_b", "_core", "_stream").ContributorName + " " + LockedResourcesCache.Instance.GetLockInfo("_b", "_core", "_stream").FileName);
        }
    }
}
