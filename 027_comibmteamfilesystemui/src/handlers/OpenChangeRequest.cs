/*
 * Provides a Pending Changes command that opens the selected change request links in the web UI.
 * GetContributedMenuItem packages the command, its label and this handler's binding into a menu
 * entry. PerformExecute walks the selection and opens each OSLC link target, skipping other tree
 * items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process.ui.utils;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.client;

namespace com.ibm.team.filesystem.ui.handlers
{
    /** <summary>
	 *  Handler will open the Change Request Items selected in the Pending Changes control
     * </summary>
	 */
    class OpenChangeRequest : OperationCommandHandler
    {
        readonly PendingChangesControl control;

        public OpenChangeRequest(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.OpenChangeRequest)
        {
            control = parentControl;
        }

        /// <summary>
        /// Returns a menu entry placed in the Remaining group with relevance 8. It carries this
        /// handler's binding in its own CommandBindings, so the entry can run the command from
        /// wherever the menu is hosted.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = PendingChangesCommands.OpenChangeRequest;
            item.Header = PendingChangesCommands.OpenChangeRequest.Text;
            item.CommandBindings.Add(Binding);
            item.MenuGroup = MenuGroup.Remaining;
            item.Relevance = 8;
            return item;
        }


        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            List<TreeItem> items = control.GetSelectedItems();
            // A mixed selection is allowed: items whose handle is not an OslcLinkDTO are skipped,
            // and each link item opens its TargetUri on its own.
            foreach (TreeItem treeItem in items)
            {
                OslcLinkDTO labelProvider = treeItem.Handle as OslcLinkDTO;
                if (labelProvider != null)
                {
                    WebUIUtils.OpenInWebUI(labelProvider.TargetUri);
                }
            }
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.OpenChangeRequests; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ErrorOpenChangeRequest; }
        }
    }
}
