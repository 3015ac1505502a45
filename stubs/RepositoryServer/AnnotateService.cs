// Part of the stand-in for the team repository server: the file system path that annotation
// calls (each line of a file state with the change set that last changed it), answered from the
// lines that a test stores here.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class AnnotateService
    {
        private readonly Dictionary<string, List<JObject>> lines = new Dictionary<string, List<JObject>>();

        public AnnotateService(RepositoryServer server)
        {
            server.Handle("GET", ScmService.FILESYSTEM_PATH + "blame", r =>
            {
                lock (lines)
                {
                    List<JObject> found;
                    return lines.TryGetValue(r["fileItemId"] + "|" + r["fileStateId"], out found) ? new JArray(found) : new JArray();
                }
            });
        }

        /// <summary>
        /// The next line of the file state: the change set that last changed it (null for none),
        /// with its author, date (milliseconds since 1970), comment and reason.
        /// </summary>
        public void AddLine(string fileItemId, string fileStateId, string changeSetItemId, string authorName, long date, string comment, string reason)
        {
            lock (lines)
            {
                string key = fileItemId + "|" + fileStateId;
                List<JObject> fileLines;
                if (!lines.TryGetValue(key, out fileLines))
                {
                    lines[key] = fileLines = new List<JObject>();
                }
                fileLines.Add(new JObject { { "lineNumber", fileLines.Count + 1 }, { "changeSetItemId", changeSetItemId }, { "authorName", authorName },
                    { "date", date }, { "comment", comment }, { "reason", reason } });
            }
        }
    }
}
