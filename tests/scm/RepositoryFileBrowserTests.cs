/*
 * Exercises the repository file browser against a RepositoryServer: each test seeds workspaces,
 * components and items through ScmService, builds a browser input with HandlerUtil, and lets
 * RepositoryFileTree load the root level in the background. Browse waits for that first load by
 * polling until the root drops its ChildLoaded handler, and Expand waits for a node's children by
 * hooking ChildLoaded before setting IsExpanded. The constructor logs the test user in and Dispose
 * removes that connection and stops the server, so every test starts from an empty repository.
 * Describe flattens nodes into "name type path" strings for short assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.handlers;
using com.ibm.team.scm.ui.filebrowser.resources;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm
{
    /// <summary>
    /// xUnit never runs two tests of one collection at the same time, so every class here that
    /// shares the platform client and server defaults joins this collection.
    /// </summary>
    [Collection("repository")]
    public class RepositoryFileBrowserTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        /// <summary>
        /// The platform client is shared across tests, which is why Dispose removes the connection
        /// this constructor creates on it.
        /// </summary>
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public RepositoryFileBrowserTests()
        {
            // The server must know the user and password before the login at the end of the
            // constructor.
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
            // The connection is removed before the server it points to is stopped.
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        /// <summary>Builds the tree as the view does and waits until its first level is there.</summary>
        private static RepositoryFileTree Browse(ParmsRepositoryFileBrowser input)
        {
            RepositoryFileTree tree = new RepositoryFileTree();
            tree.InitializeTree(input);
            // The tree stops listening to its root once it has copied the root's children.
            for (int i = 0; i < 500 && tree.RootNode.ChildLoaded != null; i++)
            {
                Thread.Sleep(10);
            }
            // 500 polls of 10 ms give the load about five seconds; if the root still holds its
            // handler here, the test fails instead of reading a half-built tree.
            Assert.Null(tree.RootNode.ChildLoaded);
            return tree;
        }

        /// <summary>Expands the node as the tree view does and waits for its children.</summary>
        private static RepositoryItemViewModel[] Expand(RepositoryItemViewModel node)
        {
            ManualResetEvent loaded = new ManualResetEvent(false);
            // The handler is attached before IsExpanded is set, so a load that finishes at once
            // still sets the event.
            node.ChildLoaded += (s, e) => loaded.Set();
            node.IsExpanded = true;
            // A five-second wait; a timeout fails the test rather than hanging it.
            Assert.True(loaded.WaitOne(5000));
            return node.Children.Cast<RepositoryItemViewModel>().ToArray();
        }

        private static string[] Describe(RepositoryItemViewModel[] nodes)
        {
            // A file at /src/a.cs gives "a.cs FILE /src/a.cs"; a component node shows the path
            // "/".
            return nodes.Select(n => n.Name + " " + n.ItemType + " " + n.Path).ToArray();
        }

        [Fact]
        public void BrowsesAStreamFromItsComponentsDownToItsFiles()
        {
            string stream = scm.AddWorkspace("Main", true);
            string core = scm.AddComponent(stream, "Core");
            scm.AddComponent(stream, "Docs");
            scm.AddItem(stream, core, "/README", ScmService.FILE, "read me");
            string file = scm.AddItem(stream, core, "/src/a.cs", ScmService.FILE, "class A {}");
            scm.AddItem(stream, core, "/src/lib", ScmService.FOLDER);
            scm.AddItem(stream, core, "/src/latest", ScmService.SYMBOLIC_LINK);

            RepositoryFileTree tree = Browse(HandlerUtil.ShowFileInputFromWorkspace(new WorkspaceWrapper(server.Url, stream, "Main", null, null, true)));

            // A stream's root level lists its components, each at the path "/".
            Assert.Equal(new[] { "Core COMPONENT /", "Docs COMPONENT /" }, Describe(tree.FileBrowser.ToArray()));
            Assert.Equal(core, tree.FileBrowser[0].ComponentId);
            RepositoryItemViewModel[] top = Expand(tree.FileBrowser[0]);
            // src shows up as a folder although only items below it were added.
            Assert.Equal(new[] { "README FILE /README", "src FOLDER /src" }, Describe(top));
            RepositoryItemViewModel[] src = Expand(top[1]);
            // lib was added before latest, yet latest comes first: children are expected in name
            // order, not in the order they were added.
            Assert.Equal(new[] { "a.cs FILE /src/a.cs", "latest SYM_LINK /src/latest", "lib FOLDER /src/lib" }, Describe(src));
            // Leaf nodes carry the item and component ids that the open-file handler later needs.
            Assert.Equal(file, src[0].ItemId);
            Assert.Equal(core, src[0].ComponentId);
            // Expanding an empty folder still raises ChildLoaded, with no children.
            Assert.Empty(Expand(src[2]));
        }

        [Fact]
        public void OpensTheRemoteFileAtTheStateItsNodeShows()
        {
            string workspace = scm.AddWorkspace("My Work", false);
            string core = scm.AddComponent(workspace, "Core");
            scm.AddItem(workspace, core, "/notes.txt", ScmService.FILE, "first");
            // The component is wrapped with no sync data, so the browser reads the workspace the
            // component belongs to.
            ComponentWrapper component = new ComponentWrapper(new WorkspaceWrapper(server.Url, workspace, "My Work", null, null, false), core, "Core", null);
            // Browsing a component puts its items at the root level; Single asserts that notes.txt
            // is the only one.
            RepositoryItemViewModel node = Browse(HandlerUtil.ShowFileInputFromComponent(component)).FileBrowser.Single();
            // The file is changed after its node was loaded, so the open below has to go by the
            // node's state and not the latest one.
            scm.AddItem(workspace, core, "/notes.txt", ScmService.FILE, "second");

            Arguments args = HandlerUtil.CreateArgument(node.Input, node);
            Assert.True(args.areArgsValid());
            // The handler downloads the content into the file named by args.fileName.
            OpenRemoteFileHandler.OpenRemoteFile(args, null);

            Assert.Equal("notes.txt", Path.GetFileName(args.fileName));
            // The node keeps the state it was loaded at, so the open yields "first" and not the
            // later "second".
            Assert.Equal("first", File.ReadAllText(args.fileName));
        }

        [Fact]
        public void AComponentOnlyTheFlowTargetHasIsBrowsedInTheTarget()
        {
            string target = scm.AddWorkspace("Main", true);
            string core = scm.AddComponent(target, "Core");
            scm.AddItem(target, core, "/pom.xml", ScmService.FILE, "<project/>");
            // TargetAddedType marks a component that only the flow target holds; the browser must
            // then read it from TargetWorkspaceItemId at TargetRepositoryUrl.
            ComponentSyncDTO incoming = new ComponentSyncDTO { TargetAddedType = true, TargetWorkspaceItemId = target, TargetRepositoryUrl = server.Url };
            // "_mine" is never created on the server, so the browse can only succeed by going to
            // the target workspace.
            ComponentWrapper component = new ComponentWrapper(new WorkspaceWrapper(server.Url, "_mine", "My Work", null, null, false), core, "Core", incoming);

            RepositoryItemViewModel node = Browse(HandlerUtil.ShowFileInputFromComponent(component)).FileBrowser.Single();

            Assert.Equal("pom.xml FILE /pom.xml", Describe(new[] { node }).Single());
            Assert.Equal(target, node.Input.workspaceId);
        }

        [Fact]
        public void TheComponentsOfAPendingChangesWorkspaceComeFromItsSyncData()
        {
            WorkspaceSyncDTO sync = new WorkspaceSyncDTO
            {
                Components = new[]
                {
                    new ComponentSyncDTO { ComponentItemId = "_c1", ComponentName = "Loaded", Loaded = true },
                    new ComponentSyncDTO { ComponentItemId = "_c2", ComponentName = "Unloaded", Loaded = false }
                }
            };
            // "_ws" is not on the server, so the components can only come from the sync data.
            WorkspaceWrapper wrapper = new WorkspaceWrapper(server.Url, "_ws", "Sandbox Work", null, sync, false);
            // The request count is taken before browsing; the last assertion checks that neither
            // browse called the server.
            int requests = server.Requests.Count;

            RepositoryFileTree all = Browse(HandlerUtil.ShowFileInputFromWorkspace(wrapper));
            // With the EDITOR view hint the browser keeps only loaded components, so the second
            // tree drops Unloaded.
            wrapper.ViewHint = WrapperViewContext.EDITOR;
            RepositoryFileTree loadedOnly = Browse(HandlerUtil.ShowFileInputFromWorkspace(wrapper));

            Assert.Equal(new[] { "Loaded", "Unloaded" }, all.FileBrowser.Select(n => n.Name));
            // Loaded components get their own icon; the unloaded one gets the plain component
            // icon.
            Assert.Equal(new[] { RepositoryBrowserResources.ICON_COMPONENT_LOADED, RepositoryBrowserResources.ICON_COMPONENT }, all.FileBrowser.Select(n => n.Icon));
            Assert.Equal("_c2", all.FileBrowser[1].ComponentId);
            Assert.Equal(new[] { "Loaded" }, loadedOnly.FileBrowser.Select(n => n.Name));
            Assert.Equal(requests, server.Requests.Count);
        }

        /// <summary>
        /// Starts with one child already in place, so expanding needs no load; UnloadChildItems
        /// counts its calls and sets isOpComplete to mark the unload as done.
        /// </summary>
        private class LoadedNode : TreeItemViewModel
        {
            public int Unloads;
            /// <summary>
            /// A null parent makes this a root node.
            /// </summary>
            public LoadedNode() : base(null, false) { Children.Add(new TreeItemViewModel(this, false)); }
            protected override void UnloadChildItems() { Unloads++; isOpComplete = true; }
        }

        [Fact]
        public void ANodeWithItsChildrenLoadedExpandsAndCollapsesAgain()
        {
            LoadedNode node = new LoadedNode();

            // Expanding a node that already has children keeps IsExpanded set without waiting for
            // a load.
            node.IsExpanded = true;
            Assert.True(node.IsExpanded);
            node.IsExpanded = false;
            // Collapsing unloads the children exactly once.
            Assert.Equal(1, node.Unloads);
        }

        [Fact]
        public void AFailedLoadShowsOneProblemRowAndABadInputIsRefused()
        {
            string workspace = scm.AddWorkspace("My Work", false);
            // "_gone" is a component id the workspace does not hold, so loading its children
            // fails.
            ComponentWrapper elsewhere = new ComponentWrapper(new WorkspaceWrapper(server.Url, workspace, "My Work", null, null, false), "_gone", "Gone", null);

            RepositoryItemViewModel problem = Browse(HandlerUtil.ShowFileInputFromComponent(elsewhere)).FileBrowser.Single();

            // The failure becomes one placeholder row, named with the ProblemFetchingChildren text
            // and typed UNKNOWN, instead of an exception.
            Assert.Equal(RepositoryBrowserResources.ProblemFetchingChildren, problem.Name);
            Assert.Equal(RepositoryItemType.UNKNOWN, problem.ItemType);
            // A workspace id of a single space counts as no workspace at all.
            ParmsRepositoryFileBrowser noWorkspace = new ParmsRepositoryFileBrowser(repository, " ", null, RepositoryItemType.WORKSPACE, null);
            // InitializeTree refuses the input at once, throwing a plain Exception with the
            // InvalidInput text.
            Exception refused = Assert.Throws<Exception>(() => new RepositoryFileTree().InitializeTree(noWorkspace));
            Assert.Equal(RepositoryBrowserResources.InvalidInput, refused.Message);
        }
    }
}
