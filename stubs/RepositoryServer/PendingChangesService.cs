// Part of the stand-in for the team repository server: the file system paths of the pending
// changes view and its searches (the snapshots of a workspace or stream: made, listed, deleted;
// the links of change sets to change requests: added, removed; the locks on files of streams:
// taken, released), answered from what the client stores here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class PendingChangesService
    {
        private readonly RepositoryServer server;
        private readonly List<JObject> snapshots = new List<JObject>();

        /// <summary>The locks held, by "stream|component|file", with the user who holds each.</summary>
        public readonly Dictionary<string, string> Locks = new Dictionary<string, string>();

        /// <summary>The links of change sets to change requests, each as the client sent it.</summary>
        public readonly List<JObject> ChangeRequestLinks = new List<JObject>();

        public PendingChangesService(RepositoryServer server)
        {
            this.server = server;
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
        }

        /// <summary>
        /// A snapshot of the workspace made by the user of the request, now.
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
}
