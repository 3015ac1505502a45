/*
 * Expands every selected change set tree item in the parent control. The base CommandHandler binds
 * it to the ExpandChildren command. PerformExecute reads the selection and calls ExpandChildren on
 * each item. EvaluateCanExecute enables the command only when the selection holds at least one
 * item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.repository.client;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.foundation.ui.handlers;
using System.Windows;
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.ui;

namespace com.ibm.team.filesystem.changeset.handler
{
    public class ExpandChildrenHandler : CommandHandler
    {

        private readonly ChangeSetBaseControl control;

        public ExpandChildrenHandler(ChangeSetBaseControl parentControl)
            : base(parentControl, ChangeSetExplorerCommands.ExpandChildren)
        {
            control = parentControl;
        }

        public override string ActionTitle
        {
            get { return ChangeSetExplorerResources.ExpandChildrenMenu; }
        }


        protected override string ErrorMessage
        {
            get { return ChangeSetExplorerResources.ErrorFilesOperation; }
        }


        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                List<ChangesetTreeItem> items = control.GetSelectedItems();
                // An empty or null selection returns here, before the end of the method, so
                // args.Handled is not set on this path.
                if (items == null || items.Count == 0)
                {
                    return;
                }

                // A failure on one item jumps to the catch block, so the remaining selected items
                // are not expanded.
                foreach (ChangesetTreeItem item in items)
                {
                    control.ExpandChildren(item,false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.Expand, ChangeSetExplorerResources.ProblemRefreshChangeSets, ex);
            }

            // This sits after the try/catch, so the event is marked handled even when the
            // expansion threw.
            args.Handled = true;

        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            List<ChangesetTreeItem> items = control.GetSelectedItems();
            if (items == null || items.Count == 0)
            {
                return false;
            }
            return true;
        }

              
    }
}
