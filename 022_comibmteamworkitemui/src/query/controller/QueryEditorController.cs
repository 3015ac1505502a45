/*
 * Drives the work item query editor. LayoutEditor adds the run buttons, the name header and the
 * conditions tab. FetchEditDataOperation then loads the attribute tree and, for an existing query,
 * its editable form, attribute presentations and queryable values into the shared QueryEditorData.
 * DisplayInitialEditData fills the header and creates the details and columns tabs on its first
 * run only. Save gathers the conditions and name into a reused save-parameters object before
 * base.Save, and DoPostSave records the saved query. RunQueryExpression snapshots the tabs and
 * runs the query without blocking, then hands the result to the work item UI provider.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest;
using com.ibm.team.workitem.ui.query.tabs;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.RTC.NET.diagnostic;
using System.Collections.Generic;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.query.controller
{
    public class QueryEditorController : RtcEditViewController
    {

        protected override string EditedArtifactId { get; set; }
        private QueryEditorData editorData;
        private ConditionsBaseTab conditionsBaseTab;
        private columndisplay columnsTab;
        private Detailstab detailstab;
        private QueryHeaderControlView headerControlTab;
        /// <summary>
        /// Stays false until DisplayInitialEditData has run once, and keeps later refreshes from
        /// adding the details and columns tabs a second time.
        /// </summary>
        bool refreshagain;
        /// <summary>
        /// Shared by Save and RunSaveOperation across every save, so fields set by an earlier save,
        /// such as itemId, stay in place unless overwritten.
        /// </summary>
        private readonly ParametersSaveQuery parametersSaveQuery;

        public QueryEditorController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            : base(parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
            parametersSaveQuery = new ParametersSaveQuery();
            refreshagain = false;
        }

        /// <summary>
        /// Called by the header view: true when the name changes to something non-empty, false when
        /// the name is empty.
        /// </summary>
        public void SetEditorModifiedStatus(bool isTrue)
        {
            this.editor.Dirty = isTrue;
        }

        public void EnableSave(object sender, EventArgs e)
        {

            this.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Silently stores null if data is not a QueryEditorData. LayoutEditor passes editorData to
        /// the conditions tab, so the data is expected to be set before layout.
        /// </summary>
        public override void SetEditorData(object data)
        {
            this.editorData = data as QueryEditorData;
        }

        /// <summary>
        /// The header and conditions tab are kept in fields because DisplayInitialEditData, Save
        /// and RunQueryExpression read from them later.
        /// </summary>
        protected override void LayoutEditor()
        {
            AddCustomButtonPanel(new QueryEditorButtonControlView(this));
            //Add Edit header         
            headerControlTab = new QueryHeaderControlView(this);
            AddCustomInfoPanel(headerControlTab);
            //creating the condition tab
            conditionsBaseTab = new ConditionsBaseTab(editorData, this);
            this.AddTab(WorkItemUIResources.QueryEditor_ConditionsTab, conditionsBaseTab);
        }

        /// <summary>
        /// Walks nested terms depth-first. It fetches a presentation for every attribute expression
        /// of each term before recursing into that term's own sub-terms, and appends each one to
        /// Presentationlist in that order.
        /// </summary>
        private void GetPresentationList(IEnumerable<TermDTO> terms, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 10);
                QueryEditorClient queryEditorClient = QueryEditorClient.DefaultInstance;
                foreach (TermDTO termDto in terms)
                {
                    queryEditorClient = QueryEditorClient.DefaultInstance;
                    foreach (AttributeExpressionDTO attributeExpressionDto in termDto.AttributeExpressions)
                    {
                        String attributeId = attributeExpressionDto.Attribute.Id;
                        // PresentationDto is overwritten on every fetch, so it ends up holding
                        // only the last presentation fetched; the list keeps all of them.
                        editorData.PresentationDto = queryEditorClient.GetPresentation(attributeId, editorData.ProjectArea, monitor);
                        editorData.Presentationlist.Add(editorData.PresentationDto);
                    }
                    if (termDto.TermExpressions != null)
                        GetPresentationList(termDto.TermExpressions, monitor);
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Produces its results only as side effects on editorData and always returns null. A new
        /// query, whose QueryDto is null, loads just the attribute tree.
        /// </summary>
        protected override object FetchEditDataOperation(object arg, com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 10);
                ITeamRepository iTeamRepository = editorData.ProjectArea.Parent;
                QueryEditorClient queryEditorClient = QueryEditorClient.DefaultInstance;
                editorData.TreeDto = queryEditorClient.GetAttributeTree(editorData.ProjectArea, new SubProgressMonitor(monitor, 2));
                if (editorData.QueryDto != null)
                {
                    // Loads the editable form of the saved query by its item id from the project
                    // area's repository.
                    editorData.EditQueryDto = queryEditorClient.GetEditableQuery(editorData.QueryDto.ItemId, iTeamRepository, new SubProgressMonitor(monitor, 2));
                    // Top-level attribute expressions come first, then the nested terms. This
                    // order fixes the order of Presentationlist and, in turn, of Uiitemsetdto.
                    if (editorData.EditQueryDto.Expression.AttributeExpressions != null)//checks for the attributeId expressions first
                    {
                        foreach (AttributeExpressionDTO attributeExpressionDto in editorData.EditQueryDto.Expression.AttributeExpressions)
                        {
                            String attributeId = attributeExpressionDto.Attribute.Id;
                            editorData.PresentationDto = queryEditorClient.GetPresentation(attributeId, editorData.ProjectArea, new SubProgressMonitor(monitor, 2));
                            editorData.Presentationlist.Add(editorData.PresentationDto);
                        }
                    }
                    if (editorData.EditQueryDto.Expression.TermExpressions != null) //checks for nested expressions 
                    {
                        GetPresentationList(editorData.EditQueryDto.Expression.TermExpressions, new SubProgressMonitor(monitor, 2));
                    }
                    ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(iTeamRepository);
                    IWorkItemRestService iworkItemRestService = serviceInterfaceManager.GetModeledRestServiceInterface<IWorkItemRestService>();
                    //to get the values to display in the conditions tab
                    ParmsGetAllQueryableValues parmsGetAllQueryableValues = new ParmsGetAllQueryableValues();
                    // Makes one queryable-values request per presentation and appends the result,
                    // so Uiitemsetdto[i] belongs to Presentationlist[i].
                    foreach (PresentationDTO presentationDto in editorData.Presentationlist)
                    {
                        parmsGetAllQueryableValues.attributeId = presentationDto.Attribute.Id;
                        parmsGetAllQueryableValues.includeArchived = false;
                        parmsGetAllQueryableValues.projectAreaItemId = editorData.ProjectArea.DTO.ItemId;
                        UIItemSetDTO uiitemsetdto = iworkItemRestService.getAllQueryableValues(parmsGetAllQueryableValues, monitor);
                        editorData.Uiitemsetdto.Add(uiitemsetdto);
                    }
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }


        }

        /// <summary>
        /// Runs after the fetch; errors are traced and shown to the user, as the editor may be
        /// only partly filled.
        /// </summary>
        protected override void DisplayInitialEditData()
        {
            try
            {
                // Fills the header from the fetched data before the caption is set, because the
                // caption falls back to the header's name for a new query.
                headerControlTab.SetTabData(editorData);
                SetCaption(editorData.QueryDto != null ? editorData.QueryDto.Name : headerControlTab.QueryName);
                conditionsBaseTab.UpdateTabView();
                // The Columns and Details views are built and added only the first time; a
                // refresh keeps the shown ones, so the user's choices in them still count.
                if (!refreshagain)
                {
                    columnsTab = new columndisplay(editorData);
                    detailstab = new Detailstab(editorData);
                    this.AddTab(WorkItemUIResources.QueryEditor_DetailsTab, detailstab);
                    this.AddTab(WorkItemUIResources.QueryEditor_ColumnDisplay, columnsTab);

                }
                refreshagain = true;
            }
            catch (System.Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error displaying intial edit data " + e.Message);
                ExceptionHandler.Handle(this.Parent, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.QueryEditor_Error_Opening, e);
            }

        }

        /// <summary>
        /// A query with no editable form yet gets the new-query caption; otherwise the caption is
        /// the name the server returned.
        /// </summary>
        public override string GetCaption()
        {
            return editorData.EditQueryDto == null ? WorkItemUIResources.QueryEditor_NewQuery : editorData.EditQueryDto.Name;
        }

        /// <summary>
        /// Posts the parameters Save prepared; the returned report reaches DoPostSave as its
        /// result.
        /// </summary>
        protected override object RunSaveOperation(object arg, IProgressMonitor monitor)
        {

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 10);
            try
            {
                ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(editorData.ProjectArea.Parent);
                IQueryEditorRestService iQueryEditorRestService = serviceInterfaceManager.GetModeledRestServiceInterface<IQueryEditorRestService>();
                return iQueryEditorRestService.postSaveQuery(parametersSaveQuery, new SubProgressMonitor(monitor, 10));

            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Prepares every save parameter before base.Save, which is called last. itemId and stateId
        /// are copied only for a query that already has an editable form, so a new query leaves
        /// them as they were.
        /// </summary>
        public override void Save()
        {
            Term term = conditionsBaseTab.GetSaveExpression();
            if (editorData.EditQueryDto != null)
            {
                parametersSaveQuery.itemId = editorData.EditQueryDto.ItemId;
                parametersSaveQuery.stateId = editorData.EditQueryDto.StateId;
            }
            
     
            // The condition tree from the conditions tab is serialized to text here and then
            // compacted below.
            string jsonExpression = term.GetConditions().ToString();
            parametersSaveQuery.projectAreaItemId = editorData.ProjectArea.DTO.ItemId;
            parametersSaveQuery.queryType = "com.ibm.team.workitem.workItemType";
            parametersSaveQuery.name = headerControlTab.QueryName;

            // Drops every newline and tab and keeps spaces and carriage returns: "{\n\t\"a\":
            // 1\n}" becomes "{\"a\": 1}".
            parametersSaveQuery.jsonExpression = "";
            foreach (char ch in jsonExpression)
            {
                if (ch != '\n' && ch != '\t')
                {
                    parametersSaveQuery.jsonExpression += ch;
                }
            }
            base.Save();
        }

        /// <summary>
        /// A cancelled save changes nothing. An error keeps the editor dirty and is reported. A
        /// non-null result refreshes the state and clears the dirty flag. If both an error and a
        /// result arrive, both branches run in that order.
        /// </summary>
        protected override void DoPostSave(object arg, object result, bool isCancelled, System.Exception error)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "QueryEditorController: Entering DoPostSave");
            if (isCancelled)
            {
                return;
            }
            if (error != null)
            {

                editor.Dirty = true;
                ExceptionHandler.Handle(this.Parent, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.QueryEditor_ErrorSavingQuery, error);
            }
            if (result != null)
            {
                if (result is OperationReportDTO)
                {
                    // Storing the returned query makes GetCaption show the saved name. It also
                    // lets the next Save copy this query's ItemId and StateId, so later saves of a
                    // new query target the query just created.
                    editorData.EditQueryDto = (result as OperationReportDTO).Query;
                }
                SetCaption(GetCaption());
                SetEditHeader(WorkItemUIResources.QueryEditor_PlaceHolder);
                editor.Dirty = false;
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "QueryEditorController: Exiting DoPostSave");
        }

        /// <summary>
        /// Reads the columns tab, which exists only after DisplayInitialEditData has run.
        /// </summary>
        public void RunQueryExpression()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "QueryEditorController: Entering RunQueryExpression");

            // The tab values are captured here on the calling thread, so the background operation
            // reads only this snapshot and editorData.
            QueryRunInput input = new QueryRunInput()
            {
                Expression = conditionsBaseTab.GetCurrentExpression(),
                ColumnIds = columnsTab.returncolumnid().ToArray(),
                SortColumns = columnsTab.returnsortcolumns().ToArray(),
                SortDirections= columnsTab.returnsortdirections().ToArray(),
                HasParameterExpression = editorData.HasParameterValues
            };

            // Progress is shown in the status bar through the dispatcher of the thread that starts
            // the run.
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher,
                WorkItemUIResources.WorkItem_FETCHING_WORKITEMS);
            // Non-blocking: Run returns at once, and RunQueryOperationCompleted receives the
            // input, the result, the cancel flag and any exception.
            OperationRunner<QueryRunInput, ResultSetDTO> runner
                    = new OperationRunner<QueryRunInput, ResultSetDTO>(progressViewer)
                    {
                        IsBlocking = false
                    };
            runner.Run(RunQueryOperation, input, RunQueryOperationCompleted);

            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "QueryEditorController: Exiting RunQueryExpression");
        }
        private class QueryRunInput
        {
            public Term Expression { get; set; }
            public string[] ColumnIds { get; set; }
            public string[] SortColumns { get; set; }
            public string[] SortDirections { get; set; }
            public bool HasParameterExpression { get; set; }
        }

        /// <summary>
        /// A parameterized query skips the server call and returns null, and the completion handler
        /// opens the saved query instead. Otherwise the query is posted as JSON conditions with 0
        /// and 1000 as the first two arguments, plus the chosen columns and sorting.
        /// </summary>
        private ResultSetDTO RunQueryOperation(QueryRunInput input, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 10);
                if (!input.HasParameterExpression)
                {
                    ResultSetDTO resultSetDto = QueryClient.DefaultInstance.PostGetResultSetByJsonExpression(0, 1000,
                        input.Expression.GetConditions(), editorData.ProjectArea, input.ColumnIds, input.SortColumns,input.SortDirections, 
                        new SubProgressMonitor(monitor, 5));
                    return resultSetDto;
                }
                else
                    return null;

            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Does nothing when cancelled and reports any exception. A parameterized query is opened
        /// through the provider by its saved QueryDto; a non-null result is shown pre-fetched under
        /// the header's name. If the provider service is missing, nothing is shown but the caption
        /// is still refreshed.
        /// </summary>
        private void RunQueryOperationCompleted(QueryRunInput argument, ResultSetDTO result,
            bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE,
                        WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES,
                        exception);
                    return;
                }
                if (argument.HasParameterExpression)
                {
                    // The provider is looked up as a global shell service and may be absent.
                    IWorkItemUIProvider provider = (IWorkItemUIProvider)(Package.GetGlobalService(typeof(SWorkItemUIProvider)));
                    if (provider != null)
                    {
                        provider.ShowQuery(editorData.QueryDto, editorData.ProjectArea);
                    }
                    SetCaption(GetCaption());
                }
                else if (result != null)
                {
                    IWorkItemUIProvider provider = (IWorkItemUIProvider)(Package.GetGlobalService(typeof(SWorkItemUIProvider)));
                    if (provider != null)
                    {
                        provider.ShowPreFetchedResult(result, editorData.ProjectArea, this.headerControlTab.QueryName);
                    }
                    SetCaption(GetCaption());
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown while handing results to the provider are reported with the
                // same message as a failed run.
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE,
                WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES,
                e);
            }
        }

    }
}
