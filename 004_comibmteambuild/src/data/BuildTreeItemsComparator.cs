using System;
using System.Collections.Generic;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// Orders build tree items by their sort attribute (see BuildUtil.SetSortAttribute), ignoring
    /// case.
    /// </summary>
    public class BuildTreeItemsComparator : IComparer<BuildTreeViewItem>
    {
        public int Compare(BuildTreeViewItem x, BuildTreeViewItem y)
        {
            return String.Compare(x.SortAttribute, y.SortAttribute, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
