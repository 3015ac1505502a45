/*
 * Contributes a Reverse menu item for a selection of change sets that can be reversed in a
 * workspace. CreateMenuItems walks the selection and requires every change set to come from one
 * repository, to be neither incoming nor a baseline change set, and to belong to a component of a
 * workspace that is not a stream. Any failure adds no item. The collected change set ids and the
 * shared repository URL go to a ReverseChangeSetHandler.
 */
namespace com.ibm.team.filesystem.ui.menucontributions
{
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.foundation.core.wrappers;
    using System.Collections.Generic;
    using com.ibm.team.filesystem.ui.handlers;
	using com.ibm.team.filesystem.ui.resources;
	using com.ibm.team.scm.common.wrappers;
    public class ReverseChangeSetMenuContribution : MenuContribution
    {

        #region public methods

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.SelectedElements == null || selection.SelectedElements.Length == 0)
            {
                return;
            }
            if ( !selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                return;
            }
            string repositoryURL = null;
            // The id array is sized to the selection count and filled by index. Because any
            // rejected element returns early, the array is full whenever the item is built.
            string[] selectedCSs = new string[selection.Count];
            int index = 0;

            foreach (ChangeSetWrapper change in selection.SelectedElements)
            {
                // The first element fixes the repository URL. For example, URLs A, A, B stop at
                // the third element and no item appears.
                if (repositoryURL == null)
                {
                    repositoryURL = change.RepositoryURL;
                }
                else if (repositoryURL != change.RepositoryURL)
                {
                    return;
                }
                if (change.ContextHint == WrapperContext.INCOMING ||
                     change.ContextHint == WrapperContext.BASELINE_CHANGESET)
                {
                    return;
                }

				ComponentWrapper component = change.ComponentWrapper;
				WorkspaceWrapper workspace = (component != null ? component.WorkspaceWrapper : null);
                // A change set with no component or no workspace is rejected in the same way as
                // one in a stream.
                if (workspace == null || workspace.IsStream)
                {
                    return;
                }
                selectedCSs[index++] = change.ChangeSetId;

            }
            ContributedMenuItem menuItem = new ContributedMenuItem();
			menuItem.Header = FilesystemUIResources.ReverseChangeSet_Menu;
            menuItem.MenuGroup = MenuGroup.FILE_ACTIONS;
            menuItem.Relevance = 6;
            ReverseChangeSetHandler handler = new ReverseChangeSetHandler(selection.ParentView, repositoryURL, selectedCSs);
            menuItem.Command = handler.Command;
            menuItem.CommandBindings.Add(handler.Binding);
            System.Windows.Automation.AutomationProperties.SetAutomationId(menuItem, "RtcNetFS_ReverseChangeSetMenu");
            result.Add(menuItem);

        }
        #endregion
    }
}
