/*
 * Runs the process client against a RepositoryServer seeded with user alice, project areas Alpha
 * and the archived Old, and a chain of two team areas under Alpha. Each test instance has its own
 * preferences file, so connections saved in one test cannot appear in another, and Dispose deletes
 * the file. The shared default mediator's project-area events are collected into events by area
 * name.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.process
{
    /// <summary>
    /// Tests in the repository collection run one after another, because they all attach to the
    /// same default mediator and repository client.
    /// </summary>
    [Collection("repository")]
    public class ProcessClientTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ProcessService process;
        private readonly ITeamRepository repository;
        private readonly string file = "processclient-test-" + Guid.NewGuid().ToString("N") + ".prefs";
        private readonly List<string> events = new List<string>();

        public ProcessClientTests()
        {
            server.AddUser("alice", "pw", "Alice");
            process = new ProcessService(server);
            process.AddProcessArea("_pa1", "Alpha", null, false);
            // The true flag marks Old as archived, so it is left out wherever archived areas are
            // excluded.
            process.AddProcessArea("_pa2", "Old", null, true);
            process.AddProcessArea("_ta1", "Team 1", "_pa1", false);
            process.AddProcessArea("_ta2", "Team 1a", "_ta1", false);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "alice";
            info.Password = "pw";
            repository = TeamPlatform.GetTeamRepositoryClient().CreateNewRepositoryConnection(info);
            // Login happens before the handlers are attached, so events list nothing from this
            // first login.
            repository.Login(null);
            ProcessEventMediator mediator = ProcessEventMediator.DefaultInstance;
            mediator.ProjectAreasConnected += Record;
            mediator.ProjectAreaDisconnected += Record;
            mediator.ProjectAreasLoggedIn += Record;
            mediator.ProjectAreaLoggedOut += Record;
        }

        public void Dispose()
        {
            ProcessEventMediator mediator = ProcessEventMediator.DefaultInstance;
            mediator.ProjectAreasConnected -= Record;
            mediator.ProjectAreaDisconnected -= Record;
            mediator.ProjectAreasLoggedIn -= Record;
            mediator.ProjectAreaLoggedOut -= Record;
            TeamPlatform.GetTeamRepositoryClient().RemoveTeamRepository(repository);
            UserPreferences.GetCurrentPreferences(file).DeletePreferences();
            server.Dispose();
        }

        private void Record(object sender, ProjectAreaOperationEventArgs e)
        {
            foreach (ProjectAreaWorkingCopy pa in e.GetProjectAreas())
            {
                // Only areas of this test's repository are counted, and events for other
                // connections on the shared mediator are dropped.
                if (pa.Parent == repository) events.Add(pa.DTO.Name);
            }
        }

        private static List<string> Names(List<ProjectAreaWorkingCopy> projectAreas)
        {
            return projectAreas.ConvertAll(p => p.DTO.Name);
        }

        [Fact]
        public void ConnectedProjectAreasAreKeptAcrossRunsAndFollowTheLogin()
        {
            ProcessClient first = new ProcessClient(file);
            // Passing true leaves out the archived Old area, while the overload without the flag
            // returns both areas.
            List<ProjectAreaWorkingCopy> live = first.GetAllProjectAreas(repository, true, null);
            Assert.Equal(new[] { "Alpha" }, Names(live));
            Assert.Equal(new[] { "Alpha", "Old" }, Names(first.GetAllProjectAreas(repository, null)));

            first.ConnectProjectAreas(live);
            // Connecting the same area twice must raise one event only, which the single Alpha
            // entry below confirms.
            first.ConnectProjectAreas(live);
            Assert.True(first.IsProjectAreaConnected(first.GetAllProjectAreas(repository, null)[0]));
            Assert.False(first.IsProjectAreaConnected(first.GetAllProjectAreas(repository, null)[1]));
            Assert.Equal(new[] { "Alpha" }, events);

            // Reloading from the file makes the second client's connected list come from what the
            // first client saved.
            UserPreferences.ReloadCurrentPreferences(file);
            ProcessClient second = new ProcessClient(file);
            List<ProjectAreaWorkingCopy> connected = second.GetConnectedProjectAreas(repository);
            Assert.Equal(new[] { "Alpha" }, Names(connected));
            // Repeated lookups return the same working copy object.
            Assert.Same(connected[0], second.GetConnectedProjectAreas(repository)[0]);

            // After logout the area stays connected but is no longer logged in, and the logout and
            // new login add three Alpha entries after the connect at index 0.
            repository.Logout();
            Assert.Empty(second.GetLoggedInProjectAreas(false).FindAll(p => p.Parent == repository));
            Assert.Equal("Alpha", second.GetConnectedProjectAreas(repository)[0].DTO.Name);
            repository.Login(null);
            Assert.Equal(new[] { "Alpha", "Alpha", "Alpha" }, events.GetRange(1, 3));

            // The disconnect is also saved, so a new client on the same file finds nothing
            // connected, and the disconnect is the last event.
            second.DisconnectProjectAreas(connected);
            Assert.Empty(new ProcessClient(file).GetConnectedProjectAreas(repository));
            Assert.Equal("Alpha", events[events.Count - 1]);
        }

        [Fact]
        public void TeamAreasAreReadAsATreeBelowTheirProjectArea()
        {
            ProcessClient client = new ProcessClient(file);
            ProjectAreaWorkingCopy alpha = client.GetProjectAreaByUUID(repository, "_pa1", null);

            List<TeamAreaWorkingCopy> top = client.GetTeamAreaHierarchyForProjectArea(alpha, null);
            Assert.Equal("Team 1", top[0].Name);
            Assert.Equal("Team 1a", top[0].Children[0].Name);
            // A nested team area's Parent is the project area, not the team above it, and the tree
            // read here is the one kept in the project area's teamAreas.
            Assert.Same(alpha, top[0].Children[0].Parent);
            Assert.Same(top[0], alpha.teamAreas[0]);

            // A working copy built from only a UUID and name is enough to read its children, and
            // the lookup for _ta2 climbs two levels to reach Alpha.
            TeamAreaWorkingCopy team = new TeamAreaWorkingCopy(alpha, "_ta1", "Team 1");
            Assert.Equal(new[] { "Team 1a" }, client.GetTeamAreaHierarchyForTeamArea(team, null).ConvertAll(t => t.Name));
            Assert.Equal("Alpha", client.GetProjectAreaForTeamArea(repository, "_ta2", null).DTO.Name);
        }

        [Fact]
        public void ContributorsAreFoundByNameAndArchivedOnesCanBeHidden()
        {
            process.AddContributor("_u1", "alice", "Alice Smith", false, "_ta1");
            process.AddContributor("_u2", "alan", "Alan Old", true);
            ProcessClient client = new ProcessClient(file);

            // The fifth argument true hides archived contributors, so only Alice Smith matches al.
            // With false, the archived Alan Old is counted as well.
            List<ContributorWorkingCopy> found = client.GetContributors("al", ContributorSearchField.NAME, false, false, true, null, repository, null);
            Assert.Equal(new[] { "Alice Smith" }, found.ConvertAll(c => c.Name));
            Assert.Equal("alice", found[0].UserId);
            Assert.Equal("alice@example.org", found[0].EmailAddress);
            Assert.Equal(2, client.GetContributors("al", ContributorSearchField.NAME, false, false, false, null, repository, null).Count);
            Assert.Equal("_u1", client.GetTeamAreaByUUID(repository, "_ta1", null).Members[0].ItemId);
        }
    }
}
