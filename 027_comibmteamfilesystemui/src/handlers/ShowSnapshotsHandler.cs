/*
 * Lists one workspace's snapshots in the shared search view. Executing the ShowSnapshots command
 * activates a new SnapshotResultListView page and passes it SnapshotSearchData built from the
 * workspace wrapper. The command is enabled only when a wrapper was supplied. Any exception while
 * showing results is reported through ExceptionHandler.
 */
using System;
using System.Windows.Controls;
using system = System.Windows;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.ui.resources;
using System.Windows.Input;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.client;
using com.ibm.team.process.common.wrapper;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.filesystem.ui.handlers {
    public class ShowSnapshotsHandler : CommandHandler {
        private readonly WorkspaceWrapper wrapper;
        private readonly ISearchViewProvider searchViewProvider;

        /// <summary>
        /// No parent control is passed to the base class. The wrapper identifies the workspace
        /// whose snapshots are listed.
        /// </summary>
        public ShowSnapshotsHandler(WorkspaceWrapper wrapper, ISearchViewProvider searchViewProvider)
            : base(null, PendingChangesCommands.ShowSnapshots) {
            this.wrapper = wrapper;
            this.searchViewProvider = searchViewProvider;
        }

        public override string ActionTitle {
            get {
                return FilesystemUIResources.FetchingSnapshotsTitle;
            }
        }
        protected override string ErrorMessage {
            get {
                return FilesystemUIResources.ErrorFetchingSnapshots;
            }
        }

        protected override void PerformExecute(object sender, system.Input.ExecutedRoutedEventArgs args) {
            SearchSnapShots();
        }

        public void SearchSnapShots() {
            try {
                SearchView view = this.searchViewProvider.GetSearchView();
                // Without a search view, the command does nothing.
                if (view != null) {
                    SnapshotResultListView resultsView = new SnapshotResultListView(view);
                    view.SetActivePage(resultsView);
                    // The second argument is null. The workspace wrapper alone defines what is
                    // searched.
                    view.ShowResults(new SnapshotSearchData(SnapshotResultListView.ID, null, wrapper));
                }
            } catch (Exception e) {
                // Errors are shown under the ShowSnapshots menu caption with the exception's
                // message.
                ExceptionHandler.Handle(ParentControl,
                    FilesystemUIResources.ShowSnapshots_Menu, e.Message, e);
            }
        }

        protected override bool EvaluateCanExecute(object sender, system.Input.CanExecuteRoutedEventArgs args) {
            if (wrapper == null) {
                return false;
            }
            return true;
        }
    }
}
