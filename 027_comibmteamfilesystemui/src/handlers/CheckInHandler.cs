/*
 * Provides the check-in command for the pending-changes view. GetContributedMenuItem builds a menu
 * entry for the command and, when exactly one component is selected, adds a submenu. The submenu
 * lists that component's active outgoing change sets, then ends with an entry carrying a null
 * parameter. Every entry uses the same command, so the CommandParameter is what tells
 * CreateOperation which change set, if any, was chosen. The selection is read from the control
 * again on each call and never cached. EvaluateCanExecute gates the command on a non-empty
 * selection under one component that the base class's ShouldEnable accepts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using sync=com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.labels;

namespace com.ibm.team.filesystem.ui.handlers
{
    using resources=com.ibm.team.filesystem.ui.resources.FilesystemUIResources;
    public class CheckInHandler : CheckInAbstractHandler, IMenuItemProvider
    {
        public override string ActionTitle { get { return resources.CheckInChanges; } }

        protected override string ErrorMessage { get { return resources.ProblemCheckingInChanges; } }

        private readonly PendingChangesControl control;
        
        public CheckInHandler (PendingChangesControl control)
            :base(control, PendingChangesCommands.CheckIn)
        {
            this.control = control;
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = PendingChangesCommands.CheckIn;
            item.MenuGroup = MenuGroup.PRIMARY_GROUP;
            item.Relevance = 6;
            item.Icon = Icons.GetImage("images\\checkin_chnge.gif");
            // Adds the handler's base-class binding to the menu item, so invoking the command from
            // this menu reaches this handler's execute and can-execute logic.
            item.CommandBindings.Add(Binding);
            List<TreeItem> items = control.GetSelectedItems();
            // With no selection the item is returned without any submenu entries.
            if (items == null || items.Count == 0)
            {
                return item;
            }
            List<sync.ComponentSyncDTO> handles = TreeItem.FindHandleOfType<sync.ComponentSyncDTO>(items);
            // A submenu appears only when the selection resolves to exactly one component; zero or
            // several components leave selectedComponent null.
            sync.ComponentSyncDTO selectedComponent = handles.Count == 1 ? handles[0] : null;
            if (selectedComponent != null)
            {
                if (selectedComponent.OutgoingChangeSetsAfterBasis != null)
                {
                    // Only change sets flagged active get an entry; inactive outgoing change sets
                    // are skipped.
                    foreach(sync.ChangeSetSyncDTO csh in selectedComponent.OutgoingChangeSetsAfterBasis)
                    if (csh.IsActive)
                    {
                        MenuItem mi = new MenuItem();
                        mi.Command = PendingChangesCommands.CheckIn;
                        mi.CommandParameter = csh;
                        mi.Icon = Icons.GetImage("images\\change_obj.gif");
                        // The label is built from the comment and the first work item only. For
                        // example, comment "fix" and a work item labelled "42" give
                        // ChangeSetDisplayName formatted with "42" then "fix". A work item alone
                        // gives its label, and neither gives NoComment.
                        string displayString = string.Empty;
                        if (!string.IsNullOrEmpty(csh.ChangeSetComment))
                        {
                            displayString = csh.ChangeSetComment;
                        }
                        if (csh.WorkItems != null && csh.WorkItems.Length > 0)
                        {
                            sync.WorkItemSyncDTO item0 = csh.WorkItems[0];
                            if (!displayString.Equals(string.Empty))
                            {
                                displayString = string.Format(resources.ChangeSetDisplayName, item0.Label, displayString);
                            }
                            else
                            {
                                displayString = item0.Label;
                            }
                        } else if (displayString.Equals(string.Empty))
                        {
                            displayString = resources.NoComment;
                        }
                        mi.Header = LabelUtil.PreserveAcceleratorCharacter(displayString);
                        item.Items.Add(mi);
                    }
                    // The separator is added only when at least one change set entry exists, so it
                    // divides them from the entry below.
                    if (item.Items.Count > 0)
                    {
                        Separator separator = new Separator();
                        separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                        item.Items.Add(separator);
                    }
                }
                MenuItem mi2 = new MenuItem();
                mi2.Header = resources.NewChangeSetTitle;
                mi2.Command = PendingChangesCommands.CheckIn;
                // A null parameter is what CreateOperation receives when this entry is chosen.
                mi2.CommandParameter = null;
                item.Items.Add(mi2);
            }
            return item;
        }

        #region handling

        protected override com.ibm.team.foundation.core.operations.AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> items = control.GetSelectedItems();
            if (items == null || items.Count == 0)
            {
                return null;
            }
            // The parameter is null when the command comes from the null-parameter entry or from
            // anywhere that sets no change set. The third argument on the next line is true in
            // exactly that case.
            sync.ChangeSetSyncDTO csh = ea.Parameter as sync.ChangeSetSyncDTO;
            com.ibm.team.filesystem.client.operations.CheckInArtifact item = com.ibm.team.filesystem.ui.util.TreeItemsToArtifactsUtil.TreeItemToCheckInArtifact(items, csh, csh == null);
            // If the selection cannot be turned into a check-in artifact, no operation is
            // produced.
            if (item == null)
            {
                return null;
            }
            return new com.ibm.team.filesystem.client.operations.CheckInOperation(null, null, item, null);
        }
        #endregion

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> items = control.GetSelectedItems();
            if (items == null || items.Count == 0)
            {
                return false;
            }
            // A selection spanning several components disables the command even if ShouldEnable
            // would accept it.
            if (!TreeItemsUtil.AreUnderOneComponent(items))
            {
                return false;
            }
            if (!ShouldEnable(items))
            {
                return false;
            }
            return true;
        }
    }

}
