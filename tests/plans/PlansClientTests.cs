/*
 * Integration tests for PlansClient against an in-process RepositoryServer that has plan and
 * process services. The constructor builds a project area of development lines, iterations, a team
 * area and four plans, then connects and logs in as carol. Each test asks the client for one view
 * of that data and checks the wrapper tree it returns. Dispose removes the connection and stops
 * the server. xUnit does not run tests in the "repository" collection in parallel with one
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.plans.client;
using com.ibm.team.plans.client.wrappers;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.plans
{
    [Collection("repository")]
    public class PlansClientTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly PlanService plans;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly PlansClient planClient = PlansClient.DefaultInstance;

        public PlansClientTests()
        {
            server.AddUser("carol", "pw", "Carol");
            plans = new PlanService(server);
            ProcessService process = new ProcessService(server);
            // Project area _pa: line Main with 1.0 (holding M1) and an archived 2.0, which team _team
            // follows; an archived line Old with one sprint.
            process.AddDevelopmentLine("_pa", "_dl", "Main", false);
            process.AddDevelopmentLine("_pa", "_old", "Old", true);
            process.AddIteration("_dl", "_r1", "Release 1.0", false);
            process.AddIteration("_r1", "_m1", "M1", false);
            process.AddIteration("_dl", "_r2", "Release 2.0", true);
            process.AddIteration("_old", "_x", "Sprint", false);
            process.AddTeamArea("_team", "_dl");
            // Relations come as pairs of kind and target: _p1 is tied to team _team and to
            // contributor _carol.
            AddPlan("_p1", "M1 Plan", "com.ibm.team.apt.plantype.default", "_m1", "M1", "_team", true, "relatedToTeam", "_team", "relatedToContributor", "_carol");
            AddPlan("_p2", "Release Plan", "com.ibm.team.apt.plantype.release", "_r1", "Release 1.0", "_pa", false, "relatedToDevLine", "_dl");
            // The iteration _gone is not in the process data, and the next test finds no node for
            // it.
            AddPlan("_p3", "Backlog", "com.ibm.team.apt.plantype.product.backlog", "_gone", "Gone", "_team", true);
            AddPlan("_p4", "Old Plan", "com.ibm.team.apt.plantype.default", "_x", "Sprint", "_pa", true, "relatedToContributor", "_bob");

            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "carol";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        /// <summary>
        /// relations must hold an even count. An odd count makes relations[i + 1] overrun the
        /// array.
        /// </summary>
        private void AddPlan(string id, string label, string type, string iteration, string iterationLabel, string owner, bool current, params string[] relations)
        {
            PlanService.Plan plan = plans.AddPlan(new PlanService.Plan { ItemId = id, Label = label, PlanType = type, ProjectAreaId = "_pa",
                IterationItemId = iteration, IterationLabel = iterationLabel, Owner = owner, Current = current, WebURL = "plans/" + id });
            for (int i = 0; i < relations.Length; i += 2)
            {
                plan.Relations.Add(new[] { relations[i], relations[i + 1] });
            }
        }

        private static string[] Ids(IEnumerable<PlanWrapper> wrappers)
        {
            // Sorted, so comparisons do not depend on the order the server returns.
            return wrappers.Select(w => w.ItemID).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void CurrentPlansHangUnderTheIterationsOfEveryLine()
        {
            // Keyed by ItemID: one node per iteration of every line, including the archived _r2
            // and the archived line's _x.
            Dictionary<string, PlanWrapper> tree = planClient.GetCurrentPlans(repository, "_pa", null).ToDictionary(w => w.ItemID);

            Assert.Equal(new[] { "_m1", "_r1", "_r2", "_x" }, tree.Keys.OrderBy(id => id));
            PlanWrapper plan = Assert.Single(tree["_m1"].GetChildren());
            Assert.Equal("M1 Plan", plan.Label);
            Assert.Equal(PlanType.PLAN, plan.Type);
            // WebURI is the server URL followed by the plan's relative WebURL.
            Assert.Equal(server.Url + "plans/_p1", plan.WebURI);
            Assert.Equal("Old Plan", Assert.Single(tree["_x"].GetChildren()).Label);
            // _r1's only plan, _p2, was added as not current, so _r1 has no children here.
            Assert.False(tree["_r1"].HasChildren);
        }

        [Fact]
        public void MyCurrentPlansTakeTheOwningTeamsIterationsOrAllForAProjectPlan()
        {
            // carol's plan _p1 is owned by _team, which follows line Main, so she gets Main's
            // iterations (_m1, _r1, _r2) with _p1 under _m1.
            ICollection<PlanWrapper> mine = planClient.GetMyCurrentPlans(repository, "_carol", "_pa", null);
            Assert.Equal(new[] { "_m1", "_r1", "_r2" }, Ids(mine));
            Assert.Equal(new[] { "_p1" }, Ids(mine.Single(w => w.ItemID == "_m1").GetChildren()));

            // bob's plan _p4 is owned by the project area, so every iteration is returned,
            // including Old's _x.
            ICollection<PlanWrapper> bobs = planClient.GetMyCurrentPlans(repository, "_bob", "_pa", null);
            Assert.Equal(new[] { "_m1", "_r1", "_r2", "_x" }, Ids(bobs));
            Assert.Equal(new[] { "_p4" }, Ids(bobs.Single(w => w.ItemID == "_x").GetChildren()));
        }

        [Fact]
        public void DevelopmentLinesAndTheTopIterationsOfALine()
        {
            List<PlanWrapper> lines = planClient.GetDevelopmentLines(repository, "_pa", null);
            // Both lines are listed, the archived one too, in the order Main then Old.
            Assert.Equal(new[] { "Main", "Old" }, lines.Select(l => l.Label));
            Assert.True(lines.All(l => l.IsDevLine));

            PlanWrapper line = planClient.GetIterationTreeForDevLine(repository, "_pa", "Main", "_dl", false, null);
            // Here the archived Release 2.0 does not appear, and Release 1.0 comes without its
            // child M1.
            PlanWrapper iteration = Assert.Single(line.GetChildren());
            Assert.Equal("Release 1.0", iteration.Label);
            Assert.False(iteration.HasChildren);
        }

        [Fact]
        public void IterationPlansWithTheChildIterations()
        {
            PlanWrapper iteration = planClient.GetIterationPlans(repository, 10, "_pa", "_dl", "Release 1.0", "_r1", null);
            // An iteration's own plans come first (release plan _p2), then its child iterations
            // (_m1).
            Assert.Equal(new[] { "_p2", "_m1" }, iteration.GetChildren().Select(w => w.ItemID));
            Assert.Equal(PlanType.RELEASE_PLAN, iteration.GetChildren()[0].Type);
            Assert.True(iteration.GetChildren()[1].IsIteration);

            PlanWrapper current = planClient.GetCurrentIterationPlans(repository, 10, "_pa", "M1", "_m1", null);
            Assert.Equal("M1", current.Label);
            Assert.Equal(new[] { "_p1" }, Ids(current.GetChildren()));
        }

        [Fact]
        public void TheTeamPlanOfAWorkItemsIteration()
        {
            PlanWrapper plan = planClient.GetWorkItemInPlan(repository, "_pa", "M1", "_team", "_m1", null);
            Assert.Equal("_p1", plan.ItemID);
            Assert.Equal(server.Url + "plans/_p1", plan.WebURI);
            // _r1's only plan belongs to the project area, not to _team, so no team plan is found
            // and the result is null.
            Assert.Null(planClient.GetWorkItemInPlan(repository, "_pa", "M1", "_team", "_r1", null));
        }

        [Fact]
        public void PlannedItemsOfAnOwner()
        {
            plans.AddPlannedItem("_p1", 7, "_team");

            List<string> items = planClient.GetPlannedItems(repository, "_p1", "_pa", "_team", null);

            StandInRequest sent;
            // The request list is read under a lock on itself. The last /planItems request must
            // carry the plan id and the owner.
            lock (server.Requests) { sent = server.Requests.Last(r => r.Path.EndsWith("/planItems")); }
            Assert.Equal(new[] { "_p1", "_team" }, new[] { sent["planItemId"], sent["owner"] });
            // The planned item's numeric id 7 comes back as the string "7".
            Assert.Equal(new[] { "7" }, items);
        }

        [Fact]
        public void WorkItemProgressInWholeHoursAndPercentages()
        {
            // Worked numbers: 5400000 ms is 1.5 hours, so done gives 1 whole hour, and total is 1
            // + 1 = 2 rather than 3. Items: 2 closed + 1 open = 3, and 2 / 3 gives 66 percent,
            // truncated; 2 estimated of 3 also gives 66.
            plans.Progress["_wi"] = new JObject { { "itemId", "_wi" }, { "workHoursDone", 5400000 }, { "workHoursLeft", 5400000 },
                { "openCount", 1 }, { "closeCount", 2 }, { "estimatedCount", 2 } };
            // With no item counts there are zero items, and both percentages come out as 0.
            plans.Progress["_empty"] = new JObject { { "itemId", "_empty" }, { "workHoursLeft", 7200000 } };

            WorkItemProgressWrapper progress = planClient.GetWorkItemProgress(repository, "_wi", null);
            Assert.Equal(new long[] { 1, 2 }, new[] { progress.WorkHoursDone, progress.TotalWorkHours });
            Assert.Equal(new[] { 2, 3, 66, 66 }, new[] { progress.ItemsCompleted, progress.TotalItems, progress.ItemsCompletedPercentage, progress.EstimatedPercentage });
            WorkItemProgressWrapper empty = planClient.GetWorkItemProgress(repository, "_empty", null);
            Assert.Equal(new[] { 0, 0 }, new[] { empty.ItemsCompletedPercentage, empty.EstimatedPercentage });
        }

        [Fact]
        public void ProjectConfigurationAndRefusedCalls()
        {
            plans.ProjectConfigurations["_pa"] = new JObject { { "progressMode", "timeSpent" } };
            Assert.Equal("timeSpent", planClient.GetProjectConfiguration(repository, "_pa", null).ProgressMode);
            // An unknown project area or work item makes the call throw TeamRepositoryException.
            Assert.Throws<TeamRepositoryException>(() => planClient.GetProjectConfiguration(repository, "_unknown", null));
            Assert.Throws<TeamRepositoryException>(() => planClient.GetWorkItemProgress(repository, "_unknown", null));

            repository.Logout();
            // After Logout, a plans call throws AuthenticationRequiredException.
            Assert.Throws<AuthenticationRequiredException>(() => planClient.GetCurrentPlans(repository, "_pa", null));
        }
    }
}
