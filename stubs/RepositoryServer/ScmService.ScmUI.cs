// Part of the stand-in for the team repository server: the SCM path that the source-control
// package's "load as" calls (versionables of a component by id), on ScmService's store.
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        private void HandleScmUI(RepositoryServer server)
        {
            server.Handle("GET", SCM_PATH + "versionableChildren", GetVersionableChildren);
        }

        /// <summary>
        /// For each versionable id, the versionable of the component in the workspace with its path
        /// (null when there is none) and, for a folder, the items directly below it.
        /// </summary>
        private object GetVersionableChildren(StandInRequest r)
        {
            lock (entries)
            {
                Workspace workspace = Find(workspaces, r["contextItemId"]);
                if (!workspace.Components.Contains(r["componentItemId"]))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "component " + r["componentItemId"]);
                }
                string prefix = r["contextItemId"] + "|" + r["componentItemId"] + "|";
                return new JArray((r.Query.GetValues("versionableItemIds") ?? new string[0]).Select(id =>
                {
                    Entry entry = entries.Where(e => e.Key.StartsWith(prefix) && e.Value.ItemId == id).Select(e => e.Value).FirstOrDefault();
                    if (entry == null)
                    {
                        return new JObject { { "path", null }, { "versionable", null } };
                    }
                    JObject dto = new JObject { { "path", entry.Path }, { "versionable", ToJson(entry) } };
                    if (entry.Type == FOLDER)
                    {
                        string below = entry.Path == "/" ? "/" : entry.Path + "/";
                        dto["children"] = new JArray(entries.Where(e => e.Key.StartsWith(prefix) && e.Value.Path != "/"
                                && e.Value.Path.StartsWith(below) && e.Value.Path.IndexOf('/', below.Length) < 0)
                            .Select(e => e.Value).OrderBy(e => e.Name).Select(ToJson));
                    }
                    return dto;
                }));
            }
        }
    }
}
