/*
 * Opens query editors as tabs through the shared editor manager, either for a stored query or for
 * a new, empty one. Each method asks the manager for a controller under a key. If no dependency
 * object is given, it binds the controller to the calling thread's dispatcher. It then hands the
 * controller a QueryEditorData with the project area and query, and creates the tab. Exceptions
 * raised inside the try blocks are written to the trace as errors and are not rethrown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.query.controller.util
{
    public static class QueryEditorproviderUtil
    {
        internal static void OpenQueryEditor(DependencyObject depObject, ProjectAreaWorkingCopy projectArea, QueryDTO query)
        {
            try
            {
                bool isExisting = false;
                // The query's item id is the key, so opening the same query again returns its
                // existing controller, and isExisting reports that case.
                var controller = RtcEditorManager.DefaultInstance.GetController(depObject, query.ItemId, out isExisting, QueryEditorControllerFactory.DefaultInstance);
                // With no dependency object, the controller is given the dispatcher of the thread
                // making this call.
                if (depObject == null)
                    controller.CurrentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                // An existing editor only needs to be shown. Editor data and the tab are set up
                // only for a new controller, and SetEditorData runs before CreateTabbedEditor.
                if (isExisting)
                {
                    controller.ShowEditor();
                }
                else
                {
                    var editorData = new QueryEditorData { ProjectArea = projectArea, QueryDto = query };
                    controller.SetEditorData(editorData);
                    var imageSource = WorkItemImagePool.GetImageUri("wrkitmqur_obj.gif", "Navigator/");
                    controller.CreateTabbedEditor(WorkItemUIResources.QueryEditor_PlaceHolder, imageSource);
                }
            }
            catch (Exception ex)
            {
                // The trace message is the resource text with the exception message appended.
                RTCTrace.Msg(TraceLevel.Error, WorkItemUIResources.QueryEditor_Error_Opening + ex.Message);
            }
        }

        internal static void CreateNewQueryEditorInstance(DependencyObject depObject, ProjectAreaWorkingCopy projectArea)
        {
            // The timestamp and a new Guid serve as the controller key, so each call gets its own
            // editor key, also within the same second.
            var dateTimeNow = DateTime.Now.ToString("ddmmyyhhmmss") + "-" + Guid.NewGuid().ToString("N");
            try
            {
                bool isExisting;
                // isExisting is not checked here, because the key built above differs on each
                // call.
                var controller = RtcEditorManager.DefaultInstance.GetController(depObject, dateTimeNow, out isExisting, QueryEditorControllerFactory.DefaultInstance);
                if (depObject == null)
                    controller.CurrentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                // No query is passed, because this editor starts a new query instead of showing a
                // stored one.
                var editorData = new QueryEditorData { ProjectArea = projectArea, QueryDto = null };
                controller.SetEditorData(editorData);
                var imageSource = WorkItemImagePool.GetImageUri("wrkitmqur_obj.gif", "Navigator/");
                controller.CreateTabbedEditor(WorkItemUIResources.QueryEditor_CreateQueryPlaceHolder, imageSource);
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, WorkItemUIResources.QueryEditor_Error_Opening + ex.Message);
            }

        }
    }
}
