using System;
using System.Linq;
using System.Threading;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.handlers;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmui
{
    /// <summary>
    /// The wrappers that the repository file browser hands to the source-control package's menus
    /// (open remote file reads the file item's state first).
    /// </summary>
    [Collection("repository")]
    public class ScmContextsTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public ScmContextsTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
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

        /// <summary>Expands the node as the tree view does and waits for its children.</summary>
        private static RepositoryItemViewModel[] Expand(RepositoryItemViewModel node)
        {
            ManualResetEvent loaded = new ManualResetEvent(false);
            node.ChildLoaded += (s, e) => loaded.Set();
            node.IsExpanded = true;
            Assert.True(loaded.WaitOne(5000));
            return node.Children.Cast<RepositoryItemViewModel>().ToArray();
        }

        /// <summary>
        /// Each file node of the browser gives a file wrapper that carries its file item, at the
        /// state the node shows; a folder node gives no file.
        /// </summary>
        [Fact]
        public void AFileNodeOfTheRepositoryBrowserGivesItsFileItemAtItsState()
        {
            string workspace = scm.AddWorkspace("My Work", false);
            string core = scm.AddComponent(workspace, "Core");
            string readme = scm.AddItem(workspace, core, "/README", ScmService.FILE, "read me");
            scm.AddItem(workspace, core, "/src", ScmService.FOLDER);
            string file = scm.AddItem(workspace, core, "/src/a.cs", ScmService.FILE, "class A {}");
            ComponentWrapper component = new ComponentWrapper(new WorkspaceWrapper(server.Url, workspace, "My Work", null, null, false), core, "Core", null);
            RepositoryFileTree tree = new RepositoryFileTree();
            tree.InitializeTree(HandlerUtil.ShowFileInputFromComponent(component));
            for (int i = 0; i < 500 && tree.RootNode.ChildLoaded != null; i++)
            {
                Thread.Sleep(10);
            }
            RepositoryItemViewModel[] top = tree.FileBrowser.ToArray();
            RepositoryItemViewModel a = Expand(top.Single(n => n.Name == "src")).Single();

            FileItemWrapper readmeWrapper = (FileItemWrapper)top.Single(n => n.Name == "README").Wrapper;
            FileItemWrapper aWrapper = (FileItemWrapper)a.Wrapper;

            Assert.Equal(readme, readmeWrapper.FileItem.ItemId);
            Assert.Equal(file, aWrapper.FileItem.ItemId);
            Assert.Equal(a.StateId, aWrapper.FileItem.StateId);
            Assert.Equal(a.StateId, aWrapper.FileItemStateId);
            Assert.False(string.IsNullOrEmpty(aWrapper.FileItemStateId));
            Assert.IsNotType<FileItemWrapper>(top.Single(n => n.Name == "src").Wrapper);
        }
    }
}
