using System;
using System.Linq;
using com.ibm.team.filesystem.client;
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
    /// The baselines of a component, in a workspace's baseline history or all of the repository,
    /// through FilesystemClient.GetBaselines (the baseline list's call; the history view's
    /// BaselineResultInput asks the daemon the same, but its type cannot load under Mono: its
    /// menus take the WPF view), against the repository stand-in's SCM store.
    /// </summary>
    [Collection("repository")]
    public class HistoryBaselinesTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public HistoryBaselinesTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        private GetBaselinesDTO Baselines(string componentId, string workspaceId)
        {
            return FilesystemClient.DefaultInstance.GetBaselines(new ParmsGetBaselines
            {
                repositoryUrl = server.Url, componentItemId = componentId, workspaceItemId = workspaceId, max = workspaceId == null ? 0 : 100000
            }, new NullProgressMonitor());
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
    }
}
