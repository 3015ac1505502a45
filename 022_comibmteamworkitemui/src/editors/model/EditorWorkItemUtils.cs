/*
 * Static helpers that move a work item's server DTOs into the editor's OpenWorkItemEditorData and
 * build the string maps that describe link changes for a save. For a loaded item,
 * UpdateAttributesData must run before UpdateWorkItemEditorData, because the second reads its link
 * lists, approvals and subscribers back out of the attribute map the first fills.
 * FillInRichHoverLinkDetails then runs over the link groups built there, fetching hovers for web
 * links. WorkItemEditorControllerUtils fills the same data object for a new work item of a type:
 * the values each attribute may take, the required attributes and the default values.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.ibm.team.apt.rest.vsclient;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.ui.richhover;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.editors.utils
{
    /// <summary>
    /// Moves work item values between the server's DTOs and the editor's data: attribute values,
    /// links by link type, approvals, subscribers, and the link changes a save sends.
    /// </summary>
    public static class EditorWorkItemUtils
    {
        /// <summary>
        /// Attribute-map keys that UpdateWorkItemEditorData reads the approvals list and the
        /// subscriptions list from.
        /// </summary>
        private const string APPROVALS = "internalApprovals";
        private const string SUBSCRIBERS = "internalSubscriptions";

        /// <summary>
        /// A link change of the links tree: add or remove (isAdd) a link of the type, by the
        /// target's item id, from this item's source or target end (isSource).
        /// </summary>
        public static Dictionary<string, string> CreateMapForLinksTree(string linkTypeId, string linkTypeName, string targetItemId, bool isAdd, bool isSource)
        {
            // Every value is a string, and flags become "true"/"false"; e.g. ("t", "Blocks", "i",
            // false, true) gives operation "remove" and source "true".
            return new Dictionary<string, string>
            {
                { "linkType", linkTypeId }, { "name", linkTypeName }, { "itemId", targetItemId },
                { "operation", isAdd ? "add" : "remove" }, { "source", isSource ? "true" : "false" }
            };
        }

        /// <summary>A change of a link to a web address (a related artifact), with its comment.</summary>
        public static Dictionary<string, string> CreateMapForRelatedLinksTree(string linkTypeId, string linkTypeName, string uri, string comment, bool isAdd, bool isSource)
        {
            // The keys match CreateMapForLinksTree, except that "uri" and "comment" take the place
            // of "itemId"; the comment may be null.
            return new Dictionary<string, string>
            {
                { "linkType", linkTypeId }, { "name", linkTypeName }, { "uri", uri }, { "comment", comment },
                { "operation", isAdd ? "add" : "remove" }, { "source", isSource ? "true" : "false" }
            };
        }

        /// <summary>Whether progress is measured by time spent, from the plan configuration.</summary>
        public static void FillInModeDetails(OpenWorkItemEditorData data, ProjectConfigurationDTO configuration)
        {
            // A null configuration or any other mode gives false; the comparison ignores case, so
            // "TIMESPENT" also counts.
            data.IsProgressModeTimeSpent = configuration != null && "timeSpent".Equals(configuration.ProgressMode, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Fetches the rich hover of each web link of the work item, for the link hovers.</summary>
        public static void FillInRichHoverLinkDetails(OpenWorkItemEditorData data, IProgressMonitor monitor)
        {
            // One work unit per link group, with at least 1 so an empty list still starts a valid
            // task; e.g. 3 groups give 3 units.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, Math.Max(1, data.GetWorkItemLinkDataList().Count));
            try
            {
                foreach (EditorLinksDataFields links in data.GetWorkItemLinkDataList())
                {
                    // A group whose LinkDataList is null has no links to visit but is still
                    // counted as worked below.
                    foreach (LinkData link in links.LinkDataList ?? new List<LinkData>())
                    {
                        // Cancellation is checked before each link, so a cancel takes effect
                        // between hover fetches.
                        ProgressMonitorUtil.CheckCancel(monitor);
                        // Links that already carry hover data, or that have no web address, are
                        // passed over, so a second call fetches only what is missing; item links
                        // built from WorkItemDTOs have no Weburi and get no hover here.
                        if (link.HoverData == null && !String.IsNullOrEmpty(link.Weburi))
                        {
                            // The icon goes over as text, or as null when the link has none.
                            link.HoverData = RichHoverUtil.GetHoverData(data.Repository, link.Weburi,
                                link.IconUri != null ? link.IconUri.ToString() : null, link.Comment);
                        }
                    }
                    monitor.Worked(1);
                }
            }
            finally
            {
                // In finally, so the monitor is closed on cancel or failure as well.
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Adds the links of a static rich text (its href addresses) to the work item's links, so
        /// that their hovers are fetched with the others.
        /// </summary>
        public static void FillInRichHoverLinkDetails(OpenWorkItemEditorData data, string richText)
        {
            // Null or empty text adds no group.
            if (String.IsNullOrEmpty(richText))
            {
                return;
            }
            // The addresses go into a group of their own, id "richText", with no display name or
            // link type flags.
            EditorLinksDataFields richTextLinks = new EditorLinksDataFields { Id = "richText", LinkDataList = new List<LinkData>() };
            // Only double-quoted href values are taken, in any case of "href"; single-quoted or
            // unquoted ones are not matched.
            foreach (Match match in Regex.Matches(richText, "href=\"([^\"]+)\"", RegexOptions.IgnoreCase))
            {
                richTextLinks.LinkDataList.Add(new LinkData { Weburi = match.Groups[1].Value, Url = match.Groups[1].Value });
            }
            // The group is added only when at least one address was found; each call with links
            // adds another group, even for the same text.
            if (richTextLinks.LinkDataList.Count > 0)
            {
                data.GetWorkItemLinkDataList().Add(richTextLinks);
            }
        }

        /// <summary>The values of the given attributes of the work item, by attribute id.</summary>
        public static Dictionary<string, object> GetAttributesValuemapForGivenIds(OpenWorkItemEditorData data, WorkItemDTO workItem, List<string> attributeIds, IProgressMonitor monitor)
        {
            // Requested ids the work item lacks are absent from the result rather than mapped to
            // null, and a null Attributes array gives an empty map.
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (AttributeEntry entry in workItem.Attributes ?? new AttributeEntry[0])
            {
                if (attributeIds.Contains(entry.Key))
                {
                    values[entry.Key] = entry.Value;
                }
            }
            return values;
        }

        /// <summary>The connected (logged-in) repository the URI belongs to, or null.</summary>
        public static ITeamRepository GetConnectedRepositoryForUri(string uri)
        {
            // The first logged-in repository whose URI prefixes the given one is returned.
            foreach (ITeamRepository repository in TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories())
            {
                // The trailing slash is normalised, so a repository at ".../ccm" matches URIs
                // under ".../ccm/" but not ".../ccm2/".
                string repositoryUri = repository.ConnectionInfo.RepositoryURI.TrimEnd('/') + "/";
                if (uri.StartsWith(repositoryUri, StringComparison.OrdinalIgnoreCase) && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return repository;
                }
            }
            return null;
        }

        /// <summary>How the links tree shows a work item: "Type id: summary".</summary>
        public static string GetLinksTreeViewWorkItemDisplayComment(string summary, int id, string typeName)
        {
            // E.g. ("Fix crash", 42, "Defect") gives "Defect 42: Fix crash".
            return String.Format("{0} {1}: {2}", typeName, id, summary);
        }

        /// <summary>A display wrapper of the work item, with its id and summary.</summary>
        /// <summary>The wrapper of a work item found by a search, for the links tree.</summary>
        public static WorkItemDisplayWrapper GetWrapperObjectForEditorLinksTreeItem(com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary workItem, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Takes the id, item id and summary straight from the search result and the URI from
            // the given repository.
            return new WorkItemDisplayWrapper(repository.ConnectionInfo.RepositoryURI, workItem.ItemId, workItem.Summary, workItem.Id);
        }

        public static WorkItemDisplayWrapper GetWrapperObjectForEditorLinksTreeItem(WorkItemDTO workItem, ITeamRepository repository, IProgressMonitor monitor)
        {
            // The summary stays null when there is no "summary" content attribute, and the id
            // starts as the DTO's Id.
            string summary = null;
            int id = workItem.Id;
            foreach (AttributeEntry entry in workItem.Attributes ?? new AttributeEntry[0])
            {
                if (entry.Key == "summary" && entry.Value is ContentDTO)
                {
                    summary = ((ContentDTO)entry.Value).Content;
                }
                else if (entry.Key == "id" && entry.Value is UIItemDTO)
                {
                    // If the "id" text does not parse, TryParse sets id to 0 rather than leaving
                    // the DTO's Id.
                    Int32.TryParse(((UIItemDTO)entry.Value).Id, out id);
                }
            }
            return new WorkItemDisplayWrapper(repository.ConnectionInfo.RepositoryURI, workItem.ItemId, summary, id);
        }

        /// <summary>Puts the item at the index; an item of the same id elsewhere in the list moves there.</summary>
        /// <summary>Puts the item at the index (removing an item of the same id first); returns the item.</summary>
        public static UIItemDTO InsertUIItemToList(List<UIItemDTO> list, int index, UIItemDTO item)
        {
            // Every item with the same id goes first, then the index is clamped to the new count;
            // e.g. [A,B,C] with B at index 2 becomes [A,C] and then [A,C,B], and a larger index
            // appends.
            list.RemoveAll(existing => existing.Id == item.Id);
            list.Insert(Math.Min(index, list.Count), item);
            return item;
        }

        /// <summary>Takes the attribute values of the loaded work item into the editor data.</summary>
        public static void UpdateAttributesData(OpenWorkItemEditorData data, WorkItemDTO workItem, IProgressMonitor monitor)
        {
            data.ItemId = workItem.ItemId;
            foreach (AttributeEntry entry in workItem.Attributes ?? new AttributeEntry[0])
            {
                // Every entry goes in, including the link, approval and subscription lists that
                // UpdateWorkItemEditorData reads later.
                data.AddToWorkItemAttributeMap(entry.Key, entry.Value);
            }
            UIItemDTO id = data.GetworkItemAttributeValue("id") as UIItemDTO;
            int number;
            // data.Id changes only when the "id" attribute is a UIItemDTO whose Id parses as a
            // whole number; otherwise it keeps its value.
            if (id != null && Int32.TryParse(id.Id, out number))
            {
                data.Id = number;
            }
        }

        /// <summary>
        /// Takes the links (by the project area's link types), approvals and subscribers of the
        /// loaded work item into the editor data.
        /// </summary>
        public static void UpdateWorkItemEditorData(OpenWorkItemEditorData data, WorkItemDTO workItem, IProgressMonitor monitor)
        {
            // Link groups come from three dictionaries (source types, target types, add-related
            // types), and a null dictionary counts as empty.
            WorkItemEditorPresentation presentation = WorkItemEditorPresentation.DefaultInstance;
            List<EditorLinksDataFields> links = new List<EditorLinksDataFields>();
            foreach (Dictionary<string, EditorLinksDataFields> types in new[] {
                presentation.GetLinkSourceTypesHeaderInformation(data.ProjectArea, true),
                presentation.GetLinkTargetTypesHeaderInformation(data.ProjectArea, true),
                presentation.GetAddRelatedTypesInformation(data.ProjectArea, true) })
            {
                foreach (EditorLinksDataFields type in (types ?? new Dictionary<string, EditorLinksDataFields>()).Values)
                {
                    // The attribute key is the link type id plus the end, e.g. type "x" at the
                    // source end reads "x:source".
                    ListDTO list = data.GetworkItemAttributeValue(type.Id + (type.IsSource ? ":source" : ":target")) as ListDTO;
                    // Each type gets a new object with an empty list, so this work item's links
                    // are added to the copy and not to the presentation's type object; types with
                    // no links still get a group.
                    EditorLinksDataFields copy = new EditorLinksDataFields
                    {
                        Id = type.Id, DisplayName = type.DisplayName, IconUrl = type.IconUrl, IsSingleValued = type.IsSingleValued,
                        IsSource = type.IsSource, IsSymmetric = type.IsSymmetric, IsUserDeleteable = type.IsUserDeleteable,
                        IsUserWriteable = type.IsUserWriteable, ItemType = type.ItemType, CalmServiceProviders = type.CalmServiceProviders,
                        LinkDataList = new List<LinkData>()
                    };
                    // A LinkDTO becomes a web link whose Url serves as both Url and Weburi, with
                    // the label standing in for a missing comment; a WorkItemDTO becomes an item
                    // link by ItemId; other values are dropped.
                    foreach (object item in list != null && list.Items != null ? list.Items : new com.ibm.team.repository.dtos.Value[0])
                    {
                        LinkDTO link = item as LinkDTO;
                        if (link != null)
                        {
                            copy.LinkDataList.Add(new LinkData { Url = link.Url, Weburi = link.Url, Comment = link.Comment ?? link.Label, Target = link });
                        }
                        else if (item is WorkItemDTO)
                        {
                            copy.LinkDataList.Add(new LinkData { ItemId = ((WorkItemDTO)item).ItemId, Target = item });
                        }
                    }
                    links.Add(copy);
                }
            }
            data.SetWorkItemLinkDataList(links);

            // Null lookups become empty dictionaries, so an unknown or null type or state id gives
            // a null ApprovalType or state.
            Dictionary<string, ApprovalType> approvalTypes = presentation.GetApprovalTypesInformation(data.ProjectArea, true) ?? new Dictionary<string, ApprovalType>();
            Dictionary<string, ApprovalState> approvalStates = presentation.GetApprovalStateInformation(data.ProjectArea, true) ?? new Dictionary<string, ApprovalState>();
            List<EditorApprovalDataFields> approvals = new List<EditorApprovalDataFields>();
            ListDTO approvalList = data.GetworkItemAttributeValue(APPROVALS) as ListDTO;
            foreach (object item in approvalList != null && approvalList.Items != null ? approvalList.Items : new com.ibm.team.repository.dtos.Value[0])
            {
                ApprovalDTO approval = item as ApprovalDTO;
                // List values that are not approvals are skipped.
                if (approval == null)
                {
                    continue;
                }
                EditorApprovalDataFields fields = new EditorApprovalDataFields
                {
                    Name = approval.Name,
                    ApprovalType = approval.TypeId != null && approvalTypes.ContainsKey(approval.TypeId) ? approvalTypes[approval.TypeId] : null,
                    CumulativeState = approval.StateId != null && approvalStates.ContainsKey(approval.StateId) ? approvalStates[approval.StateId] : null,
                    Approvals = new List<ApprovalsData>()
                };
                foreach (ApproverDTO approver in approval.Approvals ?? new ApproverDTO[0])
                {
                    // The approver name is null when the approval has no approver contributor.
                    fields.Approvals.Add(new ApprovalsData
                    {
                        Approver = approver.Approver != null ? approver.Approver.Name : null,
                        State = approver.StateId != null && approvalStates.ContainsKey(approver.StateId) ? approvalStates[approver.StateId] : null
                    });
                }
                approvals.Add(fields);
            }
            data.SetWorkItemApprovalsList(approvals);

            List<WorkItemContributorWrapper> subscribers = new List<WorkItemContributorWrapper>();
            ListDTO subscriberList = data.GetworkItemAttributeValue(SUBSCRIBERS) as ListDTO;
            foreach (object item in subscriberList != null && subscriberList.Items != null ? subscriberList.Items : new com.ibm.team.repository.dtos.Value[0])
            {
                ContributorDTO contributor = item as ContributorDTO;
                if (contributor != null)
                {
                    // The profile address is the repository URI without its trailing slash, then
                    // "/jts/users/", then the user id.
                    subscribers.Add(new WorkItemContributorWrapper(data.Repository.ConnectionInfo.RepositoryURI, contributor.Name, contributor.UserId,
                        contributor.ItemId, data.Repository.ConnectionInfo.RepositoryURI.TrimEnd('/') + "/jts/users/" + contributor.UserId, contributor.EmailAddress));
                }
            }
            data.SetWorkItemSubscribersList(subscribers);
        }
    }

    /// <summary>Fills the editor data of a new work item from the server.</summary>
    public static class WorkItemEditorControllerUtils
    {
        /// <summary>
        /// The new work item of the data's type: its default values, the values each attribute
        /// may take and the required attributes.
        /// </summary>
        public static OpenWorkItemEditorData RetrieveEditorDataForNewWorkItem(OpenWorkItemEditorData data, IProgressMonitor monitor)
        {
            // 100 units, with 50 given to the editable properties request and 50 to the new work
            // item request.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
            try
            {
                com.ibm.team.workitem.client.IWorkItemClient client = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance;
                WorkItemEditableProperties properties = client.GetWorkItemEditableProperties(data.ProjectArea, null, data.TypeId, null, new SubProgressMonitor(monitor, 50));
                // When no properties come back, the maps stay empty, but the new work item is
                // still fetched for its defaults.
                if (properties != null)
                {
                    foreach (UIItemSetDTO values in properties.AllValues ?? new UIItemSetDTO[0])
                    {
                        // Attribute value sets without UiItems add no entry.
                        if (values.UiItems != null)
                        {
                            data.AddToWorkItemEditablePropertiesMap(values.AttributeName, values.UiItems);
                        }
                    }
                    foreach (string required in properties.RequiredProperties ?? new string[0])
                    {
                        data.AddToRequiredProperties(required);
                    }
                }
                WorkItemDTO workItem = client.GetNewWorkItem(data.ProjectArea, data.TypeId, new SubProgressMonitor(monitor, 50));
                if (workItem != null)
                {
                    foreach (AttributeEntry entry in workItem.Attributes ?? new AttributeEntry[0])
                    {
                        // Null defaults are not recorded, so attributes without a default are
                        // absent from the default map.
                        if (entry.Value != null)
                        {
                            data.AddToAtrributeToDefaultValueMap(entry.Key, entry.Value);
                        }
                    }
                    data.ItemId = workItem.ItemId;
                }
                // The same data object that was passed in is returned, now filled in place.
                return data;
            }
            finally
            {
                // In finally, so the monitor is closed even when a request throws.
                ProgressMonitorUtil.Done(monitor);
            }
        }
    }
}
