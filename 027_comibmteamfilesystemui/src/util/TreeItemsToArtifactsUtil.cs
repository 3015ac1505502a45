/*
 * Converts selected pending-changes tree items into the artifact objects that operations take:
 * conflicts, a check-in or work items. Each method switches on TreeItemType, expands container
 * items into their children and ignores item types it does not handle.
 */
using System.Collections.Generic;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.filesystem.ui.util {
	public class TreeItemsToArtifactsUtil {
		/// <summary>
		/// A component's UNRESOLVED item expands to every conflict in all its unresolved folders, a
		/// folder expands to its own conflicts, and a CONFLICT item adds itself. No de-duplication
		/// is done, so selecting a folder together with one of its conflicts adds that conflict
		/// twice.
		/// </summary>
		public static List<ConflictArtifact> TreeItemToConflictArtifact(List<TreeItem> treeitems) {
			List<ConflictArtifact> conflicts = new List<ConflictArtifact>();
			foreach (TreeItem treeitem in treeitems) {
				if (treeitem.Type == TreeItemType.UNRESOLVED) {
					ComponentArtifact componentArtifact = treeitem.ToArtifact() as ComponentArtifact;
					foreach (UnresolvedFolderSyncDTO folder in componentArtifact.component.Unresolved) {
						if (folder.Conflicts != null) {
							foreach (ConflictSyncDTO conflict in folder.Conflicts) {
								conflicts.Add(new ConflictArtifact(componentArtifact, conflict));
							}
						}
					}
				} else if (treeitem.Type == TreeItemType.UNRESOLVED_FOLDER) {
					UnresolvedFolderArtifact artifact = treeitem.ToArtifact() as UnresolvedFolderArtifact;
					if (artifact.conflicts != null) {
						foreach (ConflictSyncDTO conflict in artifact.conflicts) {
							conflicts.Add(new ConflictArtifact(artifact.componentArtifact, conflict));
						}
					}
				} else if (treeitem.Type == TreeItemType.CONFLICT) {
					conflicts.Add(treeitem.ToArtifact() as ConflictArtifact);
				}
			}
			return conflicts;
		}

		public static CheckInArtifact TreeItemToCheckInArtifact(List<TreeItem> treeitems, ChangeSetSyncDTO changeSetDTO, bool newChangeSet) {
			// The list must be non-empty. The component of the first item is used for all items,
			// and null is returned when that item has no component ancestor.
			TreeItem parent = treeitems[0].FindParent(TreeItemType.COMPONENT);
			if (parent == null) { 
                return null; 
            }
            ComponentArtifact componentArtifact = parent.ToArtifact() as ComponentArtifact;
			// A single UNRESOLVED item uses the constructor with a true flag and no change list
			// instead of collecting local changes.
			if(treeitems.Count == 1 && treeitems[0].Type == TreeItemType.UNRESOLVED) {
				return new CheckInArtifact(componentArtifact, changeSetDTO, true, newChangeSet);
			}
			List<LocalChangeSyncDTO> localChanges = new List<LocalChangeSyncDTO>();
			foreach (TreeItem treeitem in treeitems) {
				// Folders contribute all their local changes and other item types add nothing, so
				// the list can end up empty.
				if (treeitem.Type == TreeItemType.UNRESOLVED_FOLDER) {
					UnresolvedFolderSyncDTO folder = treeitem.Handle as UnresolvedFolderSyncDTO;
					if (folder.LocalChanges != null) {
						localChanges.AddRange(folder.LocalChanges);
					}
				} else if (treeitem.Type == TreeItemType.LOCALCHANGE) {
					LocalChangeSyncDTO localChange = treeitem.Handle as LocalChangeSyncDTO;
					localChanges.Add(localChange);
				}
			}
			return new CheckInArtifact(componentArtifact, localChanges, changeSetDTO, newChangeSet);
		}

		public static List<WorkItemArtifact> TreeItemToWorkItemArtifact(List<TreeItem> treeitems) {
			List<WorkItemArtifact> workItems = new List<WorkItemArtifact>();
			foreach (TreeItem treeitem in treeitems) {
				// Outgoing and suspended change sets expand to all their associated work items,
				// while a WORKITEM item is added as is.
				if (treeitem.Type == TreeItemType.OUTGOING_CHANGESET || treeitem.Type == TreeItemType.OUTGOING_CHANGESET ||
					treeitem.Type == TreeItemType.OUTGOING_CHANGESET || treeitem.Type == TreeItemType.SUSPENDED_CHANGESET) {
					ChangeSetArtifact changeSetArtifact = treeitem.ToArtifact() as ChangeSetArtifact;
					if (changeSetArtifact.changeSet.WorkItems != null) {
						foreach (WorkItemSyncDTO wi in changeSetArtifact.changeSet.WorkItems) {
							workItems.Add(new WorkItemArtifact(changeSetArtifact, wi));
						}
					}
				} else if (treeitem.Type == TreeItemType.WORKITEM) {
					workItems.Add(treeitem.ToArtifact() as WorkItemArtifact);
				}
			}
			return workItems;
		}
	}
}
