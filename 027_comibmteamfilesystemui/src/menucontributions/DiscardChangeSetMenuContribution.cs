using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    /// <summary>
    /// This class implements the context menu contribution for the discard changes command.
    /// It manages the item construction / contribution and state.
    /// </summary>
    public class DiscardChangeSetMenuContribution : MenuContribution
    {
        /// <summary>
        /// Creates a new DiscardChangeSetMenuContribution.
        /// </summary>
        public DiscardChangeSetMenuContribution()
        {
        }

        /// <summary>
        /// Adds a Discard entry only when every selected item is a change set in one non-stream
        /// workspace in one repository.
        /// </summary>
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.SelectedElements == null || selection.SelectedElements.Length == 0)
            {
                return;
            }

            if (!selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                return; // don't contribute to menu if any item isn't a change set wrapper
            }

            ChangeSetWrapper firstWrapper = selection.SelectedElements[0] as ChangeSetWrapper;
            // The first element sets the repository and workspace every other element must match.
            string repositoryUrl = firstWrapper.RepositoryURL;
            string wsItemId = firstWrapper.WorkspaceId;
            // Sized for the whole selection; trimmed to the matched ids before it is passed to the
            // handler.
            String[] changeSetItemIds = new String[selection.Count];
            int i = 0;
            List<ChangeSetWrapper> wrappers = new List<ChangeSetWrapper>(selection.SelectedElements.Length);
            foreach (ChangeSetWrapper element in selection.SelectedElements)
            {
                // must be either a leaf or FFwd shown in ComponentTree context
                if (element.ViewHint != WrapperViewContext.COMPONENT_TREE || element.ContextHint != WrapperContext.FFWD)
                {
                    // must be a change set shown in a suspended workspace flow
                    if (!(element.ViewHint == WrapperViewContext.WSXML_FLOW))
                    {
                        continue;
                    }
                }
                // must be in the same common repository workspace
                if (repositoryUrl != element.RepositoryURL || wsItemId != element.WorkspaceId)
                {
                    // A single mismatched element hides the menu item for the whole selection.
                    return;
                }

                WorkspaceWrapper workspaceWrapper = element.ComponentWrapper?.WorkspaceWrapper;
                // Change sets in a stream cannot be discarded, so any such element hides the item.
                if (workspaceWrapper == null || workspaceWrapper.IsStream)
                {
                    return;
                }

                changeSetItemIds[i++] = element.ChangeSetId;
                wrappers.Add(element);
            }
            // Every element may have been skipped by the view check, so nothing is left to
            // discard.
            if (wrappers.Count == 0)
            {
                return; // no wrappers matched, hide the menu item
            }
            Array.Resize(ref changeSetItemIds, i);

            ContributedMenuItem discardChangesMenuItem = new ContributedMenuItem
            {
                Header = FilesystemUIResources.Discard_Menu,
                MenuGroup = MenuGroup.CO_COMMANDS,
                Icon = Icons.GetImage("images\\clear.gif"),
                Relevance = 7
            };
            DiscardChangeSetHandler discardChangesHandler = new DiscardChangeSetHandler(selection.ParentView, repositoryUrl, wsItemId,
                changeSetItemIds);
            discardChangesMenuItem.Command = discardChangesHandler.Command;
            discardChangesMenuItem.CommandBindings.Add(discardChangesHandler.Binding);
            AutomationProperties.SetAutomationId(discardChangesMenuItem, "RtcNetFS_DiscardChangeSetMenu");

            result.Add(discardChangesMenuItem);
        }
    }
}
