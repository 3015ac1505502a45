// Part of the stand-in for the team repository server: the SCM history paths that the history
// view's clients call (change sets with their authors and reasons, the change sets that changed an
// item in a workspace, the states of an item inside a change set, whether the content of a state
// is still stored, the change sets of a component in a workspace, the baselines of a component in
// the repository or in a workspace's baseline history), answered from the change sets and baselines
// that a test stores here, on the workspaces and components of ScmService.cs and the contributor
// of each user of RepositoryServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        private class ChangeSet { public string Author, Comment; public DateTime Date; public string[][] Reasons; }
        private class State { public string ChangeSet, StateId; public int Type; public DateTime Date; }
        private class Baseline { public string ItemId, Component, Name, Creator; public int Id; public DateTime Date; }

        /// <summary>The baselines of the repository, oldest first.</summary>
        private readonly List<Baseline> baselines = new List<Baseline>();
        /// <summary>The baselines each workspace's component has had, oldest first, by "workspace|component".</summary>
        private readonly Dictionary<string, List<Baseline>> baselineHistory = new Dictionary<string, List<Baseline>>();

        private readonly Dictionary<string, ChangeSet> changeSets = new Dictionary<string, ChangeSet>();
        /// <summary>The states of each item, oldest first, by "workspace|component|item".</summary>
        private readonly Dictionary<string, List<State>> history = new Dictionary<string, List<State>>();
        /// <summary>Who deleted the content of a state and when, by "item|state".</summary>
        private readonly Dictionary<string, Tuple<string, long>> deleted = new Dictionary<string, Tuple<string, long>>();

        private void HandleHistory(RepositoryServer server)
        {
            server.Handle("GET", SCM_REST2_PATH + "componentHistory", r => Locked(() => new JObject
            {
                { "workspace", new JObject { { "itemId", r["workspaceItemId"] }, { "name", Find(workspaces, r["workspaceItemId"]).Name } } },
                { "component", new JObject { { "itemId", r["componentItemId"] }, { "name", Find(components, r["componentItemId"]).Name } } },
                { "changeSets", new JArray(history.Where(h => h.Key.StartsWith(r["workspaceItemId"] + "|" + r["componentItemId"] + "|"))
                    .SelectMany(h => h.Value).Select(s => s.ChangeSet).Distinct().OrderByDescending(id => changeSets[id].Date).Select(id =>
                    {
                        JObject dto = ToJson(id, changeSets[id]);
                        dto["lastChangeDate"] = Millis(changeSets[id].Date);
                        dto["author"] = new JObject { { "itemId", changeSets[id].Author }, { "name", Contributor(changeSets[id].Author)["name"] } };
                        return dto;
                    })) }
            }));
            server.Handle("GET", SCM_PATH + "contributors", r => Locked(() => new JObject { { "contributors", new JArray(
                Values(r, "contributorItemIds").Select(id => new JObject { { "itemId", id }, { "name", Contributor(id)["name"] } })) } }));
            server.Handle("GET", SCM_PATH + "changeSets", r => Locked(() => new JObject { { "changeSets", new JArray(
                Values(r, "changeSetItemIds").Select(id => ToJson(id, Find(changeSets, id)))) } }));
            server.Handle("GET", SCM_PATH + "itemHistory", r => Locked(() => new JObject
            {
                { "context", new JObject { { "itemId", r["workspaceItemId"] }, { "itemType", "Workspace" } } },
                { "historyEntries", new JArray(Find(history, r["workspaceItemId"] + "|" + r["componentItemId"] + "|" + r["versionableItemId"])
                    .GroupBy(s => s.ChangeSet).Select(g => g.Last()).Reverse()
                    .Select(s => new JObject { { "changeSetItemId", s.ChangeSet }, { "stateId", s.StateId } })) }
            }));
            server.Handle("GET", SCM_PATH + "intermediateHistory", r => Locked(() => new JObject { { "nodes", new JArray(
                history.Where(h => h.Key.EndsWith("|" + r["versionableItemId"])).SelectMany(h => h.Value).Where(s => s.ChangeSet == r["changeSetItemId"])
                    .Select(s => new JObject { { "changeSetId", s.ChangeSet }, { "stateId", s.StateId }, { "type", s.Type }, { "date", s.Date.ToString("o") } })) } }));
            server.Handle("GET", FILESYSTEM_PATH + "baselines", GetBaselines);
            server.Handle("GET", FILESYSTEM_PATH + "contentStatus", r => Locked(() =>
            {
                string[] items = Values(r, "fileItemId"), states = Values(r, "fileItemStateId");
                return new JArray(items.Select((item, i) =>
                {
                    Tuple<string, long> deletion;
                    deleted.TryGetValue(item + "|" + states[i], out deletion);
                    return new JObject { { "fileItemId", item }, { "fileItemStateId", states[i] }, { "deleted", deletion != null },
                        { "deletedByContributorName", deletion != null ? deletion.Item1 : null }, { "deletedOn", deletion != null ? deletion.Item2 : 0 } };
                }));
            }));
        }

        /// <summary>
        /// The baselines with the ids (baselineItemIds; each must be known, and of the component when
        /// one is named); else those of the component (componentItemId): with workspaceItemId, the baseline
        /// history of the component in that workspace (at most max of them, the latest), else all
        /// the baselines of the repository; an unknown component or workspace is not found.
        /// </summary>
        private object GetBaselines(StandInRequest r)
        {
            return Locked(() =>
            {
                string componentId = r["componentItemId"];
                string[] ids = Values(r, "baselineItemIds");
                if (ids.Length > 0)
                {
                    return new JObject { { "baselinesInRepository", new JArray(ids.Select(id => baselines.FirstOrDefault(b => b.ItemId == id && (componentId == null || b.Component == componentId)))
                        .Select(b => b == null ? Fail("no baseline among " + String.Join(", ", ids)) : ToJson(b))) } };
                }
                Find(components, componentId);
                if (String.IsNullOrEmpty(r["workspaceItemId"]))
                {
                    return new JObject { { "baselinesInRepository", new JArray(baselines.Where(b => b.Component == componentId).Select(ToJson)) } };
                }
                if (!Find(workspaces, r["workspaceItemId"]).Components.Contains(componentId))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "component " + componentId + " not in workspace " + r["workspaceItemId"]);
                }
                List<Baseline> taken;
                if (!baselineHistory.TryGetValue(r["workspaceItemId"] + "|" + componentId, out taken))
                {
                    taken = new List<Baseline>();
                }
                int max = String.IsNullOrEmpty(r["max"]) || r["max"] == "0" ? Int32.MaxValue : Int32.Parse(r["max"]);
                return new JObject { { "baselineHistoryEntriesInWorkspace", new JArray(taken.Skip(Math.Max(0, taken.Count - max))
                    .Select(b => new JObject { { "baseline", ToJson(b) } })) } };
            });
        }

        private static JObject Fail(string message)
        {
            throw new StandInException(HttpStatusCode.NotFound, message);
        }

        /// <summary>
        /// A new baseline of the component in the workspace, made by the contributor (item id) at
        /// the date, which the workspace's component then has; its number follows the component's
        /// other baselines. Returns its item id.
        /// </summary>
        public string AddBaseline(string workspaceId, string componentId, string name, string creatorId, DateTime date)
        {
            return Locked(() =>
            {
                Baseline baseline = new Baseline { ItemId = NewId(), Component = componentId, Name = name, Creator = creatorId, Date = date,
                    Id = baselines.Count(b => b.Component == componentId) + 1 };
                baselines.Add(baseline);
                List<Baseline> taken;
                if (!baselineHistory.TryGetValue(workspaceId + "|" + componentId, out taken))
                {
                    baselineHistory[workspaceId + "|" + componentId] = taken = new List<Baseline>();
                }
                taken.Add(baseline);
                return baseline.ItemId;
            });
        }

        private JObject ToJson(Baseline baseline)
        {
            return new JObject
            {
                { "itemId", baseline.ItemId }, { "id", baseline.Id }, { "name", baseline.Name }, { "componentItemId", baseline.Component },
                { "creationDate", Millis(baseline.Date) },
                { "creatorContributorName", Contributor(baseline.Creator)["name"] }, { "repositoryURL", server.Url }
            };
        }

        /// <summary>
        /// A change set by the contributor with the id (RepositoryServer.Contributor); each reason
        /// is a work item's label and location.
        /// </summary>
        public string AddChangeSet(string authorId, string comment, DateTime date, params string[][] reasons)
        {
            return Locked(() => Add(changeSets, new ChangeSet { Author = authorId, Comment = comment, Date = date, Reasons = reasons }));
        }

        /// <summary>
        /// A new state of the item, made by the change set in the workspace's component with a
        /// change of the type (the history view's NodeType: 1 a modification, 2 a merge, ...).
        /// Returns the state id.
        /// </summary>
        public string AddState(string workspaceId, string componentId, string itemId, string changeSetId, int type = 1)
        {
            return Locked(() =>
            {
                string key = workspaceId + "|" + componentId + "|" + itemId;
                List<State> states;
                if (!history.TryGetValue(key, out states))
                {
                    history[key] = states = new List<State>();
                }
                State state = new State { ChangeSet = changeSetId, StateId = NewId(), Type = type, Date = changeSets[changeSetId].Date };
                states.Add(state);
                return state.StateId;
            });
        }

        /// <summary>
        /// Deletes the content of the item's state, as the contributor did at the time
        /// (milliseconds since 1970).
        /// </summary>
        public void DeleteContent(string itemId, string stateId, string contributorName, long deletedOn)
        {
            Locked(() => deleted[itemId + "|" + stateId] = Tuple.Create(contributorName, deletedOn));
        }

        private JObject ToJson(string id, ChangeSet changeSet)
        {
            return new JObject
            {
                { "itemId", id }, { "authorId", changeSet.Author }, { "comment", changeSet.Comment }, { "dateModified", changeSet.Date },
                { "reasons", new JArray(changeSet.Reasons.Select(reason => new JObject { { "label", reason[0] }, { "location", reason[1] } })) }
            };
        }

        private static string[] Values(StandInRequest r, string name)
        {
            return r.Query.GetValues(name) ?? new string[0];
        }

        private static string Add<T>(Dictionary<string, T> items, T item)
        {
            string id = NewId();
            items[id] = item;
            return id;
        }

        /// <summary>The contributor record with the item id.</summary>
        private JObject Contributor(string itemId)
        {
            JObject contributor = server.ContributorById(itemId);
            if (contributor == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, "no contributor " + itemId);
            }
            return contributor;
        }
    }
}
