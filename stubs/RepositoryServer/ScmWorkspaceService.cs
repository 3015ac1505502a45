// Part of the stand-in for the team repository server: the file system service's workspace
// paths that the source control UI library (026) calls: the details of workspaces and streams
// (name, owner, components, flow targets), saving a workspace (creating it, with components
// added from seeds, or renaming it, with its flow targets) and creating a stream, on the store of
// ScmService.cs. The
// saved workspace belongs to the user of the request.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        /// <summary>The flow targets of each workspace: target id, default, current.</summary>
        private readonly Dictionary<string, List<Tuple<string, bool, bool>>> flows = new Dictionary<string, List<Tuple<string, bool, bool>>>();

        private void HandleWorkspaceDetails(RepositoryServer server)
        {
            server.Handle("GET", FILESYSTEM_PATH + "workspaceDetails", r => Locked(() =>
                new JArray((r.Query.GetValues("workspaceItemIds") ?? new string[0]).Select(id => Details(id, r["includeComponents"] == "true")))));
            server.Handle("POST", FILESYSTEM_PATH + "saveWorkspace", r => Locked(() => SaveWorkspace(r)));
            server.Handle("POST", SCM_REST2_PATH + "createStream", r => Locked(() => CreateStream(r)));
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
            List<Tuple<string, bool, bool>> targets;
            flows.TryGetValue(workspaceId, out targets);
            return new JObject
            {
                { "repositoryURL", server.Url }, { "itemId", workspaceId }, { "name", workspace.Name }, { "stream", workspace.Stream },
                { "owner", workspace.OwnerId == null ? null : new JObject { { "itemId", workspace.OwnerId }, { "typeName", workspace.OwnerType } } },
                { "components", includeComponents ? new JArray(workspace.Components.Select(c => new JObject { { "itemId", c }, { "name", components[c].Name } })) : null },
                { "flowEntries", new JArray((targets ?? new List<Tuple<string, bool, bool>>()).Select(t => new JObject
                    { { "repositoryURL", server.Url }, { "workspaceItemId", t.Item1 }, { "defaultFlow", t.Item2 }, { "currentFlow", t.Item3 } })) }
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
                string component = (string)seed["componentItemId"];
                Find(components, component);
                if (!workspace.Components.Contains(component))
                {
                    workspace.Components.Add(component);
                    entries[id + "|" + component + "|/"] = new Entry { Path = "/", ItemId = NewId(), StateId = NewId(), Type = FOLDER, Name = "" };
                }
            }
            foreach (JToken name in (r.Json["componentsToCreate"] as JArray) ?? new JArray())
            {
                string component = NewId();
                components[component] = new Component { Name = (string)name, OwnerId = workspace.OwnerId, OwnerType = workspace.OwnerType };
                workspace.Components.Add(component);
                entries[id + "|" + component + "|/"] = new Entry { Path = "/", ItemId = NewId(), StateId = NewId(), Type = FOLDER, Name = "" };
            }
            JArray targets = r.Json["flowTargets"] as JArray;
            if (targets != null)
            {
                flows[id] = targets.Select(t => Tuple.Create((string)t["workspaceItemId"], (bool)t["defaultFlow"], (bool)t["currentFlow"])).ToList();
            }
            return Details(id, true);
        }
    }
}
