// Part of the stand-in for the team repository server: the plan REST paths that the plans client
// calls (plan search, planned items, project configuration, work item progress), answered from
// what a test stores here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class PlanService
    {
        public const string VSCLIENT_PATH = "service/com.ibm.team.apt.internal.service.rest.IVSClientPlanRestService/";
        public const string PLAN_PATH = "service/com.ibm.team.apt.internal.service.rest.IPlanRestService/";

        public class Plan
        {
            public string ItemId, Label, PlanType, ProjectAreaId, IterationItemId, IterationLabel, Owner, WebURL;
            public bool Current;
            /// <summary>Pairs of relationship type and related item id (contributor, team area, development line).</summary>
            public List<string[]> Relations = new List<string[]>();
        }

        private readonly List<Plan> plans = new List<Plan>();
        private readonly List<object[]> plannedItems = new List<object[]>();

        /// <summary>The progress of each work item, by item id, with the server's field names.</summary>
        public readonly Dictionary<string, JObject> Progress = new Dictionary<string, JObject>();

        /// <summary>The planning configuration of each project area, by its item id.</summary>
        public readonly Dictionary<string, JObject> ProjectConfigurations = new Dictionary<string, JObject>();

        public PlanService(RepositoryServer server)
        {
            server.Handle("GET", VSCLIENT_PATH + "planSearchResults", Search);
            server.Handle("GET", VSCLIENT_PATH + "planItems", r =>
            {
                lock (plans)
                {
                    return new JObject { { "results", new JArray(plannedItems
                        .Where(p => (string)p[0] == r["planItemId"] && (String.IsNullOrEmpty(r["owner"]) || (string)p[2] == r["owner"]))
                        .Select(p => new JObject { { "id", (int)p[1] } })) } };
                }
            });
            server.Handle("GET", VSCLIENT_PATH + "projectConfiguration", r => Find(ProjectConfigurations, r["projectAreaId"]));
            server.Handle("GET", PLAN_PATH + "workItemProgress", r => Find(Progress, r["itemId"]));
        }

        public Plan AddPlan(Plan plan)
        {
            lock (plans) { plans.Add(plan); }
            return plan;
        }

        public void AddPlannedItem(string planItemId, int workItemId, string ownerItemId)
        {
            lock (plans) { plannedItems.Add(new object[] { planItemId, workItemId, ownerItemId }); }
        }

        /// <summary>
        /// The plans of the project area whose label or iteration holds every keyword, related to
        /// relatedItemId (by relationshipType when given), current ones only when currentOnly, paged
        /// by startIndex and maxResults.
        /// </summary>
        private object Search(StandInRequest r)
        {
            string[] keywords = (r["keywords"] ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<Plan> found;
            lock (plans)
            {
                found = plans.Where(p => p.ProjectAreaId == r["projectAreaId"]
                    && (r["currentOnly"] != "true" || p.Current)
                    && keywords.All(k => (p.Label + " " + p.IterationLabel).IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (String.IsNullOrEmpty(r["relatedItemId"]) || p.Relations.Any(x => x[1] == r["relatedItemId"]
                        && (String.IsNullOrEmpty(r["relationshipType"]) || x[0] == r["relationshipType"])))).ToList();
            }
            found = found.Skip(Int32.Parse(r["startIndex"] ?? "0"));
            int max = Int32.Parse(r["maxResults"] ?? "0");
            if (max > 0)
            {
                found = found.Take(max);
            }
            return new JObject { { "results", new JArray(found.Select(p => new JObject { { "itemId", p.ItemId }, { "label", p.Label },
                { "planType", p.PlanType }, { "iterationItemId", p.IterationItemId }, { "owner", p.Owner }, { "webURL", p.WebURL } })) } };
        }

        private JObject Find(Dictionary<string, JObject> items, string id)
        {
            lock (items)
            {
                JObject item;
                if (id == null || !items.TryGetValue(id, out item))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "no item " + id);
                }
                return item;
            }
        }
    }
}
