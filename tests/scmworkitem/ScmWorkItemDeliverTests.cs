/*
 * Two test classes cover delivering and work item links. SandboxDeliverTests has SandboxDaemon
 * report a sandbox with one workspace flowing to "_stream", one component and two locally changed
 * files, then checks them in. It asks the deliver utilities which outgoing change sets cover
 * chosen files, whether a check-in still needs a work item, and what deleting a top-level share
 * sends to the daemon. AssociateRemoveTests runs AssociateRemoveWorkItemUtility against a
 * RepositoryServer holding two work items. It reads back the add and remove requests the server
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.operationparms;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.workitem.handlers;
using com.ibm.team.scm.workitem.util;
using com.ibm.team.workitem.ui.explorer.attributes;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmworkitem.deliver
{
    /// <summary>
    /// 024's jobs on a sandbox whose daemon is the stand-in (stubs/RepositoryServer/SandboxDaemon.cs):
    /// the change sets to deliver for chosen files, the change sets of a check-in that still need
    /// a work item, and deleting top-level shares to deliver.
    /// </summary>
    [Collection("repository")]
    public class SandboxDeliverTests : IDisposable
    {
        /// <summary>
        /// Repository URI the daemon reports for the workspace.
        /// </summary>
        private const string REPOSITORY = "https://repository.example/jazz/";
        /// <summary>
        /// Owns the sandbox directory; Dispose disposes it only after the daemon that serves it.
        /// </summary>
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly SandboxDaemon daemon;

        public SandboxDeliverTests()
        {
            sandbox = tool.Sandbox;
            daemon = new SandboxDaemon(sandbox);
            // "_stream" is the workspace's flow target, which the deliver test expects as
            // targetWorkspaceId.
            daemon.AddWorkspace(REPOSITORY, "_ws", "Dana's workspace", "_stream");
            daemon.AddComponent("_ws", "_core", "Core");
            // Two pending changes in Core, so one check-in can put both files into a single change
            // set.
            daemon.AddLocalChange("_ws", "_core", "_a", "/Core/a.cs");
            daemon.AddLocalChange("_ws", "_core", "_b", "/Core/b.cs");
            // Each file's item id is "_" and its name without extension.
            daemon.Handle("GET resourceProperties", r => new JArray(r.Query.GetValues("paths").Select(p =>
                new JObject { { "fullPath", p }, { "shared", true }, { "itemId", "_" + Path.GetFileNameWithoutExtension(p) } })));
        }

        public void Dispose()
        {
            daemon.Dispose();
            tool.Dispose();
        }

        /// <summary>
        /// Reads the sync view, expecting exactly one workspace with one component, and runs a
        /// check-in of Core's pending changes. It then sets the sync cache's file area to this
        /// sandbox before the tests query outgoing changes.
        /// </summary>
        private void CheckIn()
        {
            WorkspaceSyncDTO workspace = FilesystemClient.DefaultInstance.GetRefreshSyncView(sandbox, null).Workspaces.Single();
            ComponentArtifact core = new ComponentArtifact(new WorkspaceArtifact(sandbox, workspace), workspace.Components.Single());
            Assert.True(new CheckInOperation(null, new List<ComponentArtifact> { core }, null, null).Run(null));
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
        }

        [Fact]
        public void DeliveringOneFileFindsItsChangeSetAndWarnsThatItCarriesAnotherFile()
        {
            CheckIn();
            // Asks for the change sets to deliver for a.cs alone.
            DeliverData one = DeliverFilesUtility.PreDeliverChanges(sandbox, new[] { Path.Combine(sandbox, "Core", "a.cs") },
                new DeliverScmPreferences(true, DeliverScmPreferences.PendingChangesOption.UseDefault), new NullProgressMonitor());
            // The same query with both files chosen.
            DeliverData both = DeliverFilesUtility.PreDeliverChanges(sandbox, new[] { Path.Combine(sandbox, "Core", "a.cs"), Path.Combine(sandbox, "Core", "b.cs") },
                new DeliverScmPreferences(true, DeliverScmPreferences.PendingChangesOption.UseDefault), new NullProgressMonitor());

            // a.cs alone maps to exactly one outgoing change set, from "_ws" to "_stream".
            OutgoingFileSyncInformation changeSet = one.outgoingChangeSetInformation.Single();
            Assert.Equal("_ws", changeSet.sourceWorkspaceId);
            Assert.Equal("_stream", changeSet.targetWorkspaceId);
            // With only a.cs chosen, its change set also carries b.cs, so the delivery reaches
            // past the input. With both files chosen it does not.
            Assert.True(one.AffectsMoreThanInput);
            Assert.False(both.AffectsMoreThanInput);
        }

        [Fact]
        public void ACheckedInChangeSetWithoutAWorkItemAsksForOne()
        {
            CheckIn();
            // The outgoing change sets that contain a.cs after the check-in.
            OutgoingFileSyncInformation[] checkedIn = FilesystemUtil.GetOutgoingChangeSetInfo(new NullProgressMonitor(), new[] { Path.Combine(sandbox, "Core", "a.cs") }, sandbox);

            // None of them has a work item yet.
            Assert.True(ScmWorkItemUtil.ShouldAskForNewWorkItems(checkedIn));
            // Setting WorkItems on the returned object in place is enough to change the answer; no
            // request follows between the two checks.
            checkedIn[0].changeSetSyncDTO.WorkItems = new[] { new WorkItemSyncDTO { WorkItemItemId = "_wi1", Label = "1: One" } };
            Assert.False(ScmWorkItemUtil.ShouldAskForNewWorkItems(checkedIn));
        }

        [Fact]
        public void DeletingTopLevelSharesAsksTheDaemonToDeleteTheirFolders()
        {
            List<string> deleted = new List<string>();
            // Records each request body and answers with no body.
            daemon.Handle("POST deleteShares", r => { deleted.Add(r.Body); return null; });

            // Only the top-level folder's name is given, not a full path.
            DeleteTopLevelFolderUtility.DeleteTopLevelFolderFromSandbox(new DeleteTopLevelFolderUtility.DeleteParameters
            {
                _sandbox = sandbox, _topLevelFolders = new List<string> { "Core" }
            }, new NullProgressMonitor());

            // Exactly one request was made, and its body names Core.
            Assert.Contains("Core", deleted.Single());
        }
    }

    /// <summary>
    /// Associating work items with outgoing change sets and removing them, through 024's
    /// AssociateRemoveWorkItemUtility, against the file system work item service stand-in.
    /// </summary>
    [Collection("repository")]
    public class AssociateRemoveTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repo;

        public AssociateRemoveTests()
        {
            server.AddUser("dev", "pw", "Developer");
            WorkItemService workItems = new WorkItemService(server);
            // Not kept: the requests it serves are read back by Sent through their path under
            // FilesystemWorkItemService.PATH.
            new FilesystemWorkItemService(server, workItems);
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 1, ItemId = "_wi1", ProjectAreaId = "_pa1", Summary = "One" });
            workItems.AddWorkItem(new WorkItemService.WorkItem { Id = 2, ItemId = "_wi2", ProjectAreaId = "_pa1", Summary = "Two" });
            repo = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dev", Password = "pw" });
            repo.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repo);
            server.Dispose();
        }

        /// <summary>
        /// Returns the requests recorded for one endpoint under FilesystemWorkItemService.PATH as
        /// "changeSet|workspace|workItem" strings in list order. The query is built into an array
        /// while the lock on the request list is held.
        /// </summary>
        private string[] Sent(string name)
        {
            lock (server.Requests)
            {
                return server.Requests.Where(r => r.Path == FilesystemWorkItemService.PATH + name)
                    .Select(r => r["changeSetId"] + "|" + r["workspaceId"] + "|" + r["workItemItemId"]).ToArray();
            }
        }

        private OutgoingFileSyncInformation ChangeSet(string id)
        {
            // An outgoing change set of workspace "_ws" on this server, identified by the id
            // given.
            return new OutgoingFileSyncInformation { sourceRepositoryURI = server.Url, sourceWorkspaceId = "_ws", changesetId = id };
        }

        [Fact]
        public void AssociatingLinksEachWorkItemToEachChangeSetAndRemovingUnlinksTheChosenOnes()
        {
            // Two change sets and two work items give four add requests.
            AssociateRemoveWorkItemUtility.AssociateWorkItems(new NullProgressMonitor(), new[] { ChangeSet("_cs1"), ChangeSet("_cs2") },
                new[] { new WorkItemSummary { ItemId = "_wi1" }, new WorkItemSummary { ItemId = "_wi2" } });
            // Removes only "_wi2", and only from "_cs1".
            AssociateRemoveWorkItemUtility.RemoveWorkItems(new NullProgressMonitor(), ChangeSet("_cs1"), new[] { new WorkitemInfo("_wi2", "2: Two") });

            // Grouped by change set, then by work item, matching the loops' order as sent.
            Assert.Equal(new[] { "_cs1|_ws|_wi1", "_cs1|_ws|_wi2", "_cs2|_ws|_wi1", "_cs2|_ws|_wi2" }, Sent("addWorkItem"));
            Assert.Equal(new[] { "_cs1|_ws|_wi2" }, Sent("removeWorkItem"));
        }
    }
}
