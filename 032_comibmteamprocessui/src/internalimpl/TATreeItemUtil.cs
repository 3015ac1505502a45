/*
 * Chooses the icon for a navigation tree node by mapping its TATreeItemType to a GIF file name and
 * then resolving that name to a URI through ProcessImageCollection.GetImageUri. The class holds no
 * state, so GetIconUri can be called from anywhere in any order.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.Shell;
using System;
using Microsoft.VisualStudio;

using Win32 = com.ibm.team.process.ui;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.process.client;
using com.ibm.team.process.ui.usercontrols;
using com.ibm.team.repository.common.transport;
using com.ibm.team.repository.client;
using System.Windows.Forms;
using com.ibm.team.process.ui.usercontrols.processareapicker;
using com.ibm.team.foundation.ui;


namespace com.ibm.team.process.ui.internalimpl
{
	public class TATreeItemUtil
	{
		public static Uri GetIconUri(TATreeItemType type)
		{
			// The switch has a default branch, so this empty value is always replaced before it is
			// used.
			string iconName = string.Empty;
			switch (type)
			{
				case TATreeItemType.REPOSITORY_CONNECTIONS_ROOT:
					iconName = "external_repos_obj.gif";
					break;

				case TATreeItemType.REPOSITORY_CONNECTIONS_OBJECT:
					iconName = "repository_rep.gif";
					break;

				case TATreeItemType.PROJECT_AREA:
					iconName = "projectarea_obj.gif";
					break;

				case TATreeItemType.FAVOURITES:
					iconName = "favorites_domain.gif";
					break;

				case TATreeItemType.FEEDS_ROOT:
					iconName = "Feeds.gif";
					break;

				case TATreeItemType.FEEDS_OBJECT:
					iconName = "feeds_evnt_etern_obj.gif";
					break;

				case TATreeItemType.MYWORKSPACES_ROOT:
					iconName = "workspaces_obj.gif";
					break;

				case TATreeItemType.MY_TEAM_AREA_ROOT:
					iconName = "myteamareas_obj.gif";
					break;

				case TATreeItemType.SANDBOX_ROOT:
					iconName = "sandbox-history_obj.gif";
					break;

				case TATreeItemType.TEAM_AREA_OBJECT:
					iconName = "teamarea_obj.gif";
					break;

				case TATreeItemType.WORKITEM_HISTORY_ROOT:
					iconName = "historycollectn_obj.gif";
					break;
				// Contributors get the offline presence icon here whatever their real status,
				// because only the item type is known to this method.
				case TATreeItemType.CONTRIBUTOR_OBJECT:
					iconName = "presence_offline.gif";
					break;
				// Any type without its own case, including an enum value outside the declared
				// members, falls back to the generic folder icon.
				default:
					iconName = "folder_obj.gif";
					break;
			}
			// Only the file name is chosen above; turning it into a usable URI is left entirely to
			// ProcessImageCollection.
			return ProcessImageCollection.GetImageUri(iconName);
		}
	}
}
