/*
 * Contributes an Unload menu item to the tree context menu when exactly one non-stream workspace
 * is selected, wiring the item to an UnloadWorkspaceAndComponentHandler built for that workspace.
 */
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions {

	/// <summary> Add "Unload" menu item to the TreeItem context menu</summary>
	public class UnloadWorkspaceMenuContribution : MenuContribution {
		private readonly IScmFunctions scmFunctions;

		public UnloadWorkspaceMenuContribution(IScmFunctions scmFunctions) {
			this.scmFunctions = scmFunctions;
		}

		public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result) {
			// A multi-selection or an empty selection gets no item.
			if (selection.Count != 1) {
				return;
			}

			WorkspaceWrapper workspace = selection.SelectedElements[0] as WorkspaceWrapper;
			// Streams and non-workspace elements get no item; the cast uses as, so other selection
			// types are skipped rather than throwing.
			if (workspace == null || workspace.IsStream) {
				return;
			}

			UnloadWorkspaceAndComponentHandler handler = new UnloadWorkspaceAndComponentHandler(selection.ParentView, workspace, null, scmFunctions);

			ContributedMenuItem item = new ContributedMenuItem {
				Command = handler.Command,
				Header = FilesystemUIResources.Unload_Menu,
				CommandBindings = { handler.Binding },
				MenuGroup = MenuGroup.FILE_MANAGEMENT,
				Relevance = 7,
				Icon = Icons.GetImage(Icons.ACTION_UNLOAD_WS),
				SnapsToDevicePixels = true,
			};
			// The fixed automation id lets UI automation find this menu item.
			System.Windows.Automation.AutomationProperties.SetAutomationId(item, "RtcNetFS_UnloadWorkspaceMenu");

			result.Add(item);
		}
	}
}
