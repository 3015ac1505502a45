/*
 * Gives each build test its own repository server, with one user and the build service registered
 * on it, and a client connection already logged in as that user before the test body runs. Dispose
 * undoes this in reverse order: the connection leaves the shared client, then the server stops.
 * The static helpers build the definition, engine, result, property and contribution records that
 * tests hand to the build service, and Ids reduces result wrappers to their item ids so lists can
 * be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.rest;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using stubs.RepositoryServer;

namespace Tests.build
{
    /// <summary>
    /// Starts the repository stand-in with its build paths and logs in as the UI does; the tests
    /// call BuildClient.DefaultInstance.
    /// </summary>
    public abstract class BuildTestBase : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own server, and its Url becomes the repository URI of the
        /// connection below.
        /// </summary>
        protected readonly RepositoryServer server = new RepositoryServer();
        protected readonly BuildService build;
        protected readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        protected readonly ITeamRepository repo;
        protected readonly BuildClient buildClient = BuildClient.DefaultInstance;

        protected BuildTestBase()
        {
            // The user has to exist before the login below, with the same name and password as the
            // connection info.
            server.AddUser("builder", "pw", "Builder");
            build = new BuildService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "builder";
            info.Password = "pw";
            // Created through the shared client and logged in here, so every test starts with an
            // authenticated connection.
            repo = client.CreateNewRepositoryConnection(info);
            repo.Login(null);
        }

        public void Dispose()
        {
            // The connection is removed from the shared client before the server it points at is
            // stopped.
            client.RemoveTeamRepository(repo);
            server.Dispose();
        }

        /// <summary>The last request the client sent.</summary>
        protected StandInRequest LastRequest()
        {
            // Reads under a lock on the request list itself; with no request recorded, Count - 1
            // is -1 and the indexer throws.
            lock (server.Requests)
            {
                return server.Requests[server.Requests.Count - 1];
            }
        }

        protected static BuildProperty Property(string name, string value)
        {
            // Every property built here is of the string kind.
            return new BuildProperty { Name = name, Value = value, Kind = BuildPropertyData.STRING_KIND };
        }

        protected static BuildDefinition Definition(string itemId, string id, string projectArea, params BuildProperty[] properties)
        {
            return new BuildDefinition { ItemId = itemId, Id = id, ContextId = projectArea, Properties = properties };
        }

        protected static BuildEngine Engine(string itemId, string projectArea, bool active)
        {
            // The engine's Id is derived from its item id, so "_e1" gives "engine_e1".
            return new BuildEngine { ItemId = itemId, Id = "engine" + itemId, ContextId = projectArea, Active = active };
        }

        protected static BuildResultRecordDTO Result(string itemId, BuildDefinition definition, BuildEngine engine, string state, string status = "OK", long taken = 0)
        {
            // Status defaults to "OK" and time taken to 0, and every result built here allows
            // deletion.
            return new BuildResultRecordDTO
            {
                BuildDefinition = definition,
                BuildEngine = engine,
                BuildResult = new BuildResult { ItemId = itemId, BuildState = state, BuildStatus = status, BuildTimeTaken = taken, DeleteAllowed = true },
            };
        }

        protected static BuildResultContribution Contribution(string type, string component, string itemId, string contentId = null, params ContributionProperty[] properties)
        {
            // The label is "label" plus the item id, so "_l1" gives "label_l1" and a null id gives
            // just "label"; the item and content handles are set only when their ids are given,
            // and any content claims a length of 9.
            return new BuildResultContribution
            {
                ExtendedContributionTypeId = type,
                Label = "label" + itemId,
                ComponentName = component,
                ExtendedContribution = itemId != null ? new BuildItemHandle { ItemId = itemId } : null,
                ExtendedContributionData = contentId != null ? new BuildContent { ContentId = contentId, ContentLength = 9 } : null,
                ExtendedContributionProperties = properties,
            };
        }

        protected static List<string> Ids(IEnumerable<BuildResultWrapper> results)
        {
            // Keeps the order of the input, so tests can assert on ordering.
            return results.Select(r => r.ItemId).ToList();
        }
    }
}
