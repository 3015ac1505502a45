using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.ui.sandboxexplorer;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;
using Xunit;

namespace Tests.sandboxexplorer
{
    [CollectionDefinition("sandbox explorer", DisableParallelization = true)]
    public class SandboxExplorerCollection
    {
    }

    /// <summary>
    /// The sandbox explorer's jobs on a sandbox under a temp folder, answered by the stand-in SCM
    /// daemon (stubs/scm), which the install registry points at; the sandbox history is kept under
    /// a temporary application data folder.
    /// </summary>
    [Collection("sandbox explorer")]
    public class SandboxExplorerTests : IDisposable
    {
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly IApplicationPreferencesStore previousStore = ClientEnvironment.CurrentApplicationPreferencesStore;

        public SandboxExplorerTests()
        {
            sandbox = tool.Sandbox;
            Directory.CreateDirectory(Path.Combine(sandbox, "project", "src"));
            File.WriteAllText(Path.Combine(sandbox, "project", "src", "a.cs"), "class A {}");
            File.WriteAllText(Path.Combine(sandbox, "project", "build.log"), "log");
            File.WriteAllText(Path.Combine(sandbox, "project", ".jazzignore"), "core.ignore = {*.log}\n");
            ClientEnvironment.CurrentApplicationPreferencesStore = new PreferencesStore(Path.Combine(tool.Root, "appdata"));
        }

        public void Dispose()
        {
            tool.Dispose();
            ClientEnvironment.CurrentApplicationPreferencesStore = previousStore;
        }

        private string ProjectFile(params string[] names)
        {
            return Path.Combine(new[] { sandbox, "project" }.Concat(names).ToArray());
        }

        private WizardOutput ShareWizard(string componentName)
        {
            return new WizardOutput
            {
                Repository = new TeamRepository(new TeamRepositoryConnectionInfo { RepositoryURI = "https://localhost:9443/ccm/" }, null),
                Component = new Component { ItemId = ShareDisconnectUtility.NEW_COMPONENT, Name = componentName },
                NewWorkspace = "my workspace",
                SeedWorkspace = new Workspace { ItemId = "_seed" }
            };
        }

        private ShareResultDTO ShareProject()
        {
            bool newComponent, newWorkspace;
            WorkspaceWorkingCopy workspace;
            ShareArguments args = new ShareArguments { Output = ShareWizard("comp"), Sandbox = sandbox, ShareRoots = new List<string> { Path.Combine(sandbox, "project") } };
            return ShareDisconnectUtility.Share(args, out newComponent, out newWorkspace, out workspace, null);
        }

        /// <summary>
        /// Setting a sandbox starts its daemon and records it in today's part of the sandbox list.
        /// </summary>
        [Fact]
        public void SettingTheSandboxRecordsItInTodaysHistory()
        {
            new SandboxDataProvider();

            FilesystemClient.DefaultInstance.SetSandboxPath(sandbox, null);

            Assert.Equal(sandbox, FilesystemClient.DefaultInstance.CurrentSandbox);
            Assert.Contains(sandbox, SandboxHistoryManager.DefaultInstance.GetMapOnDays()[0].Select(s => s.DisplayName));
            Assert.True(FilesystemClient.DefaultInstance.IsDaemonRunning(sandbox));
        }

        /// <summary>
        /// The share wizard's new workspace and new component are created by the share; the
        /// folder's files are then shared in them.
        /// </summary>
        [Fact]
        public void ShareCreatesTheNewWorkspaceAndComponentAndSharesTheFolder()
        {
            bool newComponent, newWorkspace;
            WorkspaceWorkingCopy workspace;
            ShareArguments args = new ShareArguments { Output = ShareWizard("comp"), Sandbox = sandbox, ShareRoots = new List<string> { Path.Combine(sandbox, "project") } };

            ShareResultDTO result = ShareDisconnectUtility.Share(args, out newComponent, out newWorkspace, out workspace, null);

            Assert.True(newComponent);
            Assert.True(newWorkspace);
            Assert.Equal("my workspace", workspace.DTO.Name);
            Assert.Equal(result.Workspace.ItemId, workspace.DTO.ItemId);
            ResourcePropertiesDTO file = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, ProjectFile("src", "a.cs"), null);
            Assert.True(file.Shared);
            Assert.Equal("comp", file.Share.ComponentName);
        }

