// The REST calls of the stand-in SCM daemon (see Program.cs), answered over HTTP on the daemon's
// port: what the sandbox explorer and the sync cache ask of a sandbox. Its state is in the
// sandbox's metadata folder: ".jazz5/shares.txt" holds one line a shared folder (path TAB
// repository TAB workspace id TAB workspace name TAB component id TAB component name), and
// ".jazz5/states.txt" one line a shared file or folder as it was shared (path TAB item id TAB
// size TAB last write time), against which the local changes are found. Ignore rules are read
// from the ".jazzignore" files of the sandbox ("core.ignore" for the folder's own entries,
// "core.ignore.recursive" for all below it, each pattern in braces).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
                        answer = AllEntries().Where(IsIgnored).ToArray();
                        break;
                    case "GET lockedResources":
                        // Locks are held by the repository, which this stand-in does not ask: none.
                        answer = new Dictionary<string, object> { { "lockedShareables", new object[0] } };
                        break;
                    case "POST share":
                        answer = Share(posted);
                        break;
                    case "POST disconnect":
                        Disconnect(Strings(posted, "paths"));
                        break;
                    case "POST move":
                        Move((string)posted["path"], (string)posted["newPath"]);
                        break;
                    case "POST refresh":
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
            return Shares().FirstOrDefault(s => relative == s[0] || relative.StartsWith(s[0] + "/"));
        }

        /// <summary>The files and folders of the sandbox (relative paths), the metadata left out.</summary>
        private IEnumerable<string> AllEntries()
        {
            return Directory.GetFileSystemEntries(sandbox, "*", SearchOption.AllDirectories).Select(Relative)
                .Where(r => !r.StartsWith(".jazz5") && !r.StartsWith(".metadata"));
        }

        private static IEnumerable<string> Patterns(string jazzignore, string property)
        {
            if (!File.Exists(jazzignore)) return new string[0];
            Match match = Regex.Match(File.ReadAllText(jazzignore), "^" + Regex.Escape(property) + @"\s*=((?:[^\n]*\\\r?\n)*[^\n]*)", RegexOptions.Multiline);
            return match.Success ? Regex.Matches(match.Groups[1].Value, @"\{([^}]*)\}").Cast<Match>().Select(m => m.Groups[1].Value) : new string[0];
        }

        private static bool Matches(string name, string pattern)
        {
            return Regex.IsMatch(name, "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
        }

        /// <summary>Whether a .jazzignore file of the entry's folder or a folder above it keeps the entry out.</summary>
        private bool IsIgnored(string relative)
        {
            string[] segments = relative.Split('/');
            string folder = sandbox;
            for (int i = 0; i < segments.Length; i++)
            {
                string jazzignore = Path.Combine(folder, ".jazzignore");
                if (Patterns(jazzignore, "core.ignore.recursive").Any(p => Matches(segments[i], p))
                    || (i == segments.Length - 1 && Patterns(jazzignore, "core.ignore").Any(p => Matches(segments[i], p))))
                {
                    return true;
                }
                folder = Path.Combine(folder, segments[i]);
            }
            return false;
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
                { "fullPath", full }, { "shared", share != null && !ignored }, { "ignored", ignored },
                { "local", isFile || Directory.Exists(full) }, { "remote", state != null },
                { "versionableItemType", isFile ? "file" : "folder" },
                { "dirty", state != null && isFile && !Entry(new FileInfo(full), relative, state[1]).SequenceEqual(state) } };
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

        /// <summary>Shares the folders: records the share and the state of each entry below them.</summary>
        private Dictionary<string, object> Share(Dictionary<string, object> posted)
        {
            string workspaceId = Value(posted, "workspaceItemId") ?? "_" + Guid.NewGuid().ToString("N");
            string workspaceName = Value(posted, "newWorkspaceName") ?? workspaceId;
            string componentId = Value(posted, "componentItemId") ?? "_" + Guid.NewGuid().ToString("N");
            string componentName = Value(posted, "newComponentName") ?? componentId;
            List<string> shares = File.Exists(SharesFile) ? File.ReadAllLines(SharesFile).ToList() : new List<string>();
            List<string> states = File.Exists(StatesFile) ? File.ReadAllLines(StatesFile).ToList() : new List<string>();
            List<object> created = new List<object>();
            foreach (string root in Strings(posted, "paths"))
            {
                if (!Directory.Exists(Full(root)))
                {
                    throw new DirectoryNotFoundException("No folder " + root + " in the sandbox.");
                }
                string[] share = { root, Value(posted, "repositoryUrl"), workspaceId, workspaceName, componentId, componentName };
                shares.Add(string.Join("\t", share));
                states.Add(string.Join("\t", Entry(new DirectoryInfo(Full(root)), root, "_" + Guid.NewGuid().ToString("N"))));
                foreach (string entry in Directory.GetFileSystemEntries(Full(root), "*", SearchOption.AllDirectories))
                {
                    FileSystemInfo info = File.Exists(entry) ? (FileSystemInfo)new FileInfo(entry) : new DirectoryInfo(entry);
                    states.Add(string.Join("\t", Entry(info, Relative(entry), "_" + Guid.NewGuid().ToString("N"))));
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

        private void Disconnect(string[] roots)
        {
            Func<string, bool> below = path => roots.Any(root => path == root || path.StartsWith(root + "/"));
            File.WriteAllLines(SharesFile, Shares().Where(s => !below(s[0])).Select(s => string.Join("\t", s)).ToArray());
            File.WriteAllLines(StatesFile, States().Values.Where(s => !below(s[0])).Select(s => string.Join("\t", s)).ToArray());
        }

        private void Move(string from, string to)
        {
            if (File.Exists(Full(from))) File.Move(Full(from), Full(to));
            else Directory.Move(Full(from), Full(to));
        }

        /// <summary>
        /// The shares by workspace and component, each with its local changes against the state it
        /// was shared in: changed, added and deleted files.
        /// </summary>
        private Dictionary<string, object> SyncView()
        {
            Dictionary<string, string[]> states = States();
            List<object> workspaces = new List<object>();
            foreach (IGrouping<string, string[]> workspace in Shares().GroupBy(s => s[2]))
            {
                List<object> components = new List<object>();
                foreach (IGrouping<string, string[]> component in workspace.GroupBy(s => s[4]))
                {
                    List<object> unresolved = new List<object>();
                    foreach (string[] share in component)
                    {
                        List<object> changes = new List<object>();
                        string root = Full(share[0]);
                        IEnumerable<string> here = Directory.Exists(root) ? Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories).Select(Relative) : new string[0];
                        foreach (string relative in here.Where(r => !IsIgnored(r)))
                        {
                            string[] state;
                            bool known = states.TryGetValue(relative, out state);
                            bool isFile = File.Exists(Full(relative));
                            if (!known || (isFile && !Entry(new FileInfo(Full(relative)), relative, state[1]).SequenceEqual(state)))
                            {
                                changes.Add(LocalChange(relative, known ? state[1] : null, isFile, !known, false));
                            }
                        }
                        foreach (string[] state in states.Values.Where(s => s[0].StartsWith(share[0] + "/") && !File.Exists(Full(s[0])) && !Directory.Exists(Full(s[0]))))
                        {
                            changes.Add(LocalChange(state[0], state[1], state[2].Length > 0, false, true));
                        }
                        if (changes.Count > 0)
                        {
                            unresolved.Add(new Dictionary<string, object> { { "path", share[0] }, { "localChanges", changes } });
                        }
                    }
                    string[] first = component.First();
                    components.Add(new Dictionary<string, object> { { "componentItemId", first[4] }, { "componentName", first[5] }, { "loaded", true }, { "unresolved", unresolved } });
                }
                string[] any = workspace.First();
                workspaces.Add(new Dictionary<string, object> { { "workspaceItemId", any[2] }, { "workspaceName", any[3] }, { "repositoryUrl", any[1] }, { "components", components } });
            }
            return new Dictionary<string, object> { { "workspaces", workspaces } };
        }

        private static Dictionary<string, object> LocalChange(string relative, string itemId, bool isFile, bool added, bool deleted)
        {
            return new Dictionary<string, object> {
                { "name", relative.Substring(relative.LastIndexOf('/') + 1) }, { "path", relative }, { "targetVersionableItemId", itemId },
                { "versionableItemType", isFile ? "file" : "folder" }, { "additionType", added }, { "deletionType", deleted },
                { "contentType", !added && !deleted } };
        }
    }
}
