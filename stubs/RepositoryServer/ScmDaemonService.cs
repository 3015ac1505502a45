// Part of the stand-in for the team repository server: the SCM daemon of a sandbox (the local
// process that scm.exe starts, not rebuilt). It listens on localhost and writes its port and key to
// the sandbox's descriptor as the daemon does, so that FilesystemClient finds it running, and it
// answers the daemon paths that the history view calls: the sync view and ignored paths of the
// sandbox (nothing loaded), a workspace's change sets with their changes, where a file is in the
// sandbox, the compare of two states or of a state with the local file (the editor it opens is not
// shown: the request is kept), loading a file state into the sandbox and deleting stored content,
// from the SCM store of ScmService.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class ScmService
    {
        public const string DAEMON_PATH = "service/com.ibm.team.filesystem.client.internal.rest.IFilesystemRestClient/";

        /// <summary>Starts the daemon of the sandbox (an existing folder); dispose it to stop it.</summary>
        public Daemon StartDaemon(string sandbox)
        {
            return new Daemon(this, sandbox);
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

        /// <summary>
        /// The change sets with the changes they made to the items of the workspace: each item's
        /// state before the change set and the last state it made.
        /// </summary>
        private JArray ChangeSetsInWorkspace(string workspaceId, IEnumerable<string> changeSetIds)
        {
            return new JArray(changeSetIds.Select(id =>
            {
                ChangeSet changeSet = Find(changeSets, id);
                JArray changes = new JArray(history.Where(h => h.Key.StartsWith(workspaceId + "|") && h.Value.Any(s => s.ChangeSet == id)).Select(h =>
                {
                    string itemId = h.Key.Split('|')[2];
                    int first = h.Value.FindIndex(s => s.ChangeSet == id);
                    Entry entry = entries.Values.FirstOrDefault(e => e.ItemId == itemId);
                    return new JObject
                    {
                        { "versionableItemId", itemId }, { "versionableItemType", "file" }, { "pathHint", entry != null ? entry.Path : itemId },
                        { "beforeStateId", first > 0 ? h.Value[first - 1].StateId : null }, { "afterStateId", h.Value.Last(s => s.ChangeSet == id).StateId },
                    };
                }));
                return new JObject
                {
                    { "changeSetItemId", id }, { "changeSetComment", changeSet.Comment }, { "authorContributorItemId", changeSet.Author },
                    { "changes", new JArray(new JObject { { "path", "/" }, { "changes", changes } }) },
                    { "workItems", changeSet.Reasons.Length == 0 ? null : new JArray(changeSet.Reasons.Select(reason => new JObject { { "label", reason[0] } })) },
                };
            }));
        }

        public class Daemon : IDisposable
        {
            private readonly ScmService scm;
            private readonly HttpListener listener = new HttpListener();

            /// <summary>The requests as the daemon received them, the path below its root.</summary>
            public readonly List<StandInRequest> Requests = new List<StandInRequest>();

            internal Daemon(ScmService scm, string sandbox)
            {
                this.scm = scm;
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
                Directory.CreateDirectory(Path.Combine(sandbox, ".jazz5"));
                File.WriteAllText(Path.Combine(Path.Combine(sandbox, ".jazz5"), ".descriptors.dat"),
                    "Port: " + port + Environment.NewLine + "Key: " + Guid.NewGuid().ToString("N") + Environment.NewLine);
            }

            public void Dispose()
            {
                listener.Close();
            }

            private void Serve()
            {
                while (true)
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
                    HttpStatusCode status = HttpStatusCode.OK;
                    string answer;
                    try
                    {
                        answer = Answer(context.Request);
                    }
                    catch (Exception e)
                    {
                        status = e is StandInException ? ((StandInException)e).Status : HttpStatusCode.InternalServerError;
                        answer = e.Message;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                    context.Response.StatusCode = (int)status;
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            private string Answer(HttpListenerRequest http)
            {
                StandInRequest r = new StandInRequest { Method = http.HttpMethod, Path = http.Url.AbsolutePath.TrimStart('/'), Query = http.QueryString };
                using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
                {
                    r.Body = reader.ReadToEnd();
                }
                r.Json = r.Body.StartsWith("{") ? JObject.Parse(r.Body) : null;
                lock (Requests)
                {
                    Requests.Add(r);
                }
                switch (r.Method + " " + r.Path.Replace(DAEMON_PATH, ""))
                {
                    case "GET syncView":
                        return "{}";
                    case "GET ignoredPaths":
                        return "[]";
                    case "GET changeSets":
                        JObject settings = JObject.Parse(r["settings"]);
                        return scm.Locked(() => scm.ChangeSetsInWorkspace((string)settings["context"]["itemId"], Values(r, "changeSetItemIds"))).ToString(Formatting.None);
                    case "POST showItemCompare":
                    case "POST showLocalChangeCompare":
                        return null;
                    case "GET shareablePath":
                        return scm.Locked(() =>
                        {
                            Entry entry = scm.entries.Where(e => e.Key.StartsWith(r["workspaceItemId"] + "|" + r["componentItemId"] + "|")).Select(e => e.Value)
                                .FirstOrDefault(e => e.ItemId == r["versionableItemId"]);
                            return entry != null && File.Exists(Path.Combine(r["sandboxPath"], entry.Path.TrimStart('/'))) ? entry.Path : "";
                        });
                    case "POST loadFileState":
                        return scm.Locked(() =>
                        {
                            Entry entry = scm.entries.Where(e => e.Key.Contains("|" + r["componentItemId"] + "|")).Select(e => e.Value).FirstOrDefault(e => e.ItemId == r["fileItemId"]);
                            byte[] content = Find(scm.contents, r["fileItemId"] + "|" + r["fileItemStateId"]);
                            if (entry == null)
                            {
                                throw new StandInException(HttpStatusCode.NotFound, "no file " + r["fileItemId"]);
                            }
                            string file = Path.Combine(r["sandboxPath"], entry.Path.TrimStart('/'));
                            Directory.CreateDirectory(Path.GetDirectoryName(file));
                            File.WriteAllBytes(file, content);
                            return "{}";
                        });
                    case "POST deleteContent":
                        scm.Locked(() => scm.deleted[r["itemId"] + "|" + r["stateId"]] = Tuple.Create((string)null,
                            (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds));
                        return null;
                }
                throw new StandInException(HttpStatusCode.NotFound, r.Method + " " + r.Path);
            }
        }
    }
}
