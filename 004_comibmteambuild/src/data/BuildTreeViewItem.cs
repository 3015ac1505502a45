/*
 * A tree node tagged with a BuildTreeItemType, which also picks its icon. Its sort attribute is
 * set in the constructor and recomputed on every name change, so sorting follows renames.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.build.util;

namespace com.ibm.team.build.data
{
    public class BuildTreeViewItem : TreeItem
    {
        public BuildTreeItemType Type { get; private set; }

        public BuildTreeViewItem(string name, BuildTreeItemType type, TreeItem parent)
            : base(name, BuildUtil.GetIconUri(type), parent, null)
        {
            Type = type;
            BuildUtil.SetSortAttribute(this);
        }

        protected override void NameChanged()
        {
            BuildUtil.SetSortAttribute(this);
        }
    }
}
