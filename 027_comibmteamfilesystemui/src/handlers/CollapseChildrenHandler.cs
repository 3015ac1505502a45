/*
 * Collapses tree items in the pending changes control. A button invocation works on every visible
 * node and any other invocation works on the selected items. Each chosen item is collapsed
 * recursively, with its children collapsed before the item itself.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class CollapseChildrenHandler : CommandHandler
    {
        public enum CommandSource { CONTEXTMENU, BUTTON };
        private readonly PendingChangesControl control;

        public CollapseChildrenHandler(PendingChangesControl parentControl) : 
            base(parentControl, PendingChangesCommands.CollapseChildren)
        {
            control = parentControl;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.CollapseChildrenTitle;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.CollapseChildrenFailed;
            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> items;
            // A non-null parameter must be a CommandSource value for this cast. BUTTON picks all
            // visible nodes, while CONTEXTMENU or a null parameter picks the selection.
            if (ea.Parameter != null && ((CommandSource)ea.Parameter == CommandSource.BUTTON))
            {
                items = control.GetVisibleNodes();
            }
            else
            {
                items = control.GetSelectedItems();
            }

            if (items == null || items.Count == 0)
            {
                return;
            }

            foreach (TreeItem item in items)
            {
                CollapseChildren(item);
            }
        }

        /// <summary>
        /// Collapses depth first over the item's child TreeItems, so when the item is expanded
        /// again its descendants still show as collapsed.
        /// </summary>
        public static void CollapseChildren(TreeItem item)
        {
            foreach (TreeItem childItem in item)
            {
                CollapseChildren(childItem);
            }
            item.Expanded = false;
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Enablement looks only at the visible nodes, even for context menu use. The command
            // can therefore be enabled with an empty selection, and PerformExecute then returns
            // without changing anything.
            List<TreeItem> items = control.GetVisibleNodes();
            if (items == null || items.Count == 0)
            {
                return false;
            }
            return true;
        }
    }
}
