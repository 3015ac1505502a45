/*
 * Lists the baselines of one component as history view rows. When the component wrapper has no
 * workspace, the rows are every baseline in the repository; otherwise they are the baselines
 * recorded in that workspace. ComputeHistoryEntries opens a filesystem REST client on the sync
 * cache's copy file area, or on a temporary directory when the cache has none. It fetches the
 * baselines, sets Description, and turns each baseline into a HistoryViewItem through CreateItem.
 * HistoryEntries is cleared and refilled on every run, and MergeHistory is always null here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.ui.historyview.view.inputs
{
    public class BaselineResultInput : IHistoryInput
    {
        #region Fields and Constructors
        // HistoryEntries holds the Baselines of the component
        private readonly ObservableCollection<HistoryViewItem> historyEntries;
        /// <summary>
        /// Supplies the repository URL, component id and component name. When a workspace is
        /// present, it also supplies the workspace id and name used in the request and in
        /// Description.
        /// </summary>
        private readonly ComponentWrapper componentWrapper;
        /// <summary>
        /// Fixed at construction: true when the component had no workspace wrapper. It selects both
        /// the repository-wide query and the repository wording of Description.
        /// </summary>
        private bool isBaseLinesInRepository;
        public BaselineResultInput(ComponentWrapper componentWrapper)
        {
            this.componentWrapper = componentWrapper;
            this.isBaseLinesInRepository = componentWrapper.WorkspaceWrapper == null;
            this.historyEntries = new ObservableCollection<HistoryViewItem>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null until ComputeHistoryEntries runs, which overwrites it on each run with a formatted
        /// resource string.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The component whose baselines are listed.
        /// </summary>
        public ComponentWrapper ComponentWrapper
        {
            get { return componentWrapper; }
        }

        public ScmItemHistory MergeHistory
        {
            get { return null; }
        }

        public ObservableCollection<HistoryViewItem> HistoryEntries
        {
            get { return historyEntries; }
        }

        #endregion

        #region Methods

        public void ComputeHistoryEntries(IProgressMonitor monitor)
        {
            // Eight units of work in total: 1 for getting the client, 5 for the baseline query, 1
            // for the disconnect (or a plain Worked(1) when no disconnect is made), and 1 at the
            // end.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.BaselineResultInput_operation_label, 8);
            try
            {
                // Cleared first so a repeated computation replaces the rows rather than appending
                // to them.
                historyEntries.Clear();

                bool disconnect = false;
                string copyFileArea = SyncCache.Instance.GetCopyFileArea();
                // With no copy file area in the sync cache, a temporary directory serves as the
                // client's area, and the flag makes the code disconnect that area after the query.
                if (copyFileArea == null)
                {
                    disconnect = true;
                    copyFileArea = PathUtil.GetTemporaryDirectory();
                }

                IFilesystemDaemonRestService fscons = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(copyFileArea, new SubProgressMonitor(monitor, 1));
                ParmsGetBaselines pb = new ParmsGetBaselines();
                pb.repositoryUrl = this.componentWrapper.RepositoryURL;
                pb.componentItemId = this.componentWrapper.ComponentId;
                // Only the workspace query sends a workspace id and a maximum of 100000 baselines;
                // the repository query sends just the repository URL and component id.
                if (!isBaseLinesInRepository)
                {
                    pb.workspaceItemId = this.componentWrapper.WorkspaceId;
                    pb.max = 100000;
                }
                GetBaselinesDTO get = fscons.getBaselines(pb, new SubProgressMonitor(monitor, 5));
                // Cancellation is checked after the query and again after the disconnect step,
                // before any rows are built.
                ProgressMonitorUtil.CheckCancel(monitor);
                if (disconnect)
                {
                    FSServiceInterfaceManager.DefaultInstance.Disconnect(copyFileArea, new SubProgressMonitor(monitor, 1));
                }
                else
                {
                    monitor.Worked(1);
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                if (isBaseLinesInRepository)
                {
                    Description = string.Format(ScmUIHistoryViewResources.BaselineResultInput_baselines_in_repo_description, componentWrapper.ComponentName, componentWrapper.RepositoryURL);
                    BaselineDTO[] baselinesInRepositoryArray = get.BaselinesInRepository;
                    if (baselinesInRepositoryArray != null && baselinesInRepositoryArray.Length > 0)
                    {
                        // Walks the array from the last element down, so rows appear in the
                        // reverse of the order returned: baselines [A, B, C] become rows C, B, A.
                        for (int i = baselinesInRepositoryArray.Length - 1; i >= 0; i--)
                        {
                            HistoryViewItem historyItem = CreateItem(baselinesInRepositoryArray[i]);
                            if (historyItem != null)
                            {
                                this.historyEntries.Add(historyItem);
                            }
                        }
                    }
                }
                else
                {
                    // WorkspaceWrapper was non-null at construction on this branch, since that is
                    // what set isBaseLinesInRepository to false.
                    Description = string.Format(ScmUIHistoryViewResources.BaselineResultInput_baselines_in_workspace_description, componentWrapper.ComponentName, componentWrapper.WorkspaceWrapper.Name);
                    BaselineHistoryEntryDTO[] baselineHistoryEntriesInWorkspaceArray = get.BaselineHistoryEntriesInWorkspace;
                    if (baselineHistoryEntriesInWorkspaceArray != null && baselineHistoryEntriesInWorkspaceArray.Length > 0)
                    {
                        // Same reversed walk as above. History entries whose Baseline is null are
                        // skipped, so the row count can be smaller than the array length.
                        for (int i = baselineHistoryEntriesInWorkspaceArray.Length - 1; i >= 0; i--)
                        {
                            BaselineDTO baseline = baselineHistoryEntriesInWorkspaceArray[i].Baseline;
                            if (baseline != null)
                            {
                                HistoryViewItem historyItem = CreateItem(baseline);
                                if (historyItem != null)
                                {
                                    this.historyEntries.Add(historyItem);
                                }
                            }
                        }
                    }

                }
                monitor.Worked(1);
            }
            finally
            {
                // Done runs on every exit from the try block, whether it returns normally or
                // leaves with an exception.
                monitor.Done();
            }
        }

        // Create history items from a BaselineDTO
        private HistoryViewItem CreateItem(BaselineDTO baseline)
        {
            // A null baseline yields no row, and both callers skip null results.
            if (baseline == null)
            {
                return null;
            }

            // Every baseline row is marked not current. The BaselineWrapper keeps the component
            // wrapper and the whole DTO alongside the baseline's id, item id and name.
            return new HistoryViewItem
            {
                CommentImage = GetImageUri(baseline),
                Comment = GetComment(baseline),
                Creator = baseline.CreatorContributorName,
                CreationTime = DateLabelProvider.GetDateLabelFromTimeStamp(baseline.CreationDate),
                IsCurrent = false,
                Wrapper = new BaselineWrapper(this.componentWrapper, baseline.Id, baseline.ItemId, baseline.Name, null, baseline)
            };
        }

        private static string GetComment(BaselineDTO entry)
        {
            // Fills the entry comment resource with the baseline id and name, then strips control
            // characters from the formatted text.
            return LabelUtil.RemoveControlCharacters(string.Format(ScmUIHistoryViewResources.BaselineResultInput_entry_comment, entry.Id, entry.Name));
        }

        private static Uri GetImageUri(BaselineDTO entry)
        {
            // Every baseline gets the same icon; the DTO argument has no effect on the result.
            return ImagePool.GetImageUri("baseline_obj.gif", "Objects/");
        }

        public ContributedMenuItem[] GetContextMenuItems(HistoryView historyView, Selection selection)
        {
            // No context menu items are supplied for baseline rows.
            return null;
        }

        #endregion
    }
}
