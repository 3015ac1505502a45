using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmui
{
    /// <summary>
    /// The repository calls of the source-control package's jobs: the file that "load as" loads,
    /// and the lines of a file state that annotation marks.
    /// </summary>
    [Collection("repository")]
    public class ScmUIClientTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly AnnotateService annotate;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public ScmUIClientTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            annotate = new AnnotateService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "dana";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void LoadAsFindsTheFileOfTheComponentByItsId()
        {
            string workspace = scm.AddWorkspace("Mine", false);
            string component = scm.AddComponent(workspace, "Core");
            scm.AddItem(workspace, component, "/src/b.cs", ScmService.FILE, "class B {}");
            string file = scm.AddItem(workspace, component, "/src/a.cs", ScmService.FILE, "class A {}");

            VersionableDTO found = ScmClient.DefaultInstance.GetFileVersionableForId(repository, workspace, component, file, null);

            Assert.Equal("/src/a.cs", found.Path);
            Assert.Equal(file, found.Versionable.ItemId);
            Assert.Equal("a.cs", found.Versionable.Name);
            Assert.Null(ScmClient.DefaultInstance.GetFileVersionableForId(repository, workspace, component, "unknown", null).Versionable);
        }

        [Fact]
        public void AnnotationReadsEachLineOfTheFileStateWithItsChangeSet()
        {
            annotate.AddLine("file1", "state2", "cs1", "Dana", 1000, "first", "12: a task");
            annotate.AddLine("file1", "state2", null, null, 0, null, null);
            annotate.AddLine("file1", "state1", "cs0", "Ravi", 500, "older", "");

            LineBlameDTO[] lines = FilesystemClient.DefaultInstance.GetBlame(repository, "ws", "comp", "file1", "state2", null);

            Assert.Equal(2, lines.Length);
            Assert.Equal(1, lines[0].LineNumber);
            Assert.Equal("cs1", lines[0].ChangeSetItemId);
            Assert.Equal("Dana", lines[0].AuthorName);
            Assert.Equal(1000, lines[0].Date);
            Assert.Equal("12: a task", lines[0].Reason);
            Assert.Null(lines[1].ChangeSetItemId);
            Assert.Empty(FilesystemClient.DefaultInstance.GetBlame(repository, "ws", "comp", "file2", "state1", null));
        }
    }
}
