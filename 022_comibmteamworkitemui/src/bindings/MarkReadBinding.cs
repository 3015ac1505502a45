/*
 * Marks the work items selected in the explorer as read, and enables that command only while at
 * least one of them is still unread. Both handlers take the repository URI from the explorer's
 * current input and check each item through a WorkItemReadStateTracker built from the item and
 * that URI. The static MarkRead overloads share one rule: mark only when not yet marked, and
 * report whether a change was made.
 */
#pragma warning disable 1591

namespace com.ibm.team.workitem.ui.bindings
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using com.ibm.team.process.common;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.workitem.common.model;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.rest;
    using com.ibm.team.workitem.ui.commands;
    using com.ibm.team.workitem.ui.explorer;
    using com.ibm.team.workitem.ui.explorer.internalimpl;
    using com.ibm.team.workitem.ui.utils;
    using System.Collections;
    using System.Windows;
    using System.Security.AccessControl;
    using com.ibm.team.workitem.ui.wrappers;

    /// <summary>
    /// There is only an explorer constructor, and both handlers read control's current input and
    /// selection without null checks, so the explorer must have an input when the command is
    /// routed.
    /// </summary>
    public class MarkReadBinding : CommandBinding
    {
        private readonly WorkItemExplorer control;

        public MarkReadBinding(WorkItemExplorer control)
            : base()
        {
            this.control = control;
            this.Command = WorkItemCommands.MarkAsRead;
            base.CanExecute += CmdCanExecute_MarkAsRead;
            base.Executed += CmdExecuted_MarkAsRead;
        }

        public void CmdExecuted_MarkAsRead(
           object sender,
           ExecutedRoutedEventArgs e)
        {
            string uri = control.GetCurrentInput().WorkItemSource.TeamRepository.ConnectionInfo.RepositoryURI;

            // Every selected item is processed, since MarkRead runs for each one before the
            // results are checked; the list is refreshed only if at least one call marked
            // something, e.g. three items with one unread cause one refresh.
            List<bool> markedReadContainer = new List<bool>();

            ICollection<WorkItemListViewItem> awis = control.GetSelectedItems();
            foreach (WorkItemListViewItem wi in awis)
            {
                markedReadContainer.Add(MarkRead(wi, uri));
            }
            if (markedReadContainer.Contains(true))
                control.RefreshListView();
            e.Handled = true;
        }

        public void CmdCanExecute_MarkAsRead(object sender, CanExecuteRoutedEventArgs e)
        {
            string uri = control.GetCurrentInput().WorkItemSource.TeamRepository.ConnectionInfo.RepositoryURI;
            ICollection<WorkItemListViewItem> awis = control.GetSelectedItems();
            // CanExecute starts false and is set true at the first unread item, so an empty
            // selection or an all-read selection keeps the command disabled.
            foreach (WorkItemListViewItem wi in awis)
            {
                WorkItemReadStateTracker tracker = new WorkItemReadStateTracker(wi, uri);
                if (!tracker.isMarkedRead())
                {
                    e.CanExecute = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true only when this call changed the read state, which is what the executed
        /// handler uses to decide on a refresh.
        /// </summary>
        public static bool MarkRead(WorkItemListViewItem workItem, string repositoryURI)
        {
            WorkItemReadStateTracker tracker = new WorkItemReadStateTracker(workItem, repositoryURI);
            if (!tracker.isMarkedRead())
            {
                tracker.markRead();
                return true;
            }
            return false;
        }
        public static bool MarkRead(WorkItemDTO workItem, string repositoryURI)
        {
            WorkItemReadStateTracker tracker = new WorkItemReadStateTracker(workItem, repositoryURI);
            if (!tracker.isMarkedRead())
            {
                tracker.markRead();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Null or empty inputs give false without creating a tracker.
        /// </summary>
        public static bool MarkRead(string workItemItemId, string repositoryURI)
        {
            if (string.IsNullOrEmpty(workItemItemId) || string.IsNullOrEmpty(repositoryURI))
            {
                return false;
            }
            WorkItemReadStateTracker tracker = new WorkItemReadStateTracker(workItemItemId, repositoryURI);
            if (!tracker.isMarkedRead())
            {
                tracker.markRead();
                return true;
            }
            return false;
        }
    }
}
#pragma warning restore 1591
