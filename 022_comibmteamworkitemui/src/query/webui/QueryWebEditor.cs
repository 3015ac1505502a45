/*
 * Hosts the web query editor in a WPF control and relays events between the editor window and the
 * page. SetInput builds the create or edit URL with layout=contentOnly forced, sets the title and
 * starts pushing log level changes to the page. Save from the native menu and editor close are
 * sent to the page as formatted event strings over the web control's pipe. ActionListener handles
 * hints from the page: run hints open results through the work item UI provider, save hints
 * refetch the query and update input, caption and mediator events, and cancel reloads the page.
 * QueryExpressionData parses the JSON sent for run-by-expression.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.tracing;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.web;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.common.expression;

namespace com.ibm.team.workitem.ui.query.webui
{
    /// <summary>
    /// Interaction logic for QueryEditorUserControl.xaml
    /// </summary>
    public partial class QueryEditorUserControl : UserControl
    {
        /// <summary>
        /// Null until SetInput; replaced by save-as and modified by create and update saves in
        /// ActionListener.
        /// </summary>
        private QueryWebEditorData input;
        private readonly QueryWebEditorController controller;
        private const String ITEMID = "itemId";
        private const string SAVE = "Save";
        private const string CLOSE = "Close";
        /// <summary>
        /// Filled in order as repository, current page URI, query item id and event name (Save or
        /// Close).
        /// </summary>
        private string queryEditorEventMessage = "repository={0},uri={1},queryItemId={2}, eventName={3}";
        private const string UNDEFINED = "undefined";
        private const string QUERY_EDITOR_CONTEXT_ID = "query";
        private const string LAYOUT = "layout";
        private const string CONTENT_ONLY = "contentOnly";
        /// <summary>
        /// Checked as a substring in SetInput; LAYOUT and CONTENT_ONLY are used to add it when it
        /// is absent.
        /// </summary>
        private const string LAYOUT_CONTENT_ONLY = "layout=contentOnly";
        private const string DATE_TIME_FORMAT = "HH:mm:ss";
        /// <summary>
        /// Action hints sent by the page; the matching action key is a JSON expression for
        /// runByExpression and a query item id for save.
        /// </summary>
        private const string RUN_BY_ID = "runById";
        private const string RUN_BY_EXPRESSION = "runByExpression";
        private const string SAVE_HINT = "save";
        private const string CANCEL = "cancel";

        public QueryEditorUserControl(QueryWebEditorController controller)
        {
            this.controller = controller;
            InitializeComponent();

            // webControl exists only after InitializeComponent, so these assignments must follow
            // it.
            webControl.Controller = controller;
            webControl.contextId = QUERY_EDITOR_CONTEXT_ID;
            // These subscriptions are removed again in UnregisterEvents when the editor
            // closes.
            controller.EditorClosedEvent += HandleEditorCloseEvent;
            controller.PageUndirtyEvent += OnPageUndirty;
            WorkItemEventMediator.DefaultInstance.QueryDeletedEvent += OnQueryDeleted;
        }

        private void UnregisterEvents()
        {
            controller.EditorClosedEvent -= HandleEditorCloseEvent;
            controller.PageUndirtyEvent -= OnPageUndirty;
            WorkItemEventMediator.DefaultInstance.QueryDeletedEvent -= OnQueryDeleted;
            // This subscription is made in SetInput rather than the constructor, but is removed
            // here with the others.
            Logger.DefaultInstance.LogLevelChanged -= OnLogLevelChanged;
        }
        /// <summary>
        /// The native Save is forwarded to the page, which does the actual save and reports back
        /// with a save hint; without input nothing is sent.
        /// </summary>
        public void HandleEditorSaveFromNativeMenu()
        {
            if (input != null)
            {
                String eventMessage = String.Format(queryEditorEventMessage,
                    input.Repository,
                    webControl.CurrentUri,
                    input.QueryItemId,
                    SAVE);

                webControl.WriteEditorEventOnPipeStream(eventMessage);
            }
        }
        /// <summary>
        /// Sends the 'Close' event to the JS and unregisters from the editor events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HandleEditorCloseEvent(object sender, EventArgs args)
        {
            if (input != null)
            {
                String eventMessage = String.Format(queryEditorEventMessage,
                    input.Repository,
                    webControl.CurrentUri,
                    input.QueryItemId,
                    CLOSE);

                webControl.WriteEditorEventOnPipeStream(eventMessage);
                // Detaching from the static mediator stops a closed editor from reacting to later
                // query deletions.
                UnregisterEvents();
            }
        }

        private void OnPageUndirty(object sender, EventArgs args)
        {
            //Nothing to do after save as of now
        }

        private void OnQueryDeleted(object sender, QueryChangeEventArgs args)
        {
            //if I'm currently showing a saved query and it is deleted, close me.
            //Do nothing for new queries as our current UI doesn't show that this is saved already
            if(input != null && !input.IsNewFlagOn && input.QueryItemId != null)
            {
                //check if I'm showing a query that has same id and from the same project area
                if (args.Query != null && args.Query.ItemId.Equals(input.QueryItemId) && AreProjectAreasSame(input.ProjectArea, args.ProjectArea))
                {
                    //using the close method since Delete (the earlier code) was calling event handler which ultimately called this again causing recursion.
                    controller.CloseEditor(false);
                }
            }
        }

        /// <summary>
        /// Sets the input data for this editor user control.
        /// Parses URL to look for layout=contentOnly. If that parameter is not present, it adds that param and asks control to show that URL.
        /// This control is repurposed to be opened as Editor and in Editor's context, we do not want to show header block from the search page itself.
        /// Hence, we prased the URL for layout=contentOnly and if that is not present then we ask control to open the URL after adding that parameter.
        /// </summary>
        /// <param name="input"></param>
        public void SetInput(QueryWebEditorData input)
        {
            this.input = input;
            // GetLocation picks the create URL for new queries and the edit URL otherwise.
            string url = GetLocation().WebURL.ToString();
            
            // For example, a URL whose query is ?id=5 becomes ?id=5&layout=contentOnly;
            // ParseQueryString keeps existing parameters and setting the key replaces any other
            // layout value.
            if (!url.Contains(LAYOUT_CONTENT_ONLY))
            {
                UriBuilder uriBuilder = new UriBuilder(url);
                NameValueCollection queryStringCollection = HttpUtility.ParseQueryString(uriBuilder.Query);
                queryStringCollection[LAYOUT] = CONTENT_ONLY;
                uriBuilder.Query = queryStringCollection.ToString();
                url = uriBuilder.Uri.AbsoluteUri;
            }

            webControl.SetTitleText(GetTitleText());
            webControl.SetWebUrl(url);
            // Each later log level change is pushed to the page's external process until
            // UnregisterEvents runs.
            Logger.DefaultInstance.LogLevelChanged += OnLogLevelChanged;
            // Hints raised by the page arrive in ActionListener.
            webControl.ActionHintListener = this.ActionListener;
        }

        private Location GetLocation()
        {
            // New queries have no item id, so the create URL is built with the current time, for
            // example "15:30:12".
            if (input.IsNewFlagOn)
            {
                string date = DateTime.Now.ToString(DATE_TIME_FORMAT);
                return WorkItemWebUrl.GetCreateQueryWebUrl(input.ProjectArea, date);
            }
            return WorkItemWebUrl.GetEditQueryWebUrl(input.QueryItemId, input.ProjectArea);
        }

        private string GetTitleText()
        {
            // Title is the query name, or an empty string when a saved query has no DTO.
            if (!input.IsNewFlagOn)
            {
                return input.Title;
            }
            return WorkItemUIResources.QueryEditorTitle_Untitled;
        }

        private void OnLogLevelChanged(Object sender, EventArgs args)
        {
            webControl.CommunicateLogLevelToExternalProcess(Logger.DefaultInstance.LastKnownTraceSwitch.Level);
        }

        /// <summary>
        /// UI work is marshalled through Dispatcher.Invoke at Input priority, so this handler can
        /// be called from a thread other than the control's.
        /// </summary>
        private void ActionListener(string actionHint, string actionKey)
        {
            if (RUN_BY_ID.Equals(actionHint) || RUN_BY_EXPRESSION.Equals(actionHint))
            {
                // runById shows the editor's own query, while runByExpression builds a statement
                // from the JSON in actionKey.
                bool runByExpression = RUN_BY_EXPRESSION.Equals(actionHint);
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(
                        delegate ()
                        {
                            QueryDTO query = input.QueryDto;
                            ProjectAreaWorkingCopy parent = input.ProjectArea;

                            // Without the global work item UI provider, a run hint does nothing.
                            IWorkItemUIProvider workItemUIProvider = (IWorkItemUIProvider)(Package.GetGlobalService(typeof(SWorkItemUIProvider)));

                            if (workItemUIProvider != null)
                            {
                                if (runByExpression)
                                {
                                    // If parsing fails, the unset properties are passed on as
                                    // null.
                                    QueryExpressionData data = new QueryExpressionData(actionKey);
                                    data.Parse();
                                    Statement statement = QueryUtils.CreateStatement(data.Expression, data.ResultColumns, data.SortColumns, data.SortDirection);
                                    workItemUIProvider.ShowExpression(input.Repository, statement, data.Name);
                                }
                                else
                                {
                                    if (query != null)
                                    {
                                        workItemUIProvider.ShowQuery(query, parent);
                                    }
                                    else
                                    {
                                        // A query that has never been saved has no DTO, so an
                                        // empty statement is shown under the all-work-items label.
                                        workItemUIProvider.ShowExpression(input.Repository, QueryUtils.CreateEmptyStatement(), WorkItemUIResources.SearchResultLabel_AllWorkItem);
                                    }
                                }
                            }
                        }));
                }
            }
            else if (SAVE_HINT.Equals(actionHint))
            {
                String queryItemId = actionKey;
                // The literal "undefined" from the page is treated like a missing id and ignored.
                if (queryItemId != null && !queryItemId.Equals(UNDEFINED))
                {
                    //A. create operation
                    if (input.IsNewFlagOn)
                    {
                        // After a create, input switches to the saved state, so the next save
                        // takes the update path and delete and title checks use the new id.
                        QueryDTO queryDto = FetchQueryDetailsInBackground(queryItemId, input.ProjectArea);
                        if (queryDto != null)
                        {
                            input.QueryDto = queryDto;
                            input.IsNewFlagOn = false;

                            if (this.Dispatcher != null)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(
                                    delegate ()
                                    {
                                        controller.SetCaption(GetTitleText());
                                    }));
                                
                                // The new-query notification is raised only when a Dispatcher
                                // exists, after the caption update.
                                WorkItemEventMediator.DefaultInstance.RaiseOnNewQueryCreatedEvent(this, new QueryChangeEventArgs(input.ProjectArea, queryDto, this.Dispatcher));
                            }

                        }
                    }
                    else// B. Update or save as operation
                    {
                        // Same id as the query being edited means an update; a different id means
                        // the page saved a copy.
                        if (queryItemId.Equals(input.QueryDto.ItemId))//Update
                        {
                            QueryDTO queryDto = FetchQueryDetailsInBackground(queryItemId, input.ProjectArea);
                            if (queryDto != null)
                            {
                                // Compared before QueryDto is replaced, because Title reads from
                                // QueryDto; renaming "Open bugs" to "Open defects" raises the
                                // title-changed event.
                                bool isTitleChanged = !this.input.Title.Equals(queryDto.Name);
                                input.QueryDto = queryDto;
                                // As in the other branches, the caption is set through the
                                // Dispatcher.
                                this.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(
                                    delegate ()
                                    {
                                        controller.SetCaption(GetTitleText());
                                    }));

                                if (isTitleChanged)
                                {
                                    WorkItemEventMediator.DefaultInstance.RaiseOnQueryTitleChangedEvent(this, new QueryChangeEventArgs(input.ProjectArea, queryDto, this.Dispatcher));
                                }
                            }
                        }
                        else//Save as
                        {
                            QueryDTO queryDto = FetchQueryDetailsInBackground(queryItemId, input.ProjectArea);
                            if (queryDto != null)
                            {
                                // After save-as, the editor represents the new query; only the
                                // project area is carried over from the old input.
                                input = new QueryWebEditorData
                                {
                                    IsNewFlagOn = false,
                                    ProjectArea = input.ProjectArea,
                                    QueryDto = queryDto
                                };

                                WorkItemEventMediator.DefaultInstance.RaiseOnNewQueryCreatedEvent(this, new QueryChangeEventArgs(input.ProjectArea, queryDto, this.Dispatcher));
                            }

                            // The caption is refreshed even when the fetch returned null, in which
                            // case it still shows the previous query's title.
                            if (this.Dispatcher != null)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(
                                    delegate ()
                                    {
                                        controller.SetCaption(GetTitleText());
                                    }));
                            }
                        }
                    }
                }
            }
            else if (CANCEL.Equals(actionHint))
            {
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(
                        delegate ()
                        {
                            controller.SetCaption(GetTitleText());
                            // Cancel reloads the page at its current URI and resets the caption
                            // from input.
                            webControl.SetWebUrl(webControl.CurrentUri);
                        }));
                }
            }
        }

        /// <summary>
        /// Fetches the query through an OperationRunner that shows progress in the status bar.
        /// queryDto is filled by the work delegate and read after Run returns; it stays null when
        /// GetQuery throws, because the completion delegate only traces the error.
        /// </summary>
        private QueryDTO FetchQueryDetailsInBackground(string itemId, ProjectAreaWorkingCopy projectArea)
        {
            QueryDTO queryDto = null;
            VsStatusbarProgressViewer viewerAbstr = new VsStatusbarProgressViewer(this.Dispatcher, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY);
            OperationRunner<string, QueryDTO> runner = new OperationRunner<string, QueryDTO>(viewerAbstr);
            runner.IsBlocking = true;
            runner.Run(delegate(String queryItemId, IProgressMonitor monitor)
             {
                 // Ten units in total, eight of which are handed to GetQuery through the
                 // sub-monitor.
                 monitor.BeginWork(WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY, 10);
                 try
                 {
                     queryDto = (QueryClient.DefaultInstance).GetQuery(queryItemId, projectArea, new SubProgressMonitor(monitor, 8));
                     return queryDto;
                 }
                 finally
                 {
                     // Done runs in finally so the progress ends even when the fetch throws.
                     monitor.Done();
                 }
             }, itemId, delegate(String queryItemId, QueryDTO result, bool isCancelled, Exception error)
             {
                 //if operation resulted in an error, record the error.
                 if (error != null)
                 {
                     RTCTrace.Msg(TraceLevel.Info, "QueryEditorUserControl.FetchQueryDetailsInBackground - Failed to fetch QueryDTO: " + error);
                 }
                 RTCTrace.Msg(TraceLevel.Verbose, "QueryEditorUserControl.FetchQueryDetailsInBackground - Setting QueryDTO");
             });

            return queryDto;
        }

        /// <summary>
        /// Two areas match only when both have DTOs with equal item ids and their repositories have
        /// equal URIs; a null area or DTO gives false.
        /// </summary>
        private static bool AreProjectAreasSame(ProjectAreaWorkingCopy projectArea1, ProjectAreaWorkingCopy projectArea2)
        {
            return (projectArea1 != null && projectArea1.DTO != null && projectArea2 != null && projectArea2.DTO != null && projectArea1.DTO.ItemId.Equals(projectArea2.DTO.ItemId) && (projectArea1.Parent.ConnectionInfo.RepositoryURI.Equals(projectArea2.Parent.ConnectionInfo.RepositoryURI)));
        }
    }
        
    /// <summary>
    /// class parsing the JSON description of a query expression sent by the web editor
    /// </summary>
    internal class QueryExpressionData
    {
        private readonly String input;
        private const String NAME = "name";
        private const String EXPRESSION = "expression";
        private const String RESULT_COLUMNS = "resultColumns";
        private const String SORT_COLUMNS = "sortColumns";
        private const String SORT_DIRECTION = "sortDirections";

        internal QueryExpressionData(String input)
        {
            this.input = input;
        }

        public string Name { get; private set; }
        public JSONObject Expression { get; private set; }
        public string[] ResultColumns { get; private set; }
        public string[] SortColumns { get; private set; }
        public bool[] SortDirection { get; private set; }

        /// <summary>
        /// Reads "name" and "expression" as strings and parses the expression string again as its
        /// own JSON object. The three lists are comma-separated strings; missing or empty lists
        /// leave their property null. Any exception is traced, and properties not reached before it
        /// stay null.
        /// </summary>
        public void Parse()
        {
            try
            {
                JSONObject jsonObject = (JSONObject)JSONObject.Parse(new StringReader(input));

                if (jsonObject != null)
                {
                    Name = jsonObject[NAME] as string;
                    string expressionString = jsonObject[EXPRESSION] as string;
                    Expression = (JSONObject)JSONObject.Parse(new StringReader(expressionString));

                    string resultColumnsString = jsonObject[RESULT_COLUMNS] as string;
                   
                    if (String.IsNullOrEmpty(resultColumnsString) == false)
                    {
                        // Empty entries are dropped, so "id,summary,,owner" gives three columns.
                        ResultColumns = resultColumnsString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    string sortColumnsString = jsonObject[SORT_COLUMNS] as string;
                   
                    if (String.IsNullOrEmpty(sortColumnsString) == false)
                    {
                        SortColumns = sortColumnsString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    string sortDirectionsString = jsonObject[SORT_DIRECTION] as string;
                    
                    if (String.IsNullOrEmpty(sortDirectionsString) == false)
                    {
                        string[] sortDirectionStringArray = sortDirectionsString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        SortDirection = new bool[sortDirectionStringArray.Length];
                        
                        for(int i=0; i < sortDirectionStringArray.Length; i++)
                        {
                            bool value;
                            bool parsed = bool.TryParse(sortDirectionStringArray[i], out value);
                            // Values that do not parse default to true, so "true,x,false" gives
                            // true, true, false.
                            SortDirection[i] = parsed ? value : true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Info, "QueryExpressionData: Failed to parse json -  " + ex);
            }
        }
    }
}
