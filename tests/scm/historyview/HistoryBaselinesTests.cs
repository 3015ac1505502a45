using System;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm.historyview
{
    /// <summary>
    /// The baselines of a component, as the history view's "show baselines" and "all in
    /// repository" commands load them (BaselineResultInput's call, through the sandbox's daemon),
    /// against the repository stand-in's SCM store.
    /// </summary>
    [Collection("repository")]
    public class HistoryBaselinesTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly string root = Path.Combine(Path.GetTempPath(), "baselines-" + Guid.NewGuid().ToString("N"));
        private readonly string sandbox;
        private readonly IInstallRegistryProvider previousRegistry = ClientEnvironment.CurrentApplicationInstallRegistry;
        private readonly SandboxDaemon daemon;

        public HistoryBaselinesTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
            sandbox = Path.Combine(root, "sandbox");
            Directory.CreateDirectory(sandbox);
            string eclipse = Path.Combine(root, "3rd Party", "scmtools", "eclipse");
            Directory.CreateDirectory(eclipse);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scm.exe"), Path.Combine(eclipse, "scm.exe"));
            ClientEnvironment.CurrentApplicationInstallRegistry = new InstallRegistry(Path.Combine(root, "3rd Party"));
            daemon = scm.StartDaemon(sandbox);
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
        }

        public void Dispose()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(null, new NullProgressMonitor());
            FilesystemClient.DefaultInstance.StopDaemon(sandbox, null);
            daemon.Dispose();
            ClientEnvironment.CurrentApplicationInstallRegistry = previousRegistry;
            client.RemoveTeamRepository(repository);
            server.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The daemon's baselines of a component as BaselineResultInput.ComputeHistoryEntries asks
        /// for them (the input itself cannot load under Mono: its menus take the WPF view).
        /// </summary>
        private GetBaselinesDTO Baselines(string componentId, string workspaceId)
        {
            ParmsGetBaselines parms = new ParmsGetBaselines { repositoryUrl = server.Url, componentItemId = componentId };
            if (workspaceId != null)
            {
                parms.workspaceItemId = workspaceId;
                parms.max = 100000;
            }
            return FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(SyncCache.Instance.GetCopyFileArea(), new NullProgressMonitor())
                .getBaselines(parms, new NullProgressMonitor());
        }

        [Fact]
        public void BaselinesOfTheWorkspaceThenAllOfTheRepositoryAndAnUnknownComponentFails()
        {
            string dana = (string)server.Contributor("dana")["itemId"];
            string workspace = scm.AddWorkspace("Dana's Work", false);
            string core = scm.AddComponent(workspace, "Core");
            string stream = scm.AddWorkspace("Main", true);
            scm.AddBaseline(workspace, core, "beta", dana, new DateTime(2020, 1, 6));
            scm.AddBaseline(workspace, core, "release", dana, new DateTime(2020, 2, 3));
            scm.AddBaseline(stream, core, "hotfix", dana, new DateTime(2020, 3, 2));

            BaselineDTO[] inWorkspace = Baselines(core, workspace).BaselineHistoryEntriesInWorkspace.Select(e => e.Baseline).ToArray();

            Assert.Equal(new[] { "beta", "release" }, inWorkspace.Select(b => b.Name));
            Assert.Equal(new[] { 1, 2 }, inWorkspace.Select(b => b.Id));
            Assert.Equal("Dana", inWorkspace[0].CreatorContributorName);
            Assert.Equal(new[] { "beta", "release", "hotfix" }, Baselines(core, null).BaselinesInRepository.Select(b => b.Name));
            Assert.ThrowsAny<Exception>(() => Baselines("_nosuch", null));
        }

        private class InstallRegistry : IInstallRegistryProvider
        {
            public InstallRegistry(string thirdPartyFolder) { ThirdPartyFolderPath = thirdPartyFolder; }
            public string InstallRegKey { get { return null; } }
            public string InstallPath { get { return null; } }
            public string ThirdPartyFolderPath { get; private set; }
            public string InstallBinPath { get { return null; } }
            public string JREBinPath { get { return null; } }
            public string HelpPath { get { return null; } }
        }
    }
}
