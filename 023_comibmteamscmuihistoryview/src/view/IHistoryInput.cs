/*
 * Contract for a source of history that the history view displays. It supplies a description,
 * merge history and an observable collection of entries. It has a method that computes those
 * entries under a progress monitor, and it builds context-menu items for a view and selection.
 */
using System;
using System.Collections.ObjectModel;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.ui.historyview.view
{
    public interface IHistoryInput
    {
        String Description
        {
            get;
        }

        ScmItemHistory MergeHistory
        {
            get;
        }

        ObservableCollection<HistoryViewItem> HistoryEntries
        {
            get;
        }

        void ComputeHistoryEntries(IProgressMonitor monitor);

        ContributedMenuItem[] GetContextMenuItems(HistoryView historyView, Selection selection);
    }
}
