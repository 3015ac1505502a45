/*
 * Runs the pending changes view's jobs against a sandbox daemon started from a repository SCM
 * store. The store holds a stream "Main" and a workspace with component "Core", whose files a.cs
 * and b.cs have the contents "a1" and "b1". The ids come back from the store instead of being
 * fixed strings. Each test follows a handler's steps: it wraps sync view DTOs the way the view's
 * tree does, runs the operation or query, then checks the daemon, the fetched files or the cache.
 * Dispose first resets the process-wide LockedResourcesCache, then stops the daemon and tears down
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.filesystem.pendingchanges
{
    /// <summary>
    /// The pending changes view's jobs on a sandbox whose daemon (stubs/RepositoryServer/SandboxDaemon.cs)
    /// is started from the repository's SCM store (ScmService.StartDaemon), each through the steps
    /// of its handler: the refresh's pending patches and merging one, opening the remote version of
    /// a local change, replacing a component with the latest of its flow target, finding the flow
    /// targets' locks, and the change set explorer's pages.
    /// </summary>
    [Collection("repository")]
    public class SandboxDaemonRepositoryJobsTests : IDisposable
    {
        private readonly ScmSandbox scmSandbox = new ScmSandbox();
        private readonly string sandbox;
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly PendingChangesService service;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly SandboxDaemon daemon;
        /// <summary>
        /// Item ids assigned by the store in the constructor and used as the keys in every check.
        /// </summary>
        private readonly string stream, workspace, core, a, b;

        public SandboxDaemonRepositoryJobsTests()
        {
            sandbox = scmSandbox.Sandbox;
            Directory.CreateDirectory(Path.Combine(sandbox, "Core"));
            server.AddUser("dana", "pw", "Dana");
            server.AddUser("lee", "pw", "Lee");
            scm = new ScmService(server);
            // Built on the same store, so the service and the daemon answer from one set of
            // workspaces, items and states.
            service = new PendingChangesService(server, scm);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
            // The second argument makes "Main" a stream; its name is what the lock search reports.
            stream = scm.AddWorkspace("Main", true);
            workspace = scm.AddWorkspace("Dana's workspace", false);
            core = scm.AddComponent(workspace, "Core");
            // The contents "a1" and "b1" are the remote states that the remote-version test reads
            // back.
            a = scm.AddItem(workspace, core, "/Core/a.cs", ScmService.FILE, "a1");
            b = scm.AddItem(workspace, core, "/Core/b.cs", ScmService.FILE, "b1");
            // The daemon is seeded like a hand-built one but with the store's ids, and "Main" is
            // set as the workspace's flow target.
            daemon = scm.StartDaemon(sandbox);
            daemon.AddWorkspace(server.Url, workspace, "Dana's workspace", stream);
            daemon.AddComponent(workspace, core, "Core");
            daemon.AddLocalChange(workspace, core, a, "/Core/a.cs");
            daemon.AddLocalChange(workspace, core, b, "/Core/b.cs");
            // The sync cache is registered once here, for every test.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
        }

        public void Dispose()
        {
            // Update with null resets the singleton cache, which otherwise keeps its lock data
            // after this test ends.
            LockedResourcesCache.Instance.Update(null, null);
            daemon.Dispose();
            client.RemoveTeamRepository(repository);
            server.Dispose();
            scmSandbox.Dispose();
        }

        /// <summary>The component of the sync view as the view's tree wraps it (TreeItem.GetComponentWrapper).</summary>
        private ComponentWrapper Component()
        {
            // Fetches a fresh sync view each call. The component DTO becomes the describing DTO,
            // which the tests later cast back to ComponentSyncDTO.
            WorkspaceSyncDTO ws = FilesystemClient.DefaultInstance.GetRefreshSyncView(sandbox, null).Workspaces.Single();
            ComponentSyncDTO component = ws.Components.Single();
            return new ComponentWrapper(new WorkspaceWrapper(ws.RepositoryUrl, ws.WorkspaceItemId, ws.WorkspaceName, null, ws, false),
                component.ComponentItemId, component.ComponentName, component);
        }

        /// <summary>The patches a refresh of the pending changes view lists (PendingChangesRefreshManager.Run).</summary>
        private ChangeSetSyncDTO[] RefreshedPatches()
        {
            // Pending patches are computed from the workspaces of a fresh refresh.
            SyncViewDTO syncView = FilesystemClient.DefaultInstance.GetRefreshSyncView(sandbox, new NullProgressMonitor());
            return TreeItemsUtil.GetPendingPatches(sandbox, syncView.Workspaces, new NullProgressMonitor()).Patches;
        }

        [Fact]
        public void TheRefreshListsThePendingPatchesUntilOneIsMerged()
        {
            // Before any reverse, there are no pending patches.
            Assert.Empty(RefreshedPatches());
            string parser = daemon.CheckInToNewChangeSet(workspace, core, "parser");
            daemon.AddLocalChange(workspace, core, "_c", "/Core/c.cs");
            string docs = daemon.CheckInToNewChangeSet(workspace, core, "docs");
            // Two reverses give two patches. The second combines "docs" with an id the store does
            // not know.
            new ReverseChangeSetOperation(sandbox, server.Url, new[] { parser }).Run(null);
            new ReverseChangeSetOperation(sandbox, server.Url, new[] { docs, "_unknown" }).Run(null);

            ChangeSetSyncDTO[] patches = RefreshedPatches();
            // A patch's comment joins its change sets' comments, and the unknown id appears as
            // itself without adding changes.
            Assert.Equal(new[] { "parser: a.cs b.cs", "docs, _unknown: c.cs" },
                patches.Select(p => p.ChangeSetComment + ": " + String.Join(" ", p.Changes.SelectMany(f => f.Changes).Select(c => c.VersionableName))));

            // As MergePatchHandler merges the selected patch (TreeItem.ToArtifact).
            Assert.True(new MergePatchOperation(new List<PatchArtifact> { new PatchArtifact(sandbox, patches[0]) }).Run(null));
            // After merging the first patch, only the second is listed.
            Assert.Equal(new[] { "docs, _unknown" }, RefreshedPatches().Select(p => p.ChangeSetComment));
        }

        [Fact]
        public void OpeningTheRemoteVersionOfALocalChangeFetchesTheStateItWasMadeOn()
        {
            // a.cs is changed locally, so the sandbox content differs from the remote state.
            File.WriteAllText(Path.Combine(sandbox, "Core", "a.cs"), "a2");
            ComponentWrapper component = Component();
            foreach (LocalChangeSyncDTO local in ((ComponentSyncDTO)component.DescribingDTO).Unresolved.SelectMany(f => f.LocalChanges))
            {
                // The LOCAL_CHANGE context marks the file as a local change, whose remote version
                // is its target state.
                FileItemWrapper file = new FileItemWrapper(component, local.TargetVersionableItemId, local.Name, (String)null, local) { ContextHint = WrapperContext.LOCAL_CHANGE };

                // As FileItemOpenRemoteHandler: a local change opens its target state.
                string path = FilesystemClient.DefaultInstance.GetRemoteFile(repository, file.ComponentWrapper.WorkspaceId, file.ComponentWrapper.ComponentId,
                    file.FileItemId, ((LocalChangeSyncDTO)file.DescribingDTO).TargetVersionableStateId, file.Name, new NullProgressMonitor());

                // The fetch returns the stored state ("a1", "b1"), not the edited sandbox content
                // ("a2").
                Assert.Equal(local.Name == "a.cs" ? "a1" : "b1", File.ReadAllText(path));
            }
        }

        [Fact]
        public void ReplacingAComponentWithTheLatestLeavesItNoOutgoingChangeSets()
        {
            // Leaves the workspace with one outgoing change set.
            daemon.CheckInToNewChangeSet(workspace, core, "parser");
            ComponentWrapper wrapper = Component();

            // As ReplaceComponentLatestHandler.CreateOperation: the component's flow target is the source.
            ComponentSyncDTO dto = (ComponentSyncDTO)wrapper.DescribingDTO;
            // The source is the flow target taken from the component DTO, with the target's
            // repository URL and workspace id.
            ParmsWorkspaceReplaceWithWorkspace parms = new ParmsWorkspaceReplaceWithWorkspace
            {
                workspace = new ParmsWorkspace { repositoryUrl = wrapper.RepositoryURL, workspaceItemId = wrapper.WorkspaceId },
                sourceWorkspace = new ParmsWorkspace { repositoryUrl = dto.TargetRepositoryUrl, workspaceItemId = dto.TargetWorkspaceItemId },
                componentItemIds = new[] { wrapper.ComponentId }
            };
            Assert.True(new WorkspaceUpdateByReplaceComponentOperation(null, new List<ParmsWorkspaceReplaceWithWorkspace> { parms }).Run(null));

            // After the replace, the workspace has no outgoing change sets left in the component.
            Assert.Empty(daemon.Outgoing(workspace, core));
        }

        [Fact]
        public void FindLocksListsTheFlowTargetsLocksWithTheirStream()
        {
            lock (service.Locks)
            {
                service.Locks[stream + "|" + core + "|" + a] = "dana";
                service.Locks[stream + "|" + core + "|" + b] = "lee";
                // This lock is on a stream that no workspace flows to, so it must not appear in
                // the search.
                service.Locks["_unknown|" + core + "|_c"] = "lee";
            }
            daemon.LogIn(server, service, "dana");

            // As SyncViewRefresh fills the cache, and FindLocksHandler shows it with the sync view's
            // flow targets (PendingChangesControl.GetStreamId2RepositoryURL).
            LockedResourcesCache.Instance.Update(FilesystemClient.DefaultInstance.GetLockedResources(sandbox, null), null);
            // Maps each workspace's flow target id to its repository URL, which is what the lock
            // search is given.
            Dictionary<string, string> targets = FilesystemClient.DefaultInstance.GetRefreshSyncView(sandbox, null).Workspaces.ToDictionary(w => w.TargetWorkspaceItemId, w => w.RepositoryUrl);
            LocksSearchData search = new LocksSearchData("locks", targets);
            search.Compute(null);

            // The entries are sorted before comparing, so the search's order does not matter.
            // Owners show as display names and the stream shows as "Main".
            Assert.Equal(new[] { "a.cs Dana Main", "b.cs Lee Main" },
                search.SearchEntries.Cast<LocksViewObject>().Select(l => l.Name + " " + l.Owner + " " + l.Stream).OrderBy(l => l));
        }

        [Fact]
        public void TheChangeSetExplorerShowsTheRepositorysAndTheSandboxsChangeSetsByFolder()
        {
            // Reads the item ids of both users from the server's contributor records.
            string dana = (string)server.Contributor("dana")["itemId"], lee = (string)server.Contributor("lee")["itemId"];
            string readme = scm.AddItem(workspace, core, "/Core/doc/readme.txt", ScmService.FILE, "r");
            // "fix" belongs to the second user and "docs" to the first.
            string fix = scm.AddChangeSet(lee, "fix", new DateTime(2020, 1, 6, 9, 0, 0));
            string docs = scm.AddChangeSet(dana, "docs", new DateTime(2020, 2, 3, 9, 0, 0));
            // a.cs gets a state in "fix", and the new readme a state in "docs".
            scm.AddState(workspace, core, a, fix);
            scm.AddState(workspace, core, readme, docs);
            // The daemon's own change set, "parser", covers a.cs and b.cs.
            string own = daemon.CheckInToNewChangeSet(workspace, core, "parser");

            RawChangeSetDataProvider provider = RawChangeSetDataProvider.Load(new ChangeSetConfigInput
            {
                RepositoryURL = server.Url, ContextID = workspace, ContextIDType = "workspace", ChangeSetIDs = new[] { fix, docs, own }
            }, null);

            // Change sets come in the order of the requested ids; "parser" has an empty author
            // name, hence the trailing space.
            Assert.Equal(new[] { "fix Lee", "docs Dana", "parser " }, provider.ChangeSets.Select(c => c.ChangeSetComment + " " + c.AuthorContributorName));
            // Changes are grouped by folder path, with the keys in sorted order.
            SortedDictionary<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>> folders = provider.GetStructuralChanges(core);
            Assert.Equal(new[] { "/Core", "/Core/doc" }, folders.Keys);
            // /Core holds "fix" on a.cs and "parser" on a.cs and b.cs; /Core/doc holds "docs" on
            // the readme.
            Assert.Equal(new[] { "fix a.cs", "parser a.cs", "parser b.cs", "docs readme.txt" },
                folders.Values.SelectMany(f => f).Select(c => c.Key.ChangeSetComment + " " + c.Value.VersionableName));
        }
    }
}
