// Part of the stand-in for the team repository server (see RepositoryServer.cs): the build REST
// paths that the build client calls. A test stores build definitions, engines, result records,
// other build items by their id (result contributions, activities, test and compile data,
// snapshots) and contents; the paths answer from what is stored and change it as the client asks.
// Given the WorkItemService (WorkItems), a result's presentation also lists the work items that
// have since been associated with it (a reported work items link saved on the work item).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class BuildService
    {
        public const string JUNIT = "com.ibm.team.build.common.model.IJUnitTestSuiteContribution";
        public const string COMPILE = "com.ibm.team.build.common.model.ICompileContribution";
        public const string REPORTED_WORKITEMS = "com.ibm.team.build.linktype.reportedWorkItems";
        public const string URL = "com.ibm.team.build.common.model.IBuildResultContribution.url";

        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        private readonly RepositoryServer server;
        private readonly object sync = new object();
        private readonly List<JObject> definitions = new List<JObject>();
        private readonly List<JObject> engines = new List<JObject>();
        private readonly List<JObject> records = new List<JObject>();
        private readonly Dictionary<string, JObject> items = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

        /// <summary>
        /// The work items whose reported work items links (saved on them, the result at the
        /// source end) a result's presentation lists; none when not set.
        /// </summary>
        public WorkItemService WorkItems { get; set; }

        public BuildService(RepositoryServer server)
        {
            this.server = server;
            Handle("GET", "resource/virtual/build/definitions", r => new JArray(definitions));
            Handle("GET", "resource/virtual/build/definitionstatusrecords", r => new JArray(
                definitions.Where(d => (string)d["contextId"] == r["projectAreaUUID"])
                    .Select(d => new JObject { { "buildDefinition", d }, { "lastCompletedBuildStatus", LastCompletedStatus(d) } })));
            Handle("GET", "resource/virtual/build/enginestatusrecords", r => new JObject { { "engineStatusRecords", new JArray(
                engines.Where(e => (string)e["contextId"] == r["projectAreaUUID"]).Select(e => new JObject {
                    { "buildEngine", e },
                    { "inProgressBuilds", new JArray(records.Where(x => Id(x, "buildEngine") == (string)e["itemId"] && State(x) == "IN_PROGRESS").Select(x => x["buildResult"])) } })) } });
            Handle("GET", "resource/virtual/build/results", r => new JArray(Filter(r).Select(x => x["buildResult"])));
            // Results asked for by id come in the order of the ids.
            Handle("GET", "resource/virtual/build/resultrecords", r => new JArray(Filter(r)
                .Where(x => r.Query.GetValues("uuid") == null || r.Query.GetValues("uuid").Contains(Id(x, "buildResult")))
                .OrderBy(x => r.Query.GetValues("uuid") == null ? 0 : Array.IndexOf(r.Query.GetValues("uuid"), Id(x, "buildResult"))).Select(Record)));
            Handle("GET", "resource/virtual/build/queue", r => new JArray(Filter(r)
                .Where(x => State(x) == "NOT_STARTED" || State(x) == "IN_PROGRESS").Select(Record)));
            Handle("POST", "resource/virtual/build/requests", Request);
            Handle("GET", "resource/virtual/build/definition/*/requestcheck", Check);
            Handle("GET", "resource/virtual/build/definition", r => Definition(r["defintionUUID"]));
            Handle("PUT", "resource/virtual/build/result/*", Tag);
            Handle("PUT", "resource/virtual/build/result/*/buildstate", r => { Result(r.Segments[4], false)["buildResult"]["buildState"] = r.Json["buildState"]; return null; });
            Handle("DELETE", "resource/virtual/build/result/*", r => { records.Remove(Result(r.Segments[4], true)); return null; });
            Handle("GET", "resource/virtual/build/resultpresentation", Presentation);
            Handle("GET", "resource/virtual/build/junit/*/components", TestComponents);
            Handle("GET", "resource/virtual/build/compile/*/contributions", CompileContributions);
            Handle("GET", "resource/itemOid/*", r => Item(r.Query.Count > 0 ? r.Query[0] : null));
            Handle("GET", "resource/content/*", r =>
            {
                byte[] content;
                if (!contents.TryGetValue(r.Segments[2], out content)) throw new StandInException(HttpStatusCode.NotFound, "no content " + r.Segments[2]);
                return content;
            });
        }

        public void AddDefinition(object definition) { lock (sync) definitions.Add(ToJson(definition)); }

        public void AddEngine(object engine) { lock (sync) engines.Add(ToJson(engine)); }

        /// <summary>
        /// A result record: its buildResult, buildDefinition, buildEngine, buildRequests and so on.
        /// </summary>
        public void AddResult(object record) { lock (sync) records.Add(ToJson(record)); }

        /// <summary>
        /// Any other build item, as resource/itemOid reads it by its id.
        /// </summary>
        public void AddItem(string itemId, object item) { lock (sync) items[itemId] = ToJson(item); }

        public void AddContent(string contentId, string text) { lock (sync) contents[contentId] = Encoding.UTF8.GetBytes(text); }

        private void Handle(string method, string path, StandInHandler handler)
        {
            server.Handle(method, path, r =>
            {
                lock (sync)
                {
                    return handler(r);
                }
            });
        }

        private static JObject ToJson(object value)
        {
            return JObject.FromObject(value, serializer);
        }

        private static string Id(JToken record, string member)
        {
            return record[member] != null ? (string)record[member]["itemId"] : null;
        }

        private static string State(JToken record)
        {
            return (string)record["buildResult"]["buildState"];
        }

        private static int Sum(IEnumerable<JToken> values, string member)
        {
            return values.Sum(v => (int?)v[member] ?? 0);
        }

        private IEnumerable<JObject> Filter(StandInRequest r)
        {
            return records.Where(x => (r["definitionUUID"] == null || Id(x, "buildDefinition") == r["definitionUUID"])
                && (r["engineUUID"] == null || Id(x, "buildEngine") == r["engineUUID"])
                && (r["projectAreaUUID"] == null || (x["buildDefinition"] != null && (string)x["buildDefinition"]["contextId"] == r["projectAreaUUID"])));
        }

        private IEnumerable<JObject> ResultsOf(JToken definition)
        {
            return records.Where(x => Id(x, "buildDefinition") == (string)definition["itemId"]);
        }

        private string LastCompletedStatus(JToken definition)
        {
            JObject last = ResultsOf(definition).Where(x => State(x) == "COMPLETED")
                .OrderBy(x => (long?)x["buildResult"]["buildStartTime"] ?? 0).LastOrDefault();
            return last != null ? (string)last["buildResult"]["buildStatus"] : null;
        }

        /// <summary>
        /// The record as the server reports it: with the average time of the definition's completed
        /// builds and the count of its results.
        /// </summary>
        private JObject Record(JObject record)
        {
            JObject answer = (JObject)record.DeepClone();
            if (record["buildDefinition"] != null)
            {
                List<JObject> results = ResultsOf(record["buildDefinition"]).ToList();
                List<JObject> completed = results.Where(x => State(x) == "COMPLETED").ToList();
                answer["buildAverageData"] = new JObject { { "averageBuildTimeTaken", completed.Count == 0 ? 0 : (long)completed.Average(x => (long?)x["buildResult"]["buildTimeTaken"] ?? 0) } };
                answer["buildCount"] = results.Count;
            }
            return answer;
        }

        private JObject Definition(string itemId)
        {
            JObject definition = definitions.FirstOrDefault(d => (string)d["itemId"] == itemId);
            if (definition == null) throw new StandInException(HttpStatusCode.NotFound, "no build definition " + itemId);
            return definition;
        }

        private JObject Result(string itemId, bool toDelete)
        {
            JObject record = records.FirstOrDefault(x => Id(x, "buildResult") == itemId);
            if (record == null) throw new StandInException(HttpStatusCode.NotFound, "no build result " + itemId);
            if (toDelete && record["buildResult"]["deleteAllowed"] != null && !(bool)record["buildResult"]["deleteAllowed"])
                throw new StandInException(HttpStatusCode.Forbidden, "build result " + itemId + " may not be deleted");
            return record;
        }

        private JObject Item(string itemId)
        {
            JObject item;
            if (itemId == null || !items.TryGetValue(itemId, out item)) throw new StandInException(HttpStatusCode.NotFound, "no item " + itemId);
            return item;
        }

        /// <summary>
        /// What stands against a request of the definition: no engine of its project area is an
        /// error; inactive engines, a running build or a queued request are warnings.
        /// </summary>
        private List<string> Objections(JObject definition, out bool error)
        {
            List<JObject> supporting = engines.Where(e => (string)e["contextId"] == (string)definition["contextId"]).ToList();
            List<string> codes = new List<string>();
            error = supporting.Count == 0;
            if (error)
            {
                codes.Add("NO_SUPPORT_ENGINES");
                return codes;
            }
            if (!supporting.Any(e => (bool?)e["active"] ?? false)) codes.Add("ENGINES_NOT_PROCESSING");
            if (ResultsOf(definition).Any(x => State(x) == "IN_PROGRESS")) codes.Add("BUILD_ALREADY_IN_PROGRESS");
            if (ResultsOf(definition).Any(x => State(x) == "NOT_STARTED")) codes.Add("REQUEST_ALREADY_IN_QUEUE");
            return codes;
        }

        private object Check(StandInRequest r)
        {
            bool error;
            List<string> codes = Objections(Definition(r.Segments[4]), out error);
            return new JObject { { "checkingResult", error ? "ERROR" : codes.Count > 0 ? "WARNING" : null }, { "errorCodes", new JArray(codes) } };
        }

        /// <summary>
        /// Queues a result for the definition named by its id, built with the definition's
        /// properties as the request overrides and removes them.
        /// </summary>
        private object Request(StandInRequest r)
        {
            JToken data = r.Json["requestData"];
            JObject definition = definitions.FirstOrDefault(d => (string)d["id"] == (string)data["definition"]);
            if (definition == null) throw new StandInException(HttpStatusCode.NotFound, "no build definition " + data["definition"]);
            bool error;
            List<string> codes = Objections(definition, out error);
            if (error || ((bool?)data["allowDuplicateRequests"] != true && codes.Contains("REQUEST_ALREADY_IN_QUEUE")))
                throw new StandInException(HttpStatusCode.Conflict, string.Join(",", codes));

            List<JToken> properties = definition["properties"] != null ? definition["properties"].Select(p => p.DeepClone()).ToList() : new List<JToken>();
            foreach (JToken property in data["newOrModifiedProperties"] ?? new JArray())
            {
                properties.RemoveAll(p => (string)p["name"] == (string)property["name"]);
                // The server keeps no unset flags: a flag left out is false.
                properties.Add(new JObject(((JObject)property).Properties().Where(p => p.Value.Type != JTokenType.Null)));
            }
            foreach (JToken property in data["deletedProperties"] ?? new JArray())
            {
                properties.RemoveAll(p => (string)p["name"] == (string)property["name"]);
            }
            records.Add(new JObject
            {
                { "buildResult", new JObject { { "itemId", NewId() }, { "buildState", "NOT_STARTED" }, { "personalBuild", (bool?)data["personalBuild"] ?? false }, { "deleteAllowed", true } } },
                { "buildDefinition", definition },
                { "buildRequests", new JArray(new JObject { { "itemId", NewId() }, { "buildDefinitionInstance", new JObject { { "itemId", NewId() }, { "properties", new JArray(properties) } } } }) },
                { "requestor", new JObject { { "name", r.UserId } } },
            });
            return null;
        }

        private static string NewId()
        {
            return "_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Adds the given comma-separated tags; replaces the result's tags when deleteAllowed.
        /// </summary>
        private object Tag(StandInRequest r)
        {
            JObject result = (JObject)Result(r.Segments[4], false)["buildResult"];
            Func<string, IEnumerable<string>> split = s => (s ?? "").Split(',').Select(t => t.Trim()).Where(t => t.Length > 0);
            IEnumerable<string> tags = split(r["tags"]);
            if (!(bool)r.Json["deleteAllowed"]) tags = split((string)result["tags"]).Concat(tags);
            result["tags"] = string.Join(",", tags.Distinct());
            return null;
        }

        private JArray Contributions(string contributionsId)
        {
            return (JArray)Item(contributionsId)["contributions"] ?? new JArray();
        }

        private object Presentation(StandInRequest r)
        {
            JObject record = Result(r["buildResultUUID"], false);
            JObject answer = Record(record);
            string contributionsId = Id(record["buildResult"], "buildResultContributions");
            answer["contributions"] = new JArray((contributionsId != null ? Contributions(contributionsId) : new JArray()).Select(c => new JObject
            {
                { "contribution", c },
                { "contentUri", c["extendedContributionData"] != null ? "resource/content/" + c["extendedContributionData"]["contentId"] : null },
            }));
            foreach (WorkItemService.WorkItem w in WorkItems != null ? WorkItems.LinkedTo(REPORTED_WORKITEMS, "source", r["buildResultUUID"]) : new List<WorkItemService.WorkItem>())
            {
                ((JArray)answer["contributions"]).Add(new JObject { { "contribution", new JObject
                {
                    { "extendedContributionTypeId", REPORTED_WORKITEMS }, { "label", w.Id + ": " + w.Summary },
                    { "extendedContributionProperties", new JArray(new JObject { { "name", URL }, { "value", server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/" + w.Id } }) },
                } } });
            }
            return answer;
        }

        /// <summary>
        /// The test suites of a result's contributions, counted per component.
        /// </summary>
        private object TestComponents(StandInRequest r)
        {
            string contributionsId = r.Segments[4];
            JObject record = records.FirstOrDefault(x => Id(x["buildResult"], "buildResultContributions") == contributionsId);
            return new JArray(Contributions(contributionsId).Where(c => (string)c["extendedContributionTypeId"] == JUNIT)
                .GroupBy(c => (string)c["componentName"] ?? "").Select(g =>
                {
                    List<JObject> suites = g.Select(c => Item(Id(c, "extendedContribution"))).ToList();
                    return new JObject
                    {
                        { "name", g.Key }, { "buildResult", record != null ? new JObject { { "itemId", record["buildResult"]["itemId"] } } : null },
                        { "testCount", Sum(suites, "testCount") }, { "errorCount", Sum(suites, "errorCount") }, { "failureCount", Sum(suites, "failureCount") },
                    };
                }));
        }

        /// <summary>
        /// The compile contributions of a result, with the problems of their packages counted.
        /// </summary>
        private object CompileContributions(StandInRequest r)
        {
            return new JArray(Contributions(r.Segments[4]).Where(c => (string)c["extendedContributionTypeId"] == COMPILE).Select(c =>
            {
                JObject compile = Item(Id(c, "extendedContribution"));
                IEnumerable<JToken> packages = compile["compilePackages"] ?? new JArray();
                return new JObject
                {
                    { "compileContribution", new JObject { { "itemId", Id(c, "extendedContribution") } } },
                    { "label", c["label"] }, { "componentName", c["componentName"] },
                    { "errorCount", Sum(packages, "errorCount") }, { "warningCount", Sum(packages, "warningCount") },
                    { "hasErrorData", compile["errors"] != null }, { "hasWarningData", compile["warnings"] != null },
                };
            }));
        }
    }
}
