/*
 * Tests the pending-changes operations that talk to the repository: linking change sets to a
 * change request, creating a snapshot, and locking and unlocking files. Each test gets a fresh
 * RepositoryServer with one user, a PendingChangesService that keeps the link and lock state, and
 * a logged-in connection that Dispose removes before stopping the server. Operations run through
 * Run(null), and results are read from service.ChangeRequestLinks, service.Locks and
 * server.Requests. A lock key has the form "stream|component|item" and maps to the user name of
 * its owner.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.common.events;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.filesystem.pendingchanges
{
    /// <summary>
    /// The pending changes view's jobs that go to the repository (the stand-in server with its
    /// pending changes paths): snapshots and the links of change sets to change requests.
    /// </summary>
    [Collection("repository")]
    public class PendingChangesRepositoryTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly PendingChangesService service;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public PendingChangesRepositoryTests()
        {
            server.AddUser("dana", "pw", "Dana");
            service = new PendingChangesService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" };
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        /// <summary>
        /// The arrays are parallel by index: each change set gets a URI under the repository's
        /// ChangeSet resource path and the comment "comment of" plus its id, while a single OSLC
        /// link is shared by all of them.
        /// </summary>
        private static AssociateChangeRequestOperation.Arguments Link(string repositoryUrl, params string[] changeSets)
        {
            return new AssociateChangeRequestOperation.Arguments
            {
                SourceRepo = repositoryUrl,
                ChangesetIDs = changeSets,
                changesetUri = changeSets.Select(c => repositoryUrl + "resource/itemOid/com.ibm.team.scm.ChangeSet/" + c).ToArray(),
                changesetComment = changeSets.Select(c => "comment of " + c).ToArray(),
                OslcLinks = new[]
                {
                    new AssociateChangeRequestOperation.Arguments.OslcData { Label = "Defect 12", OslcLink = "https://tracker.example/cr/12", repoId = "_tracker" }
                }
            };
        }

        [Fact]
        public void AssociatingAChangeRequestLinksEachChangeSetWithItsUriAndComment()
        {
            // Two change sets give two link records in input order, each pairing its own id,
            // comment and URI with the shared target and label.
            Assert.True(new AssociateChangeRequestOperation(Link(server.Url, "_cs1", "_cs2")).Run(null));

            Assert.Equal(new[] { "_cs1 comment of _cs1 https://tracker.example/cr/12 Defect 12", "_cs2 comment of _cs2 https://tracker.example/cr/12 Defect 12" },
                service.ChangeRequestLinks.Select(l => l["changeSetItemId"] + " " + l["changeSetComment"] + " " + l["targetUri"] + " " + l["label"]).ToArray());
            Assert.EndsWith("/_cs2", (string)service.ChangeRequestLinks[1]["changeSetUri"]);
        }

        [Fact]
        public void AssociatingWithARepositoryThatIsNotConnectedFailsBeforeAnyLink()
        {
            // The URL is not one of the client's connections, so Run throws and no link is
            // recorded.
            Assert.ThrowsAny<Exception>(() => new AssociateChangeRequestOperation(Link("https://elsewhere.example/jazz/", "_cs1")).Run(null));
            Assert.Empty(service.ChangeRequestLinks);
        }

        [Fact]
        public void ASnapshotIsMadeOfTheWorkspaceByTheUser()
        {
            WorkspaceWrapper workspace = new WorkspaceWrapper(server.Url, "_ws", "Dana's workspace", null, null, false);
            CreateSnapshotOperation create = new CreateSnapshotOperation(workspace, null, "Release 1", "first release");

            Assert.True(create.Run(null));
            StandInRequest request = server.Requests.Last();
            // The last request's JSON carries the workspace item id and the description; the
            // snapshot name comes back as the name of the result's baseline set.
            Assert.Equal("_ws first release", request.Json["workspace"]["workspaceItemId"] + " " + request["description"]);
            Assert.Equal("Release 1", create.Result.BaselineSet.Name);
        }

        [Fact]
        public void FilesAreLockedInTheStreamTheirComponentFlowsTo()
        {
            WorkspaceWrapper workspace = new WorkspaceWrapper(server.Url, "_ws", "Dana's workspace", null, null, false);
            // The sync data says the component flows to _stream, so locks are taken there rather
            // than in the workspace _ws, giving keys "_stream|_core|_a" and "_stream|_core|_b".
            ComponentWrapper core = new ComponentWrapper(workspace, "_core", "Core", new ComponentSyncDTO { ComponentItemId = "_core", TargetWorkspaceItemId = "_stream" });
            List<FileItemWrapper> files = new List<FileItemWrapper> { new FileItemWrapper(core, "_a", "a.cs", (string)null, null), new FileItemWrapper(core, "_b", "b.cs", (string)null, null) };

            Assert.True(new LockResourcesOperation(files).Run(null));
            Assert.Equal(new[] { "_stream|_core|_a", "_stream|_core|_b" }, service.Locks.Keys.OrderBy(k => k).ToArray());
        }

        [Fact]
        public void UnlockReleasesTheLocksStreamByStreamAndTellsTheListeners()
        {
            // Locks owned by the logged-in user in two streams: two in _main and one in _old.
            service.Locks["_main|_core|_a"] = "dana";
            service.Locks["_main|_core|_b"] = "dana";
            service.Locks["_old|_core|_c"] = "dana";
            List<string> released = new List<string>();
            EventHandler<ResourceUnlockEventArgs> listener = (s, e) => released.AddRange(e.ResourceList.Select(r => r.StreamId + "|" + r.ItemId));
            ScmEventMediator.DefaultInstance.ResourceUnlocked += listener;
            try
            {
                List<LockWrapper> locks = new List<LockWrapper>
                {
                    new LockWrapper(server.Url, "_a", "a.cs", "_core", "_main"), new LockWrapper(server.Url, "_b", "b.cs", "_core", "_main"), new LockWrapper(server.Url, "_c", "c.cs", "_core", "_old")
                };
                Assert.True(new UnlockLocksOperation(null, locks).Run(null));
            }
            finally
            {
                ScmEventMediator.DefaultInstance.ResourceUnlocked -= listener;
            }

            Assert.Empty(service.Locks);
            // One unlockResources request goes out per stream, two here, while the event still
            // reports all three released files as stream|item pairs.
            Assert.Equal(2, server.Requests.Count(r => r.Path.EndsWith("unlockResources")));
            Assert.Equal(new[] { "_main|_a", "_main|_b", "_old|_c" }, released.OrderBy(r => r).ToArray());
        }

        [Fact]
        public void AFileLockedBySomeoneElseIsNotReleased()
        {
            // The lock belongs to another user; unlocking throws and the owner stays recorded.
            service.Locks["_main|_core|_a"] = "lee";

            Assert.ThrowsAny<Exception>(() => new UnlockLocksOperation(null, new List<LockWrapper> { new LockWrapper(server.Url, "_a", "a.cs", "_core", "_main") }).Run(null));
            Assert.Equal("lee", service.Locks["_main|_core|_a"]);
        }
    }
}
