// Part of the stand-in for the team repository server: the change summary's SCM paths (what a
// set of change sets changes, consolidated per component and item, and the paths of the changed
// items' parent folders in a workspace), answered from the change sets, item states and items
// that a test stores through ScmService and ScmHistoryService.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        private void HandleChangeSummary(RepositoryServer server)
        {
            server.Handle("GET", SCM_PATH + "consolidatedChanges", r => Locked(() => ConsolidatedChanges(Values(r, "changeSetIds"),
                Int32.Parse(r["pageSize"] ?? "0"), Int32.Parse(r["nextPageDescriptor"] ?? "0"))));
            server.Handle("GET", SCM_PATH + "consolidatedParentPaths", r => Locked(() =>
            {
                string workspaceId = r["contextItemId"];
                string[] parentIds = Values(r, "parentIds");
                return new JObject { { "reports", new JArray(Find(workspaces, workspaceId).Components.Select(component => new JObject
                {
                    { "componentItemId", component },
                    { "parentPaths", new JArray(entries.Where(e => e.Key.StartsWith(workspaceId + "|" + component + "|") && parentIds.Contains(e.Value.ItemId))
                        .Select(e => new JObject { { "itemId", e.Value.ItemId }, { "path", e.Value.Path } })) }
                })) } };
            }));
        }

        /// <summary>
        /// Per component, each item that one of the change sets changed: the state before the
        /// first and after the last of their changes, each change, and whether another change
        /// set's state lies between them (incomplete); at most pageSize items from the
        /// nextPageDescriptor-th on.
        /// </summary>
        private JObject ConsolidatedChanges(string[] changeSetIds, int pageSize, int nextPageDescriptor)
        {
            JArray reports = new JArray();
            foreach (IGrouping<string, KeyValuePair<string, List<State>>> component in history
                .Where(h => h.Value.Any(s => changeSetIds.Contains(s.ChangeSet)))
                .GroupBy(h => h.Key.Split('|')[1]))
            {
                JArray changes = new JArray();
                foreach (KeyValuePair<string, List<State>> item in component.GroupBy(h => h.Key.Split('|')[2]).Select(g => g.First()))
                {
                    string[] key = item.Key.Split('|');
                    List<int> touched = Enumerable.Range(0, item.Value.Count).Where(i => changeSetIds.Contains(item.Value[i].ChangeSet)).ToList();
                    Entry entry = entries.Where(e => e.Key.StartsWith(key[0] + "|" + key[1] + "|") && e.Value.ItemId == key[2]).Select(e => e.Value).First();
                    int slash = entry.Path.LastIndexOf('/');
                    Entry parent = entries[key[0] + "|" + key[1] + "|" + (slash == 0 ? "/" : entry.Path.Substring(0, slash))];
                    changes.Add(new JObject
                    {
                        { "item", new JObject { { "itemId", entry.ItemId }, { "itemType", entry.Type.Substring(entry.Type.LastIndexOf('.') + 1) },
                            { "itemNamespace", entry.Type.Substring(0, entry.Type.LastIndexOf('.')) } } },
                        { "name", entry.Name },
                        { "parentItemId", parent.ItemId },
                        { "initialStateId", touched[0] > 0 ? item.Value[touched[0] - 1].StateId : null },
                        { "finalStateId", item.Value[touched.Last()].StateId },
                        { "incomplete", touched.Last() - touched[0] + 1 != touched.Count },
                        { "changes", new JArray(touched.Select(i => new JObject { { "changeSetItemId", item.Value[i].ChangeSet },
                            { "beforeStateId", i > 0 ? item.Value[i - 1].StateId : null }, { "afterStateId", item.Value[i].StateId } })) }
                    });
                }
                int more = changes.Count - nextPageDescriptor - pageSize;
                reports.Add(new JObject
                {
                    { "componentItemId", component.Key }, { "componentName", components[component.Key].Name },
                    { "changes", new JArray(changes.Skip(nextPageDescriptor).Take(pageSize)) },
                    { "nextPageDescriptor", more > 0 ? nextPageDescriptor + pageSize : 0 }
                });
            }
            return new JObject
            {
                { "reports", reports },
                { "changeSets", new JArray(changeSetIds.Select(id => ToJson(id, Find(changeSets, id)))) },
                { "inaccessibleComponentCount", 0 }
            };
        }
    }
}
