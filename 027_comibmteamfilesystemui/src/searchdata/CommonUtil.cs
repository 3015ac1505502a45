/*
 * Resolves display names for the owners of search results, using one item-id-to-name map shared by
 * both methods. GetUserDetails fetches contributor names in a single batch call and returns that
 * map. GetName reads the map first and, for project and team areas, fetches a missing name and
 * stores it back, so each area is fetched at most once for the same map. Contributors are never
 * fetched by GetName, so their names must already be in the map from GetUserDetails, or they show
 * as Unknown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;


namespace com.ibm.team.filesystem.ui.searchdata
{
    class CommonUtil
    {
        internal const string TEAM_AREA = "com.ibm.team.process.TeamArea";
        internal const string PROJECT_AREA = "com.ibm.team.process.ProjectArea";
        internal const string CONTRIBUTOR = "com.ibm.team.repository.Contributor";

        internal static IDictionary<string, string> GetUserDetails(ITeamRepository repository, List<string> userItemId, IProgressMonitor monitor)
        {
            // The monitor is replaced by one scoped to 100 units of work; the finally block calls
            // Done on it whether the fetch succeeds or throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingUserList, 100);
            try
            {
                var list = ScmClient.DefaultInstance.GetUserDetails(repository, userItemId, monitor);
                // Capacity is sized to the number of requested ids, since the map holds at most
                // one entry per contributor returned.
                var nameMap = new Dictionary<string, string>(userItemId.Count);
                // A null result gives back an empty map, not null, so callers can always look
                // names up in it.
                if (list != null)
                {
                    foreach (var dto in list.Contributors)
                    {
                        // If the same item id comes back more than once, the first name seen is
                        // kept.
                        if (!nameMap.ContainsKey(dto.ItemId))
                        {
                            nameMap[dto.ItemId] = dto.Name;
                        }
                    }
                }

                return nameMap;
            }
            finally
            {
                monitor.Done();
            }
        }

        internal static string GetName(string itemId, OwnerType ownerType, ITeamRepository repository, IDictionary<string, string> nameMap)
        {
            string ownerName;
            switch (ownerType)
            {
                case OwnerType.PROJECT_AREA:
                    if (!nameMap.TryGetValue(itemId, out ownerName))
                    {
                        // The area is looked up by UUID with no progress monitor.
                        var pa = ProcessClient.GetInstance().GetProjectAreaByUUID(repository, itemId, null);
                        ownerName = pa.DTO.Name;
                        nameMap[itemId] = ownerName;
                    }
                    break;
                case OwnerType.TEAM_AREA:
                    if (!nameMap.TryGetValue(itemId, out ownerName))
                    {
                        var ta = ProcessClient.GetInstance().GetTeamAreaByUUID(repository, itemId, null);
                        // A team area named Core on a development line labelled Main becomes
                        // "Core[Main]".
                        ownerName = string.Format(CultureInfo.CurrentCulture, "{0}[{1}]", ta.Name, ta.DevelopmentLine.Label);
                        nameMap[itemId] = ownerName;
                    }
                    break;
                case OwnerType.CONTRIBUTOR:
                    if (!nameMap.TryGetValue(itemId, out ownerName))
                    {
                        // An unknown contributor gets the Unknown text, but it is not stored, so a
                        // later fill of the map can still supply the real name.
                        ownerName = FilesystemUIResources.Unknown;
                    }
                    break;
                default:
                    ownerName = FilesystemUIResources.Unknown;
                    break;
            }

            return ownerName;
        }
    }
}
