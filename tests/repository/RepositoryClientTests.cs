/*
 * Checks the repository client against a local RepositoryServer: login and logout with their
 * events, lookup and removal of connections, REST calls made through typed service interfaces, and
 * saving connections to a preferences file. IItemService, ItemParms and ItemArray are a small
 * modelled service that the REST proxy implements at runtime. Its method names and parameter
 * fields decide the request path, method, query and body. Connection tests register connections
 * with the shared TeamPlatform client, so each test removes what it added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using com.ibm.team.build.service.rest;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.common.transport;
using com.ibm.team.repository.service.rest.internalimpl;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.repository
{
    /// <summary>
    /// The service name becomes the path segment after "service/" in every request this interface
    /// sends.
    /// </summary>
    [RestServiceName("test.IItemService")]
    public interface IItemService : ITeamModelledRestService
    {
        /// <summary>
        /// The answer is wrapped in this prefix and suffix before reading, so the bare JSON array
        /// the server returns becomes the items member of ItemArray.
        /// </summary>
        [CustomEnvelope("{\"items\":", "}")]
        ItemArray getItems(ItemParms parms, IProgressMonitor monitor);

        /// <summary>
        /// The "get" and "post" prefixes select the HTTP method, and the rest of the name, "items"
        /// or "item", ends the path, as the handlers in the tests show.
        /// </summary>
        string postItem(ItemParms parms, IProgressMonitor monitor);
    }

    /// <summary>
    /// Its public fields go out as request parameters: as query values on GET, with the tags
    /// repeated, and as JSON fields in a POST body.
    /// </summary>
    public class ItemParms : IParameterWrapper
    {
        public string name;
        public string[] tags;
        public bool archived;
    }

    [DataContract]
    public class ItemArray
    {
        /// <summary>
        /// Matches the "items" key that the envelope on getItems adds.
        /// </summary>
        [DataMember(Name = "items")]
        public string[] Items { get; set; }
    }

    [Collection("repository")]
    public class RepositoryConnectionTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// Set by Connect and cleared by a test that removes the connection itself, so Dispose
        /// never removes it twice.
        /// </summary>
        private ITeamRepository repository;

        public RepositoryConnectionTests()
        {
            server.AddUser("alice", "pw", "Alice");
        }

        public void Dispose()
        {
            if (repository != null)
            {
                client.RemoveTeamRepository(repository);
            }
            server.Dispose();
        }

        /// <summary>
        /// Creates the connection without logging in and records "State/ErrorState" at every login
        /// and logout event.
        /// </summary>
        private ITeamRepository Connect(string password)
        {
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "alice";
            info.Password = password;
            repository = client.CreateNewRepositoryConnection(info);
            ITeamRepositoryEventMediator mediator = TeamPlatform.GetTeamRepositoryEventMediator();
            EventHandler<RepositoryOperationEventArgs> record = (sender, e) =>
            {
                // The mediator reports events of every connection, so only this test's connection
                // is recorded.
                if (e.repository == repository) events.Add(e.repository.State + "/" + e.repository.ErrorState);
            };
            mediator.RepositoryLoggingIn += record;
            mediator.RepositoryLogInPhase1 += record;
            mediator.RepositoryLoggedIn += record;
            mediator.RepositoryLoginError += record;
            mediator.RepositoryAboutToLogout += record;
            mediator.RepositoryLoggedOut += record;
            return repository;
        }

        [Fact]
        public void LoginWithTheRightPasswordThenLogout()
        {
            ITeamRepository repo = Connect("pw");
            repo.Login(null);

            Assert.Equal(TeamRepositoryState.STATE_LOGGED_IN, repo.State);
            Assert.Equal(server.RepositoryId, repo.RepositoryId);
            Assert.Equal(server.Url, repo.ServerInfo.PublicUri);
            Assert.Equal("Alice", client.GetCurrentLoggedInContributor(repo).Name);
            Assert.Contains(repo, client.GetConnectedTeamRepositories());

            repo.Logout();
            // A full login passes through logging in and phase 1 before logged in, and logout
            // passes through logging out, all with no error state.
            Assert.Equal(new[] { "STATE_LOGGING_IN/ERROR_STATE_NONE", "STATE_LOGIN_PHASE_1/ERROR_STATE_NONE", "STATE_LOGGED_IN/ERROR_STATE_NONE",
                "STATE_LOGGING_OUT/ERROR_STATE_NONE", "STATE_LOGGED_OUT/ERROR_STATE_NONE" }, events);
            // After logout there is no session, so looking one up throws, and there is no current
            // contributor.
            Assert.Throws<AuthenticationRequiredException>(() => RepositoryRestServiceProxy.DefaultInstance.GetCurrentSessionForRepository(repo));
            Assert.Null(client.GetCurrentLoggedInContributor(repo));
        }

        [Fact]
        public void LoginWithAWrongPasswordIsRefused()
        {
            ITeamRepository repo = Connect("wrong");
            TeamRepositoryException e = Assert.Throws<TeamRepositoryException>(() => repo.Login(null));

            Assert.Equal("Invalid username or password", e.Message);
            Assert.IsType<AuthenticationRequiredException>(e.InnerException);
            Assert.Equal(TeamRepositoryErrorState.ERROR_STATE_AUTH, repo.ErrorState);
            // A refused login leaves the connection logged out in the auth error state, which is
            // recorded twice after the first event.
            Assert.Equal(new[] { "STATE_LOGGING_IN/ERROR_STATE_NONE", "STATE_LOGGED_OUT/ERROR_STATE_AUTH", "STATE_LOGGED_OUT/ERROR_STATE_AUTH" }, events);
        }

        [Fact]
        public void ConnectionsAreFoundByUriAndIdAndCanBeRemoved()
        {
            ITeamRepository repo = Connect("pw");
            // The URL without its trailing slash still finds the same connection.
            Assert.Same(repo, client.GetTeamRepository(server.Url.TrimEnd('/')));
            Assert.Null(client.GetTeamRepository("http://127.0.0.1:1/unknown"));
            // UNSHARED returns a separate connection object with the same connection info.
            ITeamRepository copy = client.GetTeamRepository(server.Url, RepositoryFlags.UNSHARED);
            Assert.NotSame(repo, copy);
            Assert.Equal("alice", copy.ConnectionInfo.UserName);
            // NO_CREATE makes an unknown URL give null instead of a new connection.
            Assert.Null(client.GetTeamRepository("http://127.0.0.1:1/unknown", RepositoryFlags.UNSHARED | RepositoryFlags.NO_CREATE));

            repo.Login(null);
            Assert.Same(repo, client.GetTeamRepositoryById(server.RepositoryId));
            ITeamRepository owner;
            // A URL under the server's base is matched to the connection that owns it.
            Assert.True(client.DoesArtifactBelongToaManagedRepository(server.Url + "resource/itemOid/x/_1", out owner));
            Assert.Same(repo, owner);

            client.RemoveTeamRepository(repo);
            // Cleared because the connection has already been removed.
            repository = null;
            Assert.DoesNotContain(repo, client.GetTeamRepositories());
            Assert.Null(client.GetTeamRepository(server.Url));
        }

        [Fact]
        public void ServiceCallsNeedASession()
        {
            ITeamRepository repo = Connect("pw");
            IItemService service = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo).GetModeledRestServiceInterface<IItemService>();
            // Before login there is no session, so the call throws without a handler for it.
            Assert.Throws<AuthenticationRequiredException>(() => service.postItem(new ItemParms(), null));

            repo.Login(null);
            string token = RepositoryRestServiceProxy.DefaultInstance.GetCurrentSessionForRepository(repo).CC.GetCookies(new Uri(server.Url))["JSESSIONID"].Value;
            // The handler answers 401 Unauthorized, so a call made with a live session also
            // surfaces as AuthenticationRequiredException.
            server.Handle("POST", "service/test.IItemService/item", r => { throw new StandInException(System.Net.HttpStatusCode.Unauthorized, "session ended " + token); });
            Assert.Throws<AuthenticationRequiredException>(() => service.postItem(new ItemParms(), null));
        }
    }

    [Collection("repository")]
    public class RestInvocationTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        /// <summary>
        /// A TeamRepository made directly rather than through the shared client, logged in once per
        /// test and logged out in Dispose.
        /// </summary>
        private readonly TeamRepository repository;
        private readonly ServiceInterfaceManager manager;

        public RestInvocationTests()
        {
            server.AddUser("bob", "pw", "Bob");
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "bob";
            info.Password = "pw";
            repository = new TeamRepository(info, null);
            repository.Login(null);
            manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
        }

        public void Dispose()
        {
            repository.Logout();
            server.Dispose();
        }

        [Fact]
        public void CancelReachesTheServerWithThePathAndJsonBody()
        {
            server.Handle("PUT", "resource/virtual/build/result/*/buildstate", r => null);
            // The result id fills the wildcard segment of the path and the state goes in the JSON
            // body.
            manager.GetBuildResultPutServiceInterface<IBuildResultPutService>().putBuildResult("_result1", "CANCELED");

            StandInRequest request = server.Requests[server.Requests.Count - 1];
            Assert.Equal("PUT", request.Method);
            Assert.Equal("resource/virtual/build/result/_result1/buildstate", request.Path);
            Assert.Equal("{\"buildState\":\"CANCELED\"}", request.Body);
        }

        [Fact]
        public void OtherBuildMethodsTakeTheBuildMapping()
        {
            server.Handle("PUT", "resource/virtual/build/result/*", r => null);
            server.Handle("GET", "resource/virtual/build/engines", r => new JArray(new JObject(new JProperty("id", "e1"))));
            // A tag update goes to the result path without the buildstate segment, with the tag
            // and the delete flag in the body.
            manager.GetBuildResultPutServiceInterface<IBuildResultPutService>().putBuildTag("_result2", "nightly", false);
            StandInRequest request = server.Requests[server.Requests.Count - 1];
            Assert.Equal("resource/virtual/build/result/_result2", request.Path);
            Assert.Equal("{\"tags\":\"nightly\",\"deleteAllowed\":false}", request.Body);

            // The engines answer is a bare JSON array whose first object's id is read back as the
            // first engine.
            Assert.Equal("e1", manager.GetBuildRestServiceInterface<IBuildSystemRestService>().getengines().BuildEngines[0].Id);
        }

        [Fact]
        public void ModelledCallsSendWrapperFieldsAndReadTheEnvelopedAnswer()
        {
            // The handler echoes the name, the second tags value and the archived flag, so the
            // test can see each one survived the query encoding.
            server.Handle("GET", "service/test.IItemService/items", r => new JArray(r["name"], r.Query.GetValues("tags")[1], r["archived"]));
            server.Handle("POST", "service/test.IItemService/item", r => "stored " + r["name"] + " " + ((JArray)r.Json["tags"]).Count);
            IItemService service = manager.GetModeledRestServiceInterface<IItemService>();
            ItemParms parms = new ItemParms { name = "a b", tags = new[] { "x", "y&z" }, archived = true };

            // The space in the name and the ampersand in the tag survive, and the boolean arrives
            // as "true".
            Assert.Equal(new[] { "a b", "y&z", "true" }, service.getItems(parms, null).Items);
            Assert.Equal("stored a b 2", service.postItem(parms, null));
            // A monitor that already reports canceled makes the call throw
            // OperationCanceledException.
            Assert.Throws<OperationCanceledException>(() => service.getItems(parms, new CanceledMonitor()));
        }

        /// <summary>
        /// Reports canceled on every check and ignores every progress call.
        /// </summary>
        private class CanceledMonitor : IProgressMonitor
        {
            public void BeginWork(string taskName, int work) { }
            public string Subtask { set { } }
            public void Worked(int work) { }
            public void InternalWorked(double work) { }
            public void Done() { }
            public bool Canceled { get { return true; } }
        }
    }

    [Collection("repository")]
    public class RepositoryPersistenceTests
    {
        [Fact]
        public void SavedConnectionsAreReadBackWithTheirPasswordEncrypted()
        {
            // A fresh file name per test, so runs never share a preferences file.
            string file = "repositories-" + Guid.NewGuid().ToString("N") + ".prefs";
            TeamRepositoryClient first = new TeamRepositoryClient(file);
            TeamRepositoryConnectionInfo saved = new TeamRepositoryConnectionInfo();
            saved.RepositoryURI = "http://127.0.0.1:1/one/";
            saved.UserName = "alice";
            saved.Password = "s3cret-pw";
            saved.SavePassword = true;
            saved.Name = "One";
            first.CreateNewRepositoryConnection(saved);
            TeamRepositoryConnectionInfo unsaved = new TeamRepositoryConnectionInfo();
            unsaved.RepositoryURI = "http://127.0.0.1:1/two/";
            unsaved.UserName = "bob";
            unsaved.Password = "other-pw";
            first.CreateNewRepositoryConnection(unsaved);

            // The file lives in the application data folder under the client's relative
            // application directory, with backslashes turned into the platform's separator.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                EnvironmentUtil.GetRelativeApplicationDirectory().Replace('\\', Path.DirectorySeparatorChar), file);
            try
            {
                string text = File.ReadAllText(path);
                // Neither password appears as plain text in the saved file.
                Assert.DoesNotContain("s3cret-pw", text);
                Assert.DoesNotContain("other-pw", text);

                // The preferences are reloaded from the file before a second client reads them.
                UserPreferences.ReloadCurrentPreferences(file);
                TeamRepositoryClient second = new TeamRepositoryClient(file);
                ITeamRepository one = second.GetTeamRepository("http://127.0.0.1:1/one/");
                ITeamRepository two = second.GetTeamRepository("http://127.0.0.1:1/two/");
                Assert.Equal(2, second.GetTeamRepositories().Length);
                // The saved connection reads back equal to the original, its password decrypted.
                // The connection saved without SavePassword comes back with no password.
                Assert.True(saved.Equals(one.ConnectionInfo));
                Assert.Equal("s3cret-pw", one.ConnectionInfo.Password);
                Assert.Equal("bob", two.ConnectionInfo.UserName);
                Assert.Null(two.ConnectionInfo.Password);
            }
            finally
            {
                // Deleted in finally so a failed assert does not leave the file behind.
                File.Delete(path);
            }
        }

        [Fact]
        public void TurningPasswordSavingOffRemovesTheSavedPassword()
        {
            string file = "repositories-" + Guid.NewGuid().ToString("N") + ".prefs";
            TeamRepositoryClient client = new TeamRepositoryClient(file);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = "http://127.0.0.1:1/one/";
            info.UserName = "alice";
            info.Password = "s3cret-pw";
            info.SavePassword = true;
            ITeamRepository repository = client.CreateNewRepositoryConnection(info);

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                EnvironmentUtil.GetRelativeApplicationDirectory().Replace('\\', Path.DirectorySeparatorChar), file);
            try
            {
                repository.ConnectionInfo.SavePassword = false;
                // Storing again after SavePassword is turned off removes the saved password but
                // keeps the user name.
                client.StoreTeamRepositoryPreferences(repository);

                UserPreference pref = UserPreferences.ReloadCurrentPreferences(file).GetPreferences("repository", "http://127.0.0.1:1/one/");
                Assert.Equal("alice", pref.Get("username"));
                Assert.Null(pref.Get("password"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
