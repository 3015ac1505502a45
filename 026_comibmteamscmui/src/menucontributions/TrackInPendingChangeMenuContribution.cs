/*
 * Contributes a Track In Pending Changes menu item for a workspace. An item is offered only when
 * exactly one element is selected and it is a WorkspaceWrapper not shown in the timeline editor.
 * Its command is bound to a TrackInPendingChangeCommandHandler built from the parent view, the
 * command and that wrapper, and the item is placed in the EditWhoops group with relevance 50.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.menucontributions
{
  public class TrackInPendingChangeMenuContribution : MenuContribution
  {
    public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
    {
      // Only allow the single selection case
      if (selection.SelectedElements.Length != 1) {
        return;
      }
      var selected = selection.SelectedElements[0];
      // Any other element type yields no item.
      var workspaceWrapper = selected as WorkspaceWrapper;
      if (workspaceWrapper != null)
      {
        if (workspaceWrapper.ViewHint == WrapperViewContext.TimelineEditor)
          return;   // skip over for timeline editor
        RoutedUICommand command = SCMUILibraryCommands.TrackInPendingChanges;
        var menuItem = new ContributedMenuItem {Header = SCMUILibraryResources.TrackInPendingChanges, Command = command};
        var handler = new TrackInPendingChangeCommandHandler(selection.ParentView, command, workspaceWrapper);
        // The item carries its own binding, so the handler for this wrapper runs when the command
        // fires from this item.
        menuItem.CommandBindings.Add(handler.Binding);
        menuItem.MenuGroup = MenuGroup.EditWhoops;
        menuItem.Relevance = 50;
        result.Add(menuItem);
      }      
    }
  }
}
