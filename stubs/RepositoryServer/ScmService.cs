// Part of the stand-in for the team repository server: the SCM and file system REST paths that
// the SCM and file system clients call (a workspace or stream with its components, the
// versionables at paths of a component with the items below them, the content of a file state),
// answered from the workspaces, components and files that a test stores here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class ScmService
    {
        public const string SCM_PATH = "service/com.ibm.team.scm.common.internal.rest.IScmRichClientRestService/";
        public const string FILESYSTEM_PATH = "service/com.ibm.team.filesystem.service.internal.rest.IFilesystemRestService/";

        public const string FOLDER = "com.ibm.team.scm.Folder";
        public const string FILE = "com.ibm.team.filesystem.FileItem";
        public const string SYMBOLIC_LINK = "com.ibm.team.filesystem.SymbolicLink";

        private class Workspace { public string Name; public bool Stream; public readonly List<string> Components = new List<string>(); }
        private class Entry { public string Path, ItemId, StateId, Type, Name; }

        private readonly Dictionary<string, Workspace> workspaces = new Dictionary<string, Workspace>();
        private readonly Dictionary<string, string> componentNames = new Dictionary<string, string>();
        /// <summary>The items of each component in each workspace, by "workspace|component|path".</summary>
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        /// <summary>The content of each file state, by "item|state".</summary>
        private readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

        public ScmService(RepositoryServer server)
        {
            server.Handle("GET", SCM_PATH + "workspace", GetWorkspace);
            server.Handle("GET", SCM_PATH + "versionables", GetVersionables);
            server.Handle("GET", FILESYSTEM_PATH + "contentForFileState", r =>
            {
                lock (entries) { return Find(contents, r["itemId"] + "|" + r["stateId"]); }
            });
        }

        public string AddWorkspace(string name, bool stream)
        {
            string id = NewId();
            lock (entries) { workspaces[id] = new Workspace { Name = name, Stream = stream }; }
            return id;
        }

        /// <summary>A component in the workspace, with an empty root folder.</summary>
        public string AddComponent(string workspaceId, string name)
        {
            string id = NewId();
            lock (entries)
            {
                workspaces[workspaceId].Components.Add(id);
                componentNames[id] = name;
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

        private object GetWorkspace(StandInRequest r)
        {
            lock (entries)
            {
                Workspace workspace = Find(workspaces, r["workspaceItemId"]);
                return new JObject
                {
                    { "itemId", r["workspaceItemId"] }, { "name", workspace.Name }, { "stream", workspace.Stream },
                    { "currentComponentFlows", new JArray(workspace.Components.Select(c =>
                        new JObject { { "component", new JObject { { "itemId", c }, { "name", componentNames[c] } } } })) }
                };
            }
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
