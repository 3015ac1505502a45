/*
 * Offers a locate-change-set entry in the navigate group with relevance 8, wired to a
 * LocateChangeSetHandler built around the history view passed to the constructor.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.historyview;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.menucontributions
{
	class LocateChangeSetMenuContribution : MenuContribution
	{

		private IHistoryViewPackage historyView;
		public LocateChangeSetMenuContribution(IHistoryViewPackage historyView)
		{
			this.historyView = historyView;
		}

		public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
		{
			ContributedMenuItem menuItem = new ContributedMenuItem();
			menuItem.MenuGroup = MenuGroup.Navigate;
			menuItem.Relevance = 8;
			menuItem.Header = ScmUIResources.LocateChangesetCommand;
			// The item is prepared first but added to result only after all checks pass, so a null
			// selection, zero or several elements, or a non-change-set element contribute nothing.
			if (selection == null || selection.SelectedElements.Length != 1)
			{
				return;
			}
			ChangeSetWrapper changeSetWrapper = selection.SelectedElements[0] as ChangeSetWrapper;
			if (changeSetWrapper == null)
			{
				return;
			}

			LocateChangeSetHandler locateChangeSetHandler = new LocateChangeSetHandler(selection.ParentView, changeSetWrapper, historyView);
			// Command and binding come from the same handler, so running the command acts on this
			// change set and parent view.
			menuItem.Command = locateChangeSetHandler.Command;
			menuItem.CommandBindings.Add(locateChangeSetHandler.Binding);
			result.Add(menuItem);
		}
	}
}
