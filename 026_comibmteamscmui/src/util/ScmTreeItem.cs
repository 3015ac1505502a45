/*
 * A tree node for SCM items that takes its icon and sort key from ScmTreeItemUtil according to its
 * ScmTreeItemType. It builds its tooltip from the working copy held in its handle. The constructor
 * stores the type before setting the sort attribute and tooltip, because both read it. A rename
 * recomputes the sort key. FindComponentChild looks among direct children for a component with a
 * given item id.
 */
namespace com.ibm.team.scm.ui.util {
	using System;
	using System.Windows.Controls;
	using com.ibm.team.repository.common;
	using com.ibm.team.scm.common;
	using com.ibm.team.filesystem.client;

	using com.ibm.team.foundation.ui;
	using com.ibm.team.scm.ui.resources;
	using com.ibm.team.repository.client;
	using com.ibm.team.repository.client.internalimpl;
	using com.ibm.team.repository;
	using com.ibm.team.process.ui;

	public class ScmTreeItem: TreeItem, IRecalculableChildrenTATreeItem {

		public static UserControl control = null;

		private ScmTreeItemType type;
		private System.Uri overlay2;
		/// <summary>
		/// One instance is shared by all items for the life of the process, and the property only
		/// returns it.
		/// </summary>
		private static object streamsDummyHandle = new object();
		public static object StreamsDummyHandle {
			get { return ScmTreeItem.streamsDummyHandle; }
		}

		public ScmTreeItem(string name, ScmTreeItemType type, object ohandle)
			: this(name, type, null, ohandle) {

		}

		public ScmTreeItem(string strname, ScmTreeItemType scmTreeItemType, TreeItem parent, object ohandle)
			: base(strname, ScmTreeItemUtil.GetIconUri(scmTreeItemType), parent, ohandle) {

			// Must come before SetSortAttribute and SetTooltip, which both switch on the type.
			this.type = scmTreeItemType;
			ScmTreeItemUtil.SetSortAttribute(this);
			SetTooltip();
		}

