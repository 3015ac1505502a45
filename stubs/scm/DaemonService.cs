// The REST calls of the stand-in SCM daemon (see Program.cs), answered over HTTP on the daemon's
// port: what the sandbox explorer and the sync cache ask of a sandbox. Its state is in the
// sandbox's metadata folder: ".jazz5/shares.txt" holds one line a shared folder (path TAB
// repository TAB workspace id TAB workspace name TAB component id TAB component name TAB the
// repository's id, as its server information gives it at the share TAB the workspace's flow
// target: the seed it was created from, or that of an earlier share of the workspace; its name
// is asked of the repository, empty without a kept login), and ".jazz5/states.txt" one line a shared file
// or folder as it was shared or last checked in (path TAB item id TAB size TAB last write time,
// and for a checked-in change TAB its outgoing change set TAB add, modify or delete), against
// which the local changes are found; ".jazz5/content/" holds each file's content in that state,
// which undo puts back (the last write time is the state's id; an entry added and not checked in
// has an item id made from its path, which its check-in keeps). Ignore rules are read from and
// written to the ".jazzignore" files of the sandbox ("core.ignore" for the folder's own entries,
// "core.ignore.recursive" for all below it, each pattern in braces; read in JazzIgnore.cs); an
// ignored file inside a share is still shared. The locks are on the repository: the daemon logs in
// there with the login that "scm login" keeps (Program.cs) and asks for those of the shares' flow
// targets, and for the flow targets' names; with that login a share into a new workspace or
// component creates it there, and a share whose component its workspace there no longer holds is
// out of sync. The daemon takes no change set in as a patch, so it has no pending patches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace stubs.scm
{
    class DaemonService
    {
        private const string SERVICE = "/service/com.ibm.team.filesystem.client.internal.rest.IFilesystemRestClient/";

        private readonly string sandbox;
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public DaemonService(string sandbox)
        {
            this.sandbox = sandbox;
        }

        private string SharesFile { get { return Path.Combine(sandbox, ".jazz5", "shares.txt"); } }
        private string StatesFile { get { return Path.Combine(sandbox, ".jazz5", "states.txt"); } }

        private string ContentFile(string itemId)
        {
            return Path.Combine(sandbox, ".jazz5", "content", itemId);
        }

        /// <summary>Reads the request that starts with the line and writes its answer.</summary>
        public void Answer(string requestLine, StreamReader reader, NetworkStream stream)
        {
            string[] parts = requestLine.Split(' ');
            int length = 0;
            string header;
            while (!string.IsNullOrEmpty(header = reader.ReadLine()))
            {
                if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(header.Substring(15).Trim());
                }
            }
            char[] body = new char[length];
            int read = 0;
            while (read < length)
            {
                int n = reader.Read(body, read, length - read);
                if (n <= 0) break;
                read += n;
            }
            string path = parts[1];
            int question = path.IndexOf('?');
            Dictionary<string, List<string>> query = ParseQuery(question < 0 ? "" : path.Substring(question + 1));
            path = question < 0 ? path : path.Substring(0, question);
            Dictionary<string, object> posted = length > 0 ? json.Deserialize<Dictionary<string, object>>(new string(body, 0, read)) : new Dictionary<string, object>();

            int status = 200;
            object answer = null;
            try
            {
                string resource = path.StartsWith(SERVICE) ? path.Substring(SERVICE.Length) : null;
                switch (parts[0] + " " + resource)
                {
                    case "GET resourceProperties":
                        answer = (query.ContainsKey("paths") ? query["paths"] : new List<string>()).Select(ResourceProperties).ToArray();
                        break;
                    case "GET syncView":
                        answer = SyncView();
                        break;
                    case "GET ignoredPaths":
                        answer = JazzIgnore.IgnoredPaths(sandbox);
                        break;
                    case "GET outOfSyncShares":
                        answer = OutOfSyncShares();
                        break;
                    case "GET pendingPatches":
                        // This daemon takes no change set in as a patch (it answers no accept as
                        // patch), so it holds none waiting to be merged.
                        answer = new Dictionary<string, object> { { "patches", new object[0] } };
                        break;
                    case "GET lockedResources":
                        answer = new Dictionary<string, object> { { "lockedShareables", LockedResources() } };
                        break;
                    case "POST share":
                        answer = Share(posted);
                        break;
                    case "POST disconnect":
                        Disconnect(Strings(posted, "paths"));
                        break;
                    case "POST renameShare":
                        RenameShare(posted);
                        break;
                    case "POST move":
                        Move((string)posted["path"], (string)posted["newPath"]);
                        break;
                    case "POST refresh":
                        break;
                    case "POST checkIn":
                        answer = CheckIn(Strings(posted, "paths"), Value(posted, "changeSetItemId"));
                        break;
                    case "POST undoLocalChanges":
                        UndoLocalChanges(posted);
                        answer = new Dictionary<string, object> { { "cancelled", false } };
                        break;
                    case "POST addIgnoreRules":
                        IgnoreRules(posted, true);
                        break;
                    case "POST removeIgnoreRules":
                        IgnoreRules(posted, false);
                        break;
                    case "POST moveInRepository":
                        MoveInRepository(posted);
                        answer = new Dictionary<string, object>();
                        break;
                    case "POST deleteShares":
                        DeleteShares(Strings(posted, "paths"));
                        break;
                    default:
                        status = 404;
                        break;
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = new Dictionary<string, object> { { "errorMessage", e.Message } };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "" : json.Serialize(answer));
            string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Internal Server Error") + "\r\n"
                + "Content-Type: application/json; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static Dictionary<string, List<string>> ParseQuery(string query)
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                string value = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1));
                if (!result.ContainsKey(name)) result[name] = new List<string>();
                result[name].Add(value);
            }
            return result;
        }

        private static string[] Strings(Dictionary<string, object> posted, string name)
        {
            object value;
            return posted.TryGetValue(name, out value) && value is System.Collections.IEnumerable && !(value is string)
                ? ((System.Collections.IEnumerable)value).Cast<object>().Select(o => (string)o).ToArray() : new string[0];
        }

        private static string Value(Dictionary<string, object> posted, string name)
        {
            object value;
            return posted.TryGetValue(name, out value) ? value as string : null;
        }

        private static IEnumerable<Dictionary<string, object>> Objects(Dictionary<string, object> posted, string name)
        {
            object value;
            return posted.TryGetValue(name, out value) && value is System.Collections.IEnumerable
                ? ((System.Collections.IEnumerable)value).OfType<Dictionary<string, object>>() : new Dictionary<string, object>[0];
        }

        /// <summary>The column of a line of the state files; empty where an older line has none.</summary>
        private static string Column(string[] line, int index)
        {
            return index < line.Length ? line[index] : "";
        }

        private static bool Below(string path, string root)
        {
            return path == root || path.StartsWith(root + "/");
        }

        private string Full(string relative)
        {
            return Path.Combine(sandbox, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        private string Relative(string full)
        {
            return full.Substring(sandbox.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/');
        }

        private List<string[]> Shares()
        {
            return File.Exists(SharesFile) ? File.ReadAllLines(SharesFile).Select(l => l.Split('\t')).ToList() : new List<string[]>();
        }

        private Dictionary<string, string[]> States()
        {
            return File.Exists(StatesFile) ? File.ReadAllLines(StatesFile).Select(l => l.Split('\t')).ToDictionary(s => s[0], s => s) : new Dictionary<string, string[]>();
        }

        private string[] ShareOf(string relative)
        {
            return Shares().FirstOrDefault(s => Below(relative, s[0]));
        }

        private void WriteShares(IEnumerable<string[]> shares)
        {
            File.WriteAllLines(SharesFile, shares.Select(s => string.Join("\t", s)).ToArray());
        }

        private void WriteStates(IEnumerable<string[]> states)
        {
            File.WriteAllLines(StatesFile, states.Select(s => string.Join("\t", s)).ToArray());
        }

        /// <summary>Keeps the file's content as its item has it now.</summary>
        private void SaveContent(string relative, string itemId)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ContentFile(itemId)));
            File.Copy(Full(relative), ContentFile(itemId), true);
        }

        /// <summary>Whether the file differs from the state recorded for it.</summary>
        private bool Changed(string relative, string[] state)
        {
            return File.Exists(Full(relative)) && !Entry(new FileInfo(Full(relative)), relative, state[1]).SequenceEqual(state.Take(4));
        }

        private bool Exists(string relative)
        {
            return File.Exists(Full(relative)) || Directory.Exists(Full(relative));
        }

        private bool IsIgnored(string relative)
        {
            return JazzIgnore.IsIgnored(sandbox, relative);
        }

        private static string[] Entry(FileSystemInfo info, string relative, string itemId)
        {
            FileInfo file = info as FileInfo;
            return new[] { relative, itemId, file == null ? "" : file.Length.ToString(), file == null ? "" : file.LastWriteTimeUtc.Ticks.ToString() };
        }

        private Dictionary<string, object> ShareDTO(string[] share)
        {
            return new Dictionary<string, object> {
                { "sandboxPath", sandbox }, { "path", new Dictionary<string, object> { { "segments", share[0].Split('/') } } },
                { "repositoryId", Column(share, 6).Length == 0 ? null : share[6] },
                { "repositoryURL", share[1] }, { "contextItemId", share[2] }, { "contextName", share[3] }, { "isWorkspaceContext", true },
                { "componentItemId", share[4] }, { "componentName", share[5] } };
        }

        private Dictionary<string, object> ResourceProperties(string relative)
        {
            string full = Full(relative);
            bool isFile = File.Exists(full);
            string[] share = ShareOf(relative);
            string[] state;
            States().TryGetValue(relative, out state);
            bool ignored = IsIgnored(relative);
            Dictionary<string, object> result = new Dictionary<string, object> {
                { "path", new Dictionary<string, object> { { "sandboxPath", sandbox }, { "relativePath", new Dictionary<string, object> { { "segments", relative.Split('/') } } } } },
                { "fullPath", full }, { "shared", share != null }, { "ignored", ignored },
                { "local", isFile || Directory.Exists(full) }, { "remote", state != null && Column(state, 5) != "delete" },
                { "versionableItemType", isFile ? "file" : "folder" },
                { "dirty", state != null && Changed(relative, state) } };
            if (share != null)
            {
                result["share"] = ShareDTO(share);
                if (state != null)
                {
                    result["itemId"] = state[1];
                    result["stateId"] = state[3];
                }
            }
            return result;
        }

        /// <summary>
        /// Shares the folders: records the share and the state of each entry below them that no
        /// ignore rule covers (those stay out of the workspace). A new
        /// workspace (flowing to the seed) or component is created in the repository with the kept
        /// login; without one, only the sandbox knows it.
        /// </summary>
        private Dictionary<string, object> Share(Dictionary<string, object> posted)
        {
            string workspaceId = Value(posted, "workspaceItemId");
            string workspaceName = Value(posted, "newWorkspaceName") ?? workspaceId;
            string componentId = Value(posted, "componentItemId");
            string componentName = Value(posted, "newComponentName") ?? componentId;
            CookieContainer session = workspaceId != null && componentId != null ? null : Session(Value(posted, "repositoryUrl") ?? "");
            if (session != null)
            {
                Dictionary<string, object> details = CreateInRepository(Value(posted, "repositoryUrl"), session, workspaceId, workspaceName,
                    Value(posted, "seedWorkspaceItemId"), componentId, componentName);
                workspaceId = (string)details["itemId"];
                componentId = componentId ?? ((object[])details["components"]).Cast<Dictionary<string, object>>().Last(c => Value(c, "name") == componentName)["itemId"] as string;
            }
            workspaceId = workspaceId ?? "_" + Guid.NewGuid().ToString("N");
            componentId = componentId ?? "_" + Guid.NewGuid().ToString("N");
            workspaceName = workspaceName ?? workspaceId;
            componentName = componentName ?? componentId;
            List<string> shares = File.Exists(SharesFile) ? File.ReadAllLines(SharesFile).ToList() : new List<string>();
            List<string> states = File.Exists(StatesFile) ? File.ReadAllLines(StatesFile).ToList() : new List<string>();
            List<object> created = new List<object>();
            string repositoryUrl = Value(posted, "repositoryUrl");
            string repositoryId = RepositoryId(repositoryUrl);
            string[] earlier = Shares().FirstOrDefault(s => s[2] == workspaceId && Column(s, 7).Length > 0);
            string flowTarget = Value(posted, "seedWorkspaceItemId") ?? (earlier == null ? "" : earlier[7]);
            foreach (string root in Strings(posted, "paths"))
            {
                if (!Directory.Exists(Full(root)))
                {
                    throw new DirectoryNotFoundException("No folder " + root + " in the sandbox.");
                }
                string[] share = { root, repositoryUrl, workspaceId, workspaceName, componentId, componentName, repositoryId, flowTarget };
                shares.Add(string.Join("\t", share));
                states.Add(string.Join("\t", Entry(new DirectoryInfo(Full(root)), root, "_" + Guid.NewGuid().ToString("N"))));
                foreach (string entry in Directory.GetFileSystemEntries(Full(root), "*", SearchOption.AllDirectories).Where(e => !IsIgnored(Relative(e))))
                {
                    FileSystemInfo info = File.Exists(entry) ? new FileInfo(entry) : new DirectoryInfo(entry);
                    string itemId = "_" + Guid.NewGuid().ToString("N");
                    states.Add(string.Join("\t", Entry(info, Relative(entry), itemId)));
                    if (info is FileInfo)
                    {
                        SaveContent(Relative(entry), itemId);
                    }
                }
                created.Add(ShareDTO(share));
            }
            File.WriteAllLines(SharesFile, shares.ToArray());
            File.WriteAllLines(StatesFile, states.ToArray());
            return new Dictionary<string, object> {
                { "Workspace", new Dictionary<string, object> { { "itemId", workspaceId }, { "name", workspaceName } } },
                { "Component", new Dictionary<string, object> { { "itemId", componentId }, { "name", componentName } } },
                { "Shares", created } };
        }

        /// <summary>
        /// Creates the new workspace (with the new component, or the component as the seed holds
        /// it, and the seed as its flow target) or the new component of the workspace in the
        /// repository, as the file system service creates them; answers the workspace's details.
        /// </summary>
        private Dictionary<string, object> CreateInRepository(string repositoryUrl, CookieContainer session, string workspaceId, string workspaceName,
            string seed, string componentId, string componentName)
        {
            string service = repositoryUrl.TrimEnd('/') + "/service/com.ibm.team.filesystem.service.internal.rest.IFilesystemRestService/";
            if (workspaceId != null)
            {
                return (Dictionary<string, object>)Ask(service + "createComponents", session,
                    json.Serialize(new Dictionary<string, object> { { "workspaceItemId", workspaceId }, { "componentNames", new[] { componentName } } }), "application/json");
            }
            Dictionary<string, object> save = new Dictionary<string, object> { { "name", workspaceName }, { "stream", false } };
            if (componentId == null)
            {
                save["componentsToCreate"] = new[] { componentName };
            }
            else
            {
                save["componentsToAdd"] = new[] { new Dictionary<string, object> {
                    { "repositoryUrl", repositoryUrl }, { "itemId", seed }, { "itemTypeId", "workspace" }, { "componentItemId", componentId } } };
            }
            if (seed != null)
            {
                save["flowTargets"] = new[] { new Dictionary<string, object> {
                    { "repositoryUrl", repositoryUrl }, { "workspaceItemId", seed }, { "defaultFlow", true }, { "currentFlow", true } } };
            }
            return (Dictionary<string, object>)Ask(service + "saveWorkspace", session, json.Serialize(save), "application/json");
        }

        /// <summary>
        /// Renames the root folder of the share (its item id given) of the component in the
        /// workspace, in the sandbox and in the state the workspace has.
        /// </summary>
        private void RenameShare(Dictionary<string, object> posted)
        {
            List<string[]> shares = Shares();
            Dictionary<string, string[]> states = States();
            string itemId = Value(posted, "versionableItemId");
            string[] share = shares.FirstOrDefault(s => s[2] == Value(posted, "workspaceItemId") && s[4] == Value(posted, "componentItemId")
                && states.ContainsKey(s[0]) && states[s[0]][1] == itemId);
            if (share == null)
            {
                throw new InvalidOperationException("No share with the root folder " + itemId + " in the sandbox.");
            }
            string from = share[0];
            string to = from.Substring(0, from.LastIndexOf('/') + 1) + Value(posted, "newName");
            Move(from, to);
            share[0] = to;
            WriteShares(shares);
            WriteStates(states.Values.Select(s => Below(s[0], from) ? new[] { to + s[0].Substring(from.Length) }.Concat(s.Skip(1)).ToArray() : s).ToList());
        }

        /// <summary>
        /// The shares whose component the workspace no longer holds in the repository, asked with
        /// the kept login (a repository without one, or a workspace it does not answer, is not asked
        /// further).
        /// </summary>
        private List<object> OutOfSyncShares()
        {
            List<object> found = new List<object>();
            foreach (IGrouping<string, string[]> workspace in Shares().GroupBy(s => s[1] + "\t" + s[2]))
            {
                string repositoryUrl = workspace.First()[1];
                try
                {
                    CookieContainer session = Session(repositoryUrl);
                    if (session == null) continue;
                    object[] flows = (object[])((Dictionary<string, object>)Ask(repositoryUrl.TrimEnd('/') + "/service/com.ibm.team.scm.common.internal.rest.IScmRichClientRestService/workspace?workspaceItemId="
                        + Uri.EscapeDataString(workspace.First()[2]), session))["currentComponentFlows"];
                    string[] held = flows.Cast<Dictionary<string, object>>().Select(f => Value((Dictionary<string, object>)f["component"], "itemId")).ToArray();
                    found.AddRange(workspace.Where(s => !held.Contains(s[4])).Select(s => (object)ShareDTO(s)));
                }
                catch (WebException)
                {
                }
            }
            return found;
        }

        private void Disconnect(string[] roots)
        {
            Func<string, bool> below = path => roots.Any(root => Below(path, root));
            WriteShares(Shares().Where(s => !below(s[0])));
            WriteStates(States().Values.Where(s => !below(s[0])));
        }

        private void Move(string from, string to)
        {
            if (File.Exists(Full(from))) File.Move(Full(from), Full(to));
            else Directory.Move(Full(from), Full(to));
        }

        /// <summary>
        /// The repository's id, as the server information that it answers gives it; empty when
        /// the repository does not answer.
        /// </summary>
        private string RepositoryId(string repositoryUrl)
        {
            if (string.IsNullOrEmpty(repositoryUrl)) return "";
            try
            {
                return Value((Dictionary<string, object>)Ask(repositoryUrl.TrimEnd('/')
                    + "/service/com.ibm.team.repository.service.internal.IRepositoryRestService/serverInformation", null), "repositoryId") ?? "";
            }
            catch (WebException)
            {
                return "";
            }
        }

        /// <summary>
        /// The answer of the repository to the request (a form is posted) in the session, read as JSON.
        /// </summary>
        private object Ask(string url, CookieContainer session, string form = null, string contentType = "application/x-www-form-urlencoded")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = session;
            request.Accept = "application/json";
            request.Timeout = 5000;
            if (form != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = contentType;
                using (Stream body = request.GetRequestStream()) body.Write(bytes, 0, bytes.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string text = reader.ReadToEnd();
                return text.Length == 0 ? null : json.DeserializeObject(text);
            }
        }

        /// <summary>
        /// A session with the repository, logged in with the login that "scm login" keeps for it;
        /// none without a kept login.
        /// </summary>
        private CookieContainer Session(string repositoryUrl)
        {
            string[] login = Program.KeptLogin(repositoryUrl);
            if (login == null) return null;
            CookieContainer session = new CookieContainer();
            Ask(repositoryUrl.TrimEnd('/') + "/j_security_check", session, "j_username=" + Uri.EscapeDataString(login[1]) + "&j_password=" + Uri.EscapeDataString(login[2]));
            return session;
        }

        /// <summary>
        /// The name of the workspace or stream, as the repository gives it in a session of the kept
        /// login; empty without a kept login or an answer.
        /// </summary>
        private string WorkspaceName(string repositoryUrl, string itemId)
        {
            try
            {
                CookieContainer session = Session(repositoryUrl);
                return session == null ? "" : Value((Dictionary<string, object>)Ask(repositoryUrl.TrimEnd('/')
                    + "/service/com.ibm.team.scm.common.internal.rest.IScmRichClientRestService/workspace?workspaceItemId=" + Uri.EscapeDataString(itemId), session), "name") ?? "";
            }
            catch (WebException)
            {
                return "";
            }
        }

        /// <summary>
        /// The locks on files of the flow targets of the shares, as the repository of each holds
        /// them: the daemon logs in with the login that "scm login" keeps for the repository (one
        /// without a kept login is not asked) and asks for the locks in the flow targets; those on
        /// files that the sandbox holds are its locked shareables.
        /// </summary>
        private List<object> LockedResources()
        {
            Dictionary<string, string[]> states = States();
            List<object> found = new List<object>();
            foreach (IGrouping<string, string[]> shares in Shares().Where(s => Column(s, 7).Length > 0).GroupBy(s => s[1]))
            {
                CookieContainer session = Session(shares.Key);
                if (session == null) continue;
                string url = shares.Key.TrimEnd('/') + "/service/";
                string user = Value((Dictionary<string, object>)Ask(url + "com.ibm.team.repository.service.internal.IRepositoryRestService/currentContributor", session), "itemId");
                object[] streams = (object[])Ask(url + "com.ibm.team.scm.common.internal.rest2.IScmRestService/findLocks?"
                    + string.Join("&", shares.Select(s => "streamItemIds=" + Uri.EscapeDataString(s[7])).Distinct().ToArray()), session);
                var locks = (from Dictionary<string, object> stream in streams
                             from Dictionary<string, object> component in (object[])stream["componentLocks"]
                             from Dictionary<string, object> holder in (object[])component["contributorLocks"]
                             from Dictionary<string, object> file in (object[])holder["versionables"]
                             select new { Stream = (Dictionary<string, object>)stream["workspace"], Component = (Dictionary<string, object>)component["component"],
                                 Holder = (Dictionary<string, object>)holder["contributor"], File = file }).ToList();
                object[] names = locks.Count == 0 ? new object[0] : (object[])((Dictionary<string, object>)Ask(url + "com.ibm.team.scm.common.internal.rest.IScmRichClientRestService/contributors?"
                    + string.Join("&", locks.Select(l => "contributorItemIds=" + Uri.EscapeDataString((string)l.Holder["itemId"])).Distinct().ToArray()), session))["contributors"];
                Dictionary<string, string> streamNames = locks.Select(l => (string)l.Stream["itemId"]).Distinct().ToDictionary(id => id, id => WorkspaceName(shares.Key, id));
                foreach (var held in locks)
                {
                    string streamId = (string)held.Stream["itemId"], componentId = (string)held.Component["itemId"], fileId = (string)held.File["itemId"];
                    string[][] of = shares.Where(s => s[7] == streamId && s[4] == componentId).ToArray();
                    string[] state = states.Values.FirstOrDefault(s => s[1] == fileId && of.Any(share => Below(s[0], share[0])));
                    if (state == null) continue;
                    Dictionary<string, object> holder = names.Cast<Dictionary<string, object>>().First(n => Value(n, "itemId") == (string)held.Holder["itemId"]);
                    found.Add(new Dictionary<string, object> {
                        { "lockedShareable", new Dictionary<string, object> { { "sandboxPath", sandbox }, { "relativePath", new Dictionary<string, object> { { "segments", state[0].Split('/') } } } } },
                        { "fileItemId", fileId }, { "fileName", state[0].Substring(state[0].LastIndexOf('/') + 1) },
                        { "componentItemId", componentId }, { "componentName", of[0][5] }, { "streamItemId", streamId }, { "streamName", streamNames[streamId] },
                        { "contributorItemId", holder["itemId"] }, { "contributorName", holder["name"] }, { "userLock", Value(holder, "itemId") == user } });
                }
            }
            return found;
        }

        /// <summary>
        /// The local changes of the share against the recorded states: each changed, added or
        /// deleted entry with its state (none when added).
        /// </summary>
        private List<KeyValuePair<string, string[]>> LocalChanges(string[] share, Dictionary<string, string[]> states)
        {
            List<KeyValuePair<string, string[]>> changes = new List<KeyValuePair<string, string[]>>();
            string root = Full(share[0]);
            IEnumerable<string> here = Directory.Exists(root) ? Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories).Select(Relative) : new string[0];
            foreach (string relative in here.Where(r => !IsIgnored(r)))
            {
                string[] state;
                if (!states.TryGetValue(relative, out state) || Changed(relative, state))
                {
                    changes.Add(new KeyValuePair<string, string[]>(relative, state));
                }
            }
            // A deletion that is checked in is no local change.
            foreach (string[] state in states.Values.Where(s => s[0].StartsWith(share[0] + "/") && Column(s, 5) != "delete" && !Exists(s[0])))
            {
                changes.Add(new KeyValuePair<string, string[]>(state[0], state));
            }
            return changes;
        }

        /// <summary>
        /// The shares by workspace and component, each with its flow target, its local changes
        /// against the state it was shared or last checked in in (changed, added and deleted
        /// files), and its outgoing change set with the changes checked in.
        /// </summary>
        private Dictionary<string, object> SyncView()
        {
            Dictionary<string, string[]> states = States();
            List<object> workspaces = new List<object>();
            foreach (IGrouping<string, string[]> workspace in Shares().GroupBy(s => s[2]))
            {
                string[] any = workspace.First();
                string target = workspace.Select(s => Column(s, 7)).FirstOrDefault(t => t.Length > 0);
                string targetName = target == null ? null : WorkspaceName(any[1], target);
                List<object> components = new List<object>();
                foreach (IGrouping<string, string[]> component in workspace.GroupBy(s => s[4]))
                {
                    List<object> unresolved = new List<object>();
                    foreach (string[] share in component)
                    {
                        List<object> changes = LocalChanges(share, states).Select(c => (object)LocalChange(c.Key, c.Value,
                            Exists(c.Key) ? File.Exists(Full(c.Key)) : c.Value[2].Length > 0, !Exists(c.Key))).ToList();
                        if (changes.Count > 0)
                        {
                            unresolved.Add(new Dictionary<string, object> { { "path", share[0] }, { "localChanges", changes } });
                        }
                    }
                    string[] first = component.First();
                    List<object> outgoing = states.Values.Where(s => Column(s, 4).Length > 0 && component.Any(share => Below(s[0], share[0])))
                        .GroupBy(s => s[4]).Select(changeSet => (object)OutgoingChangeSet(first, changeSet)).ToList();
                    components.Add(new Dictionary<string, object> { { "componentItemId", first[4] }, { "componentName", first[5] }, { "loaded", true },
                        { "targetWorkspaceItemId", target }, { "targetWorkspaceName", targetName }, { "targetRepositoryUrl", target == null ? null : any[1] },
                        { "currentOutgoingChangeSetItemId", outgoing.Count == 0 ? null : ((Dictionary<string, object>)outgoing[0])["changeSetItemId"] },
                        { "outgoingChangeSetsAfterBasis", outgoing }, { "unresolved", unresolved } });
                }
                workspaces.Add(new Dictionary<string, object> { { "workspaceItemId", any[2] }, { "workspaceName", any[3] }, { "repositoryUrl", any[1] },
                    { "targetWorkspaceItemId", target }, { "targetWorkspaceName", targetName }, { "targetRepositoryUrl", target == null ? null : any[1] },
                    { "components", components } });
            }
            return new Dictionary<string, object> { { "workspaces", workspaces } };
        }

        /// <summary>The change set with its checked-in changes, by folder.</summary>
        private static Dictionary<string, object> OutgoingChangeSet(string[] share, IGrouping<string, string[]> changeSet)
        {
            return new Dictionary<string, object> {
                { "changeSetItemId", changeSet.Key }, { "repositoryUrl", share[1] }, { "componentItemId", share[4] }, { "componentName", share[5] }, { "isActive", true },
                { "changes", changeSet.GroupBy(s => s[0].Substring(0, Math.Max(s[0].LastIndexOf('/'), 0))).Select(folder => new Dictionary<string, object> {
                    { "path", folder.Key },
                    { "changes", folder.Select(s => new Dictionary<string, object> {
                        { "versionableItemId", s[1] }, { "versionableName", s[0].Substring(s[0].LastIndexOf('/') + 1) },
                        { "versionableItemType", s[2].Length > 0 ? "file" : "folder" }, { "pathHint", s[0] }, { "afterStateId", s[3] },
                        { "addType", s[5] == "add" }, { "deleteType", s[5] == "delete" }, { "modifyType", s[5] == "modify" } }).ToArray() } }).ToArray() } };
        }

        /// <summary>
        /// Checks in the local changes at or below the paths: each takes its new state into its
        /// component's outgoing change set (the one named, else the one the component has, else a
        /// new one).
        /// </summary>
        private Dictionary<string, object> CheckIn(string[] paths, string changeSetItemId)
        {
            Dictionary<string, string[]> states = States();
            List<string[]> shares = Shares();
            if (changeSetItemId != null && !states.Values.Any(s => Column(s, 4) == changeSetItemId))
            {
                throw new InvalidOperationException("No outgoing change set " + changeSetItemId + " in the sandbox.");
            }
            HashSet<string> committed = new HashSet<string>();
            foreach (string path in paths)
            {
                string[] share = shares.FirstOrDefault(s => Below(path, s[0]));
                if (share == null)
                {
                    throw new InvalidOperationException(path + " is not shared.");
                }
                string[] roots = shares.Where(s => s[2] == share[2] && s[4] == share[4]).Select(s => s[0]).ToArray();
                string changeSet = changeSetItemId
                    ?? states.Values.Where(s => roots.Any(root => Below(s[0], root))).Select(s => Column(s, 4)).FirstOrDefault(c => c.Length > 0)
                    ?? "_" + Guid.NewGuid().ToString("N");
                foreach (KeyValuePair<string, string[]> change in LocalChanges(share, states).Where(c => Below(c.Key, path)))
                {
                    string[] state = change.Value;
                    string itemId = state == null ? AddedItemId(change.Key) : state[1];
                    string kind = state == null ? "add" : !Exists(change.Key) ? "delete" : Column(state, 5) == "add" ? "add" : "modify";
                    FileSystemInfo info = File.Exists(Full(change.Key)) ? new FileInfo(Full(change.Key)) : new DirectoryInfo(Full(change.Key));
                    string[] entry = kind == "delete" ? state.Take(4).ToArray() : Entry(info, change.Key, itemId);
                    states[change.Key] = entry.Concat(new[] { changeSet, kind }).ToArray();
                    if (info is FileInfo && info.Exists)
                    {
                        SaveContent(change.Key, itemId);
                    }
                    committed.Add(changeSet);
                }
            }
            WriteStates(states.Values);
            return new Dictionary<string, object> { { "cancelled", false }, { "changeSetsCommitted", committed.ToArray() } };
        }

        /// <summary>
        /// Puts back the content that each versionable of the requests had when it was shared or
        /// last checked in.
        /// </summary>
        private void UndoLocalChanges(Dictionary<string, object> posted)
        {
            Dictionary<string, string[]> states = States();
            List<string[]> undone = new List<string[]>();
            foreach (Dictionary<string, object> request in Objects(posted, "undoRequests"))
            {
                object workspace;
                string workspaceItemId = request.TryGetValue("workspace", out workspace) && workspace is Dictionary<string, object>
                    ? Value((Dictionary<string, object>)workspace, "workspaceItemId") : null;
                string componentItemId = Value(request, "componentItemId");
                string[][] shares = Shares().Where(s => s[2] == workspaceItemId && s[4] == componentItemId).ToArray();
                if (shares.Length == 0)
                {
                    throw new InvalidOperationException("No component " + componentItemId + " of workspace " + workspaceItemId + " is shared in the sandbox.");
                }
                foreach (string id in Strings(request, "versionableItemIds"))
                {
                    string[] state = states.Values.FirstOrDefault(s => s[1] == id && shares.Any(share => Below(s[0], share[0])));
                    if (state == null)
                    {
                        throw new InvalidOperationException("No item " + id + " in component " + componentItemId + ".");
                    }
                    undone.Add(state);
                }
            }
            foreach (string[] state in undone.Where(s => Column(s, 5) != "delete"))
            {
                string full = Full(state[0]);
                if (state[2].Length == 0)
                {
                    Directory.CreateDirectory(full);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.Copy(ContentFile(state[1]), full, true);
                // The file system may keep the time less finely than it was recorded: the state
                // takes the time the put-back file has.
                states[state[0]] = Entry(new FileInfo(full), state[0], state[1]).Concat(state.Skip(4)).ToArray();
            }
            WriteStates(states.Values);
        }

        /// <summary>
        /// Adds (or removes) the pattern of each rule in the .jazzignore of the rule's folder:
        /// under core.ignore for a rule of the folder's own entries, core.ignore.recursive for the
        /// others. A rule to remove that the file does not hold is an error.
        /// </summary>
        private void IgnoreRules(Dictionary<string, object> posted, bool add)
        {
            foreach (Dictionary<string, object> rule in Objects(posted, "rules"))
            {
                string directory = Value(rule, "directoryPath") ?? "";
                directory = Path.IsPathRooted(directory) && directory.StartsWith(sandbox) && directory.Length > sandbox.TrimEnd(Path.DirectorySeparatorChar).Length
                    ? Relative(directory) : directory.Replace('\\', '/').Trim('/');
                string folder = directory.Length == 0 ? sandbox : Full(directory);
                if (!Directory.Exists(folder))
                {
                    throw new DirectoryNotFoundException("No folder " + directory + " in the sandbox.");
                }
                string property = Value(rule, "scope") == "directory-local" ? "core.ignore" : "core.ignore.recursive";
                string pattern = Value(rule, "pattern");
                string jazzignore = Path.Combine(folder, ".jazzignore");
                List<string> patterns = JazzIgnore.Patterns(jazzignore, property).ToList();
                if (add && patterns.Contains(pattern))
                {
                    continue;
                }
                if (add)
                {
                    patterns.Add(pattern);
                }
                else if (!patterns.Remove(pattern))
                {
                    throw new InvalidOperationException("No rule " + pattern + " in " + property + " of " + (directory.Length == 0 ? "the sandbox" : directory) + ".");
                }
                string text = File.Exists(jazzignore) ? File.ReadAllText(jazzignore) : "";
                string value = property + "=" + string.Concat(patterns.Select(p => " \\\n\t{" + p + "}")) + " ";
                Match match = JazzIgnore.Property(text, property);
                text = match.Success ? text.Substring(0, match.Index) + value + text.Substring(match.Index + match.Length)
                    : text + (text.Length == 0 || text.EndsWith("\n") ? "" : "\n") + value + "\n";
                File.WriteAllText(jazzignore, text);
            }
        }

        /// <summary>
        /// Moves a versionable under a folder (both by item id) in the workspace and the sandbox;
        /// or, given the path of a share instead, the share into the target component.
        /// </summary>
        private void MoveInRepository(Dictionary<string, object> posted)
        {
            string itemId = Value(posted, "versionableItemId");
            string targetComponent = Value(posted, "targetComponentItemId");
            if (itemId == null)
            {
                string path = (Value(posted, "path") ?? "").Replace('\\', '/');
                List<string[]> shares = Shares();
                string[] share = shares.FirstOrDefault(s => s[0] == path);
                if (share == null)
                {
                    throw new InvalidOperationException("No share " + path + " in the sandbox.");
                }
                string[] other = shares.FirstOrDefault(s => s[4] == targetComponent);
                share[4] = targetComponent;
                share[5] = other != null ? other[5] : targetComponent;
                WriteShares(shares);
                return;
            }
            Dictionary<string, string[]> states = States();
            string folderId = Value(posted, "targetFolderItemId");
            string[] source = states.Values.FirstOrDefault(s => s[1] == itemId);
            string[] folder = states.Values.FirstOrDefault(s => s[1] == folderId && s[2].Length == 0);
            if (source == null || folder == null)
            {
                throw new InvalidOperationException("No " + (source == null ? "item " + itemId : "folder " + folderId) + " in the sandbox.");
            }
            string from = source[0];
            string to = folder[0] + "/" + from.Substring(from.LastIndexOf('/') + 1);
            Move(from, to);
            WriteStates(states.Values.Select(s => Below(s[0], from) ? new[] { to + s[0].Substring(from.Length) }.Concat(s.Skip(1)).ToArray() : s).ToList());
        }

        /// <summary>Deletes the shared folders from their components and from the sandbox.</summary>
        private void DeleteShares(string[] roots)
        {
            List<string[]> shares = Shares();
            string unknown = roots.FirstOrDefault(root => !shares.Any(s => s[0] == root));
            if (unknown != null)
            {
                throw new InvalidOperationException("No share " + unknown + " in the sandbox.");
            }
            foreach (string root in roots.Where(root => Directory.Exists(Full(root))))
            {
                Directory.Delete(Full(root), true);
            }
            Disconnect(roots);
        }

        /// <summary>
        /// The item id of an entry added in the sandbox and not yet checked in: the same for the
        /// path until its check-in, which keeps it.
        /// </summary>
        private static string AddedItemId(string relative)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return "_" + string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(relative)).Select(b => b.ToString("x2")).ToArray());
            }
        }

        /// <summary>The local change of the entry, made on its recorded state (none when added).</summary>
        private static Dictionary<string, object> LocalChange(string relative, string[] state, bool isFile, bool deleted)
        {
            bool added = state == null;
            return new Dictionary<string, object> {
                { "name", relative.Substring(relative.LastIndexOf('/') + 1) }, { "path", relative },
                { "targetVersionableItemId", added ? AddedItemId(relative) : state[1] }, { "targetVersionableStateId", added ? null : state[3] },
                { "versionableItemType", isFile ? "file" : "folder" }, { "additionType", added }, { "deletionType", deleted },
                { "contentType", !added && !deleted } };
        }
    }
}
