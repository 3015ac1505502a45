/*
 * Defines a folder-icon group node built from a name alone, with no parent.
 */
namespace com.ibm.team.filesystem.changeset.data
{
    public class OnlyInGroupItem : ChangesetTreeItem
    {
        public OnlyInGroupItem(string name) : base(name, null, ChangesetTreeItemType.GROUP, null)
        {
            Icon = @"..\images\folder_obj.gif";
        }
    }
}
