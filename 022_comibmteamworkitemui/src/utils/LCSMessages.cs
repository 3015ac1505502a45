/*
 * Exposes localized strings for the locate-changeset editor as static read-only properties. Each
 * getter reads the matching WorkItemUIResources entry on every access and stores nothing. The
 * properties cover the add-work-item button, the option to show child work items, the messages for
 * change sets with no work items, the result column headers and the search-target prompts.
 */
using com.ibm.team.workitem.ui.resources;
using System;

namespace com.ibm.team.workitem.ui.utils
{
    public class LCSMessages
    {
        public static String LocateChangesetEditorButtonAddWorkItem
        {
            get
            {
                return WorkItemUIResources.LCSEditor_SourceButton_AddWorkItem;
            }
        }

        public static String LocateChangesetEditorShowChildWorkItems
        {
            get
            {
                return WorkItemUIResources.LCSEditor_ShowChildWorkItems;
            }
        }

        /// <summary>
        /// Singular form, used for one change set; the next property is the plural form.
        /// </summary>
        public static String LocateChangesetEditorNoWorkItemsforChangeset
        {
            get
            {
                return WorkItemUIResources.LCS_Changeset_with_no_workitem;
            }
        }

        public static String LocateChangesetEditorNoWorkItemsforChangesets
        {
            get
            {
                return WorkItemUIResources.LCS_Changesets_with_no_workitem;
            }
        }
        /// <summary>
        /// Column header texts: the target and the result, then included directly and included
        /// indirectly.
        /// </summary>
        public static String TargetColumnHeader
        {
            get
            {
                return WorkItemUIResources.LCS_TargetColumnHeader;
            }
        }
        public static String ResultColumnHeader
        {
            get
            {
                return WorkItemUIResources.LCS_ResultColumnHeader;
            }
        }
        public static String IncludedDirectlyColumnHeader
        {
            get
            {
                return WorkItemUIResources.LCS_ColumnHeader_IncludedDirectly;
            }
        }
        public static String IncludedIndirectlyColumnHeader
        {
            get
            {
                return WorkItemUIResources.LCS_ColumnHeader_IncludedIndirectly;
            }
        }
        /// <summary>
        /// Texts for adding workspaces or streams to the search and the tooltip of the
        /// add-search-target action.
        /// </summary>
        public static String AddWorkspacesToSearch
        {
            get
            {
                return WorkItemUIResources.LCS_AddWorkspaceToSearch;
            }
        }
        public static String AddStreamsToSearch
        {
            get
            {
                return WorkItemUIResources.LCS_AddStreamsToSearch;
            }
        }
        public static String AddSearchTargetsToolTip
        {
            get
            {
                return WorkItemUIResources.LCS_ToolTip_AddSearchTarget;
            }
        }
    }
}
