/*
 * Exposes eight strings of the change set explorer as static properties. Each getter reads the
 * property of the same name on resources.ChangeSetExplorerResources at every access, and this
 * class keeps no copy of its own.
 */
namespace com.ibm.team.filesystem.changeset
{
	public static class ResourceUtil
	{
		public static string WorkItemsChangeSet_Menu { get { return resources.ChangeSetExplorerResources.WorkItemsChangeSet_Menu; } }
		public static string AssociateWorkItem { get { return resources.ChangeSetExplorerResources.AssociateWorkItem; } }
		public static string ErrorAssociateWorkItem { get { return resources.ChangeSetExplorerResources.ErrorAssociateWorkItem; } }
		public static string RemoveWorkItem { get { return resources.ChangeSetExplorerResources.RemoveWorkItem; } }
		public static string RemoveWorkItems { get { return resources.ChangeSetExplorerResources.RemoveWorkItems; } }
		public static string ErrorRemoveWorkItem { get { return resources.ChangeSetExplorerResources.ErrorRemoveWorkItem; } }
		public static string SelectWorkitems { get { return resources.ChangeSetExplorerResources.SelectWorkitems; } }
		public static string NoWorkitems { get { return resources.ChangeSetExplorerResources.NoWorkitems; } }
	}
}
