// Part of the stand-in for the team repository server: the work item and query REST paths that
// the work item client calls (a work item, a new work item, saving one with its links, the result
// set of a stored query or of conditions, the queries of a project area, deleting a query, work
// item summaries), answered from the work items, queries and workflows a test stores here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class WorkItemService
    {
        public const string WORKITEM_PATH = "service/com.ibm.team.workitem.common.internal.rest.IWorkItemRestService/";
        public const string QUERY_PATH = "service/com.ibm.team.workitem.common.internal.rest.IQueryRestService/";

        /// <summary>A work item; Owner and Creator are user ids, StateGroup "open", "inProgress" or "closed".</summary>
        public class WorkItem
        {
            public int Id;
            public string ItemId, ProjectAreaId, Type = "task", TypeName = "Task", Summary, Description = "";
            public string State = "1", StateName = "New", StateGroup = "open", Resolution, ResolutionName;
            public string Owner, Creator, Target;
            public int Version;
            /// <summary>The links saved on the work item, each as the client's addLink command gave it.</summary>
            public readonly List<JObject> Links = new List<JObject>();

            public string StateId
            {
                get { return "_state" + Version; }
            }
        }

        /// <summary>A stored query: its conditions (a term in the JSON shape of a TermDTO) and owner.</summary>
        public class Query
        {
            public string ItemId, Name, ProjectAreaId, Owner;
            public JObject Expression;
        }

        private readonly RepositoryServer server;
        private readonly object sync = new object();
        private readonly List<WorkItem> workItems = new List<WorkItem>();
        private readonly List<Query> queries = new List<Query>();
        private int nextId = 1;

        /// <summary>The iteration the variable "currentIteration" stands for.</summary>
        public string CurrentIteration;

        /// <summary>
        /// The resolved state of each work item type's workflow (by type id): state id, name and
        /// state group; the resolve action puts a work item of the type there.
        /// </summary>
        public readonly Dictionary<string, string[]> ResolvedStates = new Dictionary<string, string[]> { { "task", new[] { "3", "Resolved", "closed" } } };

        public WorkItemService(RepositoryServer server)
        {
            this.server = server;
            server.Handle("GET", WORKITEM_PATH + "workItem", r =>
            {
                lock (sync)
                {
                    WorkItem item = Find(r["itemId"], r["id"]);
                    if (item == null)
                    {
                        throw new StandInException(HttpStatusCode.NotFound, "No such work item");
                    }
                    return ToDTO(item);
                }
            });
            server.Handle("GET", WORKITEM_PATH + "newWorkItem", r => new JObject
            {
                { "id", 0 }, { "itemId", "_new" + Guid.NewGuid().ToString("N") }, { "stateId", null },
                { "attributes", new JArray(Entry("workItemType", Item(r["typeId"], r["typeId"])), Entry("projectArea", Item(r["projectAreaItemId"], r["projectAreaItemId"]))) }
            });
            server.Handle("POST", WORKITEM_PATH + "saveWorkItem", Save);
            server.Handle("POST", QUERY_PATH + "resultSet", ResultSet);
            server.Handle("GET", QUERY_PATH + "scopedQueries", ScopedQueries);
            server.Handle("GET", QUERY_PATH + "query", r =>
            {
                lock (sync)
                {
                    Query query = queries.FirstOrDefault(q => q.ItemId == r["itemId"]);
                    if (query == null)
                    {
                        throw new StandInException(HttpStatusCode.NotFound, "No such query");
                    }
                    return ToDTO(query);
                }
            });
            server.Handle("POST", QUERY_PATH + "deleteQuery", r =>
            {
                lock (sync)
                {
                    queries.RemoveAll(q => q.ItemId == r["itemId"]);
                }
                return null;
            });
            server.Handle("POST", QUERY_PATH + "workItemSummaries", Summaries);
        }

        public WorkItem AddWorkItem(WorkItem item)
        {
            lock (sync)
            {
                if (item.Id == 0)
                {
                    item.Id = nextId;
                }
                nextId = Math.Max(nextId, item.Id + 1);
                if (item.ItemId == null)
                {
                    item.ItemId = "_wi" + item.Id;
                }
                workItems.Add(item);
            }
            return item;
        }

        public Query AddQuery(Query query)
        {
            lock (sync) { queries.Add(query); }
            return query;
        }

        public WorkItem GetWorkItem(int id)
        {
            lock (sync) { return workItems.FirstOrDefault(w => w.Id == id); }
        }

        private WorkItem Find(string itemId, string id)
        {
            if (!String.IsNullOrEmpty(itemId))
            {
                return workItems.FirstOrDefault(w => w.ItemId == itemId);
            }
            int number;
            return Int32.TryParse(id, out number) ? workItems.FirstOrDefault(w => w.Id == number) : null;
        }

        private static JObject Item(string id, string label)
        {
            return new JObject { { "id", id }, { "label", label } };
        }

        /// <summary>The user's contributor record, as the login gives it.</summary>
        private JObject Contributor(string userId)
        {
            return userId == null ? null : server.Contributor(userId);
        }

        private string ContributorId(string userId)
        {
            return userId == null ? null : (string)server.Contributor(userId)["itemId"];
        }

        private static JObject Entry(string key, JToken value)
        {
            return new JObject { { "key", key }, { "value", value } };
        }

        private JObject ToDTO(WorkItem w)
        {
            JArray attributes = new JArray
            {
                Entry("id", Item(w.Id.ToString(), w.Id.ToString())),
                Entry("summary", new JObject { { "content", w.Summary }, { "html", false } }),
                Entry("description", new JObject { { "content", w.Description }, { "html", false } }),
                Entry("workItemType", Item(w.Type, w.TypeName)),
                Entry("internalState", Item(w.State, w.StateName)),
                Entry("stateGroup", Item(w.StateGroup, w.StateGroup)),
                Entry("projectArea", Item(w.ProjectAreaId, w.ProjectAreaId))
            };
            if (w.Owner != null) attributes.Add(Entry("owner", Contributor(w.Owner)));
            if (w.Creator != null) attributes.Add(Entry("creator", Contributor(w.Creator)));
            if (w.Target != null) attributes.Add(Entry("target", Item(w.Target, w.Target)));
            if (w.Resolution != null) attributes.Add(Entry("internalResolution", Item(w.Resolution, w.ResolutionName)));
            foreach (IGrouping<string, JObject> links in w.Links.GroupBy(l => (string)l["type"] + ":" + (string)l["end"]))
            {
                attributes.Add(Entry(links.Key, new JObject { { "items", new JArray(links.Select(l => new JObject
                {
                    { "label", l["name"] }, { "comment", (string)l["comment"] ?? (string)l["name"] },
                    { "url", (string)l["uri"] ?? server.Url + "resource/itemOid/" + (string)l["itemId"] }
                })) } }));
            }
            return new JObject { { "id", w.Id }, { "itemId", w.ItemId }, { "stateId", w.StateId }, { "attributes", attributes } };
        }

        private static JObject ToDTO(Query q)
        {
            return new JObject { { "itemId", q.ItemId }, { "name", q.Name }, { "projectAreaItemId", q.ProjectAreaId }, { "editable", true } };
        }

        /// <summary>
        /// Saves the values on the work item (which must still be in the state the caller read),
        /// or creates the work item of the type in the project area. "action" is the workflow
        /// action: "resolve" closes the work item, "start" puts it in progress.
        /// </summary>
        private object Save(StandInRequest r)
        {
            lock (sync)
            {
                WorkItem item = Find(r["itemId"], null);
                if (item == null)
                {
                    if (String.IsNullOrEmpty(r["projectAreaItemId"]))
                    {
                        return Report(4, "No such work item", null);
                    }
                    int id = nextId++;
                    item = new WorkItem { Id = id, ItemId = r["itemId"] ?? "_wi" + id, ProjectAreaId = r["projectAreaItemId"], Creator = r.UserId };
                    if (!String.IsNullOrEmpty(r["typeId"]))
                    {
                        item.Type = item.TypeName = r["typeId"];
                    }
                    workItems.Add(item);
                }
                else if (r["stateId"] != item.StateId)
                {
                    return Report(4, "The work item was changed by someone else", null);
                }
                if (r["action"] == "resolve" && !ResolvedStates.ContainsKey(item.Type))
                {
                    return Report(4, "The workflow of " + item.TypeName + " has no resolved state", null);
                }
                JArray names = r.Json["attributes"] as JArray ?? new JArray();
                JArray values = r.Json["values"] as JArray ?? new JArray();
                for (int i = 0; i < names.Count && i < values.Count; i++)
                {
                    string value = (string)values[i];
                    switch ((string)names[i])
                    {
                        case "summary": item.Summary = value; break;
                        case "description": item.Description = value; break;
                        case "owner": JObject owner = server.ContributorById(value); item.Owner = owner != null ? (string)owner["userId"] : value; break;
                        case "target": item.Target = value; break;
                        case "internalResolution": item.Resolution = item.ResolutionName = value; break;
                    }
                }
                switch (r["action"])
                {
                    case "resolve": ToResolvedState(item); break;
                    case "start": item.State = "2"; item.StateName = "In Progress"; item.StateGroup = "inProgress"; break;
                }
                foreach (JToken text in r.Json["links"] as JArray ?? new JArray())
                {
                    JObject link = JObject.Parse((string)text);
                    item.Links.RemoveAll(l => (string)l["type"] == (string)link["type"] && (string)l["end"] == (string)link["end"]
                        && (string)l["itemId"] == (string)link["itemId"] && (string)l["uri"] == (string)link["uri"]);
                    if ((string)link["cmd"] != "removeLink")
                    {
                        item.Links.Add(link);
                    }
                }
                item.Version++;
                return Report(0, "", ToDTO(item));
            }
        }

        private static JObject Report(int severity, string message, JObject workItem)
        {
            return new JObject { { "severity", severity }, { "operationName", "Save Work Item" }, { "message", message }, { "workItem", workItem } };
        }

        /// <summary>
        /// The work items of the stored query, or that match the conditions, in the project area
        /// when one is given; one row per work item with a label for each column asked for.
        /// </summary>
        private object ResultSet(StandInRequest r)
        {
            lock (sync)
            {
                JObject conditions = null;
                if (!String.IsNullOrEmpty(r["queryItemId"]))
                {
                    Query query = queries.FirstOrDefault(q => q.ItemId == r["queryItemId"]);
                    if (query == null)
                    {
                        throw new StandInException(HttpStatusCode.NotFound, "No such query");
                    }
                    conditions = query.Expression;
                }
                else if (!String.IsNullOrEmpty(r["expression"]))
                {
                    conditions = JObject.Parse(r["expression"]);
                }
                string[] columns = (r.Json["columns"] as JArray ?? new JArray("id", "summary")).Select(c => (string)c).ToArray();
                List<WorkItem> found = workItems.Where(w => (String.IsNullOrEmpty(r["projectAreaItemId"]) || w.ProjectAreaId == r["projectAreaItemId"])
                    && Matches(conditions, w, r.UserId)).OrderBy(w => w.Id).ToList();
                int start = Int32.Parse(r["startIndex"] ?? "0");
                int max = Int32.Parse(r["maxResults"] ?? "0");
                IEnumerable<WorkItem> page = found.Skip(start);
                if (max > 0)
                {
                    page = page.Take(max);
                }
                return new JObject
                {
                    { "headers", new JArray(columns.Select(c => new JObject { { "attributeId", c }, { "label", c } })) },
                    { "rows", new JArray(page.Select(w => new JObject
                        {
                            { "id", w.Id.ToString() }, { "itemId", w.ItemId },
                            { "labels", new JArray(columns.Select(c => Label(w, c))) },
                            { "iconUrls", new JArray(columns.Select(c => "")) }
                        })) },
                    { "limit", 1000 },
                    { "totalCount", found.Count }
                };
            }
        }

        private static string Label(WorkItem w, string column)
        {
            switch (column)
            {
                case "id": return w.Id.ToString();
                case "summary": return w.Summary;
                case "workItemType": return w.TypeName;
                case "internalState": return w.StateName;
                case "owner": return w.Owner;
                case "creator": return w.Creator;
                case "target": return w.Target;
                case "internalResolution": return w.ResolutionName;
                default: return null;
            }
        }

        /// <summary>The value(s) of an attribute of the work item that conditions compare with.</summary>
        private string Value(WorkItem w, string attributeId)
        {
            switch (attributeId)
            {
                case "id": return w.Id.ToString();
                case "projectArea": return w.ProjectAreaId;
                case "owner": return ContributorId(w.Owner);
                case "creator": return ContributorId(w.Creator);
                case "target": return w.Target;
                case "stateGroup": return w.StateGroup;
                case "workItemType": return w.Type;
                case "internalState": return w.State;
                case "fullText": return w.Summary + " " + w.Description;
                default: return null;
            }
        }

        /// <summary>
        /// Whether the work item meets the term: its attribute conditions and nested terms joined
        /// by AND or OR (an empty term is met). Operators: is, isNot, contains (text), pendingFor
        /// (approvals; no work item here has one). The variables currentUser and currentIteration
        /// stand for the user of the request and CurrentIteration.
        /// </summary>
        private bool Matches(JObject term, WorkItem w, string userId)
        {
            if (term == null)
            {
                return true;
            }
            bool or = "OR".Equals((string)term["operator"], StringComparison.OrdinalIgnoreCase);
            List<bool> results = new List<bool>();
            foreach (JObject condition in (term["attributeExpressions"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string attribute = (string)condition["attribute"]["id"];
                string op = (string)condition["operator"]["id"];
                List<string> values = (condition["values"] as JArray ?? new JArray()).Select(v => (string)(v is JObject ? v["id"] : v)).ToList();
                foreach (JToken variable in condition["variables"] as JArray ?? new JArray())
                {
                    string name = (string)(variable is JObject ? variable["id"] : variable);
                    values.Add(name == "currentUser" ? ContributorId(userId) : name == "currentIteration" ? CurrentIteration : name);
                }
                string actual = Value(w, attribute);
                bool met;
                switch (op)
                {
                    case "isNot": met = !values.Contains(actual); break;
                    case "contains": met = actual != null && values.Any(v => v != null && actual.IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0); break;
                    case "pendingFor": met = false; break;
                    default: met = values.Contains(actual); break;
                }
                results.Add(met);
            }
            foreach (JObject nested in (term["termExpressions"] as JArray ?? new JArray()).OfType<JObject>())
            {
                results.Add(Matches(nested, w, userId));
            }
            if (results.Count == 0)
            {
                return true;
            }
            return or ? results.Any(m => m) : results.All(m => m);
        }

        /// <summary>
        /// The queries of the project area by scope: 0 those the user owns, 3 the project area's
        /// (owned by nobody); all scopes when no scope is asked for.
        /// </summary>
        private object ScopedQueries(StandInRequest r)
        {
            lock (sync)
            {
                List<Query> ofProject = queries.Where(q => q.ProjectAreaId == r["projectAreaItemId"]).ToList();
                JArray scopes = new JArray();
                string scope = r["scope"];
                if (scope == null || scope == "0")
                {
                    scopes.Add(new JObject { { "scope", 0 }, { "scopeItemId", ContributorId(r.UserId) }, { "scopeName", Contributor(r.UserId)["name"] },
                        { "queries", new JArray(ofProject.Where(q => q.Owner == r.UserId).Select(ToDTO)) } });
                }
                if (scope == null || scope == "3")
                {
                    scopes.Add(new JObject { { "scope", 3 }, { "scopeItemId", r["projectAreaItemId"] }, { "scopeName", r["projectAreaItemId"] },
                        { "queries", new JArray(ofProject.Where(q => q.Owner == null).Select(ToDTO)) } });
                }
                return scopes;
            }
        }

        /// <summary>
        /// Summaries of the work items with the given numbers, or of those in the project area
        /// whose summary or number holds the text (owned by the user when currentUserOnly;
        /// resolved ones only with includeResolved).
        /// </summary>
        private object Summaries(StandInRequest r)
        {
            lock (sync)
            {
                IEnumerable<WorkItem> found;
                JArray ids = r.Json["ids"] as JArray;
                if (ids != null && ids.Count > 0)
                {
                    HashSet<int> wanted = new HashSet<int>(ids.Select(i => (int)i));
                    found = workItems.Where(w => wanted.Contains(w.Id));
                }
                else
                {
                    string text = r["text"] ?? "";
                    bool mine = r["currentUserOnly"] == "True" || r["currentUserOnly"] == "true";
                    bool resolved = r["includeResolved"] == "True" || r["includeResolved"] == "true";
                    found = workItems.Where(w => w.ProjectAreaId == r["projectAreaItemId"]
                        && (w.Id.ToString() == text || (w.Summary ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                        && (!mine || w.Owner == r.UserId) && (resolved || w.StateGroup != "closed"));
                }
                List<WorkItem> all = found.OrderBy(w => w.Id).ToList();
                int start = Int32.Parse(r["startIndex"] ?? "0");
                int max = Int32.Parse(r["maxResults"] ?? "0");
                IEnumerable<WorkItem> page = all.Skip(start);
                if (max > 0)
                {
                    page = page.Take(max);
                }
                return new JObject
                {
                    { "start", start }, { "total", all.Count },
                    { "summaries", new JArray(page.Select(w => new JObject
                        {
                            { "id", w.Id }, { "itemId", w.ItemId }, { "summary", w.Summary }, { "ownerItemId", ContributorId(w.Owner) },
                            { "type", w.Type }, { "typeName", w.TypeName }, { "typeIconURL", "" },
                            { "state", w.State }, { "stateName", w.StateName }, { "stateIconURL", "" },
                            { "resolution", w.Resolution }, { "resolutionName", w.ResolutionName }, { "resolutionIconURL", "" }
                        })) }
                };
            }
        }

        /// <summary>
        /// Puts the work item in the resolved state of its type's workflow; a type whose workflow
        /// has none cannot be resolved.
        /// </summary>
        public void Resolve(WorkItem item)
        {
            lock (sync)
            {
                ToResolvedState(item);
                item.Version++;
            }
        }

        private void ToResolvedState(WorkItem item)
        {
            string[] state;
            if (!ResolvedStates.TryGetValue(item.Type, out state))
            {
                throw new StandInException(HttpStatusCode.Conflict, "The workflow of " + item.TypeName + " has no resolved state");
            }
            item.State = state[0]; item.StateName = state[1]; item.StateGroup = state[2];
        }

        /// <summary>The work items that hold a saved link of the type to the item at the end, by number.</summary>
        internal List<WorkItem> LinkedTo(string type, string end, string itemId)
        {
            lock (sync)
            {
                return workItems.Where(w => w.Links.Any(l => (string)l["type"] == type && (string)l["end"] == end && (string)l["itemId"] == itemId)).OrderBy(w => w.Id).ToList();
            }
        }

        /// <summary>The work item with the item id, or null.</summary>
        public WorkItem FindByItemId(string itemId)
        {
            lock (sync) { return workItems.FirstOrDefault(w => w.ItemId == itemId); }
        }
    }
}
