/*
 * Each test starts a fresh repository server with one user, logs a client connection in as that
 * user, writes locks straight into the pending changes store, and checks what the find locks
 * search reports for them. Dispose removes the connection from the shared client before it
 * disposes the server.
 */
using System;
using System.Linq;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.service.rest;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm.findlocks
{
    /// <summary>
    /// The find locks search as the search view computes it (LocksSearchData), against the
    /// stand-in server's lock search.
    /// </summary>
    [Collection("repository")]
    public class FindLocksTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        /// <summary>
        /// Its Locks map is keyed by stream, component and item id joined with "|", and each value
        /// is the holder's user id; tests write to it directly.
        /// </summary>
        private readonly PendingChangesService pending;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public FindLocksTests()
        {
            server.AddUser("dana", "pw", "Dana");
            scm = new ScmService(server);
            pending = new PendingChangesService(server, scm);
            repository = client.CreateNewRepositoryConnection(new TeamRepositoryConnectionInfo { RepositoryURI = server.Url, UserName = "dana", Password = "pw" });
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void WithNothingPickedTheSearchFindsEveryLock()
        {
            string stream = scm.AddWorkspace("Main", true);
            string core = scm.AddComponent(stream, "Core"), docs = scm.AddComponent(stream, "Docs");
            // The item id in the key is the one AddItem returns, and the holder "dana" appears in
            // the result as the display name Dana given to AddUser.
            pending.Locks[stream + "|" + core + "|" + scm.AddItem(stream, core, "/src/a.cs", ScmService.FILE, "a")] = "dana";
            pending.Locks[stream + "|" + docs + "|" + scm.AddItem(stream, docs, "/readme.txt", ScmService.FILE, "r")] = "dana";
            // As the find locks dialog sends them with no location, component or file picked and
            // a limit above the locks there are.
            ParmsLockSearchCriteria criteria = new ParmsLockSearchCriteria
            {
                componentItemIds = new string[] { null }, length = 25, streamItemIds = new string[] { null }, versionableItemId = new string[] { null },
                versionableItemType = new[] { "FileItem" }, versionableItemTypeNamespace = new[] { "com.ibm.team.filesystem" }
            };
            LocksSearchData search = new LocksSearchData("locks", criteria, repository);

            // Compute fills SearchEntries, which the assertion reads next.
            search.Compute(new NullProgressMonitor());

            // Each entry is flattened to name, component, stream and owner and then sorted, so the
            // check doesn't depend on the order the search returns locks in. Locks from both
            // components show up under the null location and component.
            Assert.Equal(new[] { "a.cs Core Main Dana", "readme.txt Docs Main Dana" },
                search.SearchEntries.Cast<LocksViewObject>().Select(l => l.Name + " " + l.Component + " " + l.Stream + " " + l.Owner).OrderBy(l => l));
        }
    }
}
