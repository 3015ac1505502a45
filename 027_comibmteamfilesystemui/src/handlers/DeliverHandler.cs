/*
 * Turns pending-changes tree items into a deliver operation and contributes a Deliver menu entry.
 * CreateOperation chooses the visible nodes for a button invocation or the selected items
 * otherwise. It asks for confirmation when change sets lack comments and runs the inherited
 * pre-deliver check. It then sorts the items by tree type into component, baseline and change-set
 * artifacts for DeliverOperation. EvaluateCanExecute makes the same item choice and applies the
 * inherited ShouldEnable test. The file also declares routed UI commands for change requests,
 * copying a change set URL, accepting content and reversing a change set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.core.io;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.repository.client;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class DeliverHandler : AbstractDeliverHandler, IMenuItemProvider
    {
        public enum CommandSource { CONTEXTMENU, BUTTON };

        public DeliverHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.Deliver)
        {
        }

        public DeliverHandler(PendingChangesControl control, ICommand command)
            : base(control, command)
        {
        }

        /// <summary>
        /// The menu item carries this handler's Binding in CommandBindings, so choosing the item is
        /// handled by this handler.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem
            {
                Command = PendingChangesCommands.Deliver,
                Header = PendingChangesCommands.Deliver.Text,
                Icon = Icons.GetImage("images\\deliver_action.gif"),
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.Action,
                Relevance = 9
            };
        }

        /// <summary>
        /// Creates the operation to be run by the implementing handler.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> items;
            // A non-null parameter must be a CommandSource value; BUTTON means every visible node,
            // anything else means the current selection.
            if (ea.Parameter != null && ((CommandSource)ea.Parameter == CommandSource.BUTTON))
            {
                items = control.GetVisibleNodes();
            }
            else
            {
                items = control.GetSelectedItems();
            }

            // The confirmation dialog appears only when at least one chosen change set has no
            // comment. Declining it returns null, so no operation is created.
            if (TreeItemsUtil.AreThereChangeSetsWithNoComment(items) &&
                ConfirmChangeSetWithNoComment() == false)
            {
                return null;
            }

            // The inherited pre-deliver check runs after the comment prompt, and a failed check
            // also yields no operation.
            if (!RunPreDeliverCheck(sender, ea, items))
            {
                return null;
            }

            List<WorkspaceArtifact> workspaces = new List<WorkspaceArtifact>();
            List<ComponentArtifact> components = new List<ComponentArtifact>();
            List<BaselineArtifact> baselines = new List<BaselineArtifact>();
            List<ChangeSetArtifact> changeSets = new List<ChangeSetArtifact>();

            foreach (TreeItem item in items)
            {
                // A workspace item stands for all its children. Each child that converts to a
                // ComponentArtifact is added and the others are skipped. The continue then
                // bypasses the per-type checks below.
                if (item.Type == TreeItemType.WORKSPACE)
                {
                    foreach (TreeItem subitem in item)
                    {
                        ComponentArtifact artifact = subitem.ToArtifact() as ComponentArtifact;
                        if (artifact != null)
                        {
                            components.Add(artifact);
                        }
                    }
                    continue;
                }
                // Component, outgoing and outgoing-group items all deliver as whole components.
                // Items of any type not tested here are ignored.
                if (item.Type == TreeItemType.COMPONENT ||
                    item.Type == TreeItemType.OUTGOING ||
                    item.Type == TreeItemType.OUTGOING_GROUP_DIS)
                {                   
                    components.Add(item.ToArtifact() as ComponentArtifact);
                }
                else if (item.Type == TreeItemType.OUTGOING_BASELINE)
                {
                    baselines.Add(item.ToArtifact() as BaselineArtifact);
                }
                else if (item.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    changeSets.Add(item.ToArtifact() as ChangeSetArtifact);
                }
            }


            // If nothing in the chosen items produced an artifact, null is returned instead of an
            // empty DeliverOperation.
            if (workspaces.Count == 0 && 
                components.Count == 0 &&
                baselines.Count == 0 &&
                changeSets.Count == 0)
            {
                return null;
            }
            return new DeliverOperation(workspaces, components, baselines, changeSets);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> items;
            // Uses the same button-or-selection choice as CreateOperation, so enablement reflects
            // the items that would actually be delivered.
            if (args.Parameter != null && ((CommandSource)args.Parameter == CommandSource.BUTTON))
            {
                items = control.GetVisibleNodes();
            }
            else
            {
                items = control.GetSelectedItems();
            }

            if (items == null || items.Count == 0)
            {
                return false;
            }

            // With a non-empty list, the inherited ShouldEnable decides whether these item types
            // can be delivered.
            if (!ShouldEnable(items))
            {
                return false;
            }

            return true;
        }
    }
}

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Shared routed UI commands. Each takes its display text from FilesystemUIResources, a command
    /// name, and FilesystemCommands as the owner type.
    /// </summary>
    public static class FilesystemCommands
    {
        public static RoutedUICommand AssociateChangeRequest = new RoutedUICommand(FilesystemUIResources.AssociateChangeRequest, "AssociateChangeRequests", typeof(FilesystemCommands));
        public static RoutedUICommand RemoveChangeRequest = new RoutedUICommand(FilesystemUIResources.RemoveChangeRequestsCmd, "RemoveChangeRequests", typeof(FilesystemCommands));
        public static RoutedUICommand OpenChangeRequest = new RoutedUICommand(FilesystemUIResources.OpenChangeRequests, "OpenChangeRequest", typeof(FilesystemCommands));
        public static RoutedUICommand CopyChangeSetUri = new RoutedUICommand(FilesystemUIResources.CopyUrl_Menu, "CopyURL", typeof(FilesystemCommands));
        public static RoutedUICommand ContentAccept = new RoutedUICommand(FilesystemUIResources.Accept_Menu, "ContentAccept", typeof(FilesystemCommands));
        public static RoutedUICommand ReverseChangeSet = new RoutedUICommand(FilesystemUIResources.ReverseChangeSet_Menu, "ReverseChangeSet", typeof(FilesystemCommands));
    }
}