        [Fact]
        public void DisconnectStopsSharingTheFolder()
        {
            ShareProject();

            ShareDisconnectUtility.Disconnect(new DisconnectArguments { Sandbox = sandbox, ShareRoots = new List<string> { Path.Combine(sandbox, "project") } }, null);

            Assert.False(FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, ProjectFile("src", "a.cs"), null).Shared);
        }

        /// <summary>
        /// The sync cache reads the daemon's sync view when the sandbox is set: a changed file is
        /// unresolved, a new one added, and their folder shows what lies below it.
        /// </summary>
        [Fact]
        public void TheCacheGivesEachItemItsStateFromTheDaemon()
        {
            ShareProject();
            File.WriteAllText(ProjectFile("src", "a.cs"), "class A { int b; }");
            File.WriteAllText(ProjectFile("src", "b.cs"), "class B {}");
            SandboxInformatonCache cache = SandboxInformatonCache.DefaultInstance;

            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());

            SandboxItemSyncInfo changed = cache.GetSandboxItemSyncInfo(ProjectFile("src", "a.cs"));
            Assert.True(changed.Unresolved);
            Assert.False(changed.Added);
            Assert.True(cache.GetSandboxItemSyncInfo(ProjectFile("src", "b.cs")).Added);
            Assert.Null(cache.GetSandboxItemSyncInfo(ProjectFile("build.log")));
            Assert.True(cache.GetSandboxItemSyncInfoForFolder(ProjectFile("src")).Unresolved);
            Assert.Contains(ProjectFile("src", "a.cs"), cache.CacheUpdates);
        }

        /// <summary>
        /// A folder's state takes in the changes below it, not those of a sibling folder whose name
        /// begins with its own.
        /// </summary>
        [Fact]
        public void AFolderDoesNotShowTheChangesOfASiblingThatSharesItsNameStart()
        {
            ShareProject();
            Directory.CreateDirectory(ProjectFile("src.tests"));
            File.WriteAllText(ProjectFile("src.tests", "t.cs"), "class T {}");
            SandboxInformatonCache cache = SandboxInformatonCache.DefaultInstance;

            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());

            Assert.True(cache.GetSandboxItemSyncInfoForFolder(ProjectFile("src.tests")).Unresolved);
            Assert.False(cache.GetSandboxItemSyncInfoForFolder(ProjectFile("src")).Unresolved);
        }

        /// <summary>
        /// An item no longer changed drops out of the cache and is reported as updated, so its
        /// overlay is cleared.
        /// </summary>
        [Fact]
        public void AnItemNoLongerChangedIsReportedAndLeavesTheCache()
        {
            ShareProject();
            File.WriteAllText(ProjectFile("src", "b.cs"), "class B {}");
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            File.Delete(ProjectFile("src", "b.cs"));

            SyncCache.Instance.RaiseSyncViewEvent();

            Assert.Null(SandboxInformatonCache.DefaultInstance.GetSandboxItemSyncInfo(ProjectFile("src", "b.cs")));
            Assert.Contains(ProjectFile("src", "b.cs"), SandboxInformatonCache.DefaultInstance.CacheUpdates);
        }

        /// <summary>
        /// When an ignore rule changes, the cache has the explorer refresh the folder of the items
        /// whose ignored state changed.
        /// </summary>
        [Fact]
        public void AChangedIgnoreRuleRefreshesTheFolderOfTheItem()
        {
            ShareProject();
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            ManualResetEvent refreshed = new ManualResetEvent(false);
            EventHandler<RefreshFolderEventArgs> handler = (sender, e) =>
            {
                if (e.refreshedFolders.Contains(ProjectFile("src")))
                {
                    refreshed.Set();
                }
            };
            SandboxExplorerEventMediator.DefaultInstance.RefreshFolders += handler;
            try
            {
                File.WriteAllText(ProjectFile("src", ".jazzignore"), "core.ignore = {a.cs}\n");

                SyncCache.Instance.RaiseSyncViewEvent();

                Assert.True(refreshed.WaitOne(10000));
            }
            finally
            {
                SandboxExplorerEventMediator.DefaultInstance.RefreshFolders -= handler;
            }
        }

        /// <summary>
        /// A conflict is unresolved and neither incoming nor outgoing, whatever was set before.
        /// </summary>
        [Fact]
        public void AConflictClearsTheDirectionsAndIsUnresolved()
        {
            SandboxItemSyncInfo info = new SandboxItemSyncInfo { Incoming = true, Outgoing = true };

            info.Conflict = true;

            Assert.False(info.Incoming);
            Assert.False(info.Outgoing);
            Assert.True(info.Unresolved);
            Assert.True(SandboxItemSyncInfo.Match(info, new SandboxItemSyncInfo { Conflict = true }));
        }

        /// <summary>
        /// A shared file is turned into the repository file it stands for (what "Show History"
        /// opens); a file not shared gives none.
        /// </summary>
        [Fact]
        public void ASharedFileConvertsToItsRepositoryFile()
        {
            ShareProject();

            FileItemWrapper file = SandboxItemWrapperConverter.GetFileItemWraper(new SandboxItemWrapper(new FileInfo(ProjectFile("src", "a.cs"))));
            FileItemWrapper ignored = SandboxItemWrapperConverter.GetFileItemWraper(new SandboxItemWrapper(new FileInfo(ProjectFile("build.log"))));

            Assert.Equal("a.cs", file.Name);
            Assert.Equal("comp", file.ComponentWrapper.ComponentName);
            Assert.Null(ignored);
        }

        /// <summary>
        /// The sandbox list by day: today, yesterday, two and three days ago, within the week,
        /// older; lines that are no entries are skipped.
        /// </summary>
        [Fact]
        public void TheSandboxListIsGroupedByDay()
        {
            string file = Path.Combine(tool.Root, "appdata", SandboxHistoryManager.HISTORY_FILE);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            int[] ages = { 0, 1, 2, 3, 6, 30 };
            File.WriteAllLines(file, ages.Select(days => DateTime.Now.AddDays(-days).ToString("o") + "\tC:\\sandbox" + days)
                .Concat(new[] { "no entry" }).ToArray());

            Dictionary<int, List<SandboxWorkingCopy>> map = SandboxHistoryManager.DefaultInstance.GetMapOnDays();

            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, map.Keys.OrderBy(k => k).ToArray());
            Assert.Equal(@"C:\sandbox30", map[5].Single().DisplayName);
            Assert.Equal(@"C:\sandbox6", map[4].Single().DisplayName);
        }

        [Fact]
        public void RemovingASandboxTakesItOffTheList()
        {
            SandboxHistoryManager.DefaultInstance.AddHistoryEntry(new SandboxWorkingCopy(sandbox));

            SandboxHistoryManager.DefaultInstance.RemoveHistoryEntry(new SandboxWorkingCopy(sandbox));

            Assert.Empty(SandboxHistoryManager.DefaultInstance.GetMapOnDays());
        }

        /// <summary>
        /// A share of a folder the sandbox does not hold fails with the daemon's error, and
        /// nothing is shared.
        /// </summary>
        [Fact]
        public void AShareOfAMissingFolderFails()
        {
            bool newComponent, newWorkspace;
            WorkspaceWorkingCopy workspace;
            ShareArguments args = new ShareArguments { Output = ShareWizard("comp"), Sandbox = sandbox, ShareRoots = new List<string> { Path.Combine(sandbox, "missing") } };

            TeamRepositoryException e = Assert.ThrowsAny<TeamRepositoryException>(() => ShareDisconnectUtility.Share(args, out newComponent, out newWorkspace, out workspace, null));

            Assert.Contains("missing", e.Message);

            Assert.False(FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, ProjectFile("src", "a.cs"), null).Shared);
        }

        private class PreferencesStore : IApplicationPreferencesStore
        {
            public PreferencesStore(string folder) { ApplicationDataFolder = folder; }
            public string ApplicationDataFolder { get; private set; }
        }
    }
}
