/*
 * Editor controller for the web query editor. SetEditorData stores the QueryWebEditorData,
 * LayoutEditor creates the QueryEditorUserControl once and adds it to the window, and
 * DisplayInitialEditData hands the stored data to that control. The fetch and save operations
 * return null without doing work, because the page loads and saves its own data; Save asks the
 * control to send a save event to the page. The caption is the query name, or the new-query text
 * when there is no DTO.
 */
using System;
using System.Windows;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.workitem.ui.query.webui
{
    /// <summary>
    /// QueryWebEditorController for the embedded web query editor.
    /// </summary>
    public class QueryWebEditorController : RtcEditViewController
    {
        private QueryWebEditorData data;
        private QueryEditorUserControl queryEditorControl;
              
        public QueryWebEditorController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            : base (parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
        }

        protected override string EditedArtifactId { get; set; }

        public override void SetEditorData(Object editorData)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "QueryWebEditorController: Entering SetEditorData");
            // Anything other than a QueryWebEditorData is stored as null.
            data = editorData as QueryWebEditorData;
            RTCTrace.Msg(TraceLevel.Verbose, "QueryWebEditorController: Exiting SetEditorData");
        }

        public override string GetCaption()
        {
            if(data.QueryDto == null)
            {
                return WorkItemUIResources.QueryEditor_NewQuery;
            }
            return data.QueryDto.Name;
        }
       
        protected override void LayoutEditor()
        {
            RTCTrace.Msg(TraceLevel.Info, "Laying out the embedded web query editor");
            // An existing control is reused if layout runs again, which keeps its event
            // subscriptions single.
            if(queryEditorControl == null)
            {
                queryEditorControl = new QueryEditorUserControl(this);
            }
            AddToEditWindow(queryEditorControl);
        }

        protected override void DisplayInitialEditData()
        {
            // Uses both fields, so SetEditorData and LayoutEditor must have run first.
            queryEditorControl.SetInput(data);
        }

        protected override object FetchEditDataOperation(object arg, IProgressMonitor monitor)
        {
            // Nothing is fetched natively; the hosted page loads the query itself.
            return null;
        }

        protected override object RunSaveOperation(object arg, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "QueryWebEditorController: Entering RunSaveOperation");
            return null;
        }
        /// <summary>
        /// Delegate save command to the query editor control being hosted in the editor.
        /// </summary>
        public override void Save()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "Work item save clicked from editor");
            // The control sends a Save event to the page over the pipe.
            queryEditorControl.HandleEditorSaveFromNativeMenu();
        }
    }

}
