/*
 * Checks the change set explorer's compare mode, where two contexts are compared and the provider
 * reports which change sets only one side holds. Setup builds a server with SCM and
 * pending-changes services, a logged-in connection, and a sandbox whose daemon is started and then
 * made the current copy file area, so the provider's loads go through that daemon. Dispose stops
 * the daemon before the sandbox is disposed, which resets the install registry and deletes the
 * folder, then releases the connection and the server.
 */
using System;
using System.Linq;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.changeset
{
    /// <summary>
    /// The change set explorer in compare mode (the inputs of 010's compare of builds, of a build
    /// with a workspace or stream): the change sets that only one of the two contexts holds, read
    /// from the repository stand-in and resolved by the daemon stand-in of a sandbox.
    /// </summary>
    [Collection("repository")]
    public class ChangeSetCompareTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        /// <summary>
        /// Created as a field, before the constructor body runs, so the install registry already
        /// points into the sandbox folder when the daemon starts.
        /// </summary>
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly SandboxDaemon daemon;

        public ChangeSetCompareTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            // Constructed only for its effect on the server; the instance is not kept.
            new PendingChangesService(server, scm);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
            daemon = scm.StartDaemon(tool.Sandbox);
            // Makes this sandbox current, so the provider's loads reach this daemon.
            SyncCache.Instance.SetCurrentCopyFileArea(tool.Sandbox, new NullProgressMonitor());
        }

        public void Dispose()
        {
            // The daemon stops before the sandbox folder it serves is deleted.
            daemon.Dispose();
            tool.Dispose();
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        private ChangeSetConfigInput Compare(ParmsContext a, string containerA, ParmsContext b, string containerB)
        {
            // Each side has a context and the component container whose components it compares;
            // the group names A and B label the change sets found on only one side.
            return new ChangeSetConfigInput
            {
                Mode = ChangeSetConfigInput.COMPAREMODE, RepositoryURL = server.Url, OnlyInGroupNameA = "A", OnlyInGroupNameB = "B",
                ContextA = a, ContextB = b, ComponentContainerItemIdA = containerA, ComponentContainerItemIdB = containerB
            };
        }

        private ParmsContext Context(string itemId, string type)
        {
            return new ParmsContext { repositoryUrl = server.Url, itemId = itemId, type = type };
        }

        [Fact]
        public void CompareShowsTheChangeSetsThatOnlyOneContextHoldsInItsGroup()
        {
            string dana = (string)server.Contributor("dana")["itemId"];
            // The build workspace holds two components, Core and Docs, with one file each.
            string build = scm.AddWorkspace("Build workspace", false);
            string core = scm.AddComponent(build, "Core"), docs = scm.AddComponent(build, "Docs");
            string a = scm.AddItem(build, core, "/src/a.cs", ScmService.FILE, "a"), d = scm.AddItem(build, docs, "/guide.txt", ScmService.FILE, "d");
            // import is checked in before the snapshot, so both the snapshot and the workspace
            // hold it.
            string import = scm.AddChangeSet(dana, "import", DateTime.UtcNow.AddDays(-2));
            scm.AddState(build, core, a, import);
            // Takes a snapshot of the workspace while import is its only change set.
            CreateSnapshotOperation snapshot = new CreateSnapshotOperation(new WorkspaceWrapper(server.Url, build, "Build workspace", null, null, false), null, "build 1", null);
            Assert.True(snapshot.Run(null));
            // fix and guide come after the snapshot, one in each component.
            string fix = scm.AddChangeSet(dana, "fix", DateTime.UtcNow.AddDays(1)), guide = scm.AddChangeSet(dana, "guide", DateTime.UtcNow.AddDays(1));
            scm.AddState(build, core, a, fix);
            scm.AddState(build, docs, d, guide);

            // A build's snapshot against its workspace as it is now: the later change sets only in
            // the workspace, each with its component (the groups' tree nodes cannot load under Mono).
            RawChangeSetDataProvider provider = RawChangeSetDataProvider.Load(
                Compare(Context(snapshot.Result.BaselineSet.ItemId, "baselineset"), build, Context(build, "workspace"), build), null);
            // Side A, the snapshot, holds nothing that the workspace lacks.
            Assert.Empty(provider.OnlyInA);
            // OrderBy on a bool puts fix (false) before guide (true), so the check does not depend
            // on the provider's order.
            Assert.Equal(new[] { fix, guide }, provider.OnlyInB.OrderBy(id => id == guide));
            // Each change set carries its component name; the names are sorted so the check
            // ignores order.
            Assert.Equal(new[] { "Core: fix", "Docs: guide" }, provider.ChangeSets.Select(cs => cs.ComponentName + ": " + cs.ChangeSetComment).OrderBy(n => n));

            // Two workspaces: each side keeps the change sets of its own components.
            string other = scm.AddWorkspace("Other", false);
            // A second workspace with its own component Tools and one change set, script.
            string tools = scm.AddComponent(other, "Tools");
            string script = scm.AddChangeSet(dana, "script", DateTime.UtcNow);
            scm.AddState(other, tools, scm.AddItem(other, tools, "/run.sh", ScmService.FILE, "r"), script);
            provider = RawChangeSetDataProvider.Load(Compare(Context(build, "workspace"), build, Context(other, "workspace"), other), null);
            // Against the other workspace all three change sets of the build workspace are only in
            // A; both sides are sorted to ignore order.
            Assert.Equal(new[] { fix, guide, import }.OrderBy(id => id), provider.OnlyInA.OrderBy(id => id));
            Assert.Equal(new[] { script }, provider.OnlyInB);
        }
    }
}
