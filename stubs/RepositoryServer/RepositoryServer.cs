// Stand-in for the team repository server, which is not rebuilt: a small HTTP server on 127.0.0.1
// (a free port) that keeps its data in memory and answers the login, the logout and the REST
// paths that the client's jobs call. A test gives Url as the repository URI. Later parts add the
// paths their clients call with Handle(); what a test stores is what the server answers with.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    /// <summary>
    /// One request as the stand-in received it.
    /// </summary>
    public class StandInRequest
    {
        public string Method;
        /// <summary>The path below the repository URI, without the query.</summary>
        public string Path;
        public string[] Segments;
        public NameValueCollection Query;
        public string Body;
        /// <summary>The body read as a JSON object, or null.</summary>
        public JObject Json;
        /// <summary>The user of the request's session, or null.</summary>
        public string UserId;

        /// <summary>
        /// A parameter from the query or from the JSON body.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string value = Query[name];
                JToken token = Json != null ? Json[name] : null;
                return value ?? (token != null ? token.ToString() : null);
            }
        }
    }

    /// <summary>
    /// The answer of a path: null answers nothing, a string or byte[] as it is, anything else as
    /// JSON. A handler fails a request by throwing StandInException.
    /// </summary>
    public delegate object StandInHandler(StandInRequest request);

    public class StandInException : Exception
    {
        public StandInException(HttpStatusCode status, string message) : base(message) { Status = status; }

        public HttpStatusCode Status { get; private set; }
    }

    public class RepositoryServer : IDisposable
    {
        public const string REPOSITORY_SERVICE = "service/com.ibm.team.repository.service.internal.IRepositoryRestService/";

        private class User { public string Password; public JObject Contributor; }
        private class Route { public string Method; public string[] Pattern; public StandInHandler Handler; }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Route> routes = new List<Route>();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        /// <summary>Every request received, in order.</summary>
        public readonly List<StandInRequest> Requests = new List<StandInRequest>();

        public RepositoryServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/jazz/";
            RepositoryId = "_" + Guid.NewGuid().ToString("N");
            listener.Prefixes.Add(Url);

            Handle("GET", REPOSITORY_SERVICE + "serverInformation", r => new JObject { { "repositoryId", RepositoryId }, { "publicUri", Url } });
            Handle("GET", REPOSITORY_SERVICE + "currentContributor", r => users[r.UserId].Contributor);

            listener.Start();
            Thread thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>The repository URI to give the client.</summary>
        public string Url { get; private set; }

        public string RepositoryId { get; private set; }

        public void AddUser(string userId, string password, string name)
        {
            lock (users)
            {
                users[userId] = new User
                {
                    Password = password,
                    Contributor = new JObject { { "itemId", "_" + Guid.NewGuid().ToString("N") }, { "userId", userId }, { "name", name } }
                };
            }
        }

        /// <summary>
        /// The one contributor record of the user, which the login and every service answer
        /// with; a user id that was not added gets a record named after it, and cannot log in.
        /// </summary>
        public JObject Contributor(string userId)
        {
            lock (users)
            {
                if (!users.ContainsKey(userId))
                {
                    AddUser(userId, null, userId);
                }
                return users[userId].Contributor;
            }
        }

        /// <summary>The contributor record with the item id, or null.</summary>
        public JObject ContributorById(string itemId)
        {
            lock (users)
            {
                foreach (User user in users.Values)
                {
                    if ((string)user.Contributor["itemId"] == itemId)
                    {
                        return user.Contributor;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Answers the method on the paths that match the pattern; "*" matches any one segment.
        /// Only a logged-in session reaches a handler (but that of the server information).
        /// </summary>
        public void Handle(string method, string pathPattern, StandInHandler handler)
        {
            lock (routes)
            {
                routes.Add(new Route { Method = method, Pattern = pathPattern.Split('/'), Handler = handler });
            }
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
                try
                {
                    Answer(context);
                }
                catch (StandInException e)
                {
                    Write(context.Response, e.Status, Encoding.UTF8.GetBytes(e.Message));
                }
                catch (Exception e)
                {
                    Write(context.Response, HttpStatusCode.InternalServerError, Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest http = context.Request;
            StandInRequest request = new StandInRequest();
            request.Method = http.HttpMethod;
            request.Path = http.Url.AbsolutePath.Substring(new Uri(Url).AbsolutePath.Length);
            request.Segments = request.Path.Split('/');
            request.Query = http.QueryString;
            using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
            {
                request.Body = reader.ReadToEnd();
            }
            if (request.Body.StartsWith("{"))
            {
                request.Json = JObject.Parse(request.Body);
            }
            Cookie cookie = http.Cookies["JSESSIONID"];
            lock (sessions)
            {
                if (cookie != null)
                {
                    sessions.TryGetValue(cookie.Value, out request.UserId);
                }
            }
            lock (Requests)
            {
                Requests.Add(request);
            }

            if (request.Method == "POST" && request.Path == "j_security_check")
            {
                NameValueCollection form = HttpUtility.ParseQueryString(request.Body);
                User user;
                lock (users)
                {
                    users.TryGetValue(form["j_username"] ?? "", out user);
                }
                if (user == null || user.Password == null || user.Password != form["j_password"])
                {
                    throw new StandInException(HttpStatusCode.Unauthorized, "authfailed");
                }
                string token = Guid.NewGuid().ToString("N");
                lock (sessions)
                {
                    sessions[token] = form["j_username"];
                }
                context.Response.Headers.Add("Set-Cookie", "JSESSIONID=" + token + "; Path=/");
                Write(context.Response, HttpStatusCode.OK, new byte[0]);
                return;
            }
            // The server information (the repository's id and URI) is answered without a session
            // too: the SCM daemon, which holds none, asks it for the repository of a share.
            if (request.UserId == null && !(request.Method == "GET" && request.Path == REPOSITORY_SERVICE + "serverInformation"))
            {
                throw new StandInException(HttpStatusCode.Unauthorized, "authrequired");
            }
            if (request.Method == "POST" && request.Path == "logout")
            {
                lock (sessions)
                {
                    sessions.Remove(cookie.Value);
                }
                Write(context.Response, HttpStatusCode.OK, new byte[0]);
                return;
            }
            Route route = FindRoute(request);
            if (route == null)
            {
                throw new StandInException(HttpStatusCode.NotFound, request.Method + " " + request.Path);
            }
            object answer = route.Handler(request);
            byte[] bytes = answer == null ? new byte[0]
                : answer is byte[] ? (byte[])answer
                : Encoding.UTF8.GetBytes(answer is string ? (string)answer : JsonConvert.SerializeObject(answer));
            Write(context.Response, HttpStatusCode.OK, bytes);
        }

        private Route FindRoute(StandInRequest request)
        {
            lock (routes)
            {
                return routes.Find(route => route.Method == request.Method && Matches(route.Pattern, request.Segments));
            }
        }

        private static bool Matches(string[] pattern, string[] segments)
        {
            if (pattern.Length != segments.Length)
            {
                return false;
            }
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i] != "*" && pattern[i] != segments[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static void Write(HttpListenerResponse response, HttpStatusCode status, byte[] bytes)
        {
            response.StatusCode = (int)status;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
