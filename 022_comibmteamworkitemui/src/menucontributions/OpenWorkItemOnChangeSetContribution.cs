/*
 * Adds an open-work-items menu entry for change sets that carry linked work items, and on click
 * opens each linked work item through the web UI provider. CreateMenuItem accepts only a
 * ChangeSetWrapper whose describing DTO passes checkDTO, and it stores the wrapper in the item's
 * Tag. OnClick reads the wrapper back and collects one location string per work item, from either
 * a ChangeSetDTO's reasons or a ChangeSetSyncDTO's work items. It then prefixes each location with
 * the repository URL and "resource/" before opening it.
 */
namespace com.ibm.team.workitem.ui.menucontributions
{
	using System;
	using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using com.ibm.team.foundation.ui.registry;
	using com.ibm.team.repository.dtos;
	using com.ibm.team.scm.common.wrappers;
	using com.ibm.team.scm.rest.dto;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.web.internalimpl;
    using com.ibm.team.RTC.NET.diagnostic;
	using filesystem.rest.client.sync;

	public class OpenWorkItemOnChangeSetContribution : MenuContribution
	{
		public override ContributedMenuItem CreateMenuItem(object element)
		{
			ChangeSetWrapper changeSetWrapper = element as ChangeSetWrapper;
			if (changeSetWrapper == null)
			{
				return null;
			}

            // Null is returned instead of a menu item when the change set has no linked work
            // items.
            if(!checkDTO(changeSetWrapper.DescribingDTO))
			{
				return null;
			}

			ContributedMenuItem contributedMenuItem = new ContributedMenuItem();
			contributedMenuItem.Click += OnClick;
			// The wrapper travels in Tag because the static click handler receives only the
			// sender.
			contributedMenuItem.Tag = changeSetWrapper;
			contributedMenuItem.Header = WorkItemUIResources.OpenWorkItems;
			contributedMenuItem.MenuGroup = MenuGroup.MIDDLE;
			AutomationProperties.SetAutomationId(contributedMenuItem, "RtcNetWI_OpenWorkItemsMenu");
			return contributedMenuItem;
		}

        /// <summary>
        /// Only the two known DTO kinds with a non-null, non-empty array count; any other value,
        /// including null, gives false.
        /// </summary>
        private static bool checkDTO(Value dto)
        {
            if (dto is ChangeSetDTO)
            {
                ReasonDTO[] reasons = ((ChangeSetDTO)dto).Reasons;
                return reasons != null && reasons.Length != 0;
            }
            if (dto is ChangeSetSyncDTO)
            {
                WorkItemSyncDTO[] items = ((ChangeSetSyncDTO)dto).WorkItems;
                return items != null && items.Length != 0;
            }
            return false;
        }

		/// <summary>
		/// Any exception is logged as a warning and swallowed, so a failure on one location stops
		/// the remaining locations from being opened.
		/// </summary>
		private static void OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				ChangeSetWrapper changeSetWrapper = ((ContributedMenuItem)sender).Tag as ChangeSetWrapper;
				if (changeSetWrapper == null)
				{
					return;
				}

                List<string> locations;
                if (changeSetWrapper.DescribingDTO is ChangeSetDTO)
                {
                    locations = getWorkItemLocations(((ChangeSetDTO)changeSetWrapper.DescribingDTO));
                }
                else if (changeSetWrapper.DescribingDTO is ChangeSetSyncDTO)
                {
                    locations = getWorkItemLocations(((ChangeSetSyncDTO)changeSetWrapper.DescribingDTO));
                }
                else
                {
                    return;
                }

                if (locations == null || locations.Count == 0)
                {
                    return;
                }

                foreach (string location in locations)
                {
                    // Each location is opened separately, so a change set with three linked work
                    // items calls OpenWebURL three times.
                    Uri webUrl = GetViewWorkItemWebUrl(changeSetWrapper.RepositoryURL, location);
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(webUrl);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "OpenWorkItemOnChangeSetContribution::OnClick : error - " + ex);
            }
		}

        private static List<string> getWorkItemLocations(ChangeSetDTO dto)
        {
            List<string> locations = new List<string>();

            ReasonDTO[] reasons = dto.Reasons;
            if (reasons != null)
            {
                foreach (ReasonDTO item in reasons)
                {
                    // Reason locations are used as given, already in the namespace/type/id form
                    // that GetViewWorkItemWebUrl appends after "resource/".
                    locations.Add(item.Location);
                }
            }

            return locations;
        }

        private static List<string> getWorkItemLocations(ChangeSetSyncDTO dto)
        {
            List<string> locations = new List<string>();

            WorkItemSyncDTO[] items = dto.WorkItems;
            if (items != null)
            {
                foreach (WorkItemSyncDTO item in items)
                {
                    // The label is expected as "<name>: <summary>". For example, "123: Fix crash"
                    // gives "123". A label with no ':' makes IndexOf return -1, and Substring then
                    // throws.
                    string nameOfItem = item.Label.Substring(0, item.Label.IndexOf(':'));
                    locations.Add("itemName/com.ibm.team.workitem.WorkItem/" + nameOfItem);
                }
            }

            return locations;
        }


	    public static Uri GetViewWorkItemWebUrl(string repositoryURL, string workItemLocation)
		{
			// repositoryURL is joined without adding a slash, so it must already end with one; a
			// URL ending in "/ccm/" gives "/ccm/resource/" followed by the location.
			return new Uri(repositoryURL + "resource/" + workItemLocation);
		}
	}
}
