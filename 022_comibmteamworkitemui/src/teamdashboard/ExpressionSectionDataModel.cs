/*
 * Holds the settings and project-area selection for a dashboard work-item section. It runs the
 * section's stored query expression against each selected project area and turns the returned rows
 * into display trees. Callers set the configured project areas through the preference setter,
 * Add/Remove or the UpdateSelectedProjectAreas overloads. Those entries are matched by item id and
 * repository id against the project areas the process client reports as logged in, and the matches
 * become SelectedprojectAreas, usually followed by the refresh event. RunQuery is then called once
 * per project area, and CreateTrees takes the results in a list aligned by index with the project
 * areas and builds trees according to GroupingType. Two dictionaries serve as shared scratch state
 * for tree building and are cleared at the start of each build.
 */
namespace com.ibm.team.workitem.ui.teamdashboard
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Threading;

    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.process.client.internalimpl;
    using com.ibm.team.process.common;
    using com.ibm.team.repository.common;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.vs.client;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.common;
    using com.ibm.team.workitem.common.expression;
    using com.ibm.team.workitem.common.workflow;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.ui.explorer.internalimpl;
    using com.ibm.team.workitem.ui.utils;

    /// <summary>
    /// To maintain and create result set for queries
    /// </summary>
    public class ExpressionSectionDataModel
    {
        /// <summary>
        /// Sent as the row count with start index 0 in RunQuery, so each project area's query asks
        /// for at most 1000 rows and no further page is requested.
        /// </summary>
        private const int MaxResults = 1000;

        /// <summary>
        /// The caller's list reference is kept as is and also handed to the retrieval strategy, so
        /// later changes the caller makes to it show up in every query.
        /// </summary>
        private readonly List<string> columnIdentifiers;

        /// <summary>
        /// Group buckets for the current project area, keyed by the iteration or next-state label
        /// text. Grouped builds clear it before each result, so the same label in two project areas
        /// yields two separate buckets. Output order never comes from this map's ordering: buckets
        /// are attached either in first-seen order or after an explicit sort.
        /// </summary>
        private readonly SortedDictionary<string, WorkitemDisplayTreeItem> groupedByTreeItemsMap;

        /// <summary>
        /// Identity pairs (project area item id plus repository id) that SelectedprojectAreas is
        /// derived from. Setters may replace this reference or clear it in place.
        /// </summary>
        private List<ProjectAreaSectionInput> configuredProjectAreaList;

        /// <summary>
        /// Root nodes keyed by project area item id only. A second result for an area with the same
        /// item id reuses the existing root instead of creating another.
        /// </summary>
        private readonly Dictionary<string, WorkitemDisplayTreeItem> projectAreaGroupItemsHolder;

        /// <summary>Occurs when [initiate view refresh event now].</summary>
        public event EventHandler InitiateViewRefreshEventNow;

        /// <summary>
        /// Gets or sets the retrieval strategy.
        /// </summary>
        /// <value>
        /// The retrieval strategy.
        /// </value>
        private WorkItemRetrievalStrategy RetrievalStrategy { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionSectionDataModel" /> class.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="refreshInterval">The refresh interval.</param>
        /// <param name="columnIds">The column ids.</param>
        /// <param name="sortColumns">The sort columns.</param>
        /// <param name="sortDirections">The sort directions.</param>
        public ExpressionSectionDataModel(Statement statement, int refreshInterval, List<string> columnIds, List<string> sortColumns, List<string> sortDirections)
        {
            // Each initializer below leaves the model usable without preferences: empty selection,
            // connected and configured lists, and IsOldPreferenceConsidered false until an
            // UpdateSelectedProjectAreas overload runs.
            this.RefreshInterval = refreshInterval;
            this.columnIdentifiers = columnIds;
            this.groupedByTreeItemsMap = new SortedDictionary<string, WorkitemDisplayTreeItem>();
            this.projectAreaGroupItemsHolder = new Dictionary<string, WorkitemDisplayTreeItem>();
            this.SelectedprojectAreas = new List<ProjectAreaWorkingCopy>();
            this.ConnectedProjectAreas = new List<ProjectAreaWorkingCopy>();
            // RunQuery reads the expression, sort columns and sort directions back from this
            // object. sortColumns and sortDirections therefore must not be null, or the ToArray
            // calls there throw.
            this.RetrievalStrategy = new WorkItemRetrievalStrategy(statement)
                                         {
                                             ColumnIdentifiers = this.columnIdentifiers, 
                                             Expression = statement, 
                                             SortColumns = sortColumns, 
                                             SortDirections = sortDirections
                                         };
            this.configuredProjectAreaList = new List<ProjectAreaSectionInput>();
            this.IsOldPreferenceConsidered = false;
        }

        /// <summary>
        /// Gets or sets the refresh interval.
        /// </summary>
        /// <value>
        /// The refresh interval.
        /// </value>
        public int RefreshInterval { get; set; }

        /// <summary>
        /// Gets or sets the type of the grouping.
        /// </summary>
        /// <value>
        /// The type of the grouping.
        /// </value>
        public ViewGroupingEnum GroupingType { get; set; }

        /// <summary>
        /// Gets the selectedproject areas count.
        /// </summary>
        public List<ProjectAreaWorkingCopy> SelectedprojectAreas { get; private set; }

        /// <summary>
        /// Gets the connected project areas.
        /// </summary>
        public List<ProjectAreaWorkingCopy> ConnectedProjectAreas { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is old preference considered.
        /// </summary>
        /// <value>
        /// If true, old preference is considered.
        /// </value>
        public bool IsOldPreferenceConsidered { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has project areas selected.
        /// </summary>
        public bool HasProjectAreasSelected
        {
            get
            {
                // True when either list has entries. This can be true while
                // HasprojectAreasInitialized is false, for example when preferences name project
                // areas but none of them is currently logged in.
                return (this.configuredProjectAreaList != null && this.configuredProjectAreaList.Count > 0)
                       || (this.SelectedprojectAreas != null && this.SelectedprojectAreas.Count > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has project areaas initialized.
        /// </summary>
        public bool HasprojectAreasInitialized
        {
            get
            {
                return this.SelectedprojectAreas != null && this.SelectedprojectAreas.Count > 0;
            }
        }

        /// <summary>
        /// Called when [initiate view refresh event].
        /// </summary>
        /// <param name="args">The args.</param>
        public void OnInitiateViewRefreshEvent(EventArgs args)
        {
            // Handlers are called one by one from the invocation list, so a throwing handler is
            // logged at Info level and the remaining handlers still run. With DynamicInvoke the
            // logged exception is the TargetInvocationException wrapper around the handler's own
            // error.
            if (this.InitiateViewRefreshEventNow != null)
            {
                var invocationList =
                    this.InitiateViewRefreshEventNow.GetInvocationList();
                foreach (var handler in invocationList)
                {
                    try
                    {
                        handler.DynamicInvoke(this, args);
                    }
                    catch (Exception ex)
                    {
                        RTCTrace.Msg(
                            TraceLevel.Info, "ExpressionSectionDataModel:OnInitiateViewRefreshEvent: Error invoking event : :" + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the query.
        /// </summary>
        /// <param name="projectArea">The project area.</param>
        /// <param name="monitor">The monitor.</param>
        /// <returns>
        /// Result set dto.
        /// </returns>
        public ResultSetDTO RunQuery(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // A null project area returns null instead of running a query. The tree builders skip
            // null entries in the results list.
            if (projectArea != null)
            {
                var restClient = QueryClient.DefaultInstance;

                // The query posts the expression's conditions with start 0 and MaxResults, plus
                // the column ids and the sort columns and directions as arrays. Progress is
                // reported through a sub-monitor that takes one work unit of the caller's monitor.
                var resultSetDto = restClient.PostGetResultSetByJsonExpression(
                    0, 
                    MaxResults, 
                    this.RetrievalStrategy.Expression.GetConditions(), 
                    projectArea, 
                    this.columnIdentifiers.ToArray(), 
                    this.RetrievalStrategy.SortColumns.ToArray(), 
                    this.RetrievalStrategy.SortDirections.ToArray(), 
                    new SubProgressMonitor(monitor, 1));
                return resultSetDto;
            }

            return null;
        }

        /// <summary>
        /// Common set of project areas given in the input list in the View format
        /// </summary>
        /// <param name="inputs">The set of all project areas configured as part of this workitem section</param>
        public void SetProjectAreaConfigInfofromPreferences(List<ProjectAreaSectionInput> inputs)
        {
            // Only swaps the list reference. SelectedprojectAreas is not recomputed until
            // UpdateSelectedProjectAreasfromPreferences or an UpdateSelectedProjectAreas overload
            // runs.
            this.configuredProjectAreaList = inputs;
        }

        /// <summary>
        /// Adds the project area config info.
        /// </summary>
        /// <param name="projectAreaSection">The project area section.</param>
        public void AddProjectAreaConfigInfo(ProjectAreaSectionInput projectAreaSection)
        {
            // Duplicates are detected by item id plus repository id, so adding an area that is
            // already configured leaves the list unchanged.
            if (this.configuredProjectAreaList.Exists(pa => pa.ProjectAreaItemId == projectAreaSection.ProjectAreaItemId && pa.RepositoryId == projectAreaSection.RepositoryId))
            {
                return;
            }

            this.configuredProjectAreaList.Add(projectAreaSection);
        }

        /// <summary>
        /// Removes the project area config info.
        /// </summary>
        /// <param name="projectAreaSection">The project area section.</param>
        public void RemoveProjectAreaConfigInfo(ProjectAreaSectionInput projectAreaSection)
        {
            // Unlike Add, removal relies on the list's Equals-based lookup, so the argument has to
            // compare equal to the stored entry under ProjectAreaSectionInput's own equality.
            if (this.configuredProjectAreaList.Contains(projectAreaSection))
            {
                this.configuredProjectAreaList.Remove(projectAreaSection);
            }
        }

        /// <summary>
        /// Gets the project area config infos.
        /// </summary>
        /// <returns>
        /// List of project areas configured for this work item section.
        /// </returns>
        public List<ProjectAreaSectionInput> GetProjectAreaConfigInfo()
        {
            // Returns the live field, not a copy. Callers that modify it change the model's
            // configuration directly, and it is cleared when the working-copy overload of
            // UpdateSelectedProjectAreas runs.
            return this.configuredProjectAreaList;
        }

        /// <summary>
        /// Updates the selected project areas from preferences.
        /// </summary>
        /// <param name="raiseevent">if set to <c>true</c> [raiseevent].</param>
        public void UpdateSelectedProjectAreasfromPreferences(bool raiseevent)
        {
            // Refreshes the connected list first, so the matching below uses the current logged-in
            // project areas even if the method returns early.
            this.ConnectedProjectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);
            // With nothing configured, the method returns here: SelectedprojectAreas is left
            // untouched and no event is raised, even when raiseevent is true.
            if (this.configuredProjectAreaList.Count <= 0)
            {
                return;
            }

            // Additive pass: connected areas that match a configured entry by item id and
            // repository id are appended, and existing selections are kept. The private rebuild
            // method differs here because it clears the selection first.
            foreach (var projectAreaWorkingCopy in this.ConnectedProjectAreas)
            {
                bool selected = this.configuredProjectAreaList.Exists(
                    input =>
                    projectAreaWorkingCopy.DTO.ItemId.Equals(input.ProjectAreaItemId) && projectAreaWorkingCopy.Parent.RepositoryId == input.RepositoryId);
                if (selected && !this.SelectedprojectAreas.Contains(projectAreaWorkingCopy))
                {
                    this.SelectedprojectAreas.Add(projectAreaWorkingCopy);
                }
            }

            // Removals are collected first and applied afterwards because removing from
            // SelectedprojectAreas inside its own foreach would throw. Example: selected {A, B}
            // and connected {A, C} leaves {A}, plus C if C is configured.
            var toremove = new List<ProjectAreaWorkingCopy>();
            foreach (var selectedprojectArea in this.SelectedprojectAreas)
            {
                if (!this.ConnectedProjectAreas.Contains(selectedprojectArea))
                {
                    toremove.Add(selectedprojectArea);
                }
            }

            if (toremove.Count > 0)
            {
                foreach (var projectAreaWorkingCopy in toremove)
                {
                    this.SelectedprojectAreas.Remove(projectAreaWorkingCopy);
                }
            }

            // The refresh event fires only on request, so callers can update the selection
            // silently during initialization.
            if (raiseevent)
            {
                this.OnInitiateViewRefreshEvent(new EventArgs());
            }
        }

        /// <summary>
        /// Updates the selected project areas.
        /// </summary>
        /// <param name="inputValue">The input value.</param> 
        internal void UpdateSelectedProjectAreas(List<ProjectAreaSectionInput> inputValue)
        {
            // Replaces the configured list with the caller's reference, marks the old preference
            // as considered, rebuilds the selection from scratch and then always raises the
            // refresh event.
            this.ConnectedProjectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);
            this.IsOldPreferenceConsidered = true;
            this.configuredProjectAreaList = inputValue;
            this.UpdateSelectedProjectAreaOnConfigInfo();
            this.OnInitiateViewRefreshEvent(new EventArgs());
        }

        /// <summary>
        /// Updates the selected project areas.
        /// </summary>
        /// <param name="projectAreas">The project areas.</param>
        internal void UpdateSelectedProjectAreas(List<ProjectAreaWorkingCopy> projectAreas)
        {
            this.ConnectedProjectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);
            this.IsOldPreferenceConsidered = true;
            // Clears the existing list in place instead of replacing it, so any reference obtained
            // earlier from GetProjectAreaConfigInfo or the preference setter sees the new contents
            // too.
            this.configuredProjectAreaList.Clear();
            foreach (var selectedProjectArea in projectAreas)
            {
                // Each chosen working copy is reduced to its item id and repository id, the same
                // pair used for matching against connected areas.
                this.configuredProjectAreaList.Add(
                    new ProjectAreaSectionInput
                        {
                            ProjectAreaItemId = selectedProjectArea.DTO.ItemId, 
                            RepositoryId = selectedProjectArea.Parent.RepositoryId
                        });
            }

            this.UpdateSelectedProjectAreaOnConfigInfo();
            this.OnInitiateViewRefreshEvent(new EventArgs());
        }

        /// <summary>
        /// Creates the trees.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="input">The input.</param>
        /// <returns>List of tree items</returns>
        internal List<WorkitemDisplayTreeItem> CreateTrees(List<ResultSetDTO> results, List<ProjectAreaWorkingCopy> input)
        {
            // Resets both scratch maps so nodes from a previous build are never reused.
            // Precondition: input is index-aligned with results and has at least as many entries.
            this.projectAreaGroupItemsHolder.Clear();
            this.groupedByTreeItemsMap.Clear();
            // Grouping values other than the three handled cases produce an empty tree list.
            switch (this.GroupingType)
            {
                case ViewGroupingEnum.NOGROUPING:
                    return this.CreateUnGroupedTrees(results, input);
                case ViewGroupingEnum.APPROVAL:
                    return this.CreateGroupByApprovalTypeTrees(results, input);
                case ViewGroupingEnum.ITERATION:
                    return this.CreateGroupByPlannedForTrees(results, input);
                default:
                    return new List<WorkitemDisplayTreeItem>();
            }
        }

        /// <summary>
        /// Creates the group by planned for trees.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="input">The input.</param>
        /// <returns>List of group tree items</returns>
        internal List<WorkitemDisplayTreeItem> CreateGroupByPlannedForTrees(List<ResultSetDTO> results, List<ProjectAreaWorkingCopy> input)
        {
            var returnValue = new List<WorkitemDisplayTreeItem>();
            this.projectAreaGroupItemsHolder.Clear();
            for (int index = 0; index < results.Count; index++)
            {
                // Each result starts with an empty bucket map, so a label shared by two project
                // areas gets a bucket under each of their roots.
                this.groupedByTreeItemsMap.Clear();
                var resultSetDTO = results[index];
                if (resultSetDTO != null)
                {
                    var resultRows = resultSetDTO.Rows;
                    // Relies on results and input being parallel. An area with a null result or
                    // null rows gets no root node.
                    var projectArea = input[index];
                    if (resultRows != null)
                    {
                        try
                        {
                            bool isProjectTreeNew;
                            // The root comes from the per-build map. isProjectTreeNew is false
                            // when an earlier result had the same item id, so that root is not
                            // returned twice.
                            WorkitemDisplayTreeItem projectTreeItem = this.GetProjectAreaGroupItem(projectArea, out isProjectTreeNew);
                            var listItems = resultRows.ToList();
                            // Sorting rows by work item name first means items inside each bucket
                            // are added in case-insensitive name order.
                            listItems.Sort(new WorkitemListDisplayItemComparer());
                            var itemsToAdd = new List<WorkitemDisplayTreeItem>();
                            foreach (var workitemDTO in listItems)
                            {
                                // Label index 4 supplies the iteration name. A row with fewer
                                // labels throws; the catch below then logs it, and the whole
                                // project area is left out because its root is added to the result
                                // only after the loop.
                                var iterationLabel = workitemDTO.Labels[4];
                                bool isNew;
                                // New buckets are gathered in itemsToAdd instead of being attached
                                // at once, so they can be sorted by name before going under the
                                // root.
                                var iterationBucket = this.GetIterationBucket(iterationLabel, out isNew, projectTreeItem);
                                if (isNew)
                                {
                                    itemsToAdd.Add(iterationBucket);
                                }

                                var createTreeItem = WorkitemDisplayTreeItemUtil.CreateTreeItem(
                                    workitemDTO, 
                                    iterationBucket, 
                                    projectArea, 
                                    1, 
                                    3, 
                                    2);
                                iterationBucket.Add(createTreeItem);
                            }

                            if (itemsToAdd.Count > 0)
                            {
                                // Buckets are ordered by text, not by number, ignoring case. For
                                // example "Sprint 10" sorts before "sprint 2" because '1' comes
                                // before '2'.
                                itemsToAdd.Sort(new IterationListDisplayItemComparer());
                                foreach (var workitemDisplayTreeItem in itemsToAdd)
                                {
                                    projectTreeItem.Add(workitemDisplayTreeItem);
                                }
                            }

                            // Added only on first sight, so a root reused for a repeated item id
                            // still appears once in the returned list.
                            if (isProjectTreeNew)
                            {
                                returnValue.Add(projectTreeItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Error adding work items in group by iteration " + ex.Message);
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates the group by approval type trees.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="input">The input.</param>
        /// <returns>List of group tree items</returns>
        internal List<WorkitemDisplayTreeItem> CreateGroupByApprovalTypeTrees(List<ResultSetDTO> results, List<ProjectAreaWorkingCopy> input)
        {
            var returnValue = new List<WorkitemDisplayTreeItem>();
            this.projectAreaGroupItemsHolder.Clear();
            for (int index = 0; index < results.Count; index++)
            {
                // Per-result reset of the bucket map, as in the iteration grouping.
                this.groupedByTreeItemsMap.Clear();
                var resultSetDTO = results[index];
                if (resultSetDTO != null)
                {
                    var resultRows = resultSetDTO.Rows;
                    var projectArea = input[index];
                    if (resultRows != null)
                    {
                        try
                        {
                            bool isProjectTreeNew;
                            WorkitemDisplayTreeItem projectTreeItem = this.GetProjectAreaGroupItem(projectArea, out isProjectTreeNew);
                            var listItems = resultRows.ToList();
                            listItems.Sort(new WorkitemListDisplayItemComparer());
                            foreach (var workitemDTO in listItems)
                            {
                                // Label index 5 supplies the next-state name, and the same bucket
                                // helper as for iterations is reused for it.
                                var nextstateLabel = workitemDTO.Labels[5];
                                bool isNew;
                                var nextstateBucket = this.GetIterationBucket(nextstateLabel, out isNew, projectTreeItem);
                                // Buckets are attached as soon as they are first met, so their
                                // order follows the sorted work item names, not the state labels.
                                // Example: items "alpha" in state X and "beta" in state W give
                                // bucket X before bucket W.
                                if (isNew)
                                {
                                    projectTreeItem.Add(nextstateBucket);
                                }

                                var createTreeItem = WorkitemDisplayTreeItemUtil.CreateTreeItem(
                                    workitemDTO, 
                                    nextstateBucket, 
                                    projectArea, 
                                    1, 
                                    3, 
                                    2);
                                nextstateBucket.Add(createTreeItem);
                            }

                            // As in the other builders, a root reaches the output only when
                            // created in this pass and only if no exception occurred.
                            if (isProjectTreeNew)
                            {
                                returnValue.Add(projectTreeItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Error adding work items in group by iteration " + ex.Message);
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates the un grouped trees.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="input">The input.</param>
        /// <returns>List of tree items</returns>
        internal List<WorkitemDisplayTreeItem> CreateUnGroupedTrees(List<ResultSetDTO> results, List<ProjectAreaWorkingCopy> input)
        {
            var returnValue = new List<WorkitemDisplayTreeItem>();
            // Only the root map is reset; the bucket map is not used when there is no grouping.
            this.projectAreaGroupItemsHolder.Clear();
            for (int index = 0; index < results.Count; index++)
            {
                var resultSetDTO = results[index];
                if (resultSetDTO != null)
                {
                    var resultRows = resultSetDTO.Rows;
                    var projectArea = input[index];
                    if (resultRows != null)
                    {
                        try
                        {
                            bool isProjectTreeNew;
                            WorkitemDisplayTreeItem projectTreeItem = this.GetProjectAreaGroupItem(projectArea, out isProjectTreeNew);
                            var listItems = resultRows.ToList();
                            listItems.Sort(new WorkitemListDisplayItemComparer());
                            // Items are attached directly under the project root, which is also
                            // passed as their parent, in case-insensitive name order.
                            foreach (var workitemDTO in listItems)
                            {
                                var createTreeItem = WorkitemDisplayTreeItemUtil.CreateTreeItem(
                                    workitemDTO, 
                                    projectTreeItem, 
                                    projectArea, 
                                    1, 
                                    3, 
                                    2);
                                projectTreeItem.Add(createTreeItem);
                            }

                            if (isProjectTreeNew)
                            {
                                returnValue.Add(projectTreeItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Error adding work items in Ungrouped " + ex.Message);
                        }
                    }
                }
            }

            return returnValue;
        }

        #region Helper Methods

        /// <summary>
        /// Gets the project area group item.
        /// </summary>
        /// <param name="projectArea">The project area.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        /// <returns>The project group tree item</returns>
        private WorkitemDisplayTreeItem GetProjectAreaGroupItem(ProjectAreaWorkingCopy projectArea, out bool isNew)
        {
            // The root node carries the project area's display name and has no parent. The lookup
            // is by item id only, regardless of repository.
            isNew = false;
            if (this.projectAreaGroupItemsHolder.ContainsKey(projectArea.DTO.ItemId))
            {
                return this.projectAreaGroupItemsHolder[projectArea.DTO.ItemId];
            }
            else
            {
                var tree = new WorkitemDisplayTreeItem(projectArea.DisplayName, null, null);
                this.projectAreaGroupItemsHolder.Add(projectArea.DTO.ItemId, tree);
                isNew = true;
                return tree;
            }
        }

        /// <summary>
        /// Gets the iteration bucket.
        /// </summary>
        /// <param name="iterationLabel">The iteration label.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        /// <param name="projectTree">The project tree.</param>
        /// <returns>The iteration tree</returns>
        private WorkitemDisplayTreeItem GetIterationBucket(string iterationLabel, out bool isNew, WorkitemDisplayTreeItem projectTree)
        {
            // The bucket is created with projectTree as its parent but is not added to it here.
            // Callers attach it themselves when isNew is true. A null label makes the
            // SortedDictionary throw ArgumentNullException, which the builders' catch blocks log.
            isNew = false;
            if (this.groupedByTreeItemsMap.ContainsKey(iterationLabel))
            {
                return this.groupedByTreeItemsMap[iterationLabel];
            }
            else
            {
                var tree = new WorkitemDisplayTreeItem(iterationLabel, null, projectTree);
                this.groupedByTreeItemsMap.Add(iterationLabel, tree);
                isNew = true;
                return tree;
            }
        }

        /// <summary>
        /// Updates the selected project area on config info.
        /// </summary>
        private void UpdateSelectedProjectAreaOnConfigInfo()
        {
            // Unlike the preference path, this rebuild clears the selection first, so afterwards
            // it holds only connected areas that match a configured entry. It raises no event;
            // both callers raise it afterwards.
            this.ConnectedProjectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);

            // empty the list and add new values
            this.SelectedprojectAreas.Clear();
            // With an empty configuration the selection stays empty after the Clear above.
            if (this.configuredProjectAreaList.Count <= 0)
            {
                return;
            }

            foreach (var projectAreaWorkingCopy in this.ConnectedProjectAreas)
            {
                bool selected = this.configuredProjectAreaList.Exists(
                    input =>
                    projectAreaWorkingCopy.DTO.ItemId.Equals(input.ProjectAreaItemId) && projectAreaWorkingCopy.Parent.RepositoryId == input.RepositoryId);
                if (selected && !this.SelectedprojectAreas.Contains(projectAreaWorkingCopy))
                {
                    this.SelectedprojectAreas.Add(projectAreaWorkingCopy);
                }
            }

            // Keeps the selection limited to areas found by Contains in the connected list, using
            // the same deferred removal as the preference path.
            var toremove = new List<ProjectAreaWorkingCopy>();
            foreach (var selectedprojectArea in this.SelectedprojectAreas)
            {
                if (!this.ConnectedProjectAreas.Contains(selectedprojectArea))
                {
                    toremove.Add(selectedprojectArea);
                }
            }

            if (toremove.Count > 0)
            {
                foreach (var projectAreaWorkingCopy in toremove)
                {
                    this.SelectedprojectAreas.Remove(projectAreaWorkingCopy);
                }
            }
        }

        #endregion

        #region Comparer Classes

        /// <summary>
        /// Workitem list comparer to sort the workitems alphabetically
        /// </summary>
        private class WorkitemListDisplayItemComparer : IComparer<ResultRowDTO>
        {
            /// <summary>
            /// Compares the specified x.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            /// <returns>1, 0 or -1 depending upon the order</returns>
            public int Compare(ResultRowDTO x, ResultRowDTO y)
            {
                // Null rows, and rows where either name is empty, compare as equal, so List.Sort
                // leaves their relative placement to the sort algorithm.
                if (x == null || y == null)
                {
                    return 0;
                }

                var workItemAName = x.Labels[3];
                var workItemBName = y.Labels[3];
                if (string.IsNullOrEmpty(workItemAName) || string.IsNullOrEmpty(workItemBName))
                {
                    return 0;
                }

                // Label index 3 holds the work item name. The comparison ignores case and uses the
                // current culture, so "apple" sorts before "Banana".
                return string.Compare(workItemAName, workItemBName, true);
            }
        }

        /// <summary>
        /// Workitem group item comparer to sort the iterations and work item groups alphabetically
        /// </summary>
        private class IterationListDisplayItemComparer : IComparer<WorkitemDisplayTreeItem>
        {
            /// <summary>
            /// Compares two <see cref="WorkitemDisplayTreeItem"/> objects by comparing the value of their names
            /// </summary>
            /// <param name="x">tree item 1</param>
            /// <param name="y">tree item 2</param>
            /// <returns>
            /// int value
            /// </returns>
            public int Compare(WorkitemDisplayTreeItem x, WorkitemDisplayTreeItem y)
            {
                // Null items or empty names compare as equal, mirroring the row comparer.
                if (x == null || y == null)
                {
                    return 0;
                }

                var workItemAName = x.Name;
                var workItemBName = y.Name;
                if (string.IsNullOrEmpty(workItemAName) || string.IsNullOrEmpty(workItemBName))
                {
                    return 0;
                }

                // Uses the invariant culture, ignoring case, so bucket order does not depend on
                // the user's locale, unlike the row comparer above.
                return string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        #endregion
    }
}
