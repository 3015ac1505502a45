// Stand-in for the SCM daemon of a sandbox (the engine that scm.exe starts; not rebuilt): an
// HttpListener on localhost that writes the sandbox's descriptor (.jazz5/.descriptors.dat) as the
// daemon does, so that the file system client attaches to it, and answers the daemon's REST paths.
// Those of the pending changes view come from a sandbox held in memory: its workspaces, their
// components, the local changes not checked in and the outgoing and suspended change sets. Check-in
// moves local changes into a change set (and undo drops them), moving changes takes them to another
// change set, deliver takes outgoing change sets to the flow target, suspend, resume, discard,
// complete, set current and comment change the component's change sets, accepting and accepting as a patch
// record what the sandbox took in, the pending patches (of a repository) are listed until merging
// takes them out of the pending ones. The sync view's workspaces and components carry their flow
// target's repository URL.
// Checking in by path, resolving conflicts, undoing checked-in changes, unloading, replacing,
// the ignored paths, the hunks of patches and the locks of the flow targets are in
// SandboxDaemon.Updates.cs, as are the properties of the sandbox's paths with the shares (the top
// folders of each loaded component's files) they are in, and the shares that are out of sync.
// The compares that the history view asks for are not shown (the request is kept); its other paths
// (a workspace's change sets with their changes by folder and their authors' names, or without a
// workspace those of the workspace that holds each change set, beside the sandbox's own change
// sets; where a file is in the sandbox, loading a file state into the sandbox, deleting stored
// content that the store holds, the baselines of a component) are answered from the SCM store of
// ScmService, which adds them when it starts the daemon (ScmService.StartDaemon, at the end of this
// file); a local change of such a daemon is made on the state its item has in the store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class SandboxDaemon : IDisposable
    {
        public const string DAEMON_PATH = "service/com.ibm.team.filesystem.client.internal.rest.IFilesystemRestClient/";

        private class ChangeSet { public string Id, Comment; public readonly List<JObject> Changes = new List<JObject>(); }
        private class Component
        {
            public string Id, Name, Current;
            public readonly List<JObject> LocalChanges = new List<JObject>();
            public readonly List<ChangeSet> Outgoing = new List<ChangeSet>(), Suspended = new List<ChangeSet>();
            public readonly HashSet<string> Complete = new HashSet<string>();
            public readonly List<JObject> Conflicts = new List<JObject>();
            public bool Loaded = true, OutOfSync;
        }
        private class Workspace { public string RepositoryUrl, Id, Name, TargetId; public bool LoggedIn = true; public readonly List<Component> Components = new List<Component>(); }

        private readonly HttpListener listener = new HttpListener();
        /// <summary>The paths answered from data held elsewhere, by "method path below DAEMON_PATH".</summary>
        private readonly Dictionary<string, StandInHandler> handlers = new Dictionary<string, StandInHandler>();
        private readonly List<Workspace> workspaces = new List<Workspace>();
        private readonly string descriptor;
        private readonly string sandbox;

        /// <summary>Every request received, in order.</summary>
        public readonly List<StandInRequest> Requests = new List<StandInRequest>();

        /// <summary>The change sets delivered to the flow targets, by "target|change set".</summary>
        public readonly List<string> Delivered = new List<string>();

        /// <summary>The change sets accepted into workspaces, by "workspace|change set".</summary>
        public readonly List<string> Accepted = new List<string>();

        /// <summary>The pending patches, by id: their change sets, reversed when asked.</summary>
        public readonly Dictionary<string, string> Patches = new Dictionary<string, string>();
        /// <summary>The repository of each pending patch, by id.</summary>
        private readonly Dictionary<string, string> patchRepositories = new Dictionary<string, string>();

        /// <summary>The state of an item in a workspace's component, where the repository is known (ScmService.StartDaemon).</summary>
        internal Func<string, string, string, string> StateOf;

        public SandboxDaemon(string sandbox)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            this.sandbox = sandbox;
            descriptor = Path.Combine(Path.Combine(sandbox, ".jazz5"), ".descriptors.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(descriptor));
            File.WriteAllText(descriptor, "Port: " + port + Environment.NewLine + "Key: " + Guid.NewGuid().ToString("N") + Environment.NewLine);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Answers the method and path (below DAEMON_PATH), as "GET changeSets", with the handler.</summary>
        public void Handle(string methodAndPath, StandInHandler handler)
        {
            lock (workspaces) { handlers[methodAndPath] = handler; }
        }

        public void AddWorkspace(string repositoryUrl, string workspaceItemId, string name, string targetItemId)
        {
            lock (workspaces) { workspaces.Add(new Workspace { RepositoryUrl = repositoryUrl, Id = workspaceItemId, Name = name, TargetId = targetItemId }); }
        }

        public void AddComponent(string workspaceItemId, string componentItemId, string name)
        {
            lock (workspaces) { workspaces.First(w => w.Id == workspaceItemId).Components.Add(new Component { Id = componentItemId, Name = name }); }
        }

        /// <summary>A file changed in the sandbox and not checked in.</summary>
        public void AddLocalChange(string workspaceItemId, string componentItemId, string fileItemId, string path)
        {
            lock (workspaces)
            {
                Find(workspaceItemId, componentItemId).LocalChanges.Add(new JObject { { "targetVersionableItemId", fileItemId }, { "path", path }, { "name", Path.GetFileName(path) },
                    { "targetVersionableStateId", StateOf == null ? null : StateOf(workspaceItemId, componentItemId, fileItemId) },
                    { "versionableItemType", "file" }, { "contentType", true } });
            }
        }

        /// <summary>The comments of the component's outgoing change sets, each with its files' paths.</summary>
        public string[] Outgoing(string workspaceItemId, string componentItemId)
        {
            lock (workspaces)
            {
                return Find(workspaceItemId, componentItemId).Outgoing.Select(c => c.Comment + ":" + String.Join(",", c.Changes.Select(f => (string)f["path"]))).ToArray();
            }
        }

        public void Dispose()
        {
            listener.Close();
            File.Delete(descriptor);
        }

        private Component Find(string workspaceItemId, string componentItemId)
        {
            Workspace workspace = workspaces.FirstOrDefault(w => w.Id == workspaceItemId);
            Component component = workspace == null ? null : workspace.Components.FirstOrDefault(c => c.Id == componentItemId);
            if (component == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, "No component " + componentItemId + " in workspace " + workspaceItemId);
            }
            return component;
        }

        private object Answer(StandInRequest request)
        {
            string path = request.Method + " " + request.Path.Replace(DAEMON_PATH, "");
            StandInHandler handler;
            if (handlers.TryGetValue(path, out handler))
            {
                return handler(request);
            }
            switch (path)
            {
                case "GET syncView": return SyncView();
                case "POST refresh": return null;
                case "GET ignoredPaths": return new JArray(stubs.scm.JazzIgnore.IgnoredPaths(sandbox));
                case "GET resourceProperties": return new JArray((request.Query.GetValues("paths") ?? new string[0]).Select(ResourceProperties));
                case "GET outOfSyncShares": return new JArray(Shares(c => c.OutOfSync));
                case "GET changeSets": return GetChangeSets(request);
                case "GET pendingPatches": return new JObject { { "patches", new JArray(PendingPatches(request["repositoryUrl"])) } };
                case "POST showItemCompare":
                case "POST showLocalChangeCompare": return null;
                case "POST mergePatches":
                    string[] merged = Array(request.Json["pendingPatchIds"]).Select(t => (string)t).ToArray();
                    if (merged.Length == 0 || merged.Any(id => !Patches.ContainsKey(id)))
                    {
                        throw new StandInException(HttpStatusCode.NotFound, "No pending patch " + String.Join(",", merged));
                    }
                    return MergePatches(merged);
                case "POST createChangeSet":
                    return new JObject { { "changeSetItemId", NewChangeSet(Find(request["workspaceItemId"], request["componentItemId"]), request["comment"]).Id } };
                case "POST checkInChanges": return CheckIn(request.Json);
                case "POST checkIn": return CheckInPaths(request.Json);
                case "POST autoResolve": return Resolve(request.Json, "auto");
                case "POST resolveAsMerged": return Resolve(request.Json, "merged");
                case "POST evaluateResolveWithProposed": return EvaluateResolveWithProposed(request.Json);
                case "POST resolveWithProposed": return Resolve(request.Json, "proposed");
                case "POST undoCheckedInChanges": return UndoCheckedIn(request.Json);
                case "POST unload": return Unload(request.Json);
                case "GET lockedResources": return LockedResources();
                case "POST suspendChangeSets": return ChangeSets(request.Json, (c, s) => { c.Outgoing.Remove(s); c.Suspended.Add(s); });
                case "POST discardChangeSets": return ChangeSets(request.Json, (c, s) => { c.Outgoing.Remove(s); c.Suspended.Remove(s); });
                case "POST completeChangeSets": return ChangeSets(request.Json, (c, s) => c.Complete.Add(s.Id));
                case "POST currentChangeSet": return ChangeSets(request.Json, (c, s) => c.Current = s.Id);
                case "POST changeSetComments":
                    foreach (JToken comment in Array(request.Json["comments"]))
                    {
                        string id = (string)comment["changeSet"]["changeSetItemId"];
                        ChangeSet changeSet = workspaces.SelectMany(w => w.Components).SelectMany(c => c.Outgoing.Concat(c.Suspended)).FirstOrDefault(c => c.Id == id);
                        if (changeSet == null)
                        {
                            throw new StandInException(HttpStatusCode.NotFound, "No change set " + id);
                        }
                        changeSet.Comment = (string)comment["comment"];
                    }
                    return null;
                case "POST deliverChanges": return Deliver(request.Json);
                case "POST workspaceUpdate":
                    foreach (JObject accept in Array(request.Json["accept"]))
                    {
                        Accepted.AddRange(Array(accept["changeSetItemIds"]).Select(id => accept["workspace"]["workspaceItemId"] + "|" + id));
                    }
                    ChangeSets(new JObject { { "changeSets", request.Json["resume"] } }, (c, s) => { c.Suspended.Remove(s); c.Outgoing.Add(s); });
                    Replace(request.Json);
                    return new JObject { { "cancelled", false } };
                case "POST undoLocalChanges":
                    foreach (JToken undo in Array(request.Json["undoRequests"]))
                    {
                        string[] only = Array(undo["versionableItemIds"]).Select(t => (string)t).ToArray();
                        Find((string)undo["workspace"]["workspaceItemId"], (string)undo["componentItemId"]).LocalChanges
                            .RemoveAll(l => only.Length == 0 || only.Contains((string)l["targetVersionableItemId"]));
                    }
                    return new JObject { { "cancelled", false } };
                case "POST relocateChanges": return Relocate(request.Json);
                case "POST acceptAsPatch":
                    string patch = "_patch" + (Patches.Count + 1);
                    Patches[patch] = String.Join(",", Array(request.Json["changeSetItemIds"])) + ((bool?)request.Json["reverse"] == true ? " reversed" : "");
                    patchRepositories[patch] = (string)request.Json["repositoryUrl"];
                    return new JObject { { "pendingPatchIds", new JArray(patch) } };
            }
            throw new StandInException(HttpStatusCode.NotFound, "No daemon path " + request.Path);
        }

        private static IEnumerable<JToken> Array(JToken token)
        {
            return token is JArray ? token : new JToken[0];
        }

        /// <summary>
        /// Does the work to each change set named (by workspace and component); a change set that
        /// leaves the outgoing ones or is completed is no longer the current one.
        /// </summary>
        private JObject ChangeSets(JObject parms, Action<Component, ChangeSet> work)
        {
            foreach (JToken group in Array(parms["changeSets"]))
            {
                string workspaceItemId = (string)group["workspace"]["workspaceItemId"];
                foreach (string id in Array(group["changeSetItemIds"]).Select(t => (string)t))
                {
                    // Without a component, the change set is looked for in all of the workspace's.
                    Component component = group["componentItemId"] != null && group["componentItemId"].Type != JTokenType.Null
                        ? Find(workspaceItemId, (string)group["componentItemId"])
                        : workspaces.Where(w => w.Id == workspaceItemId).SelectMany(w => w.Components).FirstOrDefault(c => c.Outgoing.Concat(c.Suspended).Any(s => s.Id == id));
                    ChangeSet changeSet = component == null ? null : component.Outgoing.Concat(component.Suspended).FirstOrDefault(c => c.Id == id);
                    if (changeSet == null)
                    {
                        throw new StandInException(HttpStatusCode.NotFound, "No change set " + id);
                    }
                    if (changeSet.Id == component.Current)
                    {
                        component.Current = null;
                    }
                    work(component, changeSet);
                }
            }
            return new JObject();
        }

        private static ChangeSet NewChangeSet(Component component, string comment)
        {
            ChangeSet changeSet = new ChangeSet { Id = "_cs" + Guid.NewGuid().ToString("N"), Comment = comment ?? "" };
            component.Outgoing.Add(changeSet);
            component.Current = changeSet.Id;
            return changeSet;
        }

        private JObject SyncView()
        {
            return new JObject
            {
                { "workspaces", new JArray(workspaces.Select(w => new JObject
                {
                    { "workspaceItemId", w.Id }, { "workspaceName", w.Name }, { "repositoryUrl", w.RepositoryUrl }, { "repositoryLoggedIn", w.LoggedIn },
                    { "targetWorkspaceItemId", w.TargetId }, { "targetRepositoryUrl", w.TargetId == null ? null : w.RepositoryUrl },
                    { "components", new JArray(w.Components.Select(c => new JObject
                    {
                        { "componentItemId", c.Id }, { "componentName", c.Name }, { "loaded", c.Loaded }, { "targetWorkspaceItemId", w.TargetId },
                        { "targetRepositoryUrl", w.TargetId == null ? null : w.RepositoryUrl },
                        { "currentOutgoingChangeSetItemId", c.Current },
                        { "outgoingChangeSetsAfterBasis", new JArray(c.Outgoing.Select(s => ToJson(w, c, s))) },
                        { "suspended", new JArray(c.Suspended.Select(s => ToJson(w, c, s))) },
                        { "unresolved", c.LocalChanges.Count + c.Conflicts.Count == 0 ? null
                            : new JArray(new JObject { { "path", "/" }, { "localChanges", new JArray(c.LocalChanges) }, { "conflicts", new JArray(c.Conflicts) } }) }
                    })) }
                })) }
            };
        }

        /// <summary>
        /// Moves the changes of versionables from one outgoing change set of a component to
        /// another, or to a new one.
        /// </summary>
        private JObject Relocate(JObject parms)
        {
            Component component = Find((string)parms["workspace"]["workspaceItemId"], (string)parms["componentItemId"]);
            ChangeSet source = component.Outgoing.FirstOrDefault(c => c.Id == (string)parms["sourceChangeSetItemId"]);
            if (source == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, "No outgoing change set " + parms["sourceChangeSetItemId"]);
            }
            string targetId = (string)parms["targetChangeSetItemId"];
            ChangeSet target = targetId == null ? NewChangeSet(component, "") : component.Outgoing.First(c => c.Id == targetId);
            string[] items = Array(parms["versionableItemIds"]).Select(t => (string)t).ToArray();
            List<JObject> moved = source.Changes.Where(f => items.Contains((string)f["targetVersionableItemId"])).ToList();
            moved.ForEach(f => source.Changes.Remove(f));
            target.Changes.AddRange(moved);
            return null;
        }

        private static JObject ToJson(Workspace workspace, Component component, ChangeSet changeSet)
        {
            return new JObject { { "changeSetItemId", changeSet.Id }, { "changeSetComment", changeSet.Comment }, { "repositoryUrl", workspace.RepositoryUrl },
                { "componentItemId", component.Id }, { "isActive", !component.Complete.Contains(changeSet.Id) }, { "changes", Changes(changeSet) } };
        }

        /// <summary>
        /// Each request checks in the local changes of a component (those of the versionables
        /// given, else all) into the change set given, a new one, or the current one.
        /// </summary>
        private JObject CheckIn(JObject parms)
        {
            List<string> committed = new List<string>();
            foreach (JToken request in Array(parms["requests"]))
            {
                Component component = Find((string)request["workspace"]["workspaceItemId"], (string)request["componentItemId"]);
                string[] only = Array(request["versionableItemIds"]).Select(t => (string)t).ToArray();
                List<JObject> changes = component.LocalChanges.Where(l => only.Length == 0 || only.Contains((string)l["targetVersionableItemId"])).ToList();
                if (changes.Count == 0)
                {
                    continue;
                }
                committed.Add(CheckIn(component, changes, (string)request["changeSetItemId"], (bool?)request["newChangeSet"] == true, (string)request["comment"]));
            }
            return new JObject { { "cancelled", false }, { "changeSetsCommitted", new JArray(committed.Distinct()) } };
        }

        /// <summary>
        /// Checks the local changes of the component in to the change set given, a new one, or
        /// the current one; returns the change set's id.
        /// </summary>
        private static string CheckIn(Component component, List<JObject> changes, string changeSetItemId, bool newChangeSet, string comment)
        {
            string target = changeSetItemId ?? (newChangeSet ? null : component.Current);
            ChangeSet changeSet = target == null ? NewChangeSet(component, comment) : component.Outgoing.FirstOrDefault(c => c.Id == target);
            if (changeSet == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, "No outgoing change set " + target);
            }
            changeSet.Changes.AddRange(changes);
            changes.ForEach(l => component.LocalChanges.Remove(l));
            return changeSet.Id;
        }

        /// <summary>
        /// Delivers the outgoing change sets of the components given, and the change sets given.
        /// A component whose changes are not all checked in stops the delivery unless the
        /// instruction says to check them in ("check-in") or to leave them ("no").
        /// </summary>
        private JObject Deliver(JObject parms)
        {
            string instruction = (string)parms.SelectToken("pendingChangesDilemmaHandler.pendingChangesInstruction") ?? "cancel";
            List<Tuple<Workspace, Component, ChangeSet>> delivery = new List<Tuple<Workspace, Component, ChangeSet>>();
            List<JObject> notCheckedIn = new List<JObject>();
            foreach (JToken request in Array(parms["requests"]))
            {
                Workspace workspace = workspaces.First(w => w.Id == (string)request["workspace"]["workspaceItemId"]);
                string[] componentIds = Array(request["componentItemIds"]).Select(t => (string)t).ToArray();
                string[] changeSetIds = Array(request["changeSetItemIds"]).Select(t => (string)t).ToArray();
                foreach (Component component in workspace.Components)
                {
                    List<ChangeSet> changeSets = component.Outgoing.Where(c => componentIds.Contains(component.Id) || changeSetIds.Contains(c.Id)).ToList();
                    if (changeSets.Count == 0)
                    {
                        continue;
                    }
                    if (component.LocalChanges.Count > 0 && instruction == "check-in")
                    {
                        ChangeSet current = component.Outgoing.FirstOrDefault(c => c.Id == component.Current) ?? NewChangeSet(component, "");
                        current.Changes.AddRange(component.LocalChanges);
                        component.LocalChanges.Clear();
                        if (!changeSets.Contains(current)) changeSets.Add(current);
                    }
                    else if (component.LocalChanges.Count > 0 && instruction != "no")
                    {
                        notCheckedIn.Add(new JObject { { "itemId", workspace.Id }, { "name", workspace.Name } });
                    }
                    delivery.AddRange(changeSets.Select(c => Tuple.Create(workspace, component, c)));
                }
            }
            if (notCheckedIn.Count > 0)
            {
                return new JObject { { "cancelled", true }, { "configurationsWithUnCheckedInChanges", new JArray(notCheckedIn) } };
            }
            foreach (Tuple<Workspace, Component, ChangeSet> delivered in delivery)
            {
                delivered.Item2.Outgoing.Remove(delivered.Item3);
                Delivered.Add(delivered.Item1.TargetId + "|" + delivered.Item3.Id);
            }
            return new JObject { { "cancelled", false } };
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Reply((HttpListenerContext)state), context);
            }
        }

        private void Reply(HttpListenerContext context)
        {
            HttpStatusCode status = HttpStatusCode.OK;
            byte[] bytes;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                StandInRequest request = new StandInRequest
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath.TrimStart('/'),
                    Query = context.Request.QueryString,
                    Body = body,
                    Json = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : null
                };
                object answer;
                lock (workspaces)
                {
                    Requests.Add(request);
                    answer = Answer(request);
                }
                bytes = Encoding.UTF8.GetBytes(answer == null ? "" : answer.ToString());
            }
            catch (StandInException e)
            {
                status = e.Status;
                bytes = Encoding.UTF8.GetBytes(e.Message);
            }
            catch (Exception e)
            {
                status = HttpStatusCode.InternalServerError;
                bytes = Encoding.UTF8.GetBytes(e.Message);
            }
            try
            {
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }
    public partial class ScmService
    {
        /// <summary>
        /// Starts the daemon of the sandbox (an existing folder), answering the history view's paths
        /// from this store; dispose it to stop it.
        /// </summary>
        public SandboxDaemon StartDaemon(string sandbox)
        {
            SandboxDaemon daemon = new SandboxDaemon(sandbox);
            // The change sets with the changes they made to the items of the workspace (without a
            // context, of the workspace that holds the change set): each item's state before the
            // change set and the last state it made, by folder; the sandbox's own outgoing and
            // suspended change sets as the daemon holds them.
            daemon.StateOf = (workspaceId, componentId, itemId) => Locked(() => entries.Where(e => e.Key.StartsWith(workspaceId + "|" + componentId + "|"))
                .Select(e => e.Value).Where(e => e.ItemId == itemId).Select(e => e.StateId).FirstOrDefault());
            daemon.Handle("GET changeSets", r => Locked(() => new JArray(Values(r, "changeSetItemIds").Select(id => daemon.OwnChangeSet(id) ?? Locked(() =>
            {
                JObject context = JObject.Parse(r["settings"] ?? "{}")["context"] as JObject;
                ChangeSet changeSet = Find(changeSets, id);
                string workspaceId = context != null ? (string)context["itemId"]
                    : history.Where(h => h.Value.Any(s => s.ChangeSet == id)).Select(h => h.Key.Split('|')[0]).FirstOrDefault();
                JObject[] changes = history.Where(h => h.Key.StartsWith(workspaceId + "|") && h.Value.Any(s => s.ChangeSet == id)).Select(h =>
                {
                    string itemId = h.Key.Split('|')[2];
                    int first = h.Value.FindIndex(s => s.ChangeSet == id);
                    Entry entry = entries.Values.FirstOrDefault(e => e.ItemId == itemId);
                    return new JObject
                    {
                        { "versionableItemId", itemId }, { "versionableItemType", "file" }, { "pathHint", entry != null ? entry.Path : itemId },
                        { "versionableName", entry != null ? entry.Name : null },
                        { "beforeStateId", first > 0 ? h.Value[first - 1].StateId : null }, { "afterStateId", h.Value.Last(s => s.ChangeSet == id).StateId },
                    };
                }).ToArray();
                string componentId = history.Where(h => h.Key.StartsWith(workspaceId + "|") && h.Value.Any(s => s.ChangeSet == id)).Select(h => h.Key.Split('|')[1]).FirstOrDefault();
                return new JObject
                {
                    { "changeSetItemId", id }, { "changeSetComment", changeSet.Comment }, { "authorContributorItemId", changeSet.Author },
                    { "authorContributorName", OwnerName(changeSet.Author) },
                    { "componentItemId", componentId }, { "componentName", componentId == null ? null : components[componentId].Name },
                    { "changes", new JArray(changes.GroupBy(c => Folder((string)c["pathHint"])).Select(folder => new JObject { { "path", folder.Key }, { "changes", new JArray(folder) } })) },
                    { "workItems", changeSet.Reasons.Length == 0 ? null : new JArray(changeSet.Reasons.Select(reason => new JObject { { "label", reason[0] } })) },
                };
            })))));
            daemon.Handle("GET shareablePath", r => Locked(() =>
            {
                Entry entry = entries.Where(e => e.Key.StartsWith(r["workspaceItemId"] + "|" + r["componentItemId"] + "|")).Select(e => e.Value)
                    .FirstOrDefault(e => e.ItemId == r["versionableItemId"]);
                return entry != null && File.Exists(Path.Combine(r["sandboxPath"], entry.Path.TrimStart('/'))) ? entry.Path : "";
            }));
            daemon.Handle("POST loadFileState", r => Locked(() =>
            {
                Entry entry = entries.Where(e => e.Key.Contains("|" + r["componentItemId"] + "|")).Select(e => e.Value).FirstOrDefault(e => e.ItemId == r["fileItemId"]);
                byte[] content = Find(contents, r["fileItemId"] + "|" + r["fileItemStateId"]);
                if (entry == null)
                {
                    throw new StandInException(HttpStatusCode.NotFound, "no file " + r["fileItemId"]);
                }
                string file = Path.Combine(r["sandboxPath"], entry.Path.TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, content);
                return new JObject();
            }));
            daemon.Handle("GET baselines", GetBaselines);
            daemon.Handle("POST deleteContent", r =>
            {
                if (!Locked(() => contents.ContainsKey(r["itemId"] + "|" + r["stateId"]) || entries.Values.Any(e => e.ItemId == r["itemId"] && e.StateId == r["stateId"])
                    || history.Any(h => h.Key.EndsWith("|" + r["itemId"]) && h.Value.Any(s => s.StateId == r["stateId"]))))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "no state " + r["stateId"] + " of item " + r["itemId"]);
                }
                DeleteContent(r["itemId"], r["stateId"], null, Millis(DateTime.UtcNow));
                return null;
            });
            return daemon;
        }

        /// <summary>The folder of a path ("/src/a.cs": "/src"; "/a.cs": "/").</summary>
        private static string Folder(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash <= 0 ? "/" : path.Substring(0, slash);
        }

        /// <summary>
        /// A state of the item made by the change set (as AddState), whose content is the text.
        /// </summary>
        public string AddFileState(string workspaceId, string componentId, string itemId, string changeSetId, string content)
        {
            string stateId = AddState(workspaceId, componentId, itemId, changeSetId);
            lock (entries) { contents[itemId + "|" + stateId] = Encoding.UTF8.GetBytes(content); }
            return stateId;
        }
    }
}
