/*
 * Tests the pending-changes operations on a sandbox served by a SandboxDaemon, which the client
 * reaches through the sandbox's descriptor. Each test starts with one workspace flowing to
 * _stream, one component _core and two local changes, a.cs and b.cs. Core() rereads the sync view
 * each time it is called, so a test sees the state left by the previous operation. daemon.Outgoing
 * lists each outgoing change set as "comment:path,path", while Delivered and Accepted record
 * "target|changeSet" pairs. Dispose stops the daemon before the sandbox tool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.filesystem.pendingchanges
{
    /// <summary>
    /// The pending changes view's operations on a sandbox whose daemon is the stand-in
    /// (stubs/RepositoryServer/SandboxDaemon.cs): the client attaches to it by the sandbox's
    /// descriptor, as it does to a running daemon.
    /// </summary>
    [Collection("repository")]
    public partial class PendingChangesTests : IDisposable
    {
        private const string REPOSITORY = "https://repository.example/jazz/";
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly SandboxDaemon daemon;

        public PendingChangesTests()
        {
            sandbox = tool.Sandbox;
            // The client needs the tool it would start; the sandbox's descriptor names the
            // stand-in daemon, so it attaches to that one instead.
            daemon = new SandboxDaemon(sandbox);
            daemon.AddWorkspace(REPOSITORY, "_ws", "Dana's workspace", "_stream");
            daemon.AddComponent("_ws", "_core", "Core");
            daemon.AddLocalChange("_ws", "_core", "_a", "/Core/a.cs");
            daemon.AddLocalChange("_ws", "_core", "_b", "/Core/b.cs");
        }

        public void Dispose()
        {
            daemon.Dispose();
            tool.Dispose();
        }

        private ComponentArtifact Core()
        {
            // Single throws unless the sync view holds exactly one workspace and that workspace
            // exactly one component.
            WorkspaceSyncDTO workspace = FilesystemClient.DefaultInstance.GetRefreshSyncView(sandbox, null).Workspaces.Single();
            return new ComponentArtifact(new WorkspaceArtifact(sandbox, workspace), workspace.Components.Single());
        }

        [Fact]
        public void CheckInPutsTheComponentsLocalChangesIntoItsCurrentChangeSet()
        {
            CheckInOperation checkIn = new CheckInOperation(null, new List<ComponentArtifact> { Core() }, null, null);

            Assert.True(checkIn.Run(null));
            // One change set with an empty comment now holds both paths.
            Assert.Equal(new[] { ":/Core/a.cs,/Core/b.cs" }, daemon.Outgoing("_ws", "_core"));
        }

        [Fact]
        public void DeliverTakesTheOutgoingChangeSetsToTheFlowTarget()
        {
            new CheckInOperation(null, new List<ComponentArtifact> { Core() }, null, null).Run(null);
            ComponentArtifact core = Core();
            // The change set id is read after the check-in so it can be matched against what the
            // daemon records as delivered.
            ChangeSetSyncDTO changeSet = core.component.OutgoingChangeSetsAfterBasis.Single();

            DeliverOperation deliver = new DeliverOperation(null, new List<ComponentArtifact> { core }, null, null);

            Assert.True(deliver.Run(null));
            Assert.Equal(new[] { "_stream|" + changeSet.ChangeSetItemId }, daemon.Delivered);
            Assert.Empty(daemon.Outgoing("_ws", "_core"));
        }

        [Fact]
        public void DeliverStopsAtChangesNotCheckedInUntilTheUserSaysToCheckThemIn()
        {
            new CheckInOperation(null, new List<ComponentArtifact> { Core() }, null, null).Run(null);
            // c.cs is changed after the check-in, so the second Core() sees a local change that
            // has not been checked in.
            daemon.AddLocalChange("_ws", "_core", "_c", "/Core/c.cs");
            DeliverOperation deliver = new DeliverOperation(null, new List<ComponentArtifact> { Core() }, null, null);

            // Run returns false, reports _ws as holding changes that are not checked in, and
            // delivers nothing.
            Assert.False(deliver.Run(null));
            Assert.Equal("_ws", deliver.Result.ConfigurationsWithUnCheckedInChanges.Single().ItemId);
            Assert.Empty(daemon.Delivered);

            // Setting CHECK_IN on the dilemma of the same operation and running it again checks
            // c.cs in and then delivers, leaving nothing outgoing.
            deliver.PendingChangesDilemma.Instruction.pendingChangesInstruction = PendingChangesDilemma.CHECK_IN;
            Assert.True(deliver.Run(null));
            Assert.Empty(daemon.Outgoing("_ws", "_core"));
        }

        private ChangeSetArtifact CheckedIn()
        {
            // Checks in both local changes and returns the single resulting outgoing change set.
            new CheckInOperation(null, new List<ComponentArtifact> { Core() }, null, null).Run(null);
            ComponentArtifact core = Core();
            return new ChangeSetArtifact(core, core.component.OutgoingChangeSetsAfterBasis.Single(), ArtifactStatus.Outgoing);
        }

        [Fact]
        public void SuspendTakesTheChangeSetOutOfTheWorkspaceToBeResumedLater()
        {
            ChangeSetArtifact changeSet = CheckedIn();

            Assert.True(new SuspendOperation(new List<ChangeSetArtifact> { changeSet }).Run(null));
            // The request groups the change sets by workspace and component, with the ids listed
            // under changeSetItemIds.
            Newtonsoft.Json.Linq.JToken group = daemon.Requests.Last().Json["changeSets"][0];
            Assert.Equal("_ws _core " + changeSet.changeSet.ChangeSetItemId, group["workspace"]["workspaceItemId"] + " " + group["componentItemId"] + " " + group["changeSetItemIds"][0]);
            Assert.Equal(changeSet.changeSet.ChangeSetItemId, Core().component.Suspended.Single().ChangeSetItemId);
        }

        [Fact]
        public void CompleteEndsTheCurrentChangeSet()
        {
            ChangeSetArtifact changeSet = CheckedIn();

            Assert.True(new CompleteOperation(new List<ChangeSetArtifact> { changeSet }).Run(null));
            ComponentSyncDTO core = Core().component;
            // After Complete the component has no current change set, while the completed one
            // stays outgoing but inactive.
            Assert.Null(core.CurrentOutgoingChangeSetItemId);
            Assert.False(core.OutgoingChangeSetsAfterBasis.Single().IsActive);
        }

        [Fact]
        public void AcceptTakesTheIncomingChangeSetsIntoTheirWorkspace()
        {
            ComponentArtifact core = Core();
            ChangeSetArtifact incoming = new ChangeSetArtifact(core, new ChangeSetSyncDTO { ChangeSetItemId = "_in1" }, ArtifactStatus.Incoming);

            // The same incoming artifact is passed twice, yet the daemon records a single accept
            // into _ws.
            WorkspaceUpdateByAcceptOperation accept = new WorkspaceUpdateByAcceptOperation(null, null, null, new List<ChangeSetArtifact> { incoming, incoming });

            Assert.True(accept.Run(null));
            Assert.Equal(new[] { "_ws|_in1" }, daemon.Accepted);
        }

        [Fact]
        public void DiscardTakesTheChangeSetOutOfTheWorkspace()
        {
            // Discard receives only the repository URL, workspace id and change set ids, not the
            // sandbox, so the sync cache's current copy file area is set to the sandbox first.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            ChangeSetArtifact changeSet = CheckedIn();

            Assert.True(new DiscardOperation(REPOSITORY, "_ws", new[] { changeSet.changeSet.ChangeSetItemId }).Run(null));
            Assert.Empty(Core().component.OutgoingChangeSetsAfterBasis);
        }

        [Fact]
        public void EditingTheCommentSetsItOnEachChangeSet()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            ChangeSetArtifact changeSet = CheckedIn();

            Assert.True(new EditChangeSetCommentOperation(REPOSITORY, new[] { changeSet.changeSet.ChangeSetItemId }, "Fix the parser").Run(null));
            // The new comment takes the place before the colon.
            Assert.Equal(new[] { "Fix the parser:/Core/a.cs,/Core/b.cs" }, daemon.Outgoing("_ws", "_core"));
        }

        [Fact]
        public void CheckingInToAChangeSetThatIsNoLongerOutgoingFails()
        {
            ComponentArtifact core = Core();
            // The check-in targets _gone, which is not one of the outgoing change sets, so Run
            // throws and nothing becomes outgoing.
            CheckInArtifact stale = new CheckInArtifact(core, core.component.Unresolved.Single().LocalChanges.ToList(), new ChangeSetSyncDTO { ChangeSetItemId = "_gone" }, false);

            Assert.ThrowsAny<Exception>(() => new CheckInOperation(null, null, stale, null).Run(null));
            Assert.Empty(daemon.Outgoing("_ws", "_core"));
        }

        [Fact]
        public void ResumeBringsASuspendedChangeSetBack()
        {
            ChangeSetArtifact changeSet = CheckedIn();
            new SuspendOperation(new List<ChangeSetArtifact> { changeSet }).Run(null);
            ComponentArtifact core = Core();

            // The suspended change set is read from a fresh sync view and comes back as outgoing
            // with the same id.
            Assert.True(new ResumeOperation(new List<ChangeSetArtifact> { new ChangeSetArtifact(core, core.component.Suspended.Single(), ArtifactStatus.Suspended) }).Run(null));
            Assert.Equal(changeSet.changeSet.ChangeSetItemId, Core().component.OutgoingChangeSetsAfterBasis.Single().ChangeSetItemId);
        }

        [Fact]
        public void UndoDropsTheChosenLocalChangesOnly()
        {
            ComponentArtifact core = Core();
            LocalChangeSyncDTO a = core.component.Unresolved.Single().LocalChanges.Single(l => l.Path == "/Core/a.cs");

            // Only a.cs is undone; b.cs stays unresolved.
            Assert.True(new UndoLocalChangesOperation(new List<LocalChangeArtifact> { new LocalChangeArtifact(core, a) }).Run(null));
            Assert.Equal(new[] { "/Core/b.cs" }, Core().component.Unresolved.Single().LocalChanges.Select(l => l.Path).ToArray());
        }

        [Fact]
        public void MovingAChangeToANewChangeSetTakesItOutOfItsOwn()
        {
            ChangeSetArtifact changeSet = CheckedIn();
            // The change is named only by its versionable id _a; no target change set is given to
            // RelocateOperation.
            ChangeArtifact a = new ChangeArtifact(changeSet, new ChangeSyncDTO { VersionableItemId = "_a" });

            Assert.True(new RelocateOperation(sandbox, REPOSITORY, "_ws", new List<ChangeArtifact> { a }, null).Run(null));
            // The original change set keeps b.cs and a new one after it holds a.cs, both with
            // empty comments.
            Assert.Equal(new[] { ":/Core/b.cs", ":/Core/a.cs" }, daemon.Outgoing("_ws", "_core"));
        }
    }
}
