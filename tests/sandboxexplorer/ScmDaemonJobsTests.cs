using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.sandboxexplorer;
using com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.util;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.sandboxexplorer
{
    /// <summary>
    /// The jobs that the stand-in SCM daemon (stubs/scm) answers from the sandbox's own state:
    /// check-in, undo, ignoring, moving a share, and those that find the share's repository and
    /// flow target or the locks there, run as their handlers, utilities and operations run them.
    /// The repository stand-in (with its SCM store) is the share's repository.
    /// </summary>
    [Collection("sandbox explorer")]
    public class ScmDaemonJobsTests : IDisposable
    {
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly PendingChangesService pendingChanges;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly FilesystemClient fs = FilesystemClient.DefaultInstance;

        public ScmDaemonJobsTests()
        {
            sandbox = tool.Sandbox;
            Directory.CreateDirectory(Path.Combine(sandbox, "project", "src"));
            foreach (string name in new[] { "a", "b", "c" })
            {
                File.WriteAllText(Path.Combine(sandbox, "project", "src", name + ".cs"), "class " + name + " {}");
            }
            File.WriteAllText(Path.Combine(sandbox, "loose.txt"), "not shared");
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            pendingChanges = new PendingChangesService(server, scm);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
        }

        public void Dispose()
        {
            tool.Dispose();
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        private string Source(string name)
        {
            return Path.Combine(sandbox, "project", "src", name);
        }

        /// <summary>Shares the project folder in a new workspace (from the stream, "_stream" when none is named) and component.</summary>
        private ShareResultDTO ShareProject(string stream = "_stream")
        {
            bool newComponent, newWorkspace;
            WorkspaceWorkingCopy workspace;
            WizardOutput output = new WizardOutput
            {
                Repository = repository,
                Component = new Component { ItemId = ShareDisconnectUtility.NEW_COMPONENT, Name = "comp" },
                NewWorkspace = "my workspace",
                SeedWorkspace = new Workspace { ItemId = stream }
            };
            ShareArguments args = new ShareArguments { Output = output, Sandbox = sandbox, ShareRoots = new List<string> { Path.Combine(sandbox, "project") } };
            return ShareDisconnectUtility.Share(args, out newComponent, out newWorkspace, out workspace, null);
        }

        private ComponentSyncDTO Synced()
        {
            return fs.GetSyncView(sandbox, null).Workspaces.Single().Components.Single();
        }

        private string[] Unresolved()
        {
            return (Synced().Unresolved ?? new UnresolvedFolderSyncDTO[0]).SelectMany(f => f.LocalChanges).Select(c => c.Path).OrderBy(p => p).ToArray();
        }

        /// <summary>
        /// The sandbox explorer's check-in (CheckinUndoUtility → FilesystemUtil, one call a file):
        /// both changed files go into one outgoing change set of their component and are no longer
        /// unresolved.
        /// </summary>
        [Fact]
        public void CheckInTakesTheChangedFilesIntoOneOutgoingChangeSet()
        {
            ShareProject();
            File.WriteAllText(Source("a.cs"), "class a { int x; }");
            File.WriteAllText(Source("b.cs"), "class b { int y; }");

            CheckInResultDTO first = fs.CheckInChanges(sandbox, Source("a.cs"), null);
            CheckInResultDTO second = fs.CheckInChanges(sandbox, Source("b.cs"), null);

            Assert.Equal(first.ChangeSetsCommitted, second.ChangeSetsCommitted);
            Assert.Empty(Unresolved());
            ChangeSetSyncDTO changeSet = Synced().OutgoingChangeSetsAfterBasis.Single();
            Assert.Equal(first.ChangeSetsCommitted.Single(), changeSet.ChangeSetItemId);
            Assert.Equal(new[] { "project/src/a.cs", "project/src/b.cs" }, changeSet.Changes.SelectMany(f => f.Changes).Select(c => c.PathHint).OrderBy(p => p).ToArray());
        }

        /// <summary>
        /// Undo (FilesystemUtil.UndoLocalChanges, as the sandbox explorer's undo runs it) puts back
        /// a changed and a deleted file.
        /// </summary>
        [Fact]
        public void UndoPutsBackTheChangedAndTheDeletedFile()
        {
            ShareResultDTO share = ShareProject();
            string a = fs.GetResourceProperties(sandbox, Source("a.cs"), null).ItemId;
            string b = fs.GetResourceProperties(sandbox, Source("b.cs"), null).ItemId;
            File.WriteAllText(Source("a.cs"), "class a { int x; }");
            File.Delete(Source("b.cs"));

            Assert.True(FilesystemUtil.UndoLocalChanges(repository, share.Workspace.ItemId, share.Component.ItemId, new List<string> { a, b }, sandbox, null));

            Assert.Equal("class a {}", File.ReadAllText(Source("a.cs")));
            Assert.Equal("class b {}", File.ReadAllText(Source("b.cs")));
            Assert.Empty(Unresolved());
        }

        /// <summary>
        /// The pending changes' "add to ignore list" (AddToIgnoreHandler's work) writes a rule for
        /// each changed file into the .jazzignore of its folder, after which the daemon ignores
        /// them; a row without a change behind it adds no rule.
        /// </summary>
        [Fact]
        public void AddingToTheIgnoreListWritesTheRulesThatTheDaemonThenFollows()
        {
            ShareProject();
            foreach (string name in new[] { "a.cs", "b.cs", "c.cs" })
            {
                File.AppendAllText(Source(name), "// changed");
            }
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            WorkspaceSyncDTO view = fs.GetSyncView(sandbox, null).Workspaces.Single();
            ComponentWrapper component = new ComponentWrapper(new WorkspaceWrapper(view.RepositoryUrl, view.WorkspaceItemId, view.WorkspaceName, null, view, false),
                view.Components.Single().ComponentItemId, view.Components.Single().ComponentName, view.Components.Single());
            Dictionary<string, LocalChangeSyncDTO> changes = Synced().Unresolved.SelectMany(f => f.LocalChanges).ToDictionary(c => c.Name);
            List<FileItemWrapper> rows = new List<FileItemWrapper>
            {
                new FileItemWrapper(component, changes["a.cs"].TargetVersionableItemId, "a.cs", (string)null, changes["a.cs"]),
                new FileItemWrapper(component, changes["b.cs"].TargetVersionableItemId, "b.cs", (string)null, changes["b.cs"]),
                new FileItemWrapper(component, changes["c.cs"].TargetVersionableItemId, "c.cs", (string)null, null)
            };

            typeof(AddToIgnoreHandler).GetMethod("AddToIgnore", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new AddToIgnoreHandler(null, rows), new object[] { null, new NullProgressMonitor() });

            Assert.Equal(new[] { "project/src/a.cs", "project/src/b.cs" }, fs.GetIgnoredPaths(sandbox, null).OrderBy(p => p).ToArray());
            // The new .jazzignore is an addition of its own.
            Assert.Equal(new[] { "project/src/.jazzignore", "project/src/c.cs" }, Unresolved());
        }

        /// <summary>
        /// The repositories to log in to before a job on the selected files (FilesystemUtil, as
        /// DoLoginOperation asks it) are found from the files' shares among those the client is
        /// connected to; a file in no share names none.
        /// </summary>
        [Fact]
        public void TheRepositoryOfTheSelectedFilesIsFoundFromTheirShare()
        {
            ShareProject();

            string[] repositories = FilesystemUtil.GetRepositoryURLs(sandbox, new[] { Source("a.cs"), Source("b.cs"), Path.Combine(sandbox, "loose.txt") }, null);

            Assert.Equal(new[] { server.Url }, repositories);
        }

        /// <summary>
        /// Locking from the sandbox explorer (LockUnlockUtility's work) locks the files in the
        /// stream that the share's workspace flows to, as the sync view names it; a file in no
        /// share is left out.
        /// </summary>
        [Fact]
        public void LockingLocksTheFilesInTheFlowTargetOfTheirWorkspace()
        {
            ShareResultDTO share = ShareProject();
            ResourcePropertiesDTO[] resources = fs.GetResourceProperties(sandbox, new[] { Source("a.cs"), Source("b.cs"), Path.Combine(sandbox, "loose.txt") }, null);

            WorkspaceWrapper[] streams = LockUnlockUtility.GetStreams(resources, fs.GetSyncView(sandbox, null));
            LockResourcesOperation.Run(resources, streams, null);

            Assert.Equal(new[] { server.Url + "|_stream" }, streams.Select(s => s.RepositoryURL + "|" + s.ItemId).ToArray());
            Assert.Equal(new[] { resources[0].ItemId, resources[1].ItemId }.Select(id => "_stream|" + share.Component.ItemId + "|" + id).OrderBy(k => k).ToArray(),
                pendingChanges.Locks.Keys.OrderBy(k => k).ToArray());
        }

        /// <summary>
        /// The sandbox explorer's lock overlay (SandboxUtil.IsLocked, as its data provider asks it
        /// of each file) shows the files locked in the flow target, which the daemon reads from
        /// the repository with the login that "scm login" kept; a file not locked shows none.
        /// </summary>
        [Fact]
        public void TheLockOverlayShowsTheFilesLockedInTheFlowTarget()
        {
            ShareProject(scm.AddWorkspace("Main", true));
            ResourcePropertiesDTO[] resources = fs.GetResourceProperties(sandbox, new[] { Source("a.cs"), Source("b.cs") }, null);
            LockResourcesOperation.Run(resources, LockUnlockUtility.GetStreams(resources, fs.GetSyncView(sandbox, null)), null);
            using (Process login = Process.Start(new ProcessStartInfo(tool.ScmExe, "login -r " + server.Url + " -u dana -P pw") { UseShellExecute = false }))
            {
                login.WaitForExit();
            }

            Assert.True(SandboxUtil.IsLocked(Source("a.cs")));
            Assert.True(SandboxUtil.IsLocked(Source("b.cs")));
            Assert.False(SandboxUtil.IsLocked(Source("c.cs")));
        }

        /// <summary>
        /// Moving a shared folder into another component (MoveInRepositoryOperation) moves its
        /// files with it.
        /// </summary>
        [Fact]
        public void MovingAShareIntoAnotherComponentMovesItsFiles()
        {
            ShareProject();
            ResourcePropertiesDTO project = fs.GetResourceProperties(sandbox, Path.Combine(sandbox, "project"), null);

            Assert.True(new MoveInRepositoryOperation(project, new Component { ItemId = "_core" }).Run(null));

            Assert.Equal("_core", fs.GetResourceProperties(sandbox, Source("a.cs"), null).Share.ComponentItemId);
            Assert.Equal("_core", fs.GetResourceProperties(sandbox, Source("b.cs"), null).Share.ComponentItemId);
        }
    }
}
