using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.sandboxexplorer;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.util;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.sandboxexplorer
{
    /// <summary>
    /// The sandbox explorer's and pending changes' jobs on shares that the stand-in SCM daemon
    /// (stubs/scm) makes: sharing into a new workspace and component, the out-of-sync check before
    /// a job, renaming a share, and ignoring an added file and unignoring it, run as their
    /// handlers and utilities run them, against the repository stand-in.
    /// </summary>
    [Collection("sandbox explorer")]
    public class ScmDaemonShareJobsTests : IDisposable
    {
        private readonly ScmSandbox scmSandbox = new ScmSandbox();
        private readonly string sandbox;
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly FilesystemClient fs = FilesystemClient.DefaultInstance;

        public ScmDaemonShareJobsTests()
        {
            sandbox = scmSandbox.Sandbox;
            foreach (string folder in new[] { "project", "lib" })
            {
                Directory.CreateDirectory(Path.Combine(sandbox, folder, "src"));
                File.WriteAllText(Path.Combine(sandbox, folder, "src", "a.cs"), "class a {}");
            }
            File.WriteAllText(Source("b.cs"), "class b {}");
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
            scmSandbox.Dispose();
        }

        private string Source(string name)
        {
            return Path.Combine(sandbox, "project", "src", name);
        }

        /// <summary>Keeps the login for the repository, as "scm login" does, for the daemon.</summary>
        private void KeepLogin()
        {
            using (Process login = Process.Start(new ProcessStartInfo(scmSandbox.ScmExe, "login -r " + server.Url + " -u dana -P pw") { UseShellExecute = false }))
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
            KeepLogin();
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
