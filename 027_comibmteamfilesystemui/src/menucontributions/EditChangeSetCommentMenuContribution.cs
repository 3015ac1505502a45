/*
 * Contributes an edit-comment item to the context menu when the selection holds only change sets,
 * all from one repository. A single change set whose view hint is the search-result context gets
 * the edit-in-place handler for that set. Any other qualifying selection gets the dialog-based
 * handler for the whole list. A change set whose repository URL differs from the first one
 * suppresses the item entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.ui.registry;
using System.Windows.Automation;
using System.Windows;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;


namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class EditChangeSetCommentMenuContribution : MenuContribution
    {
        public EditChangeSetCommentMenuContribution() 
        {
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if ((selection.SelectedElements == null) || (selection.SelectedElements.Length == 0))
            {
                // This goes on the context menu for project areas so if nothing is selected don't trigger.
                 return;
            }

            // A selection that mixes change sets with other element types gets no item.
            if (!selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                return;
            }

            // If only one changeset was selected and the control has an active text box under the selection
            // then do editinplace commenting, otherwise bring up a comment editing dialog
            bool editInPlace = false;

            if (selection.Count == 1)
            {
                WrapperViewContext? viewContext = ((ChangeSetWrapper)selection.SelectedElements[0]).ViewHint;
                // editInPlace becomes true only when the hint has a value and that value equals
                // SEARCH_RESULT_CONTEXT.
                editInPlace = (viewContext == WrapperViewContext.SEARCH_RESULT_CONTEXT) && viewContext.HasValue;
            }

            // The first element's repository URL is the reference that every other change set must
            // match.
            ChangeSetWrapper changeSetOrig = selection.SelectedElements[0] as ChangeSetWrapper;

            string repositoryUrl = changeSetOrig.RepositoryURL;

            List<ChangeSetWrapper> changeSetsList = new List<ChangeSetWrapper>(selection.Count);
            foreach (ChangeSetWrapper cs in selection.SelectedElements)
            {
                // Strings compare by value here, so a single different URL returns before any item
                // is added.
                if (repositoryUrl != cs.RepositoryURL)
                {
                    return;
                }

                changeSetsList.Add(cs);
            }

            if (changeSetsList.Count == 0)
            {
                return;
            }

            ContributedMenuItem item = new ContributedMenuItem();
            item.MenuGroup = MenuGroup.EDIT_GROUP;
            item.Relevance = 7;
            if (editInPlace)
            {
                item.Header = FilesystemUIResources.EditCommentInPlace_Menu;
                // Only the first change set is passed, because edit in place is chosen only for a
                // single selection.
                EditInPlaceChangeSetCommnetHandler handler = new EditInPlaceChangeSetCommnetHandler(selection.ParentView, repositoryUrl, changeSetsList[0]);
                item.Command = handler.Command;
                item.CommandBindings.Add(handler.Binding);
            }
            else
            {
                item.Header = FilesystemUIResources.EditComment_Menu;
                EditChangeSetCommentHandler handler = new EditChangeSetCommentHandler(selection.ParentView, repositoryUrl, changeSetsList);
                item.Command = handler.Command;
                item.CommandBindings.Add(handler.Binding);
            }
            // A fixed automation id lets UI automation find this menu item.
            AutomationProperties.SetAutomationId(item, "RtcNetFS_EditChangeSetCommentMenu");
            result.Add(item);
        }
    }
}
