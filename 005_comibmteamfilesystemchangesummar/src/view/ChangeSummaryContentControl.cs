/*
 * Shows a summary of the changes made by a set of input change sets. ShowChangeSummary checks the
 * input and marks the control busy, then starts a background operation. That operation fetches and
 * parses a consolidated changes report, settles on a workspace, fetches and parses path reports
 * against it, and builds root entries. The tree and a bar of warning messages are then rebuilt
 * through RunInUIThread. The worker and the UI callbacks share state through the view's model:
 * input, reports, workspace, selection and details-pane items. A State field turns away a new
 * request while one is running, and the completion callback raises
 * ConsolidatedChangesComputationComplete and resets that state. Tree and details-pane handlers
 * toggle expansion, open compare editors, build context menus and list review entries for the
 * selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.changesummary.commands;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.handler;
using com.ibm.team.filesystem.changesummary.ui.menu;
using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.filesystem.changesummary.merges;
using com.ibm.team.filesystem.changesummary.util;
using com.ibm.team.filesystem.common.wrappers;

using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.dialogs.preferences;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;

using com.ibm.team.repository.common;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.rich.rest.dto;

using System.Windows;

namespace com.ibm.team.filesystem.changesummary.view
{
    public partial class ChangeSummaryContentControl : UserControl
    {
        // ---- Type definitions ----
        internal enum State { READY = 0, COMPUTING_CONSOLIDATED_CHANGES }

        // ---- Events ----
        internal event EventHandler<ConsolidatedChangesComputationCompleteArgs> ConsolidatedChangesComputationComplete;

        // ---- class member variables ----
        private readonly ChangeSummaryView m_csView;
        /// <summary>
        /// Replaced by a new, empty collection at the start of each rebuild and bound as the tree's
        /// DataContext, so an old tree never shows through a new one.
        /// </summary>
        private ChangeSummaryTreeItems m_treeItemsCollection;
        /// <summary>
        /// The same instance as the owning view's DataModel. The background worker writes reports,
        /// the workspace and root-entry input into it, and the UI handlers read its selection and
        /// details-pane collection.
        /// </summary>
        private readonly ChangeSummaryViewModel m_dataModel;
        /// <summary>
        /// The reference never changes but the contents do. ShowChangeSummary clears the list, and
        /// BuildChangeSummaryDataModel is handed it on the worker path. The tree is rebuilt from it
        /// on the UI thread.
        /// </summary>
        private readonly List<object> m_rootEntries = new List<object>();
        /// <summary>
        /// Replaced only by a non-refresh ShowChangeSummary. The title's change-set count, the
        /// workspace fallback in ConsolidateChanges, the completion event and OpenInChangeExplorer
        /// all read this array.
        /// </summary>
        private ChangeSetWrapper[] m_currentInputChangeSets;
        /// <summary>
        /// Set to true by ShowToasterMessages and back to false by HideToasterMessages.
        /// ClearToasterBarMessages empties the panel but leaves this flag as it is.
        /// </summary>
        private bool m_showingToaster = false;
        /// <summary>
        /// Built once in the constructor and reused by reference. This lets ChangeWorkspace find
        /// and remove this exact element with Contains and Remove, and its hyperlink opens the
        /// workspace picker.
        /// </summary>
        private FrameworkElement m_unresolvedPathToasterMessage;
        /// <summary>
        /// Added to the message list at most once per computation, when any component report has
        /// further pages. Its hyperlink is wired to OpenInChangeExplorer.
        /// </summary>
        private FrameworkElement m_tooManyItemsToasterMessage;
        /// <summary>
        /// READY means a new ShowChangeSummary is accepted. COMPUTING_CONSOLIDATED_CHANGES is set
        /// before the background operation starts and is cleared only in
        /// ValidateConsolidateChanges' UI callback.
        /// </summary>
        private State m_state = State.READY;

        // Constructor
        public ChangeSummaryContentControl(ChangeSummaryView csView)
        {
            // The named elements used in this class, such as m_detailsPane,
            // m_changeSummaryTreeView and m_ToasterPanel, come from the markup and must exist
            // before they are touched.
            InitializeComponent();

            m_csView = csView;
            m_dataModel = csView.DataModel;
            // The details pane is bound once to the model's collection. Later updates clear or
            // fill that same collection rather than rebinding the pane.
            m_detailsPane.DataContext = m_dataModel.DetailsPaneItemsCollection;

            // Both reusable messages are created here, before any computation, so the element
            // compared against in ChangeWorkspace is the one that was shown.
            m_unresolvedPathToasterMessage = CreateUnresolvedPathsToasterMessage();
            m_tooManyItemsToasterMessage = CreateTooManyItemsToasterMessage();
        }
        /// <summary>
        /// Rebuilds the children of one tree node from its handle. A component entry gets one child
        /// per parent entry, and each child is filled by a recursive call. A parent entry gets one
        /// leaf per item with no further recursion, so the tree is at most component, parent, item
        /// deep. Clearing first means a repeated call replaces children instead of duplicating
        /// them. A node whose handle is of any other type is left as it is.
        /// </summary>
        private void RefreshChangeSummaryTreeNode(ChangeSummaryTreeItem treeItem)
        {
            if (treeItem == null || treeItem.Handle == null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeSummaryContentControl.RefreshChangeSummaryTreeNode(): Invalid tree item or its handle");
                return;
            }
            if (treeItem.Handle is ChangeSummaryComponentEntry)
            {
                ChangeSummaryComponentEntry c = treeItem.Handle as ChangeSummaryComponentEntry;
                var parents = c.Children;
                treeItem.Clear();
                foreach (var parent in parents)
                {
                    ChangeSummaryTreeItem newParentTreeItem = new ChangeSummaryTreeItem(treeItem, parent);
                    treeItem.Add(newParentTreeItem);
                    RefreshChangeSummaryTreeNode(newParentTreeItem);
                }
            }
            else if (treeItem.Handle is ChangeSummaryParentEntry)
            {
                ChangeSummaryParentEntry c = treeItem.Handle as ChangeSummaryParentEntry;
                var items = c.Children;
                treeItem.Clear();
                foreach (var item in items)
                {
                    ChangeSummaryTreeItem newItem = new ChangeSummaryTreeItem(treeItem, item);
                    treeItem.Add(newItem);
                }
            }
        }
        /// <summary>
        /// Rebuilds the whole tree from a list of root entries. The view is reset first: a new
        /// bound collection, no toaster messages and an empty details pane. Each root that is a
        /// parent or component entry then becomes a top-level item under a placeholder root, and
        /// its subtree is filled. Root entries of any other type are skipped.
        /// </summary>
        private void RefreshChangeSummaryTreeNode(List<object> rootEntries)
        {
            // clear the view
            m_changeSummaryTreeView.DataContext = m_treeItemsCollection = new ChangeSummaryTreeItems();
            ClearToasterBarMessages();
            ClearDetailsPane();

            // The placeholder has no handle and is never added to the bound collection. It only
            // serves as the common parent passed to each top-level item.
            ChangeSummaryTreeItem dummyTreeRootItem = new ChangeSummaryTreeItem(null, null);
            dummyTreeRootItem.Clear();

            // By this point the tree, toasters and details pane are already cleared, so a null or
            // empty list leaves an empty view.
            if (rootEntries == null || rootEntries.Count <= 0)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeSummaryContentControl.RefreshChangeSummaryTreeNode(): No root entries");
                return;
            }
            foreach (var rootEntry in rootEntries)
            {
                if (!(rootEntry is ChangeSummaryParentEntry || rootEntry is ChangeSummaryComponentEntry))
                {
                    continue;
                }

                // Each top-level item is added both under the placeholder and to the bound
                // collection. Only the bound collection is what the tree displays.
                ChangeSummaryTreeItem treeItem = new ChangeSummaryTreeItem(dummyTreeRootItem, rootEntry);
                dummyTreeRootItem.Add(treeItem);
                m_treeItemsCollection.Add(treeItem);
                RefreshChangeSummaryTreeNode(treeItem);
            }
            // Binds the now-filled collection again, after all subtrees are built.
            m_changeSummaryTreeView.DataContext = m_treeItemsCollection;
        }
        /// <summary>
        /// Returns false for null or empty input, while a computation is running, or when the model
        /// cannot parse the input. True only means the background operation was started; the
        /// outcome arrives through ConsolidatedChangesComputationComplete. With bRefresh false, the
        /// new array is stored and the workspace is cleared, so one is chosen again. With bRefresh
        /// true, the earlier array and workspace are kept.
        /// </summary>
        public bool ShowChangeSummary(ChangeSetWrapper[] inputChangeSets, bool bRefresh)
        {
            if (inputChangeSets == null || inputChangeSets.Length <= 0)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ShowChangeSummary(): Null or invalid input");
                return false;
            }

            // A second request during a computation is dropped and not queued, before its input
            // is parsed, so the worker keeps reading the model's input of the first.
            if (m_state != State.READY)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeSummaryContentControl.ShowChangeSummary(): State is not READY yet; ignoring the request");
                return false;
            }

            // Parsing happens before the state and cursor change, so a parse failure leaves the
            // control READY with its normal cursor.
            if (!m_dataModel.ParseInputChangeSets(inputChangeSets))
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ShowChangeSummary(): Error parsing input change set wrappers");
                return false;
            }

            // The wait cursor is reset to null in the UI callback of ValidateConsolidateChanges,
            // which runs on every outcome.
            m_csView.Cursor = System.Windows.Input.Cursors.Wait;

            // Set before the operation starts, so any ShowChangeSummary arriving in the meantime
            // is rejected by the check above.
            m_state = State.COMPUTING_CONSOLIDATED_CHANGES;

            ClearToasterBarMessages();  // clear already shown toasters
            ClearDetailsPane();         // clear details pane

            // With an empty workspace name the title shows only the caption and the change-set
            // count. The workspace is added once ConsolidateChanges knows it.
            UpdateViewStatus(String.Empty);

            // Explicitly clear already stored result
            if (!bRefresh)
            {
                // On refresh this assignment is skipped. The array stored earlier then stays in
                // use for the title, the workspace fallback and the completion event.
                m_currentInputChangeSets = inputChangeSets; // Save input change sets

                // Clear tracking state only when user requests a view on new change sets
                m_dataModel.WorkspaceId = String.Empty;
                m_dataModel.WorkspaceName = String.Empty;
            }
            // Earlier results are dropped so that ValidateConsolidateChanges can tell which stages
            // produced output. For example, a report still null at the end means the fetch did not
            // finish.
            m_dataModel.ConsolidatedChangesReport = null;
            m_dataModel.ConsolidatedChangeSetsParseResult = null;
            m_dataModel.ConsolidatedChangesPathReports.Clear();
            // Cleared here so that the root entries handed to BuildChangeSummaryDataModel during
            // this run start out empty.
            m_rootEntries.Clear();

            // Get consolidated change summary
            ChangeSummaryUtil.DoOperation<Object, bool?>(
                this.Dispatcher,
                ChangeSummaryViewResources.ComputingChangeSummary, false, false,
                this.ConsolidateChanges, this.ValidateConsolidateChanges);

            // ConsolidateChanges is passed to the operation as its worker and
            // ValidateConsolidateChanges as its completion callback, matching their parameter
            // lists. Returning true here does not mean the summary was computed.
            return true;
        }

        /// <summary>
        /// Returns false on any failed step, null when there are neither root entries nor messages
        /// to show, and true otherwise. Progress uses 100 units in five steps of 20: connect, fetch
        /// the report, parse it, fetch path reports, parse them. A report with no component reports
        /// skips the last three steps. An empty workspace id skips the last two, so only 60 units
        /// are reported.
        /// </summary>
        private bool? ConsolidateChanges(Object param, IProgressMonitor monitor)
        {
            if (String.IsNullOrEmpty(m_dataModel.RepositoryURI))
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ConsolidateChanges(): Invalid input or null repository");
                return false;
            }

            // Collects the warning elements to show with the tree. There is room for the four
            // kinds added below: inaccessible components, inaccessible files, paging and
            // unresolved paths.
            List<FrameworkElement> toasterBarMessages = new List<FrameworkElement>(4);

            // Done is called in the finally block, so progress ends on every return path,
            // including the early failures.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ChangeSummaryViewResources.ComputingChangeSummary, 100);
            try
            {
                ITeamRepository repository = null;
                // The repository obtained here is used for every later server call in this run,
                // including the default-workspace lookup.
                if (!ChangeSummaryUtil.ValidateRepositoryConnection(this.Dispatcher, m_dataModel.RepositoryURI, out repository))
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ConsolidateChanges(): Error validating repository");
                    return false;
                }

                monitor.Worked(20);

                ParmsGetConsolidatedChangesReport paramGetConsolidatedChangesReport = new ParmsGetConsolidatedChangesReport(m_dataModel, repository);
                // The report request is built from the input the model parsed in
                // ShowChangeSummary.
                ScmConsolidatedChangesReport consolidatedReport = ChangeSummaryUtil.GetConsolidatedChangesReport(paramGetConsolidatedChangesReport, monitor);

                monitor.Worked(20);

                if (consolidatedReport == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ConsolidateChanges(): Error while getting consolidated changes report");
                    return false;
                }

                // Stored at once, so ValidateConsolidateChanges can see the report even when a
                // later step fails.
                m_dataModel.ConsolidatedChangesReport = consolidatedReport;

                if (consolidatedReport.InaccessibleComponentCount > 0)
                {
                    // if there are inaccessible components WARN the user
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("ChangeSummaryContentControl.ConsolidateChanges(): {0} inaccessible components found", consolidatedReport.InaccessibleComponentCount));
                    // The toaster element is built through RunInUIThread on the control's
                    // Dispatcher. WPF elements belong to the thread that creates them, and this
                    // one is later added to the toaster panel.
                    ChangeSummaryUtil.RunInUIThread(this.Dispatcher, false, () =>
                        {
                            toasterBarMessages.Add(CreateToasterMessageForInaccessibleComponents(consolidatedReport.InaccessibleComponentCount));
                        });
                }

                // With no component reports, parsing, workspace resolution and model building are
                // all skipped and the root entries stay empty. The result is then null, unless the
                // inaccessible-components message was added. In that case an empty tree is shown
                // with that message.
                if (consolidatedReport.Reports != null && consolidatedReport.Reports.Length > 0)
                {
                    // if there are inaccessible items WARN the user
                    ChangeSummaryUtil.RunInUIThread(this.Dispatcher, false, () =>
                        {
                            // Null when the summed inaccessible count over all component reports
                            // is zero, so no file message is added.
                            var message = CreateAggregateToasterMessageForInaccessibleFiles(consolidatedReport.Reports);
                            if (message != null)
                            {
                                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeSummaryContentControl.ConsolidateChanges(): Inaccessible files found");
                                toasterBarMessages.Add(message);
                            }

                            // The first report with NextPageDescriptor above zero adds the shared
                            // paging message, and the loop stops there. If three components need
                            // paging, the message is still added once.
                            foreach (ScmConsolidatedChangesComponentReport report in consolidatedReport.Reports)
                            {
                                if (null != report && report.NextPageDescriptor > 0)
                                {
                                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("ChangeSummaryContentControl.ConsolidateChanges(): {0} changes spans across multiple pages.", report.ComponentName));

                                    // Show toaster to indicate that paging is required.
                                    toasterBarMessages.Add(m_tooManyItemsToasterMessage);

                                    break;
                                }
                            }
                        });               
               
                    ParmsParseConsolidatedChangesReport paramParseConsolidatedChangesReport = new ParmsParseConsolidatedChangesReport(m_dataModel);
                    // The parse result is kept in the model. ChangeWorkspace reads its
                    // UnresolvedParentIds later without parsing the report again.
                    ConsolidatedChangeSetsParseResult parsedResult = ChangeSummaryUtil.ParseConsolidatedChangesReport(paramParseConsolidatedChangesReport, monitor);

                    monitor.Worked(20);

                    if (parsedResult == null)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ConsolidateChanges(): Error parsing the consolidated changes report");
                        return false;
                    }

                    m_dataModel.ConsolidatedChangeSetsParseResult = parsedResult;

                    // Empty after a non-refresh request cleared it, so a workspace is derived
                    // again. On refresh, the one kept from before is reused, including one picked
                    // through ChangeWorkspace.
                    String workspaceItemId = m_dataModel.WorkspaceId;
                    String workspaceName = m_dataModel.WorkspaceName;

                    if (String.IsNullOrEmpty(workspaceItemId))
                    {
                        bool inconsistentContextArgs = false;
                        // workspace information has got reset at some point; reinitialize and do a reload
                        workspaceItemId = ChangeSummaryUtil.GetWorkspaceInfoFromChangeSets(m_currentInputChangeSets, out inconsistentContextArgs, out workspaceName);

                        // Used when the input change sets give no workspace or disagree about it.
                        // A default workspace is then looked up from the component ids that the
                        // parsed report holds as map keys.
                        if (String.IsNullOrEmpty(workspaceItemId) || inconsistentContextArgs)
                        {
                            // Picker workspace from the consolidated changes report
                            List<string> componentIds = new List<string>();
                            componentIds.AddRange(m_dataModel.ConsolidatedChangeSetsParseResult.ComponentId2ConsolidatedChangesComponentReportMap.Keys);
                            workspaceItemId = ChangeSummaryUtil.GetDefaultWorkspaceInfo(repository, componentIds, out workspaceName);
                        }
                    }

                    //! There could be an error from RTC preventing us to move ahead
                    if (!String.IsNullOrEmpty(workspaceItemId))
                    {
                        // Path reports are fetched only when some workspace id was found.
                        // Otherwise the model's path reports stay empty, as ShowChangeSummary left
                        // them, and the model is built without them.
                        ParmsGetConsolidatedChangesPathReport paramGetConsolidatedChangesPathReport = new ParmsGetConsolidatedChangesPathReport(m_dataModel, repository,
                                                                                                                                            workspaceItemId, workspaceName);
                        List<ScmConsolidatedChangeSetsPathReport> pathReports = ChangeSummaryUtil.GetConsolidatedChangesPathReport(paramGetConsolidatedChangesPathReport,
                                                                                                                                   monitor);
                        monitor.Worked(20);
                        if (pathReports == null)
                        {
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ConsolidateChanges(): Error while getting path reports");
                            return false;
                        }
                        
                        // Replaces the model's path reports in the same list. Clearing first keeps
                        // an earlier fetch from piling up alongside this one.
                        m_dataModel.ConsolidatedChangesPathReports.Clear();
                        m_dataModel.ConsolidatedChangesPathReports.AddRange(pathReports);

                        ParmsParseConsolidatedChangesPathReport paramParseConsolidatedChangesPathReport = new ParmsParseConsolidatedChangesPathReport(m_dataModel);
                        // Parses the path reports just stored in the model and reports success as
                        // a boolean.
                        bool bSuccess = ChangeSummaryUtil.ParseConsolidatedChangesPathReport(paramParseConsolidatedChangesPathReport, monitor);
                        if (!bSuccess)
                        {
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ConsolidateChanges(): Error while parsing path reports");
                            return false;
                        }

                        monitor.Worked(20);
                    }

                    // Stored even when empty. A later refresh then finds no workspace and tries
                    // the derivation again.
                    m_dataModel.WorkspaceId = workspaceItemId;
                    m_dataModel.WorkspaceName = workspaceName;

                    // The title is updated with the workspace name once it is known, whether it
                    // was kept, derived or defaulted.
                    ChangeSummaryUtil.RunInUIThread(this.Dispatcher, true,
                    () =>
                    {
                        // Update view with new info
                        UpdateViewStatus(workspaceName);
                    });

                    if (parsedResult.UnresolvedParentIds.Count > 0)
                    {
                        // if there are incomplete aggregates WARN the user
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("ChangeSummaryContentControl.ConsolidateChanges(): {0} unresolved paths found", parsedResult.UnresolvedParentIds.Count));
                        // Parents whose paths could not be resolved in the chosen workspace add
                        // the shared message. Its link lets the user pick another workspace
                        // through ChangeWorkspace.
                        toasterBarMessages.Add(m_unresolvedPathToasterMessage);
                    }
                    // Build change summary data model
                    if (!ChangeSummaryUtil.BuildChangeSummaryDataModel(m_dataModel, m_rootEntries))
                    {
                        // BuildChangeSummaryDataModel is handed the model and m_rootEntries, which
                        // were cleared in ShowChangeSummary and are read below as the tree's
                        // roots.
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryViewContentControl.ConsolidateChanges(): Error building data model");
                        return false;
                    }
                }

                // Null tells ValidateConsolidateChanges, and so the event's listeners, that there
                // is nothing to show. Roots with no messages, or messages with no roots, both go
                // on to refresh the view.
                if (m_rootEntries.Count == 0 && toasterBarMessages.Count <= 0)
                {
                    // No data to display
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "ChangeSummaryContentControl.ConsolidateChanges(): No affected items found; returning null");
                    return null;
                }

                // Update the view
                ChangeSummaryUtil.RunInUIThread(this.Dispatcher, false,
                () =>
                {
                    // Rebuilding the tree clears the toaster panel, so the collected messages are
                    // added back right after it.
                    RefreshChangeSummaryTreeNode(m_rootEntries);
                    if (toasterBarMessages.Count > 0)
                    {
                        ShowToasterMessages(toasterBarMessages);
                    }
                    else
                    {
                        // did we ever show a toaster
                        if (m_showingToaster)
                        {
                            // The rebuild has already emptied the panel. This call also resets the
                            // flag when the last view showed messages and this one has none.
                            HideToasterMessages();
                        }
                    }
                });
            }
            finally
            {
                // Balances BeginWork above on success, failure and exception alike.
                monitor.Done();
            }
            return true;
        }

        /// <summary>
        /// Turns the worker's outcome into a status for ConsolidatedChangesComputationComplete.
        /// Status starts as false and takes the worker's result only when the run was not
        /// cancelled, raised no exception, produced a report, and produced a parse result wherever
        /// there were component reports. The finally block always raises the event and returns the
        /// control to READY. A cancelled run still ends with status false and a usable control.
        /// </summary>
        private void ValidateConsolidateChanges(Object param, bool? result, bool isCancelled, Exception error)
        {
            bool? status = false;
            try
            {
                if (isCancelled)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeSummaryContentControl.ValidateConsolidateChanges(): Operation Cancelled");
                    return;
                }

                if (error != null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, String.Format("ChangeSummaryContentControl.ValidateConsolidateChanges(): Exception while getting consolidated change set report; Message: {0}", error.Message));
                    // Besides tracing, the exception is passed to the shared handler with this
                    // view's caption and a fetch-error message.
                    com.ibm.team.foundation.ui.ExceptionHandler.Handle(ChangeSummaryViewResources.Caption, ChangeSummaryViewResources.ErrorFetchingConsolidatedChangesReport, error);
                    return;
                }
                if (m_dataModel.ConsolidatedChangesReport == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ValidateConsolidateChanges(): Error while getting consolidated change set report");
                    return;
                }
                // A missing parse result is acceptable only when the report had no component
                // reports, because the parse step is skipped in that case.
                if (m_dataModel.ConsolidatedChangeSetsParseResult == null && m_dataModel.ConsolidatedChangesReport.Reports != null)
                {
                    // If the report was non null the parse results cannot be null
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ValidateConsolidateChanges(): Error while parsing consolidated change set report");
                    return;
                }
                // Only traced. Unlike the checks above it does not return, so status is still
                // taken from the worker's result.
                if (m_dataModel.ConsolidatedChangesPathReports == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ValidateConsolidateChanges(): Error while getting consolidated change set path report");
                }

                // Status can be true, false or null, and null means the computation found nothing
                // to show.
                status = result;
                if (status == false)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ValidateConsolidateChanges(): Operation failed");
                }
            }
            finally
            {
                // Runs whatever happened above, so the busy state and wait cursor set in
                // ShowChangeSummary are always released.
                ChangeSummaryUtil.RunInUIThread(this.Dispatcher, true,
                () =>
                {
                    if (this.ConsolidatedChangesComputationComplete != null)
                    {
                        // The event carries the stored input array, which on a refresh is the
                        // earlier array and not the one just passed in.
                        this.ConsolidatedChangesComputationComplete(this, new ConsolidatedChangesComputationCompleteArgs(m_currentInputChangeSets, status));
                    }
                    // Reset only after listeners have run, so a listener that calls
                    // ShowChangeSummary during the event is still rejected as busy.
                    m_state = State.READY;

                    // Reset cursor
                    m_csView.Cursor = null;
                });
            }
        }
        /// <summary>
        /// Handles the paging message's link. It shows the change sets in the change set explorer
        /// view, using the ids the model parsed (the keys of CsId2CsWrapperMap) together with the
        /// model's repository and workspace. Nothing happens before any input has been shown.
        /// </summary>
        private void OpenInChangeExplorer (object sender, RoutedEventArgs args)
        {
            if (m_currentInputChangeSets == null || m_currentInputChangeSets.Length <= 0)
            {
                return;
            }

            IChangeSetExplorerViewProvider changeExplorerProvider = ChangeSummaryUtil.GetChangeExplorerViewProvider();
            if (changeExplorerProvider != null)
            {
                // List of change sets to user
                List<string> inputChangeSetIds = new List<string>();
                inputChangeSetIds.AddRange(m_dataModel.CsId2CsWrapperMap.Keys);

                // Show Change Sets
                ChangeSetExplorerView.ShowChangeSets(inputChangeSetIds.ToArray(), m_dataModel.RepositoryURI, m_dataModel.WorkspaceId, changeExplorerProvider.GetChangeSetExplorerView());
            }
            else
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.OpenInChangeExplorer(): Provider is not available; Cannot open the Change Explorer");
            }
        }
        /// <summary>
        /// Handles the unresolved-paths message's link. It checks the repository connection, then
        /// shows a modal workspace and stream picker. When a workspace is confirmed, the path
        /// reports are recomputed for it in the background through the overload below.
        /// </summary>
        internal void ChangeWorkspace(object sender, RoutedEventArgs args)
        {
            ITeamRepository repository = null;
            if (!ChangeSummaryUtil.ValidateRepositoryConnection(this.Dispatcher, m_dataModel.RepositoryURI, out repository))
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ChangeWorkspace(): Error validating repository connection");
                return;
            }

            WorkspaceStreamPickerDataContext workspaceDataContext = new WorkspaceStreamPickerDataContext(repository);
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(this, workspaceDataContext);
            WPFUtil.ShowModalDialog(dialog);

            // DialogResult is nullable: only an explicit true counts, and closing or cancelling
            // the dialog gives false or null.
            if (dialog.DialogResult.HasValue && dialog.DialogResult.Value && dialog.SelectedWorkspace != null)
            {               
                BasicWorkspaceDetails selectedWorkspace = dialog.SelectedWorkspace;
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, String.Format("ChangeSummaryContentControl.ChangeWorkspace(): Selected Workspace is {0}", selectedWorkspace.Name));

                // The selected workspace's id and name travel in the request, and the model is
                // updated with them only after the path reports parse.
                ParmsGetConsolidatedChangesPathReport param = new ParmsGetConsolidatedChangesPathReport(m_dataModel, repository, selectedWorkspace.ItemId, selectedWorkspace.Name);                                            
                ChangeSummaryUtil.DoOperation(this.Dispatcher,
                                              ChangeSummaryViewResources.ComputingChangeSummary, false, param, this.ChangeWorkspace, this.ValidateChangeWorkspace);
            }
        }
        /// <summary>
        /// Worker for the workspace switch. It reuses the consolidated report and parse result from
        /// the last ShowChangeSummary and reruns only the path stages: fetch, parse, rebuild the
        /// root entries, refresh the tree. Returns false if a step fails. It returns true even when
        /// no root entries come out, and in that case the tree and messages are left as they were.
        /// </summary>
        private Boolean ChangeWorkspace(ParmsGetConsolidatedChangesPathReport param, IProgressMonitor monitor)
        {
            if (param == null || param.Model == null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ChangeWorkspace(): Invalid input");
                return false;
            }


            List<FrameworkElement> toasterBarMessages = null;

            ChangeSummaryUtil.RunInUIThread(this.Dispatcher, false, () =>
            {
                // Takes a copy of the messages on screen, so inaccessible-item and paging messages
                // survive the rebuild. The tree refresh clears the panel and these are shown again
                // from the copy.
                toasterBarMessages = GetCurrentToasterMessages();
            });
             
            List<ScmConsolidatedChangeSetsPathReport> pathReports = ChangeSummaryUtil.GetConsolidatedChangesPathReport(param, monitor);
            if (pathReports == null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryViewContentControl.ChangeWorkspace(): Error while doing GetConsolidatedChangesPathReport operation");
                return false;
            }

            // cache the path report model
            m_dataModel.ConsolidatedChangesPathReports.Clear();
            // Replaces the model's path reports in the same list before they are parsed.
            m_dataModel.ConsolidatedChangesPathReports.AddRange(pathReports);

            ParmsParseConsolidatedChangesPathReport paramParseConsolidatedChangesPathReport = new ParmsParseConsolidatedChangesPathReport(m_dataModel);
            if (!ChangeSummaryUtil.ParseConsolidatedChangesPathReport(paramParseConsolidatedChangesPathReport, monitor))
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryViewContentControl.ChangeWorkspace(): Error while doing ParseConsolidatedChangesPathReport operation");
                return false;
            }
            // The workspace is saved only after both path steps succeed, so a failure keeps the
            // model's earlier workspace.
            m_dataModel.WorkspaceId = param.WorkspaceId;
            m_dataModel.WorkspaceName = param.WorkspaceName;

            ChangeSummaryUtil.RunInUIThread(this.Dispatcher, true,
            () =>
            {
                // Rebuild the view
                UpdateViewStatus(param.WorkspaceName);
            });

            // The parse result from the earlier computation decides whether paths are still
            // unresolved. Because the message element is shared, Contains and Remove work by
            // reference. For example, picking a workspace where every parent resolves drops that
            // message and keeps the rest.
            if (m_dataModel.ConsolidatedChangeSetsParseResult.UnresolvedParentIds.Count > 0)
            {
                if (!toasterBarMessages.Contains(m_unresolvedPathToasterMessage))
                {
                    toasterBarMessages.Add(m_unresolvedPathToasterMessage);
                }
            }
            else
            {
                if (toasterBarMessages.Contains(m_unresolvedPathToasterMessage))
                {
                    toasterBarMessages.Remove(m_unresolvedPathToasterMessage);
                }
            }

            // Rebuilds the root entries from the model, which now holds the new workspace's path
            // data.
            if (!ChangeSummaryUtil.BuildChangeSummaryDataModel(m_dataModel, m_rootEntries))
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryViewContentControl.ChangeWorkspace(): Error building data model");
                return false;
            }

            // With no root entries the UI is not touched, so the previous tree and its messages
            // remain.
            if (m_rootEntries.Count > 0)
            {
                ChangeSummaryUtil.RunInUIThread(this.Dispatcher, false,
                () =>
                {
                    RefreshChangeSummaryTreeNode(m_rootEntries);
                    if (toasterBarMessages.Count > 0)
                    {
                        ShowToasterMessages(toasterBarMessages);
                    }
                    else
                    {
                        // did we ever show a toaster
                        if (m_showingToaster)
                        {
                            HideToasterMessages();
                        }
                    }
                });
            }

            return true;
        }
        /// <summary>
        /// Completion callback for the workspace switch. It only traces the outcome and, on an
        /// exception, passes it to the shared handler. It raises no event and does not touch
        /// m_state or the cursor.
        /// </summary>
        private void ValidateChangeWorkspace(ParmsGetConsolidatedChangesPathReport param, bool result, bool isCancelled, Exception e)
        {
            if (isCancelled)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeSummaryContentControl.ValidateChangeWorkspace(): Operation Cancelled");
                return;
            }

            if (e != null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, String.Format("ChangeSummaryContentControl.ValidateChangeWorkspace(): Exception while getting consolidated change set report; Message: {0}", e.Message));
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(ChangeSummaryViewResources.Caption, ChangeSummaryViewResources.ErrorFetchingConsolidatedChangesReport, e);
                return;
            }
            // Reads the path reports through the request's model, which is the same model this
            // control holds.
            if (param.Model.ConsolidatedChangesPathReports == null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ValidateChangeWorkspace(): Error while getting consolidated change set path report");
                return;
            }
            if (!result)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ValidateChangeWorkspace(): Operation failed");
            }
        }
        // Update the view status
        private void UpdateViewStatus(String workspaceName)
        {
            // Update Title text            
            String title = ChangeSummaryViewResources.Caption;

            // Before any input has been shown, the caption is set to the plain title with no
            // subtitle.
            if (m_currentInputChangeSets == null || m_currentInputChangeSets.Length <= 0)
            {
                m_csView.OnCaptionSet(title);
                return;
            }

            String subtitle = String.Empty;

            // Picks one of four texts: one change set or several, with or without a workspace. For
            // example, three change sets and a workspace W give the with-context plural text
            // formatted with 3 and W, shown as "caption - subtitle".
            if (String.IsNullOrEmpty(workspaceName))
            {
                subtitle = (m_currentInputChangeSets.Length == 1
                                        ? ChangeSummaryViewResources.ViewStatus_ShowingChangeSet
                                        : String.Format(ChangeSummaryViewResources.ViewStatus_ShowingChangeSets, m_currentInputChangeSets.Length));
            }
            else
            {
                subtitle = (m_currentInputChangeSets.Length == 1
                                        ? String.Format(ChangeSummaryViewResources.ViewStatus_ShowingChangeSetWithContext, workspaceName)
                                        : String.Format(ChangeSummaryViewResources.ViewStatus_ShowingChangeSetsWithContext, m_currentInputChangeSets.Length, workspaceName));
            }

            // If the chosen resource text comes out empty, the caption is left as it was.
            if (!String.IsNullOrEmpty(subtitle))
            {
                title = String.Format("{0} - {1}", title, subtitle);
                m_csView.OnCaptionSet(title);
            }                        
        }
        // Get current toaster messages
        private List<FrameworkElement> GetCurrentToasterMessages()
        {
            // Returns a new list, so callers can add or remove messages without changing the panel
            // itself. A child that is not a FrameworkElement becomes a null entry through the as
            // cast.
            List<FrameworkElement> list = new List<FrameworkElement>();
            if (m_ToasterPanel.Children.Count <= 0)
            {
                return list;
            }

            foreach (UIElement element in m_ToasterPanel.Children)
            {
                list.Add(element as FrameworkElement);
            }
            return list;
        }
        /// <summary>
        /// Keeps the model's Selection in step with the tree. A selected node that is not a
        /// ChangeSummaryTreeItem clears it. The details pane is refreshed only while visible;
        /// otherwise ShowDetailsPane refreshes it when the pane opens.
        /// </summary>
        private void TreeViewItemSelectedCb(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TreeView)
            {
                Object selectedTreeNode = m_changeSummaryTreeView.SelectedItem;
                if(selectedTreeNode is ChangeSummaryTreeItem)
                {
                    m_dataModel.Selection = selectedTreeNode as ChangeSummaryTreeItem;
                }
                else
                {
                    m_dataModel.Selection = null;
                }
                // update selections
                if (IsDetailsPaneVisible())
                {
                    UpdateChangeSetView();
                }
            }
        }

        /// <summary>
        /// Right-clicking selects the item under the pointer, so the model's Selection names that
        /// item when its context menu is built. Only items whose ItemsSource is a
        /// ChangeSummaryTreeItem are handled; tree items hold their own children, as Add and Clear
        /// above show.
        /// </summary>
        private void TreeViewItemMouseRightButtonDownCb(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeViewItem item = CustomTreeView.FindParentTreeViewItem(e.OriginalSource as DependencyObject);

            if (item != null && item.ItemsSource != null && (item.ItemsSource is ChangeSummaryTreeItem))
            {
                item.IsSelected = true;
                // Force context menu while selecting
                if (item.ContextMenu == null)
                {
                    // Empty context menu overides all menus
                    item.ContextMenu = new ContextMenu();
                }
            }
        }

        /// <summary>
        /// Only Enter acts here. A component or parent toggles its expansion. An incomplete item
        /// opens the details pane and may show a notice. Any other item is opened in a compare
        /// editor in the background. Without a model selection, or when the key was not pressed
        /// inside a tree item, nothing happens.
        /// </summary>
        private void TreeViewItemKeyDownCb(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (m_dataModel.Selection == null || e == null)
            {
                return;
            }

            TreeViewItem treeViewItem = CustomTreeView.FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            if (treeViewItem == null)
            {
                return;
            }

            ChangeSummaryTreeItem selection = m_dataModel.Selection;
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                Object handle = selection.Handle;
                if (handle == null)
                {
                    return;
                }

                // Containers have nothing to compare, so Enter only changes whether their children
                // are shown.
                if (handle is ChangeSummaryComponentEntry || handle is ChangeSummaryParentEntry)
                {
                    // Toggle the expand state
                    selection.IsExpanded = !(selection.IsExpanded);
                    return;
                }

                if (handle is ChangeSummaryItemEntry)
                {
                    // Open item in compare editor
                    ChangeSummaryItemEntry item = handle as ChangeSummaryItemEntry;
                    if (item.IsIncomplete)
                    {
                        // Selected item represents a rename operation
                        // and none of the sub items of the rename were changed
                        // The diff for the rename will be computed with no contents.

                        ShowDetailsPane(true);

                        // Read on every press, so ticking the notice's do-not-ask-again checkbox
                        // stops later notices. The checkbox stores that choice under the key given
                        // below.
                        bool showMessageForIncompleteChangesInDetailsPane = ScmPreferences.Instance.DetailsPanePromptOnIncompleteChanges;
                        if (showMessageForIncompleteChangesInDetailsPane)
                        {
                            // Warn the user
                            DoNotAskAgainCheckbox detailsPaneNoPrompt = new DoNotAskAgainCheckbox("changesummary.prefs",
                               ChangeSummaryViewResources.DoNotAskAgain, ScmPreferences.Instance.GetDefaultRepositoryPrefsFileName,
                               "changesummary.no_details_pane_prompt_on_incomplete_changes", string.Empty);

                            MessageDetails details = new MessageDetails(
                                                ChangeSummaryViewResources.IncompleteAggregateDialog,
                                                MessageId.CRRTC8542W,
                                                ChangeSummaryViewResources.IncompleteAggregateDialog_UserAction,
                                                ChangeSummaryViewResources.IncompleteAggregateDialog_UserExplanation);
                            BasicMessageDialogWithDetails dialog = new BasicMessageDialogWithDetails(m_csView, ChangeSummaryViewResources.IncompleteAggregateDialog_Title,
                                                                  details, System.Drawing.SystemIcons.Information,
                                                                  BasicMessageDialog.OK,
                                                                  MessageBoxResult.OK);

                            dialog.SetDialogContent(detailsPaneNoPrompt.CreateDialogContent());
                            WPFUtil.ShowModalDialog(dialog);
                        }
                    }
                    else
                    {
                        // The compare runs without blocking, with a progress dialog. Cancellation
                        // and exceptions are only traced, and no message is shown to the user.
                        ProgressMonitorDialog dialog = new ProgressMonitorDialog(this, ChangeSummaryViewResources.OpenInCompareEditor_Title);
                        OperationRunner<Object, Object> runner = new OperationRunner<Object, Object>(dialog) { IsBlocking = false };
                        runner.Run(delegate(Object input, IProgressMonitor monitor)
                        {
                            monitor = ProgressMonitorUtil.BeginWork(monitor, ChangeSummaryViewResources.OpenInCompareEditor_Title, 100);
                            try
                            {
                                // The sub-monitor takes the full 100 units begun just above.
                                ChangeSummaryUtil.OpenInCompareEditor(item, m_dataModel.RepositoryURI, new SubProgressMonitor(monitor, 100));
                            }
                            finally
                            {
                                monitor.Done();
                            }
                            return null;
                        }, null, delegate(Object input, Object result, bool isCancelled, Exception error)
                        {
                            if (isCancelled)
                            {
                                RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "ChangeSummaryContentControl.TreeViewItemKeyDownCb(): Compare Operation Cancelled");
                                return;
                            }
                            if (error != null)
                            {
                                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.TreeViewItemKeyDownCb(): Exception during compare operation");
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gives a double-click the same outcome as Enter in TreeViewItemKeyDownCb: toggle
        /// expansion for containers, open the details pane for incomplete items, otherwise open a
        /// compare editor. It uses the same guards on selection and on the click landing inside a
        /// tree item.
        /// </summary>
        private void TreeViewItemDoubleClickCb(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (m_dataModel.Selection == null || e == null)
            {
                return;
            }

            TreeViewItem treeViewItem = CustomTreeView.FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            if (treeViewItem == null)
            {
                return;
            }

            ChangeSummaryTreeItem selection = m_dataModel.Selection;

            Object handle = selection.Handle;
            if (handle == null)
            {
                return;
            }

            if (handle is ChangeSummaryComponentEntry || handle is ChangeSummaryParentEntry)
            {
                // Toggle the expand state
                selection.IsExpanded = !(selection.IsExpanded);
                return;
            }

            if (handle is ChangeSummaryItemEntry)
            {
                // Open item in compare editor
                ChangeSummaryItemEntry item = handle as ChangeSummaryItemEntry;
                if (item.IsIncomplete)
                {
                    // Selected item represents a rename operation
                    // and none of the sub items of the rename were changed
                    // The diff for the rename will be computed with no contents.

                    ShowDetailsPane(true);

                    // The same preference as the Enter path decides whether the incomplete-change
                    // notice is shown.
                    bool showMessageForIncompleteChangesInDetailsPane = ScmPreferences.Instance.DetailsPanePromptOnIncompleteChanges;
                    if (showMessageForIncompleteChangesInDetailsPane)
                    {
                        // Warn the user
                        DoNotAskAgainCheckbox detailsPaneNoPrompt = new DoNotAskAgainCheckbox("changesummary.prefs",
                           ChangeSummaryViewResources.DoNotAskAgain, ScmPreferences.Instance.GetDefaultRepositoryPrefsFileName,
                           "changesummary.no_details_pane_prompt_on_incomplete_changes", string.Empty);

                        MessageDetails details = new MessageDetails(
                                            ChangeSummaryViewResources.IncompleteAggregateDialog,
                                            MessageId.CRRTC8542W,
                                            ChangeSummaryViewResources.IncompleteAggregateDialog_UserAction,
                                            ChangeSummaryViewResources.IncompleteAggregateDialog_UserExplanation);
                        BasicMessageDialogWithDetails dialog = new BasicMessageDialogWithDetails(m_csView, ChangeSummaryViewResources.IncompleteAggregateDialog_Title,
                                                              details, System.Drawing.SystemIcons.Information,
                                                              BasicMessageDialog.OK,
                                                              MessageBoxResult.OK);

                        dialog.SetDialogContent(detailsPaneNoPrompt.CreateDialogContent());
                        WPFUtil.ShowModalDialog(dialog);
                    }
                }
                else
                {
                    // Starts the same non-blocking compare as the Enter path, with its own trace
                    // text for cancellation and failure.
                    ProgressMonitorDialog dialog = new ProgressMonitorDialog(this, ChangeSummaryViewResources.OpenInCompareEditor_Title);
                    OperationRunner<Object, Object> runner = new OperationRunner<Object, Object>(dialog) { IsBlocking = false };
                    runner.Run(delegate(Object input, IProgressMonitor monitor)
                    {
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ChangeSummaryViewResources.OpenInCompareEditor_Title, 100);
                        try
                        {
                            ChangeSummaryUtil.OpenInCompareEditor(item, m_dataModel.RepositoryURI, new SubProgressMonitor(monitor, 100));
                        }
                        finally
                        {
                            monitor.Done();
                        }
                        return null;
                    }, null, delegate(Object input, Object result, bool isCancelled, Exception error)
                    {
                        if (isCancelled)
                        {
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "ChangeSummaryContentControl.TreeViewItemDoubleClickCb(): Compare Operation Cancelled");
                            return;
                        }

                        if (error != null)
                        {
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.TreeViewItemDoubleClickCb(): Exception during compare operation");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Builds the tree's context menu for the model's Selection according to its handle type. A
        /// component gets expand-children plus contributions for its ComponentWrapper. A parent
        /// folder gets a read-access item and expand-children. An item gets a read-access item, a
        /// compare command for files, and contributions for a file, folder or symbolic-link wrapper
        /// when its component wrapper is known.
        /// </summary>
        private void TreeViewItemContextMenuOpeningCb(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            if (m_dataModel.Selection == null || e == null || e.OriginalSource == null)
            {
                return;
            }

            ChangeSummaryTreeItem selection = m_dataModel.Selection;
            object selectionHandle = selection.Handle;
            if (selectionHandle == null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.TreeViewItemContextMenuOpeningCb(): Invalid handle; returning");
                return;
            }

            TreeViewItem item = CustomTreeView.FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            if(item == null)
            {
                return;
            }

            // A menu is created if needed so the contributions below have somewhere to go. It is
            // set back to null at the end if nothing was added.
            if (item.ContextMenu == null)
            {
                item.ContextMenu = new ContextMenu();
            }

            if (selectionHandle is ChangeSummaryComponentEntry)
            {
                ChangeSummaryComponentEntry entry = selectionHandle as ChangeSummaryComponentEntry;
                List<ContributedMenuItem> menuItems = new List<ContributedMenuItem>();

                // 0: Expand All
                List<ChangeSummaryTreeItem> nodeList = new List<ChangeSummaryTreeItem>();
                nodeList.Add(selection);
                menuItems.Add(new ExpandCollapseChildrenHandler(this, m_csView, nodeList, true, ChangeSummaryViewResources.ExpandChildren).GetContributedMenuItem());

                ComponentWrapper componentWrapper = null;
                // Contributions are made for the ComponentWrapper when the map has one. If the id
                // is missing, the raw entry is used instead. If the id maps to null, nothing is
                // contributed and the menu ends up null.
                if(m_dataModel.ComponentId2ComponentWrapperMap.ContainsKey(entry.ItemId))
                {
                    componentWrapper = m_dataModel.ComponentId2ComponentWrapperMap[entry.ItemId];
                    if (componentWrapper != null)
                    {
                        ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(this,
                                         componentWrapper), menuItems.ToArray(), item.ContextMenu);
                    }
                }
                else
                {
                    ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(this, selectionHandle),
                                                                       menuItems.ToArray(), item.ContextMenu);
                    }
            }
            else if (selectionHandle is ChangeSummaryParentEntry)
            {
                ChangeSummaryParentEntry entry = selectionHandle as ChangeSummaryParentEntry;
                List<ContributedMenuItem> menuItems = new List<ContributedMenuItem>();                

                // 0: Have Access
                ComponentWrapper componentWrapper = ChangeSummaryUtil.GetComponentWrapperFromParentEntry(m_dataModel, entry);                
                String workspaceId = String.Empty;
                String componentId = String.Empty;
                // With no component wrapper, both ids stay empty strings. The workspace id falls
                // back to the wrapper's WorkspaceWrapper item id when the wrapper's own id is
                // empty.
                if (componentWrapper != null)
                {
                    componentId = componentWrapper.ComponentId;
                    workspaceId = componentWrapper.WorkspaceId;
                    if (String.IsNullOrEmpty(workspaceId) && componentWrapper.WorkspaceWrapper != null)
                    {
                        workspaceId = componentWrapper.WorkspaceWrapper.ItemId;
                    }
                }

                // Describes this folder as the one versionable to check. The workspace is given as
                // the parent seed, with the model's repository URI for both the item and the seed.
                ReadAccessHandlerArguments handlerParams = new ReadAccessHandlerArguments();
                VersionableInfo versionableInfo = new VersionableInfo();
                versionableInfo.ItemID = entry.ItemId;
                versionableInfo.Type = ChangeSummaryUtil.ITEM_TYPE_FOLDER;
                versionableInfo.TypeNamespace = "com.ibm.team.scm";

                handlerParams.versionables = new List<VersionableInfo> { versionableInfo };
                handlerParams.repositoryURL = m_dataModel.RepositoryURI;
                handlerParams.componentID = componentId;
                handlerParams.parentSeed_ItemID = workspaceId;
                handlerParams.parentSeed_repoUrl = m_dataModel.RepositoryURI;
                handlerParams.parentSeed_Type = "workspace";
                menuItems.Add(AccessPermissionHandler.GetContributedMenuItem(handlerParams));

                // 1: Expand All
                {
                    List<ChangeSummaryTreeItem> nodeList = new List<ChangeSummaryTreeItem>();
                    nodeList.Add(selection);
                    menuItems.Add(new ExpandCollapseChildrenHandler(this, m_csView, nodeList, true, ChangeSummaryViewResources.ExpandChildren).GetContributedMenuItem());
                }

                ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(this, selectionHandle),
                                                                menuItems.ToArray(), item.ContextMenu);
            }
            else if (selectionHandle is ChangeSummaryItemEntry)
            {
                ChangeSummaryItemEntry entry = selectionHandle as ChangeSummaryItemEntry;
                List<ContributedMenuItem> menuItems = new List<ContributedMenuItem>();

                // 0: Have Access
                ComponentWrapper componentWrapper = ChangeSummaryUtil.GetComponentWrapperFromItemEntry(m_dataModel, entry);
                String workspaceId = String.Empty;
                String componentId = String.Empty;
                if (componentWrapper != null)
                {
                    componentId = componentWrapper.ComponentId;
                    workspaceId = componentWrapper.WorkspaceId;
                    if (String.IsNullOrEmpty(workspaceId) && componentWrapper.WorkspaceWrapper != null)
                    {
                        workspaceId = componentWrapper.WorkspaceWrapper.ItemId;
                    }
                }
                else
                {
                    // Look up IDs from the parent component entry
                    ChangeSummaryComponentEntry parentComponent = entry.ParentComponent;
                    if (parentComponent != null)
                    {
                        componentId = parentComponent.ItemId;
                        workspaceId = parentComponent.WorkspaceId;
                    }
                }
                ReadAccessHandlerArguments handlerParams = new ReadAccessHandlerArguments();
                VersionableInfo versionableInfo = new VersionableInfo();
                versionableInfo.ItemID = entry.ItemId;
                versionableInfo.Type = entry.ItemHandle.ItemType;
                versionableInfo.TypeNamespace = entry.ItemHandle.ItemNamespace;

                handlerParams.versionables = new List<VersionableInfo> { versionableInfo };
                handlerParams.componentID = componentId;
                handlerParams.repositoryURL = m_dataModel.RepositoryURI;
                // Only folders get a workspace parent seed. For files and symbolic links those
                // fields are left unset.
                if (entry.ItemHandle.ItemType.Equals(ChangeSummaryUtil.ITEM_TYPE_FOLDER))
                {
                    handlerParams.parentSeed_ItemID = workspaceId;
                    handlerParams.parentSeed_repoUrl = m_dataModel.RepositoryURI;
                    handlerParams.parentSeed_Type = "workspace";
                }
                menuItems.Add(AccessPermissionHandler.GetContributedMenuItem(handlerParams));

                // 1: Open In Compare Editor
                if (entry.ItemHandle.ItemType.Equals(ChangeSummaryUtil.ITEM_TYPE_FILE))
                {
                    // Opening the menu on an incomplete file also shows the details pane, where
                    // its review entries are listed.
                    if (entry.IsIncomplete)
                    {
                        ShowDetailsPane(true);
                    }

                    // The sender is passed as the command's source element, together with the
                    // entry and repository URI that the compare needs.
                    OpenInCompareEditorCommandHandler handler = new OpenInCompareEditorCommandHandler(sender as DependencyObject,
                                                                                                       ChangeSummaryViewCommands.OpenInCompareEditorCommand,
                                                                                                       entry, m_dataModel.RepositoryURI);
                    menuItems.Add(handler.GetContributedMenuItem());
                }
                // By default the contributed handlers see the raw entry. When the component
                // wrapper is known, a file, folder or symbolic-link wrapper is passed instead,
                // built from the entry's id and name. The folder wrapper gets a new, empty Folder
                // object.
                Object selectedObject = selectionHandle;
                if (componentWrapper != null)
                {
                    if (entry.ItemHandle.ItemType.Equals(ChangeSummaryUtil.ITEM_TYPE_FILE))
                    {
                        FileItemWrapper wrapper = null;
                        wrapper = new FileItemWrapper(componentWrapper, entry.ItemId, entry.Name, entry.AggregatedFinalStateId, null);
                        selectedObject = wrapper;
                    }
                    else if (entry.ItemHandle.ItemType.Equals(ChangeSummaryUtil.ITEM_TYPE_FOLDER))
                    {
                        FolderWrapper wrapper = null;
                        com.ibm.team.scm.Folder folder = new com.ibm.team.scm.Folder();
                        wrapper = new FolderWrapper(componentWrapper, entry.ItemId, folder, null);
                        selectedObject = wrapper;
                    }
                    else if(entry.ItemHandle.ItemType.Equals(ChangeSummaryUtil.ITEM_TYPE_SYMLINK))
                    {
                        selectedObject = new SymbolicLinkItemWrapper(componentWrapper, entry.ItemId, entry.Name, null, null);
                    }
                }
                ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(this, selectedObject),
                                                                menuItems.ToArray(), item.ContextMenu);
            }

            // Discards a menu that received no items, so right-clicking does not show an empty
            // popup.
            if (item.ContextMenu.Items == null || item.ContextMenu.Items.Count == 0)
            {
                // Have to check for already computed empty menus
                item.ContextMenu = null;
            }            
        }

        /// <summary>
        /// Builds and opens the details pane's context menu for its selected review rows. Selected
        /// objects that are not DetailPaneViewItem are dropped. The menu is opened explicitly only
        /// if it received items, and the event is marked handled either way.
        /// </summary>
        private void OnDetailsPaneContextMenu(object sender, ContextMenuEventArgs args)
        {
            if (sender is ListView)
            {
                ListView view = sender as ListView;
                IList selectedItems = view.SelectedItems;

                if (selectedItems == null || selectedItems.Count < 0)
                {
                    return;
                }
                // There will always be a context menu
                ContextMenu menu = (sender as ListView).ContextMenu;

                // Only DetailPaneViewItem rows are kept, and both the Selection and the
                // contributed items are built from that filtered list.
                List<DetailPaneViewItem> selectedItemList = new List<DetailPaneViewItem>(selectedItems.Count);
                foreach (Object selectedItem in selectedItems)
                {
                    if (selectedItem is DetailPaneViewItem)
                    {
                        DetailPaneViewItem item = selectedItem as DetailPaneViewItem;
                        selectedItemList.Add(item);
                    }
                }
                Selection selection = Selection.Create<DetailPaneViewItem>(m_detailsPane, selectedItemList);

                ContributedMenuItem[] menuItems = DetailPaneViewItemContextMenu.GetContributedContextMenu(menu, this, m_dataModel, selectedItemList);
                ContextMenuHelper.ContributeItemsToContextMenu(selection, menuItems, menu);
                // Force context menu to open
                if (menu.HasItems)
                {
                    menu.IsEnabled = true;
                    menu.IsOpen = true;
                }
                // Marking the event handled stops the default context menu handling from running
                // after the menu was opened here.
                args.Handled = true;
            }            
        }
        // UI Commands
        internal void CollapseAll()
        {
            if (m_changeSummaryTreeView == null)
            {
                return;
            }
            // Walks only the top-level items and lets ExpandCollapseNodes handle each subtree. The
            // foreach cast assumes every item is a ChangeSummaryTreeItem, which is all the rebuild
            // adds.
            foreach (ChangeSummaryTreeItem selectedItem in m_changeSummaryTreeView.Items)
            {                
                ChangeSummaryUtil.ExpandCollapseNodes(selectedItem, false);
            }
        }
        internal void ExpandAll()
        {
            if (m_changeSummaryTreeView == null)
            {
                return;
            }
            // Same walk as CollapseAll, with true to expand every subtree.
            foreach (ChangeSummaryTreeItem selectedItem in m_changeSummaryTreeView.Items)
            {
                ChangeSummaryUtil.ExpandCollapseNodes(selectedItem, true);
            }
        }
        private void ClearDetailsPane()
        {
            // clear the view
            if (m_dataModel.DetailsPaneItemsCollection != null)
            {
                // Clearing the bound collection empties the pane without rebinding it.
                m_dataModel.DetailsPaneItemsCollection.Clear();
            }
        }

        // Details Pane Methods
        internal void ToggleDetailsPaneVisibility()
        {
            if (m_dataModel == null)
            {
                return;
            }
            // Hiding always works. Showing depends on CanShowDetailsPane, and otherwise only a
            // trace is written.
            if (m_dataModel.IsDetailsPaneVisible)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "ChangeSummaryContentControl.ToggleDetailsPaneVisibility(): Visible; Hiding now");
                // hide the pane
                ShowDetailsPane(false);
            }
            else
            {
                if (CanShowDetailsPane())
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "ChangeSummaryContentControl.ToggleDetailsPaneVisibility(): Hidden; Showing now");
                    // show the pane
                    ShowDetailsPane(true);
                }
                else
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "ChangeSummaryContentControl.ToggleDetailsPaneVisibility(): Hidden; Cannot show");
                }
            }
        }
        private void ShowDetailsPane(bool show)
        {
            if (m_dataModel == null)
            {
                return;
            }
            // Visibility is checked before the flag below is set, so the content is refreshed only
            // when the pane goes from hidden to shown and not on every call with true.
            if (show && !IsDetailsPaneVisible())
            {
                UpdateChangeSetView();
            }
            m_dataModel.IsDetailsPaneVisible = show;
            if (show)
            {
                // With the pane shown, the tree keeps the first grid row and leaves the second to
                // the pane. With the pane hidden, the tree spans both rows.
                Grid.SetRowSpan(m_changeSummaryTreeView, 1);
            }
            else
            {
                Grid.SetRowSpan(m_changeSummaryTreeView, 2);
            }            
        }
        private bool CanShowDetailsPane()
        {
            // Always show the pane
            return true;
        }
        private bool IsDetailsPaneVisible()
        {
            // Treated as hidden when there is no model.
            return (m_dataModel != null ? m_dataModel.IsDetailsPaneVisible : false);
        }
        /// <summary>
        /// Clears the details pane, then fills it for the selected item. There is one row per
        /// review entry, and author information is fetched in the background with status-bar
        /// progress. Rows are added only if that fetch completes without cancellation or error. A
        /// selection that is not an item, or a failed repository check, leaves the pane empty.
        /// </summary>
        private void UpdateChangeSetView()
        {
            ChangeSummaryTreeItem selection = m_dataModel.Selection;
            // clear the Details Pane Items Collection
            m_dataModel.ClearDetailsPaneItemsCollection();

            if (selection == null)
            {
                return;
            }
            Object selectionHandle = selection.Handle;
            if (selectionHandle is ChangeSummaryItemEntry)
            {
                ChangeSummaryItemEntry changesReport = selectionHandle as ChangeSummaryItemEntry;
                // Sized to the number of review entries, since each entry becomes exactly one row.
                List<DetailPaneViewItem> itemlist = new List<DetailPaneViewItem>(changesReport.ReviewEntries.Length);
                foreach (ChangeSummaryReviewEntry entry in changesReport.ReviewEntries)
                {
                    DetailPaneViewItem newEntry = new DetailPaneViewItem(entry)
                    {
                        CreatorHandle = entry.ContributorHandle,
                        Comment = entry.Comment,
                        LastModifiedDate = entry.LastModifiedTimeStamp,
                    };
                    itemlist.Add(newEntry);
                }
                ITeamRepository repository = null;                               
                if (!ChangeSummaryUtil.ValidateRepositoryConnection(this.Dispatcher, m_dataModel.RepositoryURI, out repository))
                {
                    return;
                }

                IProgressViewer progressViewer = new VsStatusbarProgressViewer(this, ChangeSummaryViewResources.FetchingContributorInformation);
                OperationRunner<object, object> runner = new OperationRunner<object, object>(progressViewer);

                runner.Run(delegate(object input, IProgressMonitor monitor)
                {
                    m_dataModel.PopulateAuthorInformation(repository, itemlist, monitor);
                    return null;
                    // success callback call back will run on the UI thread, so we can update our UI
                }, null, delegate(object input, object result, bool isCancelled, Exception error)
                {
                    if (isCancelled || error != null)
                    {
                        return;
                    }
                    // The converter is set up from the same review entries and the pane's
                    // background before any row is added.
                    DependencyGraphConverter.Instance.Initialize(changesReport.ReviewEntries, m_detailsPane.Background);

                    foreach (DetailPaneViewItem item in itemlist)
                    {
                        m_dataModel.AddItemToDetailsPaneItemsCollection(item);
                    }
                });
            }
        }
        /// <summary>
        /// Opens a compare editor from a details-pane double-click. This happens only when the
        /// click landed on a row and exactly one row is selected. Double-clicking empty space or
        /// with several rows selected does nothing.
        /// </summary>
        private void DetailsPaneListViewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (sender is ListView)
            {
                System.Windows.Controls.ListViewItem item = ChangeSummaryUtil.FindParentDetailedViewItem(e.OriginalSource as DependencyObject);
                if (item == null || item == null)
                {
                    return;
                }

                ListView myDetailsPaneControl = sender as ListView;

                // Open the selected item in Compare code editor
                IList selectedList = myDetailsPaneControl.SelectedItems;
                if (selectedList == null || selectedList.Count != 1)
                {
                    return;
                }
                if (selectedList[0] is DetailPaneViewItem)
                {
                    DetailPaneViewItem selectedItem = selectedList[0] as DetailPaneViewItem;
                    OpenInCompareEditorCommandHandler handler = new OpenInCompareEditorCommandHandler(m_detailsPane,
                                                                                   ChangeSummaryViewCommands.OpenInCompareEditorCommand, selectedItem.ReviewEntry, m_dataModel.RepositoryURI);
                    // Runs the compare command directly with the row's review entry, without going
                    // through command routing.
                    handler.ExecuteCommandExplicitly(sender);

                }
            }
        }

        /// <summary>
        /// Enter in the details pane opens a compare editor for the single selected row, under the
        /// same conditions as a double-click. Every Enter reaching this handler is marked handled,
        /// even when nothing opens.
        /// </summary>
        private void DetailsPaneListViewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Enter)
            {
                return;
            }

            if (sender is ListView)
            {
                System.Windows.Controls.ListViewItem item = ChangeSummaryUtil.FindParentDetailedViewItem(e.OriginalSource as DependencyObject);
                if (item == null)
                {
                    return;
                }

                ListView myDetailsPaneControl = sender as ListView;

                // Open the selected item in Compare code editor
                IList selectedList = myDetailsPaneControl.SelectedItems;
                if (selectedList == null || selectedList.Count != 1)
                {
                    return;
                }
                if (selectedList[0] is DetailPaneViewItem)
                {
                    DetailPaneViewItem selectedItem = selectedList[0] as DetailPaneViewItem;
                    if (selectedItem != null)
                    {
                        OpenInCompareEditorCommandHandler handler = new OpenInCompareEditorCommandHandler(m_detailsPane,
                                                                                       ChangeSummaryViewCommands.OpenInCompareEditorCommand,
                                                                                       selectedItem.ReviewEntry,
                                                                                       m_dataModel.RepositoryURI);
                        handler.ExecuteCommandExplicitly(sender);
                    }
                }
            }
            e.Handled = true;
        }
        private void ClearToasterBarMessages()
        {
            // Empties and collapses the panel but leaves m_showingToaster and the panel height as
            // they were.
            m_ToasterPanel.Children.Clear();
            m_ToasterPanel.Visibility = Visibility.Collapsed;
        }
        private void ShowToasterMessages(List<FrameworkElement> messages)
        {
            // The panel is sized at 25 units per message; for example, three messages give a
            // height of 75. Messages are appended to whatever the panel holds, so callers clear it
            // first. An empty list changes nothing.
            if (messages.Count > 0)
            {
                // resize
                m_ToasterPanel.Height = 25 * messages.Count;

                foreach (FrameworkElement message in messages)
                {
                    m_ToasterPanel.Children.Add(message);
                }

                m_ToasterPanel.Visibility = Visibility.Visible;
                m_showingToaster = true;
            }                      
        }
        private void HideToasterMessages()
        {            
            // Also resets the flag, which ClearToasterBarMessages alone does not.
            ClearToasterBarMessages();
            m_ToasterPanel.Visibility = Visibility.Collapsed;
            m_showingToaster = false;
        }
        private FrameworkElement CreateToasterMessageForInaccessibleComponents(Int32 count)
        {
            // A count of 1 uses the singular text; any other count is formatted into the plural
            // text.
            string message = count == 1 ? ChangeSummaryViewResources.InaccessibleComponentsToasterMessage_Single
                                        : String.Format(ChangeSummaryViewResources.InaccessibleComponentsToasterMessage_Multiple, count);
            FrameworkElement control = CreateTextControl(message);
            return CreateToasterItem(ImagePool.GetImageSource("warning.gif"), control);
        }

        private FrameworkElement CreateAggregateToasterMessageForInaccessibleFiles(ScmConsolidatedChangesComponentReport[] changesComponentReports)
        {
            if (changesComponentReports == null || changesComponentReports.Length == 0)
            {
                return null;
            }

            // Sums the inaccessible counts over all component reports. For example, counts of 2, 0
            // and 1 give 3, which selects the plural text. A total of 1 selects the singular text,
            // and 0 returns null so no message is added.
            long totalInaccessibleCount = 0;
            foreach (ScmConsolidatedChangesComponentReport report in changesComponentReports)
            {
                totalInaccessibleCount += report.InaccessibleCount;
            }

            if (totalInaccessibleCount > 0)
            {
                string message =  totalInaccessibleCount > 1 ? String.Format(ChangeSummaryViewResources.InaccessibleFilesToasterMessage_Multiple, totalInaccessibleCount)
                            : ChangeSummaryViewResources.InaccessibleFilesToasterMessage_Single;
                FrameworkElement control = CreateTextControl(message);
                return CreateToasterItem(ImagePool.GetImageSource("warning.gif"), control);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Builds the unresolved-paths message: text, a hyperlink that opens the workspace picker
        /// through ChangeWorkspace, then more text. Spaces are added on both sides of the link.
        /// </summary>
        private FrameworkElement CreateUnresolvedPathsToasterMessage()
        {
            Hyperlink link = new Hyperlink();
            link.Inlines.Add(ChangeSummaryViewResources.ClickHere_Text);
            link.Click += this.ChangeWorkspace;
            FrameworkElement control = CreateTextControl(new object[]{ChangeSummaryViewResources.UnresolvedPaths_Message + " ",
                                                                     link,
                                                                     " " + ChangeSummaryViewResources.UnresolvedPaths_DifferentLocationMessage});
            return CreateToasterItem(ImagePool.GetImageSource("warning.gif"), control);
        }
        /// <summary>
        /// Builds the paging message in the same shape as the unresolved-paths one, but its link
        /// opens the change sets through OpenInChangeExplorer.
        /// </summary>
        private FrameworkElement CreateTooManyItemsToasterMessage()
        {
            Hyperlink link = new Hyperlink();
            link.Inlines.Add(ChangeSummaryViewResources.ClickHere_Text);
            link.Click += this.OpenInChangeExplorer;
            FrameworkElement control = CreateTextControl(new object[] {ChangeSummaryViewResources.ChangeSummaryView_PagingMessage + " ",
                                                                        link,
                                                                        " " + ChangeSummaryViewResources.ChangeSummaryView_PagingMessage_Part2
                                                                        });
            return CreateToasterItem(ImagePool.GetImageSource("warning.gif"), control);
        }

        /// <summary>
        /// Lays out a message as a two-column grid: the icon in an auto-sized first column and the
        /// text stretching across the star-sized second column.
        /// </summary>
        private FrameworkElement CreateToasterItem(ImageSource iconSource, FrameworkElement control)
        {
            Grid grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Apply some border
            grid.Margin = new Thickness(2);

            Image icon = new Image();
            icon.Source = iconSource;
            icon.HorizontalAlignment = HorizontalAlignment.Left;
            icon.VerticalAlignment = VerticalAlignment.Top;
            icon.Margin = new Thickness(5, 0, 0, 0);

            Grid.SetColumn(icon, 0);

            grid.Children.Add(icon);

            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            control.VerticalAlignment = VerticalAlignment.Stretch;
            control.Margin = new Thickness(7, 0, 0, 0);

            Grid.SetColumn(control, 1);

            grid.Children.Add(control);

            return grid;
        }
        /// <summary>
        /// Plain-text message that wraps, and trims with an ellipsis when space runs out.
        /// </summary>
        private FrameworkElement CreateTextControl(String message)
        {
            return new System.Windows.Controls.TextBlock()
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
        }

        /// <summary>
        /// Builds mixed text from the arguments in order. Hyperlinks are added as inlines so they
        /// stay clickable, and every other value becomes a Run of its ToString text. Null or no
        /// arguments give null.
        /// </summary>
        private FrameworkElement CreateTextControl(params object[] messageData)
        {
            if (messageData == null || messageData.Length <= 0)
            {
                return null;
            }

            System.Windows.Controls.TextBlock textblock = new System.Windows.Controls.TextBlock();
            foreach (object message in messageData)
            {
                if (message is Hyperlink)
                {
                    textblock.Inlines.Add(message as Inline);
                }
                else
                {
                    textblock.Inlines.Add(new Run(message.ToString()));
                }
            }
            textblock.TextWrapping = TextWrapping.Wrap;
            textblock.TextTrimming = TextTrimming.CharacterEllipsis;

            return textblock;
        }
    }
}
