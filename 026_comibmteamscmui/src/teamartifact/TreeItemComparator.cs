using System;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.teamartifact
{
    /// <summary>
    /// Orders the nodes of the source control trees by their sort attribute (which puts the
    /// components folder before the streams and workspaces), else by name, ignoring case.
    /// </summary>
    public class TreeItemComparator : IComparer<TreeItem>
    {
        public int Compare(TreeItem x, TreeItem y)
        {
            return String.Compare(x.SortAttribute ?? x.Name, y.SortAttribute ?? y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    public class ScmTreeItemComparator : IComparer<ScmTreeItem>
    {
        private readonly TreeItemComparator comparator = new TreeItemComparator();

        public int Compare(ScmTreeItem x, ScmTreeItem y)
        {
            return comparator.Compare(x, y);
        }
    }
}
