// Part of the stand-in for the team repository server: the SCM and file system REST paths that
// the SCM and file system clients call (a workspace or stream with its components, a search of
// workspaces and streams, the components of the repository, the versionables at paths of a
// component with the items below them, the content of a file state), answered from the
// workspaces, components and files that a test stores here. ScmHistoryService.cs holds the
// history paths, on the same store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        public const string SCM_PATH = "service/com.ibm.team.scm.common.internal.rest.IScmRichClientRestService/";
        public const string FILESYSTEM_PATH = "service/com.ibm.team.filesystem.service.internal.rest.IFilesystemRestService/";
        public const string SCM_REST2_PATH = "service/com.ibm.team.scm.common.internal.rest2.IScmRestService/";

        public const string FOLDER = "com.ibm.team.scm.Folder";
        public const string FILE = "com.ibm.team.filesystem.FileItem";
        public const string SYMBOLIC_LINK = "com.ibm.team.filesystem.SymbolicLink";

        private class Workspace { public string Name, OwnerId, OwnerType; public bool Stream; public readonly List<string> Components = new List<string>(); }
        private class Component { public string Name, OwnerId, OwnerType, Visibility, ProjectAreaId; }
        private class Entry { public string Path, ItemId, StateId, Type, Name; }

        private readonly RepositoryServer server;
        private readonly Dictionary<string, Workspace> workspaces = new Dictionary<string, Workspace>();
        private readonly Dictionary<string, Component> components = new Dictionary<string, Component>();
        /// <summary>The items of each component in each workspace, by "workspace|component|path".</summary>
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        /// <summary>The content of each file state, by "item|state".</summary>
        private readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

        public ScmService(RepositoryServer server)
        {
            this.server = server;
            server.Handle("GET", SCM_PATH + "workspace", r => Locked(() => ToJson(r["workspaceItemId"])));
            server.Handle("GET", SCM_REST2_PATH + "workspace", r => Locked(() => new JObject { { "workspace", ToJson(r["workspaceItemId"]) } }));
            server.Handle("GET", SCM_REST2_PATH + "searchWorkspaces", SearchWorkspaces);
            server.Handle("GET", SCM_PATH + "components", GetComponents);
            server.Handle("GET", SCM_PATH + "versionables", GetVersionables);
            server.Handle("GET", FILESYSTEM_PATH + "contentForFileState", r =>
            {
                lock (entries) { return Find(contents, r["itemId"] + "|" + r["stateId"]); }
            });
            HandleHistory(server);
            HandleChangeSummary(server);
            HandleScmUI(server);
            HandleWorkspaceDetails(server);
        }

        /// <summary>
        /// A workspace or stream; its owner (a contributor's, project or team area's item id, with
        /// that item's type name) when given.
        /// </summary>
        public string AddWorkspace(string name, bool stream, string ownerId = null, string ownerType = null)
        {
            string id = NewId();
            lock (entries) { workspaces[id] = new Workspace { Name = name, Stream = stream, OwnerId = ownerId, OwnerType = ownerType }; }
            return id;
        }

        /// <summary>A component in the workspace, with an empty root folder, owned as AddWorkspace says.</summary>
        public string AddComponent(string workspaceId, string name, string ownerId = null, string ownerType = null)
        {
            string id = NewId();
            lock (entries)
            {
                workspaces[workspaceId].Components.Add(id);
                components[id] = new Component { Name = name, OwnerId = ownerId, OwnerType = ownerType };
                entries[workspaceId + "|" + id + "|/"] = new Entry { Path = "/", ItemId = NewId(), StateId = NewId(), Type = FOLDER, Name = "" };
            }
            return id;
        }

        /// <summary>
        /// Puts an item of the type at the path ("/src/a.txt"), with the folders above it; an item
        /// already there gets a new state. A file's state keeps the content. Returns the item id.
        /// </summary>
        public string AddItem(string workspaceId, string componentId, string path, string type, string content = null)
        {
            lock (entries)
            {
                int slash = path.LastIndexOf('/');
                string parent = slash == 0 ? "/" : path.Substring(0, slash);
                if (!entries.ContainsKey(workspaceId + "|" + componentId + "|" + parent))
                {
                    AddItem(workspaceId, componentId, parent, FOLDER);
                }
                Entry entry;
                if (!entries.TryGetValue(workspaceId + "|" + componentId + "|" + path, out entry))
                {
                    entry = new Entry { Path = path, ItemId = NewId(), Type = type, Name = path.Substring(slash + 1) };
                    entries[workspaceId + "|" + componentId + "|" + path] = entry;
                }
                entry.StateId = NewId();
                if (content != null)
                {
                    contents[entry.ItemId + "|" + entry.StateId] = Encoding.UTF8.GetBytes(content);
                }
                return entry.ItemId;
            }
        }

        /// <summary>The workspace or stream with the id, with its owner and components.</summary>
        private JObject ToJson(string workspaceId)
        {
            Workspace workspace = Find(workspaces, workspaceId);
            return new JObject
            {
                { "itemId", workspaceId }, { "name", workspace.Name }, { "stream", workspace.Stream },
                { "owner", workspace.OwnerId == null ? null : new JObject { { "itemId", workspace.OwnerId }, { "typeName", workspace.OwnerType } } },
                { "currentComponentFlows", new JArray(workspace.Components.Select(c =>
                    new JObject { { "component", new JObject { { "itemId", c }, { "name", components[c].Name } } } })) }
            };
        }

        /// <summary>
        /// The workspaces ("workspace"), streams ("stream") or both ("both") whose name matches
        /// nameFilter ("*" any text, "?" any one character; none: all), owned by one of
        /// ownerItemIds when given, by name; at most max of them.
        /// </summary>
        private object SearchWorkspaces(StandInRequest r)
        {
            string kind = r["kind"] ?? "both";
            string filter = String.IsNullOrEmpty(r["nameFilter"]) ? "*" : r["nameFilter"];
            Regex name = new Regex("^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            string[] owners = r.Query.GetValues("ownerItemIds");
            int max = Int32.Parse(r["max"] ?? Int32.MaxValue.ToString());
            return Locked(() => new JObject { { "items", new JArray(workspaces
                .Where(w => (kind == "both" || w.Value.Stream == (kind == "stream")) && name.IsMatch(w.Value.Name)
                    && (owners == null || owners.Contains(w.Value.OwnerId)))
                .OrderBy(w => w.Value.Name).Take(max).Select(w => new JObject { { "workspace", ToJson(w.Key) } })) } });
        }

        /// <summary>
        /// The components with componentItemIds, or those that one of ownerItemIds owns; all
        /// components when neither is given.
        /// </summary>
        private object GetComponents(StandInRequest r)
        {
            string[] ids = r.Query.GetValues("componentItemIds"), owners = r.Query.GetValues("ownerItemIds");
            return Locked(() => new JArray(components
                .Where(c => (ids == null || ids.Contains(c.Key)) && (owners == null || owners.Contains(c.Value.OwnerId)))
                .OrderBy(c => c.Value.Name).Select(c => new JObject { { "itemId", c.Key }, { "name", c.Value.Name },
                    { "owner", c.Value.OwnerId == null ? null : new JObject { { "itemId", c.Value.OwnerId }, { "itemType", c.Value.OwnerType } } } })));
        }

        /// <summary>
        /// For each path, the versionable there (null when there is none) and, for a folder, the
        /// items directly below it.
        /// </summary>
        private object GetVersionables(StandInRequest r)
        {
            lock (entries)
            {
                Workspace workspace = Find(workspaces, r["contextItemId"]);
                if (!workspace.Components.Contains(r["componentItemId"]))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "component " + r["componentItemId"]);
                }
                string prefix = r["contextItemId"] + "|" + r["componentItemId"] + "|";
                return new JArray((r.Query.GetValues("paths") ?? new string[0]).Select(path =>
                {
                    Entry entry;
                    entries.TryGetValue(prefix + path, out entry);
                    JObject dto = new JObject { { "path", path }, { "versionable", entry != null ? ToJson(entry) : null } };
                    if (entry != null && entry.Type == FOLDER)
                    {
                        string below = path == "/" ? "/" : path + "/";
                        dto["children"] = new JArray(entries.Where(e => e.Key.StartsWith(prefix) && e.Value.Path != "/"
                                && e.Value.Path.StartsWith(below) && e.Value.Path.IndexOf('/', below.Length) < 0)
                            .Select(e => e.Value).OrderBy(e => e.Name).Select(ToJson));
                    }
                    return dto;
                }));
            }
        }

        private static JObject ToJson(Entry entry)
        {
            return new JObject { { "type", entry.Type }, { "itemId", entry.ItemId }, { "stateId", entry.StateId }, { "name", entry.Name } };
        }

        private T Locked<T>(Func<T> action)
        {
            lock (entries)
            {
                return action();
            }
        }

        private static T Find<T>(Dictionary<string, T> items, string id)
        {
            T item;
            if (id == null || !items.TryGetValue(id, out item))
            {
                throw new StandInException(HttpStatusCode.NotFound, "no item " + id);
            }
            return item;
        }

        private static string NewId()
        {
            return "_" + Guid.NewGuid().ToString("N");
        }
    }
}
