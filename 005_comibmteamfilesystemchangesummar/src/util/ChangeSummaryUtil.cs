using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.filesystem.changesummary.ui;
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.changesummary.util
{
    /// <summary>
    /// The steps of the change summary: checking the input change sets and the repository,
    /// fetching and reading the consolidated changes report and the paths of the changed items'
    /// folders in a workspace, building the entries of the tree from them, and opening a change
    /// in the compare editor; and the threading helpers the view runs them with.
    /// </summary>
    public static class ChangeSummaryUtil
    {
        public const string ITEM_TYPE_FILE = "FileItem";
        public const string ITEM_TYPE_FOLDER = "Folder";
        public const string ITEM_TYPE_SYMLINK = "SymbolicLink";

        /// <summary>
        /// The most changed items of a component that one report holds.
        /// </summary>
        public const int PAGE_SIZE = 1000;

        /// <summary>
        /// True when there are change sets and all come from one repository.
        /// </summary>
        public static bool ValidateInputChangeSets(ChangeSetWrapper[] csWrappers)
        {
            if (csWrappers == null || csWrappers.Length == 0 || csWrappers.Any(cs => cs == null))
            {
                return false;
            }
            string repositoryUrl = csWrappers[0].RepositoryURL;
            return !String.IsNullOrEmpty(repositoryUrl) && csWrappers.All(cs => repositoryUrl.Equals(cs.RepositoryURL));
        }

        /// <summary>
        /// The repository with the URI, when it is known and logged in.
        /// </summary>
        public static bool ValidateRepositoryConnection(Dispatcher dispatcher, string repositoryUri, out ITeamRepository repository)
        {
            repository = String.IsNullOrEmpty(repositoryUri) ? null : TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUri);
            return repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN;
        }

        /// <summary>
        /// Runs the operation on a worker thread, its progress in the status bar, and hands its
        /// result to completed on the dispatcher's thread.
        /// </summary>
        public static void DoOperation<TArg, TResult>(Dispatcher dispatcher, string title, bool isBlocking, TArg param,
            OperationRunner<TArg, TResult>.RunWithProgress operation, OperationRunner<TArg, TResult>.RunCompleted completed)
        {
            OperationRunner<TArg, TResult> runner = new OperationRunner<TArg, TResult>(new VsStatusbarProgressViewer(dispatcher, title)) { IsBlocking = isBlocking };
            runner.Run(operation, param, completed);
        }

        /// <summary>
        /// Runs the action on the dispatcher's thread: at once when called there; otherwise
        /// waiting for it, or, with async set, without waiting.
        /// </summary>
        public static void RunInUIThread(Dispatcher dispatcher, bool async, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else if (async)
            {
                dispatcher.BeginInvoke(action);
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// The consolidated changes of the model's change sets (the first page).
        /// </summary>
        public static ScmConsolidatedChangesReport GetConsolidatedChangesReport(ParmsGetConsolidatedChangesReport param, IProgressMonitor monitor)
        {
            return ScmClient.DefaultInstance.GetConsolidatedChanges(param.Repository, param.Model.CsId2CsWrapperMap.Keys.ToArray(), PAGE_SIZE, 0, monitor);
        }

        public static ConsolidatedChangeSetsParseResult ParseConsolidatedChangesReport(ParmsParseConsolidatedChangesReport param, IProgressMonitor monitor)
        {
            return ParseConsolidatedChangesReport(param.Model.ConsolidatedChangesReport);
        }

        /// <summary>
        /// Reads the report: each component's report by id, the change sets by id, the parent of
        /// each changed item (with its component) and the parents that are changed themselves.
        /// Null when there is no report.
        /// </summary>
        public static ConsolidatedChangeSetsParseResult ParseConsolidatedChangesReport(ScmConsolidatedChangesReport report)
        {
            if (report == null)
            {
                return null;
            }
            ConsolidatedChangeSetsParseResult result = new ConsolidatedChangeSetsParseResult();
            foreach (ScmChangeSet changeSet in report.ChangeSets ?? new ScmChangeSet[0])
            {
                result.ChangeSetId2ChangeSetMap[changeSet.ItemId] = changeSet;
            }
            foreach (ScmConsolidatedChangesComponentReport componentReport in report.Reports ?? new ScmConsolidatedChangesComponentReport[0])
            {
                if (componentReport == null)
                {
                    continue;
                }
                result.ComponentId2ConsolidatedChangesComponentReportMap[componentReport.ComponentItemId] = componentReport;
                foreach (ScmConsolidatedChange change in componentReport.Changes ?? new ScmConsolidatedChange[0])
                {
                    if (change.ParentItemId != null)
                    {
                        result.ParentId2ComponentIdMap[change.ParentItemId] = componentReport.ComponentItemId;
                    }
                }
            }
            foreach (ScmConsolidatedChangesComponentReport componentReport in result.ComponentId2ConsolidatedChangesComponentReportMap.Values)
            {
                foreach (ScmConsolidatedChange change in componentReport.Changes ?? new ScmConsolidatedChange[0])
                {
                    if (result.ParentId2ComponentIdMap.ContainsKey(change.Item.ItemId) && !result.ChangedParentIds.Contains(change.Item.ItemId))
                    {
                        result.ChangedParentIds.Add(change.Item.ItemId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The workspace that all the change sets come from, with its name; inconsistent when
        /// they come from different workspaces (the first one is returned then).
        /// </summary>
        public static string GetWorkspaceInfoFromChangeSets(ChangeSetWrapper[] changeSets, out bool inconsistentContextArgs, out string workspaceName)
        {
            inconsistentContextArgs = false;
            workspaceName = null;
            string workspaceId = null;
            foreach (ChangeSetWrapper changeSet in changeSets ?? new ChangeSetWrapper[0])
            {
                if (String.IsNullOrEmpty(changeSet.WorkspaceId))
                {
                    continue;
                }
                if (workspaceId == null)
                {
                    workspaceId = changeSet.WorkspaceId;
                    WorkspaceWrapper workspace = changeSet.ComponentWrapper != null ? changeSet.ComponentWrapper.WorkspaceWrapper : null;
                    workspaceName = workspace != null ? workspace.Name : null;
                }
                else if (workspaceId != changeSet.WorkspaceId)
                {
                    inconsistentContextArgs = true;
                }
            }
            return workspaceId;
        }

        /// <summary>
        /// The first of the user's workspaces that holds all the components, with its name; null
        /// when none does.
        /// </summary>
        public static string GetDefaultWorkspaceInfo(ITeamRepository repository, List<string> componentIds, out string workspaceName)
        {
            workspaceName = null;
            string userId = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repository).ItemId;
            foreach (com.ibm.team.scm.Workspace workspace in ScmClient.DefaultInstance.GetWorkspacesOwnedBy(repository, new[] { userId }, false, null))
            {
                List<string> held = ScmClient.DefaultInstance.GetComponentIdsByWorkspace(repository, workspace.ItemId, null);
                if (componentIds.All(held.Contains))
                {
                    workspaceName = workspace.Name;
                    return workspace.ItemId;
                }
            }
            return null;
        }

        /// <summary>
        /// The paths, in the workspace, of the parents of the changed items.
        /// </summary>
        public static List<ScmConsolidatedChangeSetsPathReport> GetConsolidatedChangesPathReport(ParmsGetConsolidatedChangesPathReport param, IProgressMonitor monitor)
        {
            ConsolidatedChangeSetsParseResult parsed = param.Model.ConsolidatedChangeSetsParseResult;
            if (parsed == null)
            {
                return null;
            }
            return ScmClient.DefaultInstance.GetConsolidatedParentPaths(param.Repository, param.WorkspaceId, param.Model.CsId2CsWrapperMap.Keys.ToArray(),
                parsed.ParentId2ComponentIdMap.Keys.ToArray(), parsed.ChangedParentIds.ToArray(), monitor).ToList();
        }

        public static bool ParseConsolidatedChangesPathReport(ParmsParseConsolidatedChangesPathReport param, IProgressMonitor monitor)
        {
            return ParseConsolidatedChangesPathReport(param.Model.ConsolidatedChangeSetsParseResult, param.Model.ConsolidatedChangesPathReports);
        }

        /// <summary>
        /// Takes the path of each parent from the path reports; the parents without one are the
        /// unresolved ones. False when the report was not read first.
        /// </summary>
        public static bool ParseConsolidatedChangesPathReport(ConsolidatedChangeSetsParseResult parsed, List<ScmConsolidatedChangeSetsPathReport> pathReports)
        {
            if (parsed == null || pathReports == null)
            {
                return false;
            }
            parsed.ParentId2PathMap.Clear();
            parsed.UnresolvedParentIds.Clear();
            foreach (ScmConsolidatedChangeSetsPathReport report in pathReports)
            {
                foreach (ScmParentPath parent in report.ParentPaths ?? new ScmParentPath[0])
                {
                    if (!String.IsNullOrEmpty(parent.Path))
                    {
                        parsed.ParentId2PathMap[parent.ItemId] = parent.Path;
                    }
                }
            }
            parsed.UnresolvedParentIds.AddRange(parsed.ParentId2ComponentIdMap.Keys.Where(id => !parsed.ParentId2PathMap.ContainsKey(id)));
            return true;
        }

        public static bool BuildChangeSummaryDataModel(ChangeSummaryViewModel model, List<object> rootEntries)
        {
            return BuildChangeSummaryDataModel(model.ConsolidatedChangesReport, model.ConsolidatedChangeSetsParseResult, model.WorkspaceId, rootEntries);
        }

        /// <summary>
        /// The entries of the tree: a component entry per component report, holding a folder
        /// entry per parent (by path; an unresolved one by its id), sorted by path, holding an
        /// item entry per changed item (by name) with a review entry per change set that changes
        /// it. False when the report was not read.
        /// </summary>
        public static bool BuildChangeSummaryDataModel(ScmConsolidatedChangesReport report, ConsolidatedChangeSetsParseResult parsed, string workspaceId, List<object> rootEntries)
        {
            rootEntries.Clear();
            if (report == null || parsed == null)
            {
                return false;
            }
            foreach (ScmConsolidatedChangesComponentReport componentReport in report.Reports ?? new ScmConsolidatedChangesComponentReport[0])
            {
                if (componentReport == null || componentReport.Changes == null || componentReport.Changes.Length == 0)
                {
                    continue;
                }
                ChangeSummaryComponentEntry component = new ChangeSummaryComponentEntry(componentReport.ComponentItemId, componentReport.ComponentName, workspaceId);
                foreach (IGrouping<string, ScmConsolidatedChange> folder in componentReport.Changes.GroupBy(change => change.ParentItemId ?? String.Empty))
                {
                    string path;
                    if (!parsed.ParentId2PathMap.TryGetValue(folder.Key, out path))
                    {
                        path = String.Format(ChangeSummaryViewResources.UnresolvedParent, folder.Key);
                    }
                    ChangeSummaryParentEntry parent = new ChangeSummaryParentEntry(folder.Key, path, component);
                    foreach (ScmConsolidatedChange change in folder.OrderBy(change => change.Name, StringComparer.OrdinalIgnoreCase))
                    {
                        ChangeSummaryItemEntry item = new ChangeSummaryItemEntry(change, component);
                        item.ReviewEntries = (change.Changes ?? new ScmConsolidatedChangeEntry[0]).Select(entry =>
                        {
                            ScmChangeSet changeSet;
                            parsed.ChangeSetId2ChangeSetMap.TryGetValue(entry.ChangeSetItemId, out changeSet);
                            return new ChangeSummaryReviewEntry(item, entry, changeSet);
                        }).ToArray();
                        parent.Children.Add(item);
                    }
                    component.Children.Add(parent);
                }
                component.Children.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
                rootEntries.Add(component);
            }
            return true;
        }

        /// <summary>
        /// The change set explorer's view provider: the package that hosts the change summary.
        /// </summary>
        public static IChangeSetExplorerViewProvider GetChangeExplorerViewProvider()
        {
            return ChangeSummaryViewToolWindow.Provider as IChangeSetExplorerViewProvider;
        }

        /// <summary>
        /// Compares the item's state before the change sets with its state after them.
        /// </summary>
        public static void OpenInCompareEditor(ChangeSummaryItemEntry item, string repositoryUri, IProgressMonitor monitor)
        {
            OpenCompareEditor.OpenOnRawChange(repositoryUri, GetCopyFileArea(), item.ItemId, item.AggregatedInitialStateId, item.Name,
                item.AggregatedFinalStateId, item.Name, null, null, monitor);
        }

        /// <summary>
        /// Compares the item's states before and after the one change set.
        /// </summary>
        public static void OpenInCompareEditor(ChangeSummaryReviewEntry entry, string repositoryUri, IProgressMonitor monitor)
        {
            OpenCompareEditor.OpenOnRawChange(repositoryUri, GetCopyFileArea(), entry.Item.ItemId, entry.BeforeStateId, entry.Item.Name,
                entry.AfterStateId, entry.Item.Name, null, null, monitor);
        }

        private static string GetCopyFileArea()
        {
            return SyncCache.Instance.GetCopyFileArea() ?? Path.GetTempPath();
        }

        /// <summary>
        /// Expands (or collapses) the node and every node below it.
        /// </summary>
        public static void ExpandCollapseNodes(ChangeSummaryTreeItem node, bool expand)
        {
            node.IsExpanded = expand;
            foreach (ChangeSummaryTreeItem child in node)
            {
                ExpandCollapseNodes(child, expand);
            }
        }

        public static ComponentWrapper GetComponentWrapperFromParentEntry(ChangeSummaryViewModel model, ChangeSummaryParentEntry entry)
        {
            return GetComponentWrapper(model, entry.ParentComponent);
        }

        public static ComponentWrapper GetComponentWrapperFromItemEntry(ChangeSummaryViewModel model, ChangeSummaryItemEntry entry)
        {
            return GetComponentWrapper(model, entry.ParentComponent);
        }

        private static ComponentWrapper GetComponentWrapper(ChangeSummaryViewModel model, ChangeSummaryComponentEntry component)
        {
            ComponentWrapper wrapper;
            return component != null && model.ComponentId2ComponentWrapperMap.TryGetValue(component.ItemId, out wrapper) ? wrapper : null;
        }

        /// <summary>
        /// The row of the details pane that holds the element.
        /// </summary>
        public static ListViewItem FindParentDetailedViewItem(DependencyObject element)
        {
            while (element != null && !(element is ListViewItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as ListViewItem;
        }
    }
}
