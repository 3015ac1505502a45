// Part of the stand-in SCM daemon (SandboxDaemon.cs): checking in by path, the conflicts of the
// sandbox's components (resolved automatically, as merged or with the proposed versions),
// undoing checked-in changes, unloading components, the replacements of workspace updates, the
// paths that the sandbox's .jazzignore files ignore (read as scm.exe's stand-in reads them,
// stubs/scm/JazzIgnore.cs), the pending patches and their hunks and the locks
// on the files of the flow targets (held by the repository's PendingChangesService, with their
// streams' names from its SCM store), the properties
// of the sandbox's paths with their shares, and the shares out of sync with their workspaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class SandboxDaemon
    {
        private RepositoryServer server;
        private PendingChangesService repository;
        private string user;

        /// <summary>The replacements carried out, by "workspace|component|source" or "workspace|baseline or snapshot".</summary>
        public readonly List<string> Replaced = new List<string>();

        /// <summary>
        /// A conflict on the item at the path (below the sandbox), between the outgoing and the
        /// proposed change ("modify", "delete", "add", "move").
        /// </summary>
        public void AddConflict(string workspaceItemId, string componentItemId, string itemId, string path, string itemType, string outgoing, string proposed)
        {
            lock (workspaces)
            {
                Find(workspaceItemId, componentItemId).Conflicts.Add(new JObject { { "versionableItemId", itemId }, { "versionableItemType", itemType },
                    { "name", Path.GetFileName(path.TrimEnd('/')) }, { "pathHint", path }, { "conflictTypeOutgoing", outgoing }, { "conflictTypeProposed", proposed } });
            }
        }

        /// <summary>
        /// The daemon logs in to the repository as the user: its workspaces there are logged in,
        /// and the locks of their flow targets are read from the repository's lock store.
        /// </summary>
        public void LogIn(RepositoryServer server, PendingChangesService repository, string userId)
        {
            lock (workspaces)
            {
                this.server = server;
                this.repository = repository;
                user = userId;
                workspaces.Where(w => SameUrl(w.RepositoryUrl, server.Url)).ToList().ForEach(w => w.LoggedIn = true);
            }
        }

        /// <summary>The daemon's session with the repository ends.</summary>
        public void LogOut(string repositoryUrl)
        {
            lock (workspaces) { workspaces.Where(w => SameUrl(w.RepositoryUrl, repositoryUrl)).ToList().ForEach(w => w.LoggedIn = false); }
        }

        private static bool SameUrl(string one, string other)
        {
            return one != null && other != null && one.TrimEnd('/') == other.TrimEnd('/');
        }

        private Workspace FindWorkspace(string workspaceItemId)
        {
            Workspace workspace = workspaces.FirstOrDefault(w => w.Id == workspaceItemId);
            if (workspace == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, "No workspace " + workspaceItemId);
            }
            return workspace;
        }

        private static string[] Strings(JToken token)
        {
            return Array(token).Select(t => (string)t).ToArray();
        }

        private static bool Given(JToken parameter)
        {
            return parameter != null && parameter.Type != JTokenType.Null;
        }

        /// <summary>Whether the parameter is not given or names the value.</summary>
        private static bool Named(JToken parameter, string value)
        {
            return !Given(parameter) || (string)parameter == value || SameUrl((string)parameter, value);
        }

        /// <summary>
        /// Checks in the local changes at the paths (or below them) and of the versionables given,
        /// of the workspace and component when named, into the change set given or the current one.
        /// </summary>
        private JObject CheckInPaths(JObject parms)
        {
            string[] paths = Strings(parms["paths"]).Select(p => p.Trim('/')).ToArray();
            string[] items = Strings(parms["versionableItemIds"]);
            List<string> committed = new List<string>();
            foreach (Workspace workspace in workspaces.Where(w => Named(parms["repositoryUrl"], w.RepositoryUrl) && Named(parms["workspaceItemId"], w.Id)))
            {
                foreach (Component component in workspace.Components.Where(c => Named(parms["componentItemId"], c.Id)))
                {
                    List<JObject> changes = component.LocalChanges.Where(l => items.Contains((string)l["targetVersionableItemId"])
                        || paths.Any(p => p.Length == 0 || ((string)l["path"]).Trim('/') == p || ((string)l["path"]).Trim('/').StartsWith(p + "/"))).ToList();
                    if (changes.Count > 0)
                    {
                        committed.Add(CheckIn(component, changes, (string)parms["changeSetItemId"], false, null));
                    }
                }
            }
            return new JObject { { "cancelled", false }, { "changeSetsCommitted", new JArray(committed.Distinct()) } };
        }

        private static JObject Conflicted(Component component, JObject conflict)
        {
            return new JObject { { "componentItemId", component.Id }, { "versionableItemId", conflict["versionableItemId"] },
                { "path", new JObject { { "segments", new JArray(((string)conflict["pathHint"]).Trim('/').Split('/')) } } },
                { "versionableItemType", conflict["versionableItemType"] } };
        }

        /// <summary>The conflicts asked for (by workspace, component and versionable).</summary>
        private List<Tuple<Component, JObject>> Conflicts(JObject parms)
        {
            List<Tuple<Component, JObject>> asked = new List<Tuple<Component, JObject>>();
            foreach (JToken wanted in Array(Given(parms["conflicts"]) ? parms["conflicts"] : parms["conflictsToResolve"]))
            {
                Component component = Find((string)(Given(wanted["workspace"]) ? wanted["workspace"] : parms["workspace"])["workspaceItemId"], (string)wanted["componentItemId"]);
                JObject conflict = component.Conflicts.FirstOrDefault(c => (string)c["versionableItemId"] == (string)wanted["versionableItemId"]);
                if (conflict == null)
                {
                    throw new StandInException(HttpStatusCode.NotFound, "No conflict on " + wanted["versionableItemId"]);
                }
                asked.Add(Tuple.Create(component, conflict));
            }
            return asked;
        }

        /// <summary>Whether the proposed version's parent folder is missing in the sandbox.</summary>
        private bool NeedsParent(JObject conflict)
        {
            string parent = Path.GetDirectoryName(((string)conflict["pathHint"]).Trim('/'));
            return !String.IsNullOrEmpty(parent) && !Directory.Exists(Path.Combine(sandbox, parent));
        }

        private JObject EvaluateResolveWithProposed(JObject parms)
        {
            return new JObject { { "needParentForResolution", new JArray(Conflicts(parms).Where(c => NeedsParent(c.Item2)).Select(c => Conflicted(c.Item1, c.Item2))) } };
        }

        /// <summary>
        /// Resolves the conflicts asked for ("auto": those where both sides changed a file's
        /// content; "merged": with the content the sandbox has; "proposed": with the incoming
        /// version). The conflicts of the folders above them must go with them, and a file still
        /// holding merge markers is not merged: each stops the request unless its instruction
        /// says to continue. Content kept in the sandbox becomes a local change.
        /// </summary>
        private JObject Resolve(JObject parms, string how)
        {
            List<Tuple<Component, JObject>> asked = Conflicts(parms);
            List<Tuple<Component, JObject>> required = asked.SelectMany(a => a.Item1.Conflicts.Where(f => (string)f["versionableItemType"] == "folder"
                && ((string)a.Item2["pathHint"]).Trim('/').StartsWith(((string)f["pathHint"]).Trim('/') + "/")).Select(f => Tuple.Create(a.Item1, f)))
                .Where(r => !asked.Any(a => a.Item2 == r.Item2)).Distinct().ToList();
            if (required.Count > 0 && (string)parms["missingRequiredChangesInstruction"] != "continue")
            {
                return new JObject { { "missingRequiredChanges", new JArray(required.Select(r => Conflicted(r.Item1, r.Item2))) } };
            }
            asked.AddRange(required);
            List<Tuple<Component, JObject>> unmerged = asked.Where(a => File.Exists(Path.Combine(sandbox, ((string)a.Item2["pathHint"]).Trim('/')))
                && File.ReadAllText(Path.Combine(sandbox, ((string)a.Item2["pathHint"]).Trim('/'))).Contains("<<<<<<<")).ToList();
            if (how == "merged" && unmerged.Count > 0 && (string)parms["unmergedChangesInstruction"] != "continue")
            {
                return new JObject { { "unmergedChanges", new JArray(unmerged.Select(u => Conflicted(u.Item1, u.Item2))) } };
            }
            JToken[] placed = Array(parms["conflictsToResolve"]).Where(c => Given(c["newName"]) || Given(c["newParentFolderItemId"])).ToArray();
            if (how == "proposed" && asked.Any(a => NeedsParent(a.Item2) && !placed.Any(p => (string)p["versionableItemId"] == (string)a.Item2["versionableItemId"])))
            {
                throw new StandInException(HttpStatusCode.Conflict, "The proposed version has no parent folder in the workspace");
            }
            int resolved = 0;
            foreach (Tuple<Component, JObject> conflict in asked)
            {
                if (how == "auto" && !((string)conflict.Item2["versionableItemType"] == "file" && (string)conflict.Item2["conflictTypeOutgoing"] == "modify"
                    && (string)conflict.Item2["conflictTypeProposed"] == "modify"))
                {
                    continue;
                }
                conflict.Item1.Conflicts.Remove(conflict.Item2);
                resolved++;
                if (how != "proposed" && !conflict.Item1.LocalChanges.Any(l => (string)l["targetVersionableItemId"] == (string)conflict.Item2["versionableItemId"]))
                {
                    conflict.Item1.LocalChanges.Add(new JObject { { "targetVersionableItemId", conflict.Item2["versionableItemId"] }, { "path", conflict.Item2["pathHint"] },
                        { "name", conflict.Item2["name"] }, { "versionableItemType", conflict.Item2["versionableItemType"] }, { "contentType", true } });
                }
            }
            return how == "auto" ? new JObject { { "numberConflictsResolved", resolved } } : new JObject();
        }

        /// <summary>
        /// Takes the changes of the versionables (all when none are named) out of the outgoing
        /// change sets of the workspace.
        /// </summary>
        private JObject UndoCheckedIn(JObject parms)
        {
            Workspace workspace = FindWorkspace((string)parms["workspace"]["workspaceItemId"]);
            List<string> changed = new List<string>();
            foreach (JToken undo in Array(parms["changesToUndo"]))
            {
                string id = (string)undo["changeSetItemId"];
                ChangeSet changeSet = workspace.Components.SelectMany(c => c.Outgoing).FirstOrDefault(c => c.Id == id);
                if (changeSet == null)
                {
                    throw new StandInException(HttpStatusCode.NotFound, "No outgoing change set " + id);
                }
                string[] items = Strings(undo["versionableItemIds"]);
                string missing = items.FirstOrDefault(i => !changeSet.Changes.Any(f => (string)f["targetVersionableItemId"] == i));
                if (missing != null)
                {
                    throw new StandInException(HttpStatusCode.NotFound, "No change to " + missing + " in change set " + id);
                }
                changeSet.Changes.RemoveAll(f => items.Length == 0 || items.Contains((string)f["targetVersionableItemId"]));
                changed.Add(id);
            }
            return new JObject { { "cancelled", false }, { "changeSetsCommitted", new JArray(changed.Distinct()) } };
        }

        /// <summary>The changes the sandbox knows of the component: local and checked in.</summary>
        private static IEnumerable<JObject> Files(Component component)
        {
            return component.LocalChanges.Concat(component.Outgoing.Concat(component.Suspended).SelectMany(s => s.Changes));
        }

        /// <summary>The top folders of the sandbox that hold the component's files: its shares.</summary>
        private static IEnumerable<string> Roots(Component component)
        {
            return Files(component).Select(f => (string)f["path"]).Concat(component.Conflicts.Select(c => (string)c["pathHint"]))
                .Select(p => p.Trim('/').Split('/')[0]).Distinct();
        }

        /// <summary>
        /// The component's workspace changed in the repository beyond what the sandbox holds (as
        /// the work of another sandbox does): its shares are out of sync.
        /// </summary>
        public void ChangeInRepository(string workspaceItemId, string componentItemId)
        {
            lock (workspaces) { Find(workspaceItemId, componentItemId).OutOfSync = true; }
        }

        /// <summary>
        /// The shares of the loaded components chosen: a share a top folder of their files. The
        /// repository's id is known once the daemon has logged in to it.
        /// </summary>
        private IEnumerable<JObject> Shares(Func<Component, bool> chosen)
        {
            return workspaces.SelectMany(w => w.Components.Where(c => c.Loaded && chosen(c)).SelectMany(c => Roots(c).Select(root => new JObject
            {
                { "sandboxPath", sandbox }, { "path", new JObject { { "segments", new JArray(root) } } },
                { "repositoryId", server != null && SameUrl(w.RepositoryUrl, server.Url) ? server.RepositoryId : null }, { "repositoryURL", w.RepositoryUrl },
                { "contextItemId", w.Id }, { "contextName", w.Name }, { "isWorkspaceContext", true }, { "componentItemId", c.Id }, { "componentName", c.Name }
            })));
        }

        /// <summary>
        /// The properties of the path (relative to the sandbox): its share, and the item and its
        /// local change where the sandbox knows them. A path neither on disk nor known is not found.
        /// </summary>
        private JObject ResourceProperties(string path)
        {
            string relative = path.Trim('/');
            string full = Path.Combine(sandbox, relative);
            JObject share = Shares(c => true).FirstOrDefault(s => (string)s["path"]["segments"][0] == relative.Split('/')[0]);
            JObject file = workspaces.SelectMany(w => w.Components).Where(c => c.Loaded).SelectMany(Files).FirstOrDefault(f => ((string)f["path"]).Trim('/') == relative);
            if (file == null && !File.Exists(full) && !Directory.Exists(full))
            {
                throw new StandInException(HttpStatusCode.NotFound, "No resource " + path + " in the sandbox");
            }
            return new JObject
            {
                { "path", new JObject { { "sandboxPath", sandbox }, { "relativePath", new JObject { { "segments", new JArray(relative.Split('/')) } } } } },
                { "fullPath", full }, { "shared", share != null }, { "share", share }, { "itemId", file == null ? null : file["targetVersionableItemId"] },
                { "versionableItemType", file != null ? file["versionableItemType"] : File.Exists(full) ? "file" : "folder" },
                { "ignored", relative.Length > 0 && stubs.scm.JazzIgnore.IsIgnored(sandbox, relative) }, { "local", File.Exists(full) || Directory.Exists(full) },
                { "dirty", workspaces.SelectMany(w => w.Components).SelectMany(c => c.LocalChanges).Any(l => ((string)l["path"]).Trim('/') == relative) }
            };
        }

        /// <summary>
        /// Unloads the components of the workspace (all when none are named): the sandbox no
        /// longer tracks their changes, and their folders are deleted when asked.
        /// </summary>
        private JObject Unload(JObject parms)
        {
            Workspace workspace = FindWorkspace((string)parms["workspaceItemId"]);
            string[] ids = Strings(parms["componentItemIds"]);
            foreach (Component component in ids.Length == 0 ? workspace.Components.ToList() : ids.Select(id => Find(workspace.Id, id)).ToList())
            {
                if ((bool?)parms["deleteContent"] == true)
                {
                    foreach (string root in Roots(component))
                    {
                        string folder = Path.Combine(sandbox, root);
                        if (Directory.Exists(folder)) Directory.Delete(folder, true);
                        else if (File.Exists(folder)) File.Delete(folder);
                    }
                }
                component.Loaded = false;
                component.LocalChanges.Clear();
                component.Conflicts.Clear();
            }
            return null;
        }

        /// <summary>
        /// Carries out the replacements of a workspace update: a component replaced with the
        /// flow target's holds no outgoing change sets, with another workspace's of the sandbox
        /// holds those; replacing in the flow target takes the outgoing change sets there; a
        /// workspace replaced with the latest of its flow target holds none. The daemon holds no
        /// baselines or snapshots: those replacements are recorded.
        /// </summary>
        private void Replace(JObject parms)
        {
            foreach (JToken replace in Array(parms["replaceWithBaselines"]))
            {
                Replaced.Add(FindWorkspace((string)replace["workspace"]["workspaceItemId"]).Id + "|" + replace["baseline"]["baselineItemId"]);
            }
            foreach (JToken replace in Array(parms["replaceWithWorkspaces"]))
            {
                Workspace workspace = FindWorkspace((string)replace["workspace"]["workspaceItemId"]);
                string source = (string)replace["sourceWorkspace"]["workspaceItemId"];
                if (!SameUrl((string)replace["sourceWorkspace"]["repositoryUrl"], workspace.RepositoryUrl))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "No workspace " + source + " in repository " + replace["sourceWorkspace"]["repositoryUrl"]);
                }
                foreach (string id in Strings(replace["componentItemIds"]))
                {
                    Component component = Find(workspace.Id, id);
                    List<ChangeSet> now = source == workspace.TargetId ? new List<ChangeSet>() : Find(source, id).Outgoing.ToList();
                    component.Outgoing.Clear();
                    component.Outgoing.AddRange(now);
                    component.Current = null;
                    Replaced.Add(workspace.Id + "|" + id + "|" + source);
                }
            }
            foreach (JToken replace in Array(parms["replaceWorkspaces"]))
            {
                Workspace workspace = FindWorkspace((string)replace["workspace"]["workspaceItemId"]);
                bool latest = (bool?)replace["latest"] == true;
                if (latest)
                {
                    workspace.Components.ForEach(c => { c.Outgoing.Clear(); c.Current = null; });
                }
                Replaced.Add(workspace.Id + "|" + (latest ? workspace.TargetId : (string)replace["snapshotItemId"]));
            }
            foreach (JToken replace in Array(parms["replaceInFlowTarget"]))
            {
                Workspace workspace = FindWorkspace((string)replace["workspace"]["workspaceItemId"]);
                foreach (string id in Strings(replace["componentItemIds"]))
                {
                    Component component = Find(workspace.Id, id);
                    Delivered.AddRange(component.Outgoing.Select(s => workspace.TargetId + "|" + s.Id));
                    component.Outgoing.Clear();
                    component.Current = null;
                    Replaced.Add(workspace.TargetId + "|" + id + "|" + workspace.Id);
                }
            }
        }

        /// <summary>
        /// The pending patches accepted from the repository (not merged yet), each as a change set
        /// named by the comments of its change sets, with the changes of those the sandbox holds.
        /// </summary>
        private IEnumerable<JObject> PendingPatches(string repositoryUrl)
        {
            foreach (KeyValuePair<string, string> patch in Patches.Where(p => SameUrl(patchRepositories[p.Key], repositoryUrl)))
            {
                string[] ids = patch.Value.Replace(" reversed", "").Split(',');
                ChangeSet all = new ChangeSet();
                List<string> comments = new List<string>();
                foreach (string id in ids)
                {
                    ChangeSet changeSet = workspaces.SelectMany(w => w.Components).SelectMany(c => c.Outgoing.Concat(c.Suspended)).FirstOrDefault(c => c.Id == id);
                    comments.Add(changeSet == null ? id : changeSet.Comment);
                    all.Changes.AddRange(changeSet == null ? new List<JObject>() : changeSet.Changes);
                }
                yield return new JObject { { "changeSetItemId", patch.Key }, { "changeSetComment", String.Join(", ", comments) }, { "repositoryUrl", repositoryUrl },
                    { "changes", Changes(all) } };
            }
        }

        /// <summary>
        /// Merges the pending patches: each change of their change sets is a hunk, matched when
        /// its file is in the sandbox and failed when not (a change set the sandbox does not
        /// hold brings hunks that cannot be placed).
        /// </summary>
        private JObject MergePatches(string[] ids)
        {
            bool matched = false, failed = false;
            foreach (string id in ids)
            {
                foreach (string changeSetId in Patches[id].Replace(" reversed", "").Split(','))
                {
                    ChangeSet changeSet = workspaces.SelectMany(w => w.Components).SelectMany(c => c.Outgoing.Concat(c.Suspended)).FirstOrDefault(c => c.Id == changeSetId);
                    failed |= changeSet == null;
                    foreach (JObject change in changeSet == null ? new List<JObject>() : changeSet.Changes)
                    {
                        bool there = File.Exists(Path.Combine(sandbox, ((string)change["path"]).Trim('/')));
                        matched |= there;
                        failed |= !there;
                    }
                }
                Patches.Remove(id);
            }
            return new JObject { { "someHunksFailed", failed }, { "someHunksMatched", matched } };
        }

        /// <summary>
        /// The locks on files of the flow targets of the workspaces whose repository the daemon
        /// is logged in to, as the repository holds them; the file is named and placed in the
        /// sandbox where the sandbox knows it.
        /// </summary>
        private JObject LockedResources()
        {
            JArray found = new JArray();
            if (repository != null)
            {
                lock (repository.Locks)
                {
                    foreach (KeyValuePair<string, string> held in repository.Locks)
                    {
                        string[] key = held.Key.Split('|');
                        Workspace workspace = workspaces.FirstOrDefault(w => w.LoggedIn && SameUrl(w.RepositoryUrl, server.Url) && w.TargetId == key[0]);
                        if (workspace == null)
                        {
                            continue;
                        }
                        Component component = workspace.Components.FirstOrDefault(c => c.Id == key[1]);
                        JObject file = component == null ? null : Files(component).FirstOrDefault(f => (string)f["targetVersionableItemId"] == key[2]);
                        string path = file == null ? null : ((string)file["path"]).Trim('/');
                        JObject holder = server.Contributor(held.Value);
                        found.Add(new JObject
                        {
                            { "lockedShareable", path != null && File.Exists(Path.Combine(sandbox, path))
                                ? new JObject { { "sandboxPath", sandbox }, { "relativePath", new JObject { { "segments", new JArray(path.Split('/')) } } } } : null },
                            { "fileItemId", key[2] }, { "fileName", file == null ? null : file["name"] }, { "componentItemId", key[1] },
                            { "componentName", component == null ? null : component.Name }, { "streamItemId", key[0] }, { "streamName", repository.StreamName(key[0]) },
                            { "contributorItemId", holder["itemId"] }, { "contributorName", holder["name"] }, { "userLock", held.Value == user }
                        });
                    }
                }
            }
            return new JObject { { "lockedShareables", found } };
        }
    }
}
