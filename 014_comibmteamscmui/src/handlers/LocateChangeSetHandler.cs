/*
 * The handler owns a CommandBinding that ties the locate-change-set command to its two callbacks,
 * and a view adds Binding so the command is handled here. CmdCanExecute enables the command only
 * when a change set with an id and a history view package are both present. CmdExecuted scans the
 * history view's rows for a merge entry with that change set id. A missing view, no matching row
 * or any exception ends in a dialog on parent rather than a thrown error.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Locates a change set in the history view: the view is shown, and the first of its rows
    /// that holds the change set is selected; the user is told when none does.
    /// </summary>
    internal class LocateChangeSetHandler
    {
        /// <summary>
        /// The owner of the info and error dialogs.
        /// </summary>
        private readonly DependencyObject parent;
        private readonly ChangeSetWrapper changeSet;
        private readonly IHistoryViewPackage historyViewPackage;

        public LocateChangeSetHandler(DependencyObject parent, ChangeSetWrapper changeSet, IHistoryViewPackage historyViewPackage)
        {
            this.parent = parent;
            this.changeSet = changeSet;
            this.historyViewPackage = historyViewPackage;
            // The command is the shared locateChangeSet, so the element that adds Binding decides
            // where it is handled.
            Binding = new CommandBinding(Command, CmdExecuted, CmdCanExecute);
        }

        public RoutedUICommand Command
        {
            get { return ScmUICommands.locateChangeSet; }
        }

        public CommandBinding Binding { get; private set; }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CmdExecuted relies on this check, because it uses historyViewPackage and
            // changeSet.ChangeSetId without testing them for null.
            e.CanExecute = changeSet != null && !String.IsNullOrEmpty(changeSet.ChangeSetId) && historyViewPackage != null;
            e.Handled = true;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Set first so the event stops routing even when the search fails or throws.
            e.Handled = true;
            try
            {
                HistoryView historyView = historyViewPackage.GetHistoryView();
                if (historyView != null)
                {
                    foreach (HistoryViewItem row in historyView.GetAllItems())
                    {
                        // Rows with no merge entry are skipped, and string.Equals compares
                        // ordinally, so the ids must match exactly, including case.
                        if (row.MergeEntry != null && changeSet.ChangeSetId.Equals(row.MergeEntry.ChangeSetItemId))
                        {
                            historyView.SelectSingleRow(row);
                            // Returning here skips the not-found message below.
                            return;
                        }
                    }
                }
                // Reached when the view is null or no row matched.
                MessageDialog.Info(parent, ScmUIResources.LocateChangeset, ScmUIResources.LocateChangesetFailed);
            }
            catch (Exception ex)
            {
                // Catches failures from fetching the view, enumerating its rows or selecting a
                // row.
                ExceptionHandler.Handle(parent, ScmUIResources.LocateChangeset, ScmUIResources.LocateChangesetFailed, ex);
            }
        }
    }
}
