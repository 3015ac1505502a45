/*
 * Builds multi-line tooltip text for a change set, from either a wrapper or a sync DTO. Both
 * overloads write the same layout: creator, last change date and comment, each after its resource
 * label; then the reasons heading; then one line for each linked work item with control characters
 * removed. A wrapper that is not a ChangeSetWrapper, or a null DTO, yields null. The private
 * getWorkItems helpers return an empty string when there are no work items.
 */
using System;
using System.Text;

using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.ui.labels;

namespace com.ibm.team.scm.ui.util
{
    public static class ChangeSetUtil
    {
        public static String GetToolTip(Wrapper wrapper)
        {
            // Any other Wrapper type, and null, gets no tooltip.
            if (wrapper is ChangeSetWrapper)
            {
                ChangeSetWrapper csWrapper = wrapper as ChangeSetWrapper;
                StringBuilder sb = new StringBuilder();

                // Label and value are joined by one space.
                sb.AppendLine(String.Format("{0} {1}", SCMUILibraryResources.Creator, csWrapper.CreatorName));
                sb.AppendLine(String.Format("{0} {1}", SCMUILibraryResources.LastChangedData, csWrapper.LastModificationDate));
                sb.AppendLine(String.Format("{0} {1}", SCMUILibraryResources.Comment, csWrapper.ChangeSetComment));

                sb.AppendLine(SCMUILibraryResources.Reasons);

                // The work item text already ends in a newline, so AppendLine leaves a blank last
                // line; with no work items the reasons heading is followed by one empty line.
                sb.AppendLine(getWorkItems(csWrapper));
                return sb.ToString();
            }
            return null;
        }
        static String getWorkItems(ChangeSetWrapper wrapper)
        {
            StringBuilder sb = new StringBuilder();
            if (wrapper != null && wrapper.WorkItems != null)
            {
                foreach (WorkItemDataInChangeset witem in wrapper.WorkItems)
                {
                    // Control characters are removed so each work item stays on its own line.
                    sb.AppendLine(LabelUtil.RemoveControlCharacters(witem.Summary));
                }
            }

            return sb.ToString();
        }

        public static String GetToolTip(com.ibm.team.filesystem.rest.client.sync.ChangeSetSyncDTO csDto)
        {
            if (csDto != null)
            {
                StringBuilder sb = new StringBuilder();

                // Same layout as the wrapper overload, using the DTO's author name and its
                // preformatted date.
                sb.AppendLine(String.Format("{0} {1}", SCMUILibraryResources.Creator, csDto.AuthorContributorName));
                sb.AppendLine(String.Format("{0} {1}", SCMUILibraryResources.LastChangedData, csDto.LastChangeFormattedDate));
                sb.AppendLine(String.Format("{0} {1}", SCMUILibraryResources.Comment, csDto.ChangeSetComment));

                sb.AppendLine(SCMUILibraryResources.Reasons);

                sb.AppendLine(getWorkItems(csDto));
                return sb.ToString();
            }
            return null;
        }
        static String getWorkItems(com.ibm.team.filesystem.rest.client.sync.ChangeSetSyncDTO syncDto)
        {
            StringBuilder sb = new StringBuilder();
            if (syncDto != null && syncDto.WorkItems != null)
            {
                foreach (com.ibm.team.filesystem.rest.client.sync.WorkItemSyncDTO witem in syncDto.WorkItems)
                {
                    // Uses the work item's Label, where the wrapper overload uses Summary.
                    sb.AppendLine(LabelUtil.RemoveControlCharacters(witem.Label));
                }
            }

            return sb.ToString();
        }


    }

}
