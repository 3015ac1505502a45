/*
 * Command handler that makes one selected outgoing change set the current one in the pending
 * changes view. EvaluateCanExecute enables the command only for a single selected item that is not
 * a complete change set and is not already current. CreateOperation, run when the command
 * executes, turns that item into a SetCurrentChangeSetOperation. The menu item adds this handler's
 * Binding, so the command is routed here.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.registry;

using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.common.util;
using com.ibm.team.scm.common;
using com.ibm.team.scm.client;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class SetCurrentChangeSetHandler : OperationCommandHandler, IMenuItemProvider
    {
        private PendingChangesControl control;
        public SetCurrentChangeSetHandler(PendingChangesControl control):base(control, PendingChangesCommands.SetCurrentChangeSet)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.SetCurrrentChangeSet;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemSetCurrrentChangeSet;
            }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem menuItemNew = new ContributedMenuItem();
            menuItemNew.Command = PendingChangesCommands.SetCurrentChangeSet;
            menuItemNew.Header = PendingChangesCommands.SetCurrentChangeSet.Text;
            menuItemNew.Icon = Icons.GetImage("images\\set_active.gif");
            menuItemNew.CommandBindings.Add(Binding);
            menuItemNew.MenuGroup = MenuGroup.CONTEXT_MENU;
            menuItemNew.Relevance = 8;
            return menuItemNew;
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            // With no selection or more than one item, no operation is created.
            if (null == selectedItems || selectedItems.Count != 1)
            {
                return null;
            }

            // EvaluateCanExecute does not check the item type, so a single non-outgoing item can
            // enable the command; in that case no operation is created here.
            if (selectedItems[0].Type != TreeItemType.OUTGOING_CHANGESET)
            {
                return null;
            }

            return new SetCurrentChangeSetOperation(selectedItems[0].ToArtifact() as ChangeSetArtifact);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Set the current changeset to be the current outgoing change

            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (null == selectedItems || selectedItems.Count != 1)
            {
                return false;
            }

            // A complete change set cannot become the current one, so the command is disabled.
            if (TreeItemsUtil.AreThereCompleteChangeSets(selectedItems))
            {
                return false;
            }

            TreeItem selected = selectedItems[0];
            // The change set that is already current cannot be set again.
            if (TreeItemsUtil.IsCurrentChangeSet(selected))
            {
                return false;
            }

            return true;
        }
    }
}
