// Part of the stand-in for the team repository server: the file system's work item service that
// 038 calls through FilesystemWorkItemClient. It links work items to change sets and unlinks them,
// delivers change sets with their work items (resolving those when asked) and submits change sets
// for review, in memory; the work items are those of the WorkItemService given, resolved to the
// resolved state of their type's workflow there. A work item that it does not know is
// unreachable: a link to it is refused, and with the "cancel" instruction a deliver or submit is
// cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class FilesystemWorkItemService
    {
        public const string PATH = "service/com.ibm.team.filesystem.client.workitems.IFileSystemWorkItemRestClient/";

        private readonly WorkItemService workItems;
        private readonly object sync = new object();

        /// <summary>The links of change sets to work items: "change set|work item".</summary>
        public readonly HashSet<string> Links = new HashSet<string>();

        /// <summary>The change sets delivered, by "target workspace|change set".</summary>
        public readonly HashSet<string> Delivered = new HashSet<string>();

        /// <summary>The change sets suspended by a submit for review.</summary>
        public readonly HashSet<string> Suspended = new HashSet<string>();

        public FilesystemWorkItemService(RepositoryServer server, WorkItemService workItems)
        {
            this.workItems = workItems;
            server.Handle("POST", PATH + "addWorkItem", r => Locked(() =>
            {
                if (workItems.FindByItemId(r["workItemItemId"]) == null)
                {
                    throw new StandInException(HttpStatusCode.NotFound, "No such work item");
                }
                Links.Add(r["changeSetId"] + "|" + r["workItemItemId"]);
                return null;
            }));
            server.Handle("POST", PATH + "removeWorkItem", r => Locked(() => { Links.Remove(r["changeSetId"] + "|" + r["workItemItemId"]); return null; }));
            server.Handle("POST", PATH + "deliverAndResolve", r => Locked(() => DeliverAndResolve(r.Json)));
            server.Handle("POST", PATH + "submitForReview", r => Locked(() => SubmitForReview(r.Json)));
        }

        private object Locked(Func<object> answer)
        {
            lock (sync) { return answer(); }
        }

        private JObject DeliverAndResolve(JObject parms)
        {
            string[] changeSets = Strings(parms["changeSets"]);
            JObject result = LinkWorkItems(parms, changeSets);
            if ((bool)result["cancelled"])
            {
                return result;
            }
            foreach (string changeSet in changeSets)
            {
                Delivered.Add((string)parms["target"]["workspaceItemId"] + "|" + changeSet);
            }
            if ((bool?)parms["shouldResolve"] == true)
            {
                foreach (WorkItemService.WorkItem item in WorkItems(parms).Where(w => w != null))
                {
                    workItems.Resolve(item);
                }
            }
            return result;
        }

        private JObject SubmitForReview(JObject parms)
        {
            string[] changeSets = ((parms["changeSetsToReview"] as JArray) ?? new JArray()).SelectMany(s => Strings(s["changeSetIds"])).ToArray();
            JObject result = LinkWorkItems(parms, changeSets);
            if (!(bool)result["cancelled"] && (bool?)parms["suspendChangeSets"] == true)
            {
                Suspended.UnionWith(changeSets);
            }
            return result;
        }

        /// <summary>
        /// Links each change set to each known work item of the request; the answer counts the
        /// unknown ones, and is cancelled (linking nothing) when there are some and the request's
        /// instruction for them is "cancel".
        /// </summary>
        private JObject LinkWorkItems(JObject parms, string[] changeSets)
        {
            List<WorkItemService.WorkItem> items = WorkItems(parms);
            int unreachable = items.Count(w => w == null);
            bool cancel = unreachable > 0 && (string)parms["workItemHandler"]?["unreachableWorkItemInstruction"] == "cancel";
            if (!cancel)
            {
                foreach (string changeSet in changeSets)
                {
                    foreach (WorkItemService.WorkItem item in items.Where(w => w != null))
                    {
                        Links.Add(changeSet + "|" + item.ItemId);
                    }
                }
            }
            return new JObject
            {
                { "cancelled", cancel },
                { "workItemResult", new JObject { { "numberOfUnreachableWorkItems", unreachable }, { "totalWorkItems", items.Count } } }
            };
        }

        private List<WorkItemService.WorkItem> WorkItems(JObject parms)
        {
            return ((parms["workItemIds"] as JArray) ?? new JArray()).Select(w => workItems.FindByItemId((string)w["workItemId"])).ToList();
        }

        private static string[] Strings(JToken token)
        {
            return ((token as JArray) ?? new JArray()).Select(t => (string)t).ToArray();
        }
    }
}
