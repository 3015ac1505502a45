// Part of the stand-in for the team repository server: the file system paths of the pending
// changes view and its searches (the snapshots of a workspace or stream: made, listed, deleted;
// the links of change sets to change requests: added, removed; the locks on files of streams:
// taken, released), answered from what the client stores here.
// Given the SCM store (ScmService), also the baselines of components of workspaces (made, and
// made for each component of a workspace that a snapshot is taken of),
// promoting a snapshot to a workspace or stream, and the searches of change sets (from the
// history store), of locks (with the paths of the locked files and the component names) and of
// workspaces and streams by name, and the names of the streams that the daemon's locks are on; the
// ScmService part below reads that store. An unknown id answers 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class PendingChangesService
    {
        private readonly RepositoryServer server;
        private readonly ScmService scm;
        private readonly List<JObject> snapshots = new List<JObject>();

        /// <summary>The locks held, by "stream|component|file", with the user who holds each.</summary>
        public readonly Dictionary<string, string> Locks = new Dictionary<string, string>();

        /// <summary>The links of change sets to change requests, each as the client sent it.</summary>
        public readonly List<JObject> ChangeRequestLinks = new List<JObject>();

        public PendingChangesService(RepositoryServer server, ScmService scm = null)
        {
            this.server = server;
            this.scm = scm;
            string path = ScmService.FILESYSTEM_PATH;
            server.Handle("POST", path + "createSnapshot", CreateSnapshot);
            server.Handle("GET", path + "snapshots", r =>
            {
                lock (snapshots) { return new JArray(snapshots.Where(s => (string)s["workspace"] == r["workspaceItemId"]).Select(s => s["snapshot"])); }
            });
            server.Handle("POST", path + "deleteSnapshot", r =>
            {
                lock (snapshots) { snapshots.Remove(Snapshot(r["snapshotItemId"])); }
                return null;
            });
            server.Handle("POST", path + "addChangeRequest", r =>
            {
                if (String.IsNullOrEmpty(r["changeSetItemId"]) || String.IsNullOrEmpty(r["targetUri"]))
                {
                    throw new StandInException(HttpStatusCode.BadRequest, "A link needs a change set and a target");
                }
                lock (ChangeRequestLinks) { ChangeRequestLinks.Add(r.Json); }
                return null;
            });
            server.Handle("POST", ScmService.SCM_REST2_PATH + "lockResources", r => Lock(r, true));
            server.Handle("POST", ScmService.SCM_REST2_PATH + "unlockResources", r => Lock(r, false));
            server.Handle("POST", path + "removeChangeRequest", r =>
            {
                lock (ChangeRequestLinks) { ChangeRequestLinks.RemoveAll(l => (string)l["changeSetItemId"] == r["changeSetItemId"] && (string)l["targetUri"] == r["targetUri"]); }
                return null;
            });
            if (scm == null)
            {
                return;
            }
            server.Handle("POST", path + "createBaselines", r => scm.CreateBaselines(r, (string)server.Contributor(r.UserId)["itemId"]));
            server.Handle("POST", path + "promoteSnapshot", r =>
            {
                lock (snapshots)
                {
                    JObject snapshot = Snapshot(r["snapshotItemId"]);
                    JObject workspace = scm.WorkspaceJson(r["workspaceItemId"]);
                    if (!snapshots.Any(s => (string)s["workspace"] == r["workspaceItemId"] && s["snapshot"] == snapshot["snapshot"]))
                    {
                        snapshots.Add(new JObject { { "workspace", r["workspaceItemId"] }, { "snapshot", snapshot["snapshot"] } });
                    }
                    return workspace;
                }
            });
            server.Handle("GET", ScmService.SCM_REST2_PATH + "findChangeSets", scm.FindChangeSets);
            server.Handle("GET", ScmService.SCM_REST2_PATH + "workspacesByName", scm.WorkspacesByName);
            server.Handle("GET", ScmService.SCM_REST2_PATH + "findLocks", r =>
            {
                lock (Locks) { return scm.FindLocks(r, Locks.ToDictionary(l => l.Key, l => (string)server.Contributor(l.Value)["itemId"])); }
            });
            server.Handle("GET", ScmService.SCM_PATH + "paths", scm.GetPaths);
            server.Handle("GET", ScmService.SCM_PATH + "components2", scm.GetComponents2);
        }

        /// <summary>
        /// A snapshot of the workspace made by the user of the request, now; given the SCM store, with a
        /// new baseline of each of the workspace's components.
        /// </summary>
        private object CreateSnapshot(StandInRequest request)
        {
            JToken workspace = request.Json["workspace"];
            if (workspace == null || String.IsNullOrEmpty(request["name"]))
            {
                throw new StandInException(HttpStatusCode.BadRequest, "A snapshot needs a workspace and a name");
            }
            JObject snapshot = new JObject
            {
                { "itemId", "_" + Guid.NewGuid().ToString("N") }, { "name", request["name"] }, { "comment", request["description"] },
                { "creationDate", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "creatorContributorItemId", server.Contributor(request.UserId)["itemId"] }
            };
            if (scm != null)
            {
                snapshot["baselineItemIds"] = new JArray(scm.SnapshotBaselines((string)workspace["workspaceItemId"], request["name"], (string)snapshot["creatorContributorItemId"],
                    (request.Json["excludedComponentItemIds"] as JArray ?? new JArray()).Select(c => (string)c)));
            }
            lock (snapshots) { snapshots.Add(new JObject { { "workspace", workspace["workspaceItemId"] }, { "snapshot", snapshot } }); }
            return new JObject { { "baselineSet", snapshot } };
        }

        /// <summary>
        /// Locks (or releases) the files of a component in a stream for the user of the request; a
        /// file locked by someone else can be neither locked nor released.
        /// </summary>
        private object Lock(StandInRequest request, bool lockThem)
        {
            lock (Locks)
            {
                string[] keys = ((JArray)request.Json["versionableItemIds"]).Select(id => request["streamItemId"] + "|" + request["componentItemId"] + "|" + id).ToArray();
                string holder;
                if (keys.Any(k => Locks.TryGetValue(k, out holder) && holder != request.UserId))
                {
                    throw new StandInException(HttpStatusCode.Conflict, "A file is locked by someone else");
                }
                foreach (string key in keys)
                {
                    if (lockThem) Locks[key] = request.UserId; else Locks.Remove(key);
                }
            }
            return null;
        }

        /// <summary>The name of the stream with the id, given the SCM store; null when it holds none.</summary>
        internal string StreamName(string streamItemId)
        {
            return scm == null ? null : scm.WorkspaceName(streamItemId);
        }

        private JObject Snapshot(string itemId)
        {
            JObject snapshot = snapshots.FirstOrDefault(s => (string)s["snapshot"]["itemId"] == itemId);
            if (snapshot == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, "No snapshot " + itemId);
            }
            return snapshot;
        }
    }

    /// <summary>
    /// The part of the SCM store that the pending changes paths read: baselines, workspaces by
    /// name, change sets by criteria, locks with their files' paths.
    /// </summary>
    public partial class ScmService
    {
        /// <summary>
        /// A baseline of each requested component of its workspace (numbered within the component,
        /// in the baselines of ScmHistoryService.cs), by the user; nothing is made when a workspace
        /// or component is unknown.
        /// </summary>
        internal object CreateBaselines(StandInRequest r, string creatorId)
        {
            return Locked(() =>
            {
                JToken[] requests = ((r.Json["requests"] as JArray) ?? new JArray()).ToArray();
                foreach (JToken request in requests)
                {
                    if (!Find(workspaces, (string)request["workspace"]["workspaceItemId"]).Components.Contains((string)request["componentItemId"]))
                    {
                        throw new StandInException(HttpStatusCode.NotFound, "component " + request["componentItemId"]);
                    }
                }
                return new JObject { { "baselines", new JArray(requests.Select(request =>
                {
                    string id = AddBaseline((string)request["workspace"]["workspaceItemId"], (string)request["componentItemId"], (string)request["name"], creatorId, DateTime.UtcNow);
                    return ToJson(baselines.Single(b => b.ItemId == id));
                })) } };
            });
        }

        /// <summary>
        /// A new baseline of each component of the workspace but the excluded, for a snapshot of
        /// it; their ids.
        /// </summary>
        internal string[] SnapshotBaselines(string workspaceItemId, string name, string creatorId, IEnumerable<string> excluded)
        {
            return Locked(() => Find(workspaces, workspaceItemId).Components.Except(excluded).ToList()
                .Select(component => AddBaseline(workspaceItemId, component, name, creatorId, DateTime.UtcNow)).ToArray());
        }

        internal string WorkspaceName(string workspaceItemId)
        {
            return Locked(() => workspaces.ContainsKey(workspaceItemId) ? workspaces[workspaceItemId].Name : null);
        }

        internal JObject WorkspaceJson(string workspaceItemId)
        {
            return Locked(() => ToJson(workspaceItemId));
        }

        /// <summary>
        /// The workspaces and streams (as asked) whose name, or with matchOwners whose owner's
        /// name, matches nameFilter ("%" or "*" any text, case ignored); at most count of them.
        /// </summary>
        internal object WorkspacesByName(StandInRequest r)
        {
            Regex filter = new Regex("^" + Regex.Escape(r["nameFilter"] ?? "%").Replace("%", ".*").Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
            bool streams = r["matchStreams"] == "true", plain = r["matchWorkspaces"] == "true", owners = r["matchOwners"] == "true";
            int count = Int32.Parse(r["count"] ?? "0");
            return Locked(() => new JObject { { "items", new JArray(workspaces
                .Where(w => (w.Value.Stream ? streams : plain) && filter.IsMatch((owners ? OwnerName(w.Value.OwnerId) : w.Value.Name) ?? ""))
                .OrderBy(w => w.Value.Name).Take(count > 0 ? count : Int32.MaxValue).Select(w => new JObject { { "workspace", ToJson(w.Key) } })) } });
        }

        private string OwnerName(string ownerId)
        {
            JObject contributor = ownerId == null ? null : server.ContributorById(ownerId);
            return contributor == null ? null : (string)contributor["name"];
        }

        /// <summary>
        /// The ids of the change sets (newest first, at most length) that meet each criterion
        /// given: of the component, by the author, in the workspace or stream, changing the
        /// versionable, modified in the time range (ms since 1970).
        /// </summary>
        internal object FindChangeSets(StandInRequest r)
        {
            string component = r["componentItemId"], context = r["contextHandleItemId"], versionable = r["versionableItemId"], author = r["authorContributorItemId"];
            long after = Int64.Parse(r["modifiedAfterTimestamp"] ?? Int64.MinValue.ToString()), before = Int64.Parse(r["modifiedBeforeTimestamp"] ?? Int64.MaxValue.ToString());
            int length = Int32.Parse(r["length"] ?? "0");
            return Locked(() =>
            {
                if (context != null) Find(workspaces, context);
                if (component != null) Find(components, component);
                return new JObject { { "resultItemIds", new JArray(history
                    .Where(h => { string[] key = h.Key.Split('|'); return (context == null || key[0] == context) && (component == null || key[1] == component) && (versionable == null || key[2] == versionable); })
                    .SelectMany(h => h.Value).Select(s => s.ChangeSet).Distinct()
                    .Where(id => (author == null || changeSets[id].Author == author) && Millis(changeSets[id].Date) >= after && Millis(changeSets[id].Date) <= before)
                    .OrderByDescending(id => changeSets[id].Date).Take(length > 0 ? length : Int32.MaxValue)) } };
            });
        }

        private static long Millis(DateTime date)
        {
            return new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The locks ("stream|component|file" by the holder's contributor id) that meet the
        /// criteria, by stream, component and holder; each stream asked for must be known.
        /// </summary>
        internal object FindLocks(StandInRequest r, Dictionary<string, string> locks)
        {
            string[] streams = r.Query.GetValues("streamItemIds"), comps = r.Query.GetValues("componentItemIds"),
                holders = r.Query.GetValues("contributorItemIds"), files = r.Query.GetValues("versionableItemId");
            string lockedBy = r["lockedByContributorId"];
            int length = Int32.Parse(r["length"] ?? "0");
            return Locked(() =>
            {
                foreach (string stream in streams ?? new string[0]) Find(workspaces, stream);
                var found = locks.Select(l => new { Key = l.Key.Split('|'), Holder = l.Value })
                    .Where(l => (streams == null || streams.Contains(l.Key[0])) && (comps == null || comps.Contains(l.Key[1]))
                        && (holders == null || holders.Contains(l.Holder)) && (lockedBy == null || lockedBy == l.Holder) && (files == null || files.Contains(l.Key[2])))
                    .OrderBy(l => String.Join("|", l.Key)).Take(length > 0 ? length : Int32.MaxValue).ToList();
                return new JArray(found.GroupBy(l => l.Key[0]).Select(s => new JObject
                {
                    { "workspace", new JObject { { "itemId", s.Key }, { "itemType", "Workspace" } } },
                    { "componentLocks", new JArray(s.GroupBy(l => l.Key[1]).Select(c => new JObject
                    {
                        { "component", new JObject { { "itemId", c.Key }, { "itemType", "Component" } } },
                        { "contributorLocks", new JArray(c.GroupBy(l => l.Holder).Select(h => new JObject
                        {
                            { "contributor", new JObject { { "itemId", h.Key }, { "itemType", "Contributor" } } },
                            { "versionables", new JArray(h.Select(l => new JObject { { "itemId", l.Key[2] }, { "itemType", "FileItem" } })) }
                        })) }
                    })) }
                }));
            });
        }

        /// <summary>
        /// The path (segments below the component's root) of each versionable of the component
        /// in the workspace; one it does not hold is left out.
        /// </summary>
        internal object GetPaths(StandInRequest r)
        {
            return Locked(() =>
            {
                if (!Find(workspaces, r["contextItemId"]).Components.Contains(r["componentItemId"]))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "component " + r["componentItemId"]);
                }
                string prefix = r["contextItemId"] + "|" + r["componentItemId"] + "|";
                return new JObject { { "paths", new JArray((r.Query.GetValues("versionableItemIds") ?? new string[0])
                    .Select(id => entries.Where(e => e.Key.StartsWith(prefix) && e.Value.ItemId == id).Select(e => e.Value).FirstOrDefault())
                    .Where(e => e != null).Select(e => new JObject { { "versionable", ToJson(e) }, { "segments", new JArray(e.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) } })) } };
            });
        }

        /// <summary>The name of each component with the ids.</summary>
        internal object GetComponents2(StandInRequest r)
        {
            return Locked(() => new JObject { { "components", new JArray((r.Query.GetValues("componentItemIds") ?? new string[0])
                .Select(id => new JObject { { "itemId", id }, { "name", Find(components, id).Name } })) } });
        }
    }
}
