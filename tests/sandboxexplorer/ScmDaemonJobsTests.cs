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
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.ui.itemssources;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.sandboxexplorer
{
    /// <summary>
    /// The jobs that the stand-in SCM daemon (stubs/scm) answers from the sandbox's own state:
    /// check-in, undo, ignoring (an added file too) and unignoring, moving and renaming a share, the
    /// out-of-sync check before a job, and those that find the share's repository and flow target
    /// (a new workspace and component made there) or the locks there, run as their handlers,
    /// utilities and operations run them.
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

        /// <summary>Keeps the login for the repository, as "scm login" does, for the daemon.</summary>
        private void KeepLogin()
        {
            using (Process login = Process.Start(new ProcessStartInfo(tool.ScmExe, "login -r " + server.Url + " -u dana -P pw") { UseShellExecute = false }))
            {
                login.WaitForExit();
            }
        }

        /// <summary>Shares the folder in the component (a new one when it has no id) of the workspace (a new one from the seed when none is given), as the share wizard's output does.</summary>
        private ShareResultDTO Share(string folder, Component component, Workspace workspace, string seed = null)
        {
            bool newComponent, newWorkspace;
            WorkspaceWorkingCopy copy;
            WizardOutput output = new WizardOutput
            {
                Repository = repository,
                Component = component.ItemId == null ? new Component { ItemId = ShareDisconnectUtility.NEW_COMPONENT, Name = component.Name } : component,
                NewWorkspace = workspace == null ? "my workspace" : null,
                Workspace = workspace,
                SeedWorkspace = seed == null ? null : new Workspace { ItemId = seed }
            };
            ShareArguments args = new ShareArguments { Output = output, Sandbox = sandbox, ShareRoots = new List<string> { Path.Combine(sandbox, folder) } };
            return ShareDisconnectUtility.Share(args, out newComponent, out newWorkspace, out copy, null);
        }

        /// <summary>
        /// Sharing into a new workspace from a stream, in a new component, makes both in the
        /// repository: the sandbox explorer's Properties (with the repository's lookups) finds the
        /// workspace flowing to the stream, which doesn't hold the file.
        /// </summary>
        [Fact]
        public void SharingIntoANewWorkspaceMakesItInTheRepository()
        {
            KeepLogin();
            string stream = scm.AddWorkspace("Main", true);
            Share("project", new Component { Name = "comp" }, null, stream);

            ResourcePropertyData properties = ResourcePropertyData.GetResourceProperties(Source("a.cs"), sandbox, true, null);

            Assert.Equal("my workspace|" + stream + "|True", fs.GetWorkspaceDetails(repository, properties.WorkspaceId, false, false, null).Name + "|" + properties.TargetWorkspaceId + "|" + properties.IsDeleted);
        }

        /// <summary>
        /// The out-of-sync check that FilesystemUtil makes before a job's own request (check-in,
        /// undo, ignoring, moving a share) lets the job go on while the workspace holds the shares'
        /// components (new ones, which the shares made in the repository), and stops it, naming the
        /// component, once one of them is removed from the workspace in the repository.
        /// </summary>
        [Fact]
        public void AJobStopsWhenTheWorkspaceNoLongerHoldsAComponentOfTheSandbox()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            KeepLogin();
            Directory.CreateDirectory(Path.Combine(sandbox, "lib"));
            File.WriteAllText(Path.Combine(sandbox, "lib", "a.cs"), "class a {}");
            ShareResultDTO first = Share("project", new Component { Name = "comp" }, null, scm.AddWorkspace("Main", true));
            ShareResultDTO second = Share("lib", new Component { Name = "lib" }, first.Workspace);
            FilesystemUtil.GetResourcePropertiesArgs args = new FilesystemUtil.GetResourcePropertiesArgs(sandbox, Source("a.cs"));

            Assert.Equal(fs.GetResourceProperties(sandbox, Source("a.cs"), null).ItemId, FilesystemUtil.DoGetResourceProperties(args, new NullProgressMonitor()).ItemId);
            fs.DeleteComponentFromWorkspace(repository, first.Workspace, second.Component.ItemId, null);

            Assert.Equal(new[] { "lib" }, Assert.Throws<WorkspaceOutofSyncException>(() => FilesystemUtil.DoGetResourceProperties(args, new NullProgressMonitor())).OutOfSyncComponents);
        }

        /// <summary>
        /// Renaming a shared top-level folder (RenameFileOrFolderCommandHandler's steps for a
        /// top-level folder) renames it in the sandbox with its files, which keep their items and
        /// show no local change.
        /// </summary>
        [Fact]
        public void RenamingAShareRenamesItsFolderWithItsFiles()
        {
            Share("project", new Component { Name = "comp" }, null);
            string a = fs.GetResourceProperties(sandbox, Source("a.cs"), null).ItemId;
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(sandbox, "project"));

            Assert.True(SandboxUtil.IsTopLevelFolder(folder));
            ResourcePropertiesDTO properties = fs.GetResourceProperties(sandbox, folder.FullName, false, null);
            fs.RenameInRepository(sandbox, properties, "renamed", folder.Name, null);

            Assert.Equal(a, fs.GetResourceProperties(sandbox, Path.Combine(sandbox, "renamed", "src", "a.cs"), null).ItemId);
            Assert.False(Directory.Exists(folder.FullName));
            Assert.Empty(fs.GetSyncView(sandbox, null).Workspaces.Single().Components.Single().Unresolved);
        }

        /// <summary>
        /// The pending changes' refresh (the sync view and its pending patches) lists a file added
        /// in a share as a row that "add to ignore" takes (AddToIgnoreHandler's work), beside a
        /// changed one; unignoring the added file (FilesystemUtil.UnIgnoreWithProgress's steps,
        /// with the rules the unignore window finds) removes its rule only.
        /// </summary>
        [Fact]
        public void AnAddedFileIsIgnoredFromItsRowAndUnignoredAgain()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            Share("project", new Component { Name = "comp" }, null);
            File.WriteAllText(Source("new.cs"), "class n {}");
            File.AppendAllText(Source("a.cs"), "// changed");

            SyncViewDTO view = fs.GetRefreshSyncView(sandbox, null);
            Assert.Empty(TreeItemsUtil.GetPendingPatches(sandbox, view.Workspaces, new NullProgressMonitor()).Patches);
            WorkspaceSyncDTO workspace = view.Workspaces.Single();
            ComponentSyncDTO synced = workspace.Components.Single();
            ComponentWrapper component = new ComponentWrapper(new WorkspaceWrapper(workspace.RepositoryUrl, workspace.WorkspaceItemId, workspace.WorkspaceName, null, workspace, false),
                synced.ComponentItemId, synced.ComponentName, synced);
            List<FileItemWrapper> rows = synced.Unresolved.SelectMany(f => f.LocalChanges)
                .Select(c => new FileItemWrapper(component, c.TargetVersionableItemId, c.Name, (string)null, c)).ToList();
            typeof(AddToIgnoreHandler).GetMethod("AddToIgnore", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new AddToIgnoreHandler(null, rows), new object[] { null, new NullProgressMonitor() });
            Assert.Equal(new[] { "project/src/a.cs", "project/src/new.cs" }, fs.GetIgnoredPaths(sandbox, null).OrderBy(p => p).ToArray());

            List<string> paths = new List<string> { Source("new.cs") };
            ResourcePropertiesDTO properties = fs.GetResourceProperties(sandbox, paths[0], null);
            if (properties.Shared)
            {
                fs.RemoveIgnorePatterns(sandbox, fs.GetRepositoryUrl(properties.Share.RepositoryId), properties.Share.ContextItemId,
                    IgnoreUnignoreUtility.RulesIgnoring(sandbox, Path.Combine(sandbox, "project"), paths).Select(rule => new ParmsJazzIgnoreRule
                        { sandboxRoot = sandbox, directoryPath = PathUtil.GetResourcePath(rule.Path), scope = rule.Scope, pattern = rule.Pattern }).ToArray(), null);
            }

            Assert.Equal(new[] { "project/src/a.cs" }, fs.GetIgnoredPaths(sandbox, null));
        }
    }
}
