/*
 * Adds two menu items when the selection holds only change set wrappers: one opens them in the
 * change set explorer, the other opens them with their related change sets. Each item carries the
 * selected change set ids as its command parameter. Each item also has its own command binding to
 * a handler built from the view provider and the wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.changeset.ui
{
    /// <summary>
    /// Offers, for the change sets selected in a view, to open them in the change set explorer
    /// (OpenChangeSetItemHandler) and to open them with their related change sets
    /// (OpenRelatedChangeSetsHandler), in the repository and workspace of the first of them.
    /// </summary>
    public class ChangeSetMenuContribution : MenuContribution
    {
        private readonly IChangeSetExplorerViewProvider viewProvider;

        public ChangeSetMenuContribution(IChangeSetExplorerViewProvider viewProvider)
        {
            this.viewProvider = viewProvider;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            ChangeSetWrapper[] changeSets = selection.SelectedElements.OfType<ChangeSetWrapper>().ToArray();
            // Mixed selections get no items: any element that is not a ChangeSetWrapper makes the
            // counts differ, e.g. three selected with two wrappers gives 2 against 3.
            if (changeSets.Length == 0 || changeSets.Length != selection.Count)
            {
                return;
            }
            string[] ids = changeSets.Select(c => c.ChangeSetId).ToArray();
            result.Add(CreateItem(ChangeSetExplorerCommands.ShowChangeSet, new OpenChangeSetItemHandler(viewProvider, changeSets), ids, 7));
            result.Add(CreateItem(ChangeSetExplorerCommands.ShowRelatedChangeSets, new OpenRelatedChangeSetsHandler(viewProvider, changeSets), ids, 6));
        }

        private static ContributedMenuItem CreateItem(RoutedUICommand command, BaseHandler handler, string[] changeSetIds, int relevance)
        {
            ContributedMenuItem item = new ContributedMenuItem
            {
                Command = command,
                CommandParameter = changeSetIds,
                Header = command.Text,
                MenuGroup = MenuGroup.Navigate,
                Relevance = relevance
            };
            // Binding the command on the item itself lets this handler's CanExecute and Executed
            // answer when the item is used.
            item.CommandBindings.Add(new CommandBinding(command, handler.CmdExecuted, handler.CmdCanExecute));
            return item;
        }
    }
}
