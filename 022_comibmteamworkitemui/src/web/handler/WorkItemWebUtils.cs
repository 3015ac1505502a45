using System;
using System.Text.RegularExpressions;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.web.handler
{
    /// <summary>Reads work item ids and repositories out of the URLs of web pages.</summary>
    public static class WorkItemURIUtil
    {
        private static readonly Regex ACTION_ID = new Regex(@"[#&?]id=(\d+)", RegexOptions.IgnoreCase);
        private static readonly Regex ITEM_NAME_ID = new Regex(@"/resource/itemName/com\.ibm\.team\.workitem\.WorkItem/(\d+)", RegexOptions.IgnoreCase);

        /// <summary>The repository the IDE knows under the URL (null when it knows none).</summary>
        public static ITeamRepository GetRepository(string repositoryUrl)
        {
            if (string.IsNullOrEmpty(repositoryUrl))
            {
                return null;
            }
            return TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
        }

        /// <summary>
        /// The number of the work item a URL shows: "…/resource/itemName/com.ibm.team.workitem.WorkItem/12"
        /// or "…#action=com.ibm.team.workitem.viewWorkItem&amp;id=12"; null for other URLs.
        /// </summary>
        public static int? GetId(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            Match match = ITEM_NAME_ID.Match(url);
            if (!match.Success && url.IndexOf("com.ibm.team.workitem", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                match = ACTION_ID.Match(url);
            }
            int id;
            if (match.Success && Int32.TryParse(match.Groups[1].Value, out id))
            {
                return id;
            }
            return null;
        }

        /// <summary>
        /// The path segment that follows the prefix in the URL (up to the next '/', '?' or '#');
        /// null when the URL does not hold the prefix.
        /// </summary>
        public static void GetItemIdFromUrl(string url, string prefix, out string id)
        {
            id = null;
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(prefix))
            {
                return;
            }
            int start = url.IndexOf(prefix, StringComparison.Ordinal);
            if (start < 0)
            {
                return;
            }
            start += prefix.Length;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            string value = end < 0 ? url.Substring(start) : url.Substring(start, end - start);
            id = value.Length > 0 ? Uri.UnescapeDataString(value) : null;
        }
    }

    /// <summary>Reads what the web UI shows of a work item out of its DTO.</summary>
    public static class WorkItemWebEditorUtil
    {
        /// <summary>The work item's summary (plain text of the "summary" attribute) and number.</summary>
        public static void GetIdAndSummary(WorkItemDTO workItem, out string summary, out int id)
        {
            summary = null;
            id = workItem != null ? workItem.Id : 0;
            if (workItem == null || workItem.Attributes == null)
            {
                return;
            }
            foreach (AttributeEntry entry in workItem.Attributes)
            {
                if ("summary".Equals(entry.Key))
                {
                    ContentDTO content = entry.Value as ContentDTO;
                    summary = content != null ? content.Content : (entry.Value as UIItemDTO) != null ? ((UIItemDTO)entry.Value).Label : null;
                }
                else if ("id".Equals(entry.Key) && id <= 0)
                {
                    UIItemDTO value = entry.Value as UIItemDTO;
                    int parsed;
                    if (value != null && (Int32.TryParse(value.Id, out parsed) || Int32.TryParse(value.Label, out parsed)))
                    {
                        id = parsed;
                    }
                }
            }
        }
    }
}
