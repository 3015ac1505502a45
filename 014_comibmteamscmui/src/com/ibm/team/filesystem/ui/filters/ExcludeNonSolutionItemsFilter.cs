/*
 * Marks change-set entries whose files belong to no source-controlled project of the open
 * solution. The constructor subscribes to filter registration. When a change-set filter that
 * includes the project sub-filter is contributed, the compare handler is attached to FilterItem
 * and receives each change as its sender. An item is flagged as matched when no controlled project
 * contains its file under the copy file area.
 */
using com.ibm.team.filesystem.client;
namespace com.ibm.team.filesystem.ui.filters
{
    using com.ibm.team.filesystem.rest.client.sync;
    using com.ibm.team.filesystem.ui.uiutil;
    using com.ibm.team.foundation.core.io;
    using com.ibm.team.scm.ui;
    using com.ibm.team.scm.ui.resources;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class ExcludeNonSolutionItemsFilter : IPCFilterInterface
    {
        // Methods
        public ExcludeNonSolutionItemsFilter()
        {
            FilterSelection.RegisterFilter += new EventHandler<SubFilterArgs>(this.FilterItem_ContributeFilter);

        }

        public void FilterItem_ContributeFilter(object sender, SubFilterArgs e)
        {
            // Detaching and clearing first stops the handler from being attached twice on repeated
            // contributions, and drops the project filter when it is no longer requested.
            FilterItem.CompareItem -= new EventHandler<EventArgs>(this.FilterItem_CompareItem);
            FilterItem.ClearFilter(SubFilterType.PROJECT_FILTER);
            // subType is a flag set, so only the project bit is tested and other sub-filters may
            // be present alongside it.
            if ((e.baseType == BaseFilterType.CHANGE_SET) && ((e.subType & SubFilterType.PROJECT_FILTER) == SubFilterType.PROJECT_FILTER))
            {
                FilterItem.CompareItem += new EventHandler<EventArgs>(this.FilterItem_CompareItem);
                FilterItem.SetFilter(SubFilterType.PROJECT_FILTER);
            }
        }

        public void FilterItem_CompareItem(object sender, EventArgs e)
        {
            ChangeSyncDTO dto = sender as ChangeSyncDTO;
            if (dto != null)
            {
                SccProviderService sccService = Package.GetGlobalService(typeof(SccProviderService)) as SccProviderService;
                if (sccService != null)
                {
                    String file = dto.PathHint;
                    String copyFileArea = SyncCache.Instance.GetCopyFileArea();
                    // Without a path hint or a copy file area no full path can be built, so the
                    // item stays unmatched.
                    if (String.IsNullOrEmpty(file) || String.IsNullOrEmpty(copyFileArea))
                    {
                        return;
                    }
                    // Normalizes separators before joining, so a hint such as src/a.cs becomes
                    // src\a.cs on Windows.
                    file = file.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    IList<VSITEMSELECTION> itemSelectionList = sccService.GetControlledProjectsContainingFile(ResilientPath.Combine(copyFileArea, file), 1);
                    if ((itemSelectionList == null) || (itemSelectionList.Count == 0))
                    {
                        // A match here means the file is in no controlled project, so matched
                        // items are the non-solution items.
                        FilterItem.SetItemMatched();
                    }
                }
            }
        }
    }
}
