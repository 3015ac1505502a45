// Part of the stand-in for the team repository server: the file system service's workspace
// paths that the source control UI library (026) calls: the details of workspaces and streams
// (name, owner, components, flow targets), saving a workspace (creating it, with components
// added from seeds, or renaming it, with its flow targets) and creating a stream, on the store of
// ScmService.cs. The
// saved workspace belongs to the user of the request. Also the component and flow target calls
// of 026/037 (add components from seeds, remove, create, rename components, their owner and read
// access, a flow target, deleting a workspace or stream); an unknown id answers 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        /// <summary>A flow target of a workspace: the target, default, current, the components it is limited to (none: all).</summary>
        private class Flow { public string Target; public bool Default, Current; public string[] Scope; }

        /// <summary>The flow targets of each workspace.</summary>
        private readonly Dictionary<string, List<Flow>> flows = new Dictionary<string, List<Flow>>();

        private void HandleWorkspaceDetails(RepositoryServer server)
        {
            server.Handle("GET", FILESYSTEM_PATH + "workspaceDetails", r => Locked(() =>
                new JArray((r.Query.GetValues("workspaceItemIds") ?? new string[0]).Select(id => Details(id, r["includeComponents"] == "true")))));
            server.Handle("POST", FILESYSTEM_PATH + "saveWorkspace", r => Locked(() => SaveWorkspace(r)));
            server.Handle("POST", SCM_REST2_PATH + "createStream", r => Locked(() => CreateStream(r)));
            server.Handle("POST", FILESYSTEM_PATH + "addComponents", r => Locked(() =>
            {
                string id = (string)r.Json["workspaceItemId"];
                Find(workspaces, id);
                foreach (JToken seed in (r.Json["seeds"] as JArray) ?? new JArray())
                {
                    AddFromSeed(id, seed);
                }
                return Details(id, true);
            }));
            server.Handle("POST", FILESYSTEM_PATH + "createComponents", r => Locked(() =>
            {
                string id = (string)r.Json["workspaceItemId"];
                Find(workspaces, id);
                foreach (JToken name in (r.Json["componentNames"] as JArray) ?? new JArray())
                {
                    CreateComponent(id, (string)name);
                }
                return Details(id, true);
            }));
            server.Handle("POST", FILESYSTEM_PATH + "removeComponents", r => Locked<object>(() =>
            {
                Workspace workspace = Find(workspaces, (string)r.Json["workspaceItemId"]);
                string[] removed = ((r.Json["componentItemIds"] as JArray) ?? new JArray()).Select(c => (string)c).ToArray();
                if (removed.Any(c => !workspace.Components.Contains(c)))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "component not in workspace");
                }
                workspace.Components.RemoveAll(removed.Contains);
                foreach (string key in entries.Keys.Where(k => removed.Any(c => k.StartsWith((string)r.Json["workspaceItemId"] + "|" + c + "|"))).ToList())
                {
                    entries.Remove(key);
                }
                return null;
            }));
            server.Handle("POST", FILESYSTEM_PATH + "renameComponent", r => Locked<object>(() => { Find(components, r["componentItemId"]).Name = r["name"]; return null; }));
            server.Handle("POST", FILESYSTEM_PATH + "componentOwner", r => Locked<object>(() =>
            {
                Component component = Find(components, r["componentItemId"]);
                component.OwnerId = r["ownerItemId"];
                component.OwnerType = r["ownerType"];
                component.Visibility = r["visibility"] ?? component.Visibility;
                return null;
            }));
            server.Handle("POST", FILESYSTEM_PATH + "componentAccess", r => Locked<object>(() =>
            {
                Component component = Find(components, r["componentItemId"]);
                component.Visibility = r["visibility"];
                component.ProjectAreaId = r["projectAreaItemId"];
                return null;
            }));
            server.Handle("POST", FILESYSTEM_PATH + "flowTarget", r => Locked<object>(() => AddFlowTarget(r)));
            server.Handle("POST", FILESYSTEM_PATH + "deleteWorkspace", r => Locked<object>(() =>
            {
                string id = r["workspaceItemId"];
                Find(workspaces, id);
                workspaces.Remove(id);
                flows.Remove(id);
                foreach (string key in entries.Keys.Where(k => k.StartsWith(id + "|")).ToList())
                {
                    entries.Remove(key);
                }
                return null;
            }));
        }

        /// <summary>
        /// Adds the target (in this repository it must be a workspace or stream of the store) to the
        /// workspace's flow targets or changes it; a new default or current one takes that role
        /// from the others.
        /// </summary>
        private object AddFlowTarget(StandInRequest r)
        {
            string id = r["workspaceItemId"], target = r["targetWorkspaceItemId"];
            Find(workspaces, id);
            if (r["targetRepositoryURL"] == null || r["targetRepositoryURL"] == server.Url)
            {
                Find(workspaces, target);
            }
            List<Flow> targets;
            if (!flows.TryGetValue(id, out targets))
            {
                flows[id] = targets = new List<Flow>();
            }
            bool isDefault = (bool?)r.Json["defaultFlow"] ?? false, isCurrent = (bool?)r.Json["currentFlow"] ?? false;
            JArray scope = r.Json["scopedComponentItemIds"] as JArray;
            Flow flow = targets.FirstOrDefault(f => f.Target == target);
            if (flow == null)
            {
                targets.Add(flow = new Flow { Target = target });
            }
            foreach (Flow other in targets)
            {
                other.Default &= !isDefault;
                other.Current &= !isCurrent;
            }
            flow.Default |= isDefault;
            flow.Current |= isCurrent;
            flow.Scope = scope == null ? null : scope.Select(c => (string)c).ToArray();
            return null;
        }

        /// <summary>
        /// Adds the component to the workspace as the seed holds it: the items of the seed
        /// workspace's component, or (a baseline of the store) an empty root folder.
        /// </summary>
        private void AddFromSeed(string id, JToken seed)
        {
            string component = (string)seed["componentItemId"];
            Find(components, component);
            if ((string)seed["itemTypeId"] == "baseline")
            {
                if (!baselines.Any(b => b.ItemId == (string)seed["itemId"]))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "no baseline " + seed["itemId"]);
                }
            }
            Workspace workspace = workspaces[id];
            if (workspace.Components.Contains(component))
            {
                return;
            }
            workspace.Components.Add(component);
            string from = (string)seed["itemId"] + "|" + component + "|";
            List<KeyValuePair<string, Entry>> items = (string)seed["itemTypeId"] == "workspace" ? entries.Where(e => e.Key.StartsWith(from)).ToList() : new List<KeyValuePair<string, Entry>>();
            foreach (KeyValuePair<string, Entry> item in items)
            {
                entries[id + "|" + component + "|" + item.Value.Path] = new Entry { Path = item.Value.Path, ItemId = item.Value.ItemId, StateId = item.Value.StateId, Type = item.Value.Type, Name = item.Value.Name };
            }
            if (items.Count == 0)
            {
                entries[id + "|" + component + "|/"] = new Entry { Path = "/", ItemId = NewId(), StateId = NewId(), Type = FOLDER, Name = "" };
            }
        }

        /// <summary>A new component owned by the workspace's owner, in the workspace.</summary>
        private void CreateComponent(string id, string name)
        {
            string component = NewId();
            Workspace workspace = workspaces[id];
            components[component] = new Component { Name = name, OwnerId = workspace.OwnerId, OwnerType = workspace.OwnerType };
            workspace.Components.Add(component);
            entries[id + "|" + component + "|/"] = new Entry { Path = "/", ItemId = NewId(), StateId = NewId(), Type = FOLDER, Name = "" };
        }

        /// <summary>
        /// Creates a stream owned by the project or team area, holding the components named
        /// (all of them components of the store).
        /// </summary>
        private JObject CreateStream(StandInRequest r)
        {
            string id = NewId();
            Workspace stream = new Workspace { Name = (string)r.Json["name"], Stream = true, OwnerId = (string)r.Json["ownerItemId"], OwnerType = (string)r.Json["ownerType"] };
            foreach (JToken component in (r.Json["componentItemIds"] as JArray) ?? new JArray())
            {
                Find(components, (string)component);
                stream.Components.Add((string)component);
                entries[id + "|" + (string)component + "|/"] = new Entry { Path = "/", ItemId = NewId(), StateId = NewId(), Type = FOLDER, Name = "" };
            }
            workspaces[id] = stream;
            return new JObject { { "workspace", ToJson(id) } };
        }

        private JObject Details(string workspaceId, bool includeComponents)
        {
            Workspace workspace = Find(workspaces, workspaceId);
            List<Flow> targets;
            flows.TryGetValue(workspaceId, out targets);
            return new JObject
            {
                { "repositoryURL", server.Url }, { "itemId", workspaceId }, { "name", workspace.Name }, { "stream", workspace.Stream },
                { "owner", workspace.OwnerId == null ? null : new JObject { { "itemId", workspace.OwnerId }, { "typeName", workspace.OwnerType } } },
                { "components", includeComponents ? new JArray(workspace.Components.Select(c => new JObject { { "itemId", c }, { "name", components[c].Name },
                    { "owner", components[c].OwnerId == null ? null : new JObject { { "itemId", components[c].OwnerId }, { "typeName", components[c].OwnerType } } },
                    { "visibility", components[c].Visibility }, { "projectAreaVisibility", components[c].ProjectAreaId } })) : null },
                { "flowEntries", new JArray((targets ?? new List<Flow>()).Select(t => new JObject
                    { { "repositoryURL", server.Url }, { "workspaceItemId", t.Target }, { "defaultFlow", t.Default }, { "currentFlow", t.Current },
                      { "scopedComponentItemIds", t.Scope == null ? null : new JArray(t.Scope) } })) }
            };
        }

        /// <summary>
        /// Creates the workspace (no workspaceItemId) owned by the user, or renames it; adds the
        /// components of componentsToAdd, creates those of componentsToCreate, and keeps its
        /// flow targets.
        /// </summary>
        private JObject SaveWorkspace(StandInRequest r)
        {
            string id = (string)r.Json["workspaceItemId"];
            if (id == null)
            {
                id = NewId();
                workspaces[id] = new Workspace { Name = (string)r.Json["name"], Stream = (bool?)r.Json["stream"] ?? false,
                    OwnerId = (string)server.Contributor(r.UserId)["itemId"], OwnerType = "com.ibm.team.repository.Contributor" };
            }
            else if (r.Json["name"] != null && r.Json["name"].Type != JTokenType.Null)
            {
                Find(workspaces, id).Name = (string)r.Json["name"];
            }
            Workspace workspace = workspaces[id];
            foreach (JToken seed in (r.Json["componentsToAdd"] as JArray) ?? new JArray())
            {
                AddFromSeed(id, seed);
            }
            foreach (JToken name in (r.Json["componentsToCreate"] as JArray) ?? new JArray())
            {
                CreateComponent(id, (string)name);
            }
            JArray targets = r.Json["flowTargets"] as JArray;
            if (targets != null)
            {
                flows[id] = targets.Select(t => new Flow { Target = (string)t["workspaceItemId"], Default = (bool)t["defaultFlow"], Current = (bool)t["currentFlow"],
                    Scope = t["scopedComponentItemIds"] is JArray ? t["scopedComponentItemIds"].Select(c => (string)c).ToArray() : null }).ToList();
            }
            return Details(id, true);
        }
    }
}
