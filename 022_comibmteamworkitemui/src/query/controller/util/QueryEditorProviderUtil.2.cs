/*
 * Opens query editors through RtcEditorManager, which returns a controller for a key. An existing
 * query is keyed by its item id, so opening it again reuses the editor already open. A new query
 * gets a fresh key, so each call creates a separate editor. When no DependencyObject is given, the
 * controller is bound to the calling thread's dispatcher. A new controller receives a
 * QueryWebEditorData before CreateSimpleEditor is called, and failures are traced rather than
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;

using com.ibm.team.workitem.ui.query.webui;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.query.controller.util
{
    /// <summary>
    /// utility class for open query editor
    /// </summary>
    public static class QueryEditorProviderUtil
    {

        internal static void OpenQueryEditor(System.Windows.DependencyObject depObject, ProjectAreaWorkingCopy projectArea, QueryDTO query)
        {
            try
            {
                bool wasAlreadyOpen;
                // The query's item id is the key, so a second open of the same query reports
                // wasAlreadyOpen.
                var controller = RtcEditorManager.DefaultInstance.GetController(depObject, query.ItemId, out wasAlreadyOpen, QueryEditorControllerFactory.DefaultInstance);

                // With no parent element to take a dispatcher from, the controller uses the
                // dispatcher of the thread running this call.
                if (depObject == null)
                {
                    controller.CurrentDispatcher = Dispatcher.CurrentDispatcher;
                }

                if (wasAlreadyOpen)
                {
                    // An open editor keeps its current data; only the editor is brought forward.
                    controller.ShowEditor();
                }
                else
                {
                    QueryWebEditorData editorData = new QueryWebEditorData { ProjectArea = projectArea, QueryDto = query };
                    // Data is set before the editor is created; the controller later passes it to
                    // the hosted control in DisplayInitialEditData.
                    controller.SetEditorData(editorData);
                    controller.CreateSimpleEditor();
                    RTCTrace.Msg(TraceLevel.Verbose, "QueryEditorProviderUtil.OpenQueryEditor : Exiting OpenQueryEditor");
                }
            }
            catch (Exception ex)
            {
                // Any failure is traced with the resource message, including a null query, which
                // fails on query.ItemId.
                RTCTrace.Msg(TraceLevel.Error, WorkItemUIResources.QueryEditor_Error_Opening + ex.Message);
            }
        }

        internal static void CreateNewQueryEditorInstance(DependencyObject depObject, ProjectAreaWorkingCopy projectArea)
        {
            try
            {
                // Timestamp to the second, for example "070324153012", and a new Guid, so two
                // creations within the same second get keys of their own.
                string uniqueFileName = DateTime.Now.ToString("ddMMyyHHmmss") + "-" + Guid.NewGuid().ToString("N"); //I need some unique name

                bool wasAlreadyOpen;
                // wasAlreadyOpen is not consulted because the timestamp-plus-Guid key cannot match
                // an existing editor.
                var controller = RtcEditorManager.DefaultInstance.GetController(depObject, uniqueFileName, out wasAlreadyOpen, QueryEditorControllerFactory.DefaultInstance);
                if (depObject == null)
                {
                    controller.CurrentDispatcher = Dispatcher.CurrentDispatcher;
                }

                // A null QueryDto with IsNewFlagOn makes the control load the create-query page
                // and the untitled title, and gives the controller its new-query caption.
                QueryWebEditorData editorData = new QueryWebEditorData { ProjectArea = projectArea, QueryDto = null, IsNewFlagOn = true };
                controller.SetEditorData(editorData);

                //create (and show) an empty editor
                controller.CreateSimpleEditor();

                RTCTrace.Msg(TraceLevel.Verbose, "QueryEditorProviderUtil.CreateNewQueryEditorInstance : Exiting CreateNewQueryEditorInstance");
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error creating new query: " + ex.Message);

            }
        }

    }
}
