/*
 * Static helpers for the SCM tree. They map item types to icon URIs, find stream, repository-group
 * and workspace nodes under a root item, and compute sort keys. The find methods walk the items
 * yielded by the root's enumerator and match on item id plus RepositoryComparer equality.
 * FindWorkspaceInMyWorkspaces first finds the repository's group node, then searches only inside
 * it. SetSortAttribute puts a group digit before the name for some types so they cluster when
 * sorted.
 */
namespace com.ibm.team.scm.ui.util {
	using System;
	using System.Collections.Generic;


	using com.ibm.team.scm.client;
	using com.ibm.team.scm.common;
	using com.ibm.team.foundation.ui;
	using com.ibm.team.repository.common;
	using com.ibm.team.filesystem.client;
	using com.ibm.team.foundation.ui.wpf;
	using com.ibm.team.repository;


	using System.Windows;
	using System.Runtime;
	using com.ibm.team.repository.client;
	using System.Windows.Controls;
	using com.ibm.team.scm.ui.dialogs;
	using com.ibm.team.process.common;
	
	public class ScmTreeItemUtil {

		/// <summary>
		/// Connected and disconnected streams share one icon. DEFAULT and any type not listed fall
		/// through to the folder icon.
		/// </summary>
		public static Uri GetIconUri(ScmTreeItemType type) {
			string icon = string.Empty;
			switch (type) {
				case ScmTreeItemType.COMPONENT:
					icon = "compont_unld_obj.gif"; break;
				case ScmTreeItemType.STREAM:
				case ScmTreeItemType.STREAM_NOT_CONNECTED:
					icon = "stream_obj.gif"; break;
				case ScmTreeItemType.STREAMS:
					icon = "streams_obj.gif"; break;
				case ScmTreeItemType.WORKSPACE:
					icon = "workspace_obj.gif"; break;
				case ScmTreeItemType.WORKSPACE_GROUP:
					icon = "jazz-src-repo_obj.gif"; break;
				case ScmTreeItemType.COMPONENT_FOLDER:
					icon = "compts_obj.gif"; break;
				case ScmTreeItemType.DEFAULT:
				default:
					icon = "folder_obj.gif"; break;
			}

			return SCMImageCollection.GetImageUri(icon);
		}

		/// <summary>
		/// Used for icons not tied to a type, such as the visibility icons ScmTreeItem sets on
		/// components.
		/// </summary>
		public static Uri GetIconUri(string iconName) {
			return SCMImageCollection.GetImageUri(iconName);
		}

		/// <summary>
		/// A match needs both the same stream ItemId and the same repository under
		/// RepositoryComparer. The first match is returned, or null if none.
		/// </summary>
		public static ScmTreeItem FindStream(TreeItem rootItem, StreamWorkingCopy stream) {
			string itemId = stream.DTO.ItemId;

			IEnumerator<TreeItem> enumerator = rootItem.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext()) {
				ScmTreeItem item = enumerator.Current as ScmTreeItem;
				if (item is ScmTreeItem) {
					if (item.Handle is StreamWorkingCopy) {
						StreamWorkingCopy stream1 = item.Handle as StreamWorkingCopy;
						if (stream1.DTO.ItemId.Equals(itemId)) {
							if (new RepositoryComparer().Equals(stream1.Repository, stream.Repository)) {
								return item;
							}
						}
					}
				}
			}
			return null;
		}

		public static ScmTreeItem FindWorkspaceInMyWorkspaces(TreeItem rootItem, WorkspaceWorkingCopy workspace) {
			string itemId = workspace.DTO.ItemId;

			// The search is confined to the group node for the workspace's parent repository.
			// Without that node the result is null.
			ScmTreeItem wsGroup = FindWorkspaceGroup(rootItem, workspace.Parent);
			if (wsGroup != null) {
				IEnumerator<TreeItem> enumerator = wsGroup.GetEnumerator();
				enumerator.Reset();
				while (enumerator.MoveNext()) {
					ScmTreeItem item = enumerator.Current as ScmTreeItem;
					if (item is ScmTreeItem) {
						if (item.Handle is WorkspaceWorkingCopy) {
							WorkspaceWorkingCopy workspace1 = item.Handle as WorkspaceWorkingCopy;
							if (workspace1.DTO.ItemId.Equals(itemId)) {
								if (new RepositoryComparer().Equals(workspace1.Parent, workspace.Parent)) {
									return item;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first item whose handle is a repository equal to the given one under
		/// RepositoryComparer, or null.
		/// </summary>
		public static ScmTreeItem FindWorkspaceGroup(TreeItem rootItem, ITeamRepository repository) {
			IEnumerator<TreeItem> enumerator = rootItem.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext()) {
				ScmTreeItem item = enumerator.Current as ScmTreeItem;
				if (item is ScmTreeItem) {
					if (item.Handle is ITeamRepository) {
						ITeamRepository repository1 = item.Handle as ITeamRepository;
						if (new RepositoryComparer().Equals(repository1, repository)) {
							return item;
						}
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Streams and workspaces get "2" before the name and component folders get "1", so in a
		/// string sort folders come first. For example, folder "Zeta" becomes "1Zeta", which sorts
		/// before workspace "Alpha" as "2Alpha". Other types use the bare name, and their
		/// GroupOrder is left unchanged.
		/// </summary>
		public static void SetSortAttribute(ScmTreeItem scmTreeItem) {
			switch (scmTreeItem.Type) {

				case ScmTreeItemType.COMPONENT:
					scmTreeItem.SortAttribute = scmTreeItem.Name;
					break;

				case ScmTreeItemType.STREAM:
				case ScmTreeItemType.STREAM_NOT_CONNECTED:
					scmTreeItem.GroupOrder = "2";
					scmTreeItem.SortAttribute = scmTreeItem.GroupOrder + scmTreeItem.Name;
					break;

				case ScmTreeItemType.STREAMS:
					scmTreeItem.SortAttribute = scmTreeItem.Name;
					break;

				case ScmTreeItemType.WORKSPACE:
					scmTreeItem.GroupOrder = "2";
					scmTreeItem.SortAttribute = scmTreeItem.GroupOrder + scmTreeItem.Name;
					break;

				case ScmTreeItemType.WORKSPACE_GROUP:
					scmTreeItem.SortAttribute = scmTreeItem.Name;
					break;

				case ScmTreeItemType.COMPONENT_FOLDER:
					scmTreeItem.GroupOrder = "1";
					scmTreeItem.SortAttribute = scmTreeItem.GroupOrder + scmTreeItem.Name;
					break;

				default:
					scmTreeItem.SortAttribute = scmTreeItem.Name;
					break;
			}
		}
	}
}
