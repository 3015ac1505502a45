/*
 * Builds WorkitemDisplayTreeItem nodes from query result rows, with column indexes that say where
 * the summary, type icon and priority icon sit in the row. The repository overload creates a
 * WorkItemDisplayWrapper handle so the node can track whether it is current, and it fills the
 * priority and type text. The overload without a repository makes a node with no handle and only
 * icons. Every overload returns null when the row ID cannot be converted to an int.
 */
using System;

using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.utils
{
    public class WorkitemDisplayTreeItemUtil
    {
        public static WorkitemDisplayTreeItem CreateTreeItem(ResultRowDTO row,
            WorkitemDisplayTreeItem parent, ProjectAreaWorkingCopy projectArea,
            int indexOfSummary, int indexOfWorkitemIcon, int indexOfPriorityIcon)
        {

            // Uses the project area's Parent as the repository, so a null project area fails here.
            return CreateTreeItem(row, parent, projectArea.Parent, indexOfSummary, indexOfWorkitemIcon,
                indexOfPriorityIcon);
        }

        public static WorkitemDisplayTreeItem CreateTreeItem(ResultRowDTO row,
            WorkitemDisplayTreeItem parent, ITeamRepository repository,
            int indexOfSummary, int indexOfWorkitemIcon, int indexOfPriorityIcon)
        {
            String repositoryUrl = repository.ConnectionInfo.RepositoryURI;

            int intItemID = 0;

            try
            {
                // A non-numeric or out-of-range ID makes Convert.ToInt32 throw; the row is then
                // skipped by returning null.
                intItemID = Convert.ToInt32(row.Id);
            }
            catch (Exception)
            {
                return null;
            }

            WorkItemDisplayWrapper displayWrapper = new WorkItemDisplayWrapper(repositoryUrl,
                row.ItemId, row.Labels[indexOfSummary], intItemID);

            // A negative or too-large index means the column is absent and gives a null icon; for
            // example, -1 turns off the type icon.
            Uri workitemIcon = indexOfWorkitemIcon >= 0 && indexOfWorkitemIcon < row.IconUrls.Length ?
                ImageLocationFetcher.GetImageLocation(row.IconUrls[indexOfWorkitemIcon], repository, null) : null;
            // The display name puts the number before the summary, so ID "42" with summary "Fix
            // crash" gives "42: Fix crash".
            WorkitemDisplayTreeItem item = new WorkitemDisplayTreeItem(intItemID + ": " + displayWrapper.Summary,
                workitemIcon, parent, displayWrapper);

            Uri priorityIcon = indexOfPriorityIcon >= 0 && indexOfPriorityIcon < row.IconUrls.Length ?
                ImageLocationFetcher.GetImageLocation(row.IconUrls[indexOfPriorityIcon], repository, null)
                : null;
            item.PriorityIcon = priorityIcon;
            // Labels is read at the icon's index, but the range check is against IconUrls, so the
            // two arrays must line up by column.
            item.PriorityString = indexOfPriorityIcon >= 0 && indexOfPriorityIcon < row.IconUrls.Length ?
                row.Labels[indexOfPriorityIcon] : null;
            item.TypeString = indexOfWorkitemIcon >= 0 && indexOfWorkitemIcon < row.IconUrls.Length ?
                row.Labels[indexOfWorkitemIcon] : null;
            return item;
        }

        /// <summary>
        /// Without a repository there is no handle, so the node is never current, and
        /// PriorityString and TypeString stay null.
        /// </summary>
        public static WorkitemDisplayTreeItem CreateTreeItem(ResultRowDTO row,
            WorkitemDisplayTreeItem parent, int indexOfSummary,
            int indexOfWorkitemIcon, int indexOfPriorityIcon)
        {
            int intItemID = 0;

            try
            {
                intItemID = Convert.ToInt32(row.Id);
            }
            catch (Exception)
            {
                return null;
            }

            Uri workitemIcon = indexOfWorkitemIcon >= 0 && indexOfWorkitemIcon < row.IconUrls.Length ?
                ImageLocationFetcher.GetImageLocation(row.IconUrls[indexOfWorkitemIcon], null, null) : null;
            WorkitemDisplayTreeItem item = new WorkitemDisplayTreeItem(intItemID + ": " + row.Labels[indexOfSummary],
                workitemIcon, parent, null);

            Uri priorityIcon = indexOfPriorityIcon >= 0 && indexOfPriorityIcon < row.IconUrls.Length ?
                ImageLocationFetcher.GetImageLocation(row.IconUrls[indexOfPriorityIcon], null, null) : null;
            item.PriorityIcon = priorityIcon;
            return item;
        }
    }
}
