/*
 * Checks that ScmClient.GetFileVersionableForId finds a file by its item id within a workspace's
 * component. It must return the file's path, id and name, and throw TeamRepositoryException for an
 * id it cannot find. The constructor gives each test its own RepositoryServer, user and logged-in
 * connection; Dispose removes that connection from the shared client before disposing the server.
 */
using System;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmui
{
    /// <summary>
    /// The repository call of the source-control package's "load as": the file that it loads.
    /// </summary>
    [Collection("repository")]
    public class ScmUIClientTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public ScmUIClientTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "dana";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            // Logged in here, so each test's ScmClient call goes through an authenticated
            // connection to this server.
            repository.Login(null);
        }

        public void Dispose()
        {
            // Removed before the server is disposed, so the shared client is left holding no
            // connection to a server that no longer exists.
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void LoadAsFindsTheFileOfTheComponentByItsId()
        {
            string workspace = scm.AddWorkspace("Mine", false);
            string component = scm.AddComponent(workspace, "Core");
            // A second file in the same component, so the lookup has to select by id rather than
            // return the only file there.
            scm.AddItem(workspace, component, "/src/b.cs", ScmService.FILE, "class B {}");
            string file = scm.AddItem(workspace, component, "/src/a.cs", ScmService.FILE, "class A {}");

            VersionableDTO found = ScmClient.DefaultInstance.GetFileVersionableForId(repository, workspace, component, file, null);

            Assert.Equal("/src/a.cs", found.Path);
            Assert.Equal(file, found.Versionable.ItemId);
            Assert.Equal("a.cs", found.Versionable.Name);
            // An id that names no item throws rather than returning null.
            Assert.Throws<TeamRepositoryException>(() => ScmClient.DefaultInstance.GetFileVersionableForId(repository, workspace, component, "unknown", null));
        }
    }
}