		/// <summary>
		/// The tooltip starts as the item name and is replaced only when the handle is the working
		/// copy matching the type and the needed data is present. For components this method may
		/// also change Overlay2 or Icon.
		/// </summary>
		public void SetTooltip() {
			string tooltip = this.Name;
			if (type == ScmTreeItemType.COMPONENT) {
				ComponentWorkingCopy wcComp = this.Handle as ComponentWorkingCopy;
				if (wcComp!=null) {
					ComponentOwnerWorkingCopy owner = wcComp.Owner;
					if (owner != null) {
						string displayVisibility= wcComp.DisplayVisibility;
						String areaForVisibility = wcComp.GetProjectAreaOrTeamAreaForVisibility();
						// Project-scope visibility adds an overlay, and team-private visibility
						// swaps the main icon. Any other visibility leaves both icons as they
						// were.
						if (wcComp.Visibility!=null) {
							if (wcComp.Visibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE)) {
								Overlay2 = ScmTreeItemUtil.GetIconUri("projcompnt_ovr.gif");
							}
							else if (wcComp.Visibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE)) {
								Icon = ScmTreeItemUtil.GetIconUri("teamcompnt_obj.gif");
							}
						}
						// The project or team area name wins over the display visibility. With
						// neither, the tooltip has only the component and owner names.
						if (!string.IsNullOrEmpty(areaForVisibility)) {
							tooltip = string.Format(SCMUILibraryResources.COMPONENT_TOOLTIP_WITH_VISIBILITY, wcComp.Name, owner.OwnerName, areaForVisibility);
						}
						else if (!string.IsNullOrEmpty(displayVisibility)) {
							tooltip = string.Format(SCMUILibraryResources.COMPONENT_TOOLTIP_WITH_VISIBILITY, wcComp.Name, owner.OwnerName, displayVisibility);
						}
						else {
							tooltip = string.Format(SCMUILibraryResources.COMPONENT_TOOLTIP, wcComp.Name, owner.OwnerName);
						}
					}
				}
			}
			else if (type == ScmTreeItemType.WORKSPACE) {
				WorkspaceWorkingCopy wcWorkspace = this.Handle as WorkspaceWorkingCopy;
				if (wcWorkspace != null) {
					string uri = wcWorkspace.Parent.ConnectionInfo.RepositoryURI;	// get the workspace URI
					Contributor loggedInCont = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(wcWorkspace.Parent);
					if (loggedInCont != null) {
						String name = loggedInCont.Name;
						// A null contributor name skips this format only. The visibility branches
						// below still format the tooltip, passing the null name.
						if(name!=null)
							tooltip = string.Format(SCMUILibraryResources.WORKSPACE_TOOLTIP, Name, uri, name);
						SourceArtifactVisibility visibility = wcWorkspace.WorkspaceVisibility;
						string displayString = null;
						if (visibility != null) {
							// For contributor-owned project scope the deferred project area name
							// is shown. Any other visibility uses its generic display string.
							if (!VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE.Equals(visibility.Visibility)) {
								displayString = VisibilityUtils.GetDisplayStringForVisibility(visibility.Visibility);
							}
							else {
								displayString = visibility.OptionalDeferToProjectAreaName;
							}
						}
						if (!string.IsNullOrEmpty(displayString)) {
							tooltip = string.Format(SCMUILibraryResources.WORKSPACE_TOOLTIP_WITH_VISIBILITY_DESCRIPTION, Name, uri, name, displayString, wcWorkspace.DTO.Description);
						}
						else {
							tooltip = string.Format(SCMUILibraryResources.WORKSPACE_TOOLTIP, Name, uri, name);
						}
					}
				}
			}
			else if (type == ScmTreeItemType.STREAM) {
				StreamWorkingCopy wcStream = this.Handle as StreamWorkingCopy;
				if (wcStream != null) {
					string url = wcStream.Repository.ConnectionInfo.RepositoryURI;	// get the stream URI
					string areaName = null;
					// The team area is preferred. When it is null, the parent project area is read
					// instead and must not be null.
					if (wcStream.ParentTeamArea != null) {
						areaName = wcStream.ParentTeamArea.Name; // get the stream parent team area
					} else {
						areaName = wcStream.ParentProjectArea.DTO.Name; // get the stream parent project area
					}
					// A null area name leaves the tooltip as the plain item name.
					if (areaName != null) {
						String areaForVisibility = wcStream.GetProjectAreaOrTeamAreaForVisibility();
						if (!string.IsNullOrEmpty(areaForVisibility)) {
							tooltip = string.Format(SCMUILibraryResources.STREAM_TOOLTIP_WITH_VISIBILITY_DESCRIPTION, Name, url, areaName, areaForVisibility, wcStream.DTO.Description);
						}
						else {
							tooltip = string.Format(SCMUILibraryResources.STREAM_TOOLTIP, Name, url, areaName);
						}
					}
				}
			}
			// The tooltip is assigned once here, so every branch above only picks the text.
			this.Tooltip = tooltip;	
		}

		public System.Uri Overlay2 {
			get {
				return this.overlay2;
			}
			set {
				this.overlay2 = value;
				// The string passed must match the property name for bindings on Overlay2 to
				// refresh.
				OnPropertyChanged("Overlay2");
			}
		}



		/// <summary>
		/// Only workspace, stream and component folder handles are searched, and only their direct
		/// items. The first component child whose ItemId equals itemId is returned, otherwise null.
		/// The repository is not compared.
		/// </summary>
		public ScmTreeItem FindComponentChild(String itemId) {
			if (this.Handle is WorkspaceWorkingCopy || this.Handle is StreamWorkingCopy || this.Handle is ComponentFolderWorkingCopy) {
				foreach (TreeItem item in this.Items) {
					ScmTreeItem scmItem = item as ScmTreeItem;
					if (scmItem is ScmTreeItem) {
						if (scmItem.Handle is com.ibm.team.scm.common.ComponentWorkingCopy) {
							ComponentWorkingCopy comp = scmItem.Handle as ComponentWorkingCopy;
							if (comp.ItemId.Equals(itemId)) {
								return scmItem;
							}
						}
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Most sort keys include the name, so a rename must recompute the key.
		/// </summary>
		protected override void NameChanged() {
			ScmTreeItemUtil.SetSortAttribute(this);
		}

		public ScmTreeItemType Type {
			get { return type; }
		}
	}
}
