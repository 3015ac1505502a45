/*
 * Runs the history view's file operations against a repository server object and a sandbox daemon,
 * then checks the requests the daemon received or the files written. The operations are compare
 * with previous, compare with another version, compare with the local copy, load, open and delete
 * content. The constructor logs a user in, starts the daemon on a new sandbox, points the sync
 * cache at it, and creates a workspace whose component Core holds two files, plus two change sets.
 * Each test attaches file states to change sets, runs one operation, and reads the latest matching
 * daemon request through Request. Dispose stops the daemon, then removes the sandbox, the
 * connection and the server.
 */
using System;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.handlers;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm.historyview
{
    /// <summary>
    /// The history view's jobs on a version of a file (023's operations, as its menu handlers run
    /// them) against the repository stand-in and the stand-in daemon of a sandbox. The history
    /// inputs themselves cannot be loaded under Mono: their menus take the WPF view.
    /// </summary>
    [Collection("repository")]
    public class HistoryViewJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own server, sandbox
        /// and daemon, and states added in one test never reach another.
        /// </summary>
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly SandboxDaemon daemon;
        /// <summary>
        /// Ids set by the constructor: the user, the workspace, the component, the second file
        /// b.txt, the file under test a.txt, and the two change sets, with import dated before fix.
        /// </summary>
        private readonly string dana, workspace, core, other, fileId, importSet, fixSet;
        private readonly FileItemWrapper file;

        public HistoryViewJobsTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "dana";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);

            sandbox = tool.Sandbox;
            daemon = scm.StartDaemon(sandbox);
            // The local compare and load tests look for and write the file under this sandbox
            // folder.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());

            dana = (string)server.Contributor("dana")["itemId"];
            workspace = scm.AddWorkspace("Dana's Work", false);
            core = scm.AddComponent(workspace, "Core");
            // b.txt lets a change set carry a state of some other file; that is how tests build a
            // change set that leaves a.txt untouched.
            other = scm.AddItem(workspace, core, "/src/b.txt", ScmService.FILE, "b");
            fileId = scm.AddItem(workspace, core, "/src/a.txt", ScmService.FILE, "a");
            // The import set carries a work item reference, whose label later appears before the
            // comment in compare labels.
            importSet = scm.AddChangeSet(dana, "import", new DateTime(2020, 1, 6, 9, 0, 0), new[] { "42: Crash on save", "resource/itemName/WorkItem/42" });
            fixSet = scm.AddChangeSet(dana, "fix", new DateTime(2020, 2, 3, 9, 0, 0));
            // The wrapper for a.txt that every operation receives; each operation looks up the
            // file's states by change set.
            file = new FileItemWrapper(new ComponentWrapper(server.Url, core, "Core", workspace, null), fileId, "a.txt", (string)null, null);
        }

        public void Dispose()
        {
            daemon.Dispose();
            tool.Dispose();
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        private JObject Request(string method)
        {
            // Takes the last request whose path ends in the method name, so when a test runs an
            // operation twice, the second run is the one read.
            return daemon.Requests.Last(r => r.Path.EndsWith("/" + method)).Json;
        }

        /// <summary>
        /// Puts the compare fields in the order item, before state, after state, so a test can
        /// check them as one array.
        /// </summary>
        private static string[] Compared(JObject compare)
        {
            return new[] { (string)compare["itemId"], (string)compare["beforeStateId"], (string)compare["afterStateId"] };
        }

        [Fact]
        public void CompareWithPreviousComparesTheFilesStatesBeforeAndAfterTheChangeSet()
        {
            // The fix set gets a state of b.txt first, so the operation must pick out the state of
            // a.txt rather than whatever the set touched first.
            scm.AddState(workspace, core, other, fixSet);
            string imported = scm.AddState(workspace, core, fileId, importSet);
            string fixedState = scm.AddState(workspace, core, fileId, fixSet);

            new CompareFileWithPreviousOperation(file, fixSet).Run(new NullProgressMonitor());

            // The before side is the state the import set left, and the after side is the fix
            // set's state.
            Assert.Equal(new[] { fileId, imported, fixedState }, Compared(Request("showItemCompare")));
            string untouched = scm.AddChangeSet(dana, "elsewhere", new DateTime(2020, 3, 2, 9, 0, 0));
            scm.AddState(workspace, core, other, untouched);
            // A change set with no state of this file throws, with the no-state resource message
            // as its text.
            Exception e = Assert.ThrowsAny<Exception>(() => new CompareFileWithPreviousOperation(file, untouched).Run(new NullProgressMonitor()));
            Assert.Equal(com.ibm.team.scm.ui.historyview.ScmUIHistoryViewResources.CompareFileWithPreviousBinding_error_nostate, e.Message);
        }

        [Fact]
        public void CompareWithOtherComparesTheStatesEachChangeSetLeftLabelledByItsWorkItemAndComment()
        {
            string imported = scm.AddState(workspace, core, fileId, importSet);
            string fixedState = scm.AddState(workspace, core, fileId, fixSet);

            // Passing fix then import gives fix on the before side and import on the after side,
            // so the array order decides the sides.
            new CompareFileWithOtherOperation(file, new[] { fixSet, importSet }).Run(new NullProgressMonitor());

            JObject compare = Request("showItemCompare");
            Assert.Equal(new[] { fileId, fixedState, imported }, Compared(compare));
            // Each label suffix is the change set comment, preceded by its work item label and a
            // dash when it has one, as in "42: Crash on save - import".
            Assert.Equal(new[] { "fix", "42: Crash on save - import" }, new[] { (string)compare["beforeLabelSuffix"], (string)compare["afterLabelSuffix"] });
        }

        [Fact]
        public void CompareWithLocalComparesTheStateTheChangeSetLeftWithTheSandboxCopyOrItsPath()
        {
            string imported = scm.AddState(workspace, core, fileId, importSet);
            scm.AddState(workspace, core, fileId, fixSet);

            new CompareFileWithLocalOperation(file, importSet).Run(new NullProgressMonitor());

            JObject compare = Request("showLocalChangeCompare");
            // With no file in the sandbox, the path sent is the repository path /src/a.txt.
            Assert.Equal(new[] { fileId, imported, "/src/a.txt" }, new[] { (string)compare["itemId"], (string)compare["stateId"], (string)compare["path"] });
            Directory.CreateDirectory(Path.Combine(sandbox, "src"));
            File.WriteAllText(Path.Combine(sandbox, "src", "a.txt"), "local");
            new CompareFileWithLocalOperation(file, importSet).Run(new NullProgressMonitor());
            // Once the file exists in the sandbox, its full local path is sent instead.
            Assert.Equal(Path.Combine(sandbox, "src", "a.txt"), (string)Request("showLocalChangeCompare")["path"]);
        }

        [Fact]
        public void LoadingAVersionPutsTheStateTheChangeSetLeftIntoTheSandbox()
        {
            scm.AddFileState(workspace, core, fileId, importSet, "imported");
            scm.AddFileState(workspace, core, fileId, fixSet, "fixed");
            string loaded = Path.Combine(sandbox, "src", "a.txt");

            // Loading the import set's state writes that content even though the later fix set
            // holds newer content.
            new LoadFileOperation(null, file, new AfterChangeSetFileStateProvider(file, importSet)).Run(new NullProgressMonitor());

            Assert.Equal("imported", File.ReadAllText(loaded));
            string untouched = scm.AddChangeSet(dana, "elsewhere", new DateTime(2020, 3, 2, 9, 0, 0));
            scm.AddState(workspace, core, other, untouched);
            // A change set with no state of the file throws CoreException and leaves the loaded
            // file unchanged.
            Assert.Throws<CoreException>(() => new LoadFileOperation(null, file, new AfterChangeSetFileStateProvider(file, untouched)).Run(new NullProgressMonitor()));
            Assert.Equal("imported", File.ReadAllText(loaded));
        }

        [Fact]
        public void OpeningAVersionFetchesTheStateTheChangeSetLeftUnderTheFilesName()
        {
            scm.AddFileState(workspace, core, fileId, importSet, "imported");
            string fixedState = scm.AddFileState(workspace, core, fileId, fixSet, "fixed");
            OpenRemoteFileOperation open = new OpenRemoteFileOperation(file, importSet, null);

            open.Run(new NullProgressMonitor());

            // The fetched file keeps the name of the file it came from.
            Assert.Equal("a.txt", Path.GetFileName(open.LoadedFileName));
            Assert.Equal("imported", File.ReadAllText(open.LoadedFileName));
            // A state id given as the third argument is fetched in place of the change set's
            // state, so fixedState wins over importSet.
            open = new OpenRemoteFileOperation(file, importSet, fixedState);
            open.Run(new NullProgressMonitor());
            Assert.Equal("fixed", File.ReadAllText(open.LoadedFileName));
        }

        [Fact]
        public void DeletingContentAsksForTheStateOfTheFileToBeDeleted()
        {
            string imported = scm.AddState(workspace, core, fileId, importSet);

            new DeleteContentOperation(file, imported, true).Run(new NullProgressMonitor());

            JObject delete = Request("deleteContent");
            // The force flag is read back as a string, and a JSON true converts to "True".
            Assert.Equal(new[] { server.Url, fileId, imported, "True" },
                new[] { (string)delete["repositoryUrl"], (string)delete["itemId"], (string)delete["stateId"], (string)delete["force"] });
        }
    }
}
