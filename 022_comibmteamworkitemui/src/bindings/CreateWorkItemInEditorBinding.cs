/*
 * Exports a query's results as CSV, but only when the owning repository is logged in and the query
 * does not declare parameters. On execution the query DTO's CSV export link is passed to a
 * non-blocking operation, with progress in the status bar. That operation drops the link's first
 * path segment and downloads the bytes through the repository content REST service. The completion
 * callback then asks for a target file and writes the bytes unchanged. The repository and link
 * travel to the worker as a two-element object array, read back by position.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.wizards.newworkitem;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.foundation.core;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.bindings {
    internal class CreateWorkItemInEditorBinding : CommandBinding {

        /// <summary>
        /// Ties the command to its two static handlers; the binding holds no state of its own, so
        /// each call recomputes everything from the sender.
        /// </summary>
        public CreateWorkItemInEditorBinding() {
            this.Command = WorkItemCommands.CreateWorkIteminEditor;
            CanExecute += new CanExecuteRoutedEventHandler(CreateWorkItemInEditorBinding_CanExecute);
            Executed += new ExecutedRoutedEventHandler(CreateWorkItemInEditorBinding_Executed);
        }

        private static void CreateWorkItemInEditorBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            // Nothing runs when the sender has no project area, yet the event is still marked
            // handled below. With the project area node itself selected, the wizard is seeded with
            // that area. Otherwise, as long as the area has a repository, the wizard is built with
            // a flag instead, and the area the user picks comes back through wizard.ProjectArea.
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            if (projectArea != null)
            {
                if (CommandHandlersUtil.IsProjectAreaSelected(sender))
                {
                    NewWorkItemWizardMain wizard = new NewWorkItemWizardMain(sender as DependencyObject, projectArea);
                    WPFUtil.ShowModalDialog(wizard);
                    // DialogResult is a nullable bool, so both false and null count as cancel and
                    // no editor is created.
                    if (wizard.DialogResult == true)
                    {
                        CreateNewWorkItemInEditor(sender as DependencyObject, wizard.ProjectArea, wizard.Type );
                    }
                }
                else if (projectArea.Parent != null)
                {
                    NewWorkItemWizardMain wizard = new NewWorkItemWizardMain(sender as DependencyObject, true);
                    WPFUtil.ShowModalDialog(wizard);
                    if (wizard.DialogResult == true)
                    {
                        CreateNewWorkItemInEditor(sender as DependencyObject, wizard.ProjectArea, wizard.Type );
                    }
                }

            }
            // Set on every path, including when no wizard was shown, so the command does not route
            // further.
            e.Handled = true;
        }

        private static void CreateWorkItemInEditorBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            // Enabled only while the owning repository is logged in; an area without a repository
            // leaves it disabled, as the Executed handler does nothing for it.
            e.CanExecute = (projectArea != null && projectArea.Parent != null && projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN);
        }
        
        /// <summary>
        /// Packs the wizard's choices into a dictionary under the keys "projectArea", "type" and
        /// "dependencyObject". These keys must match the lookups in CreateNewWorkItemInEditorRun
        /// and CreateNewWorkItemInEditorCompleted. The operation is blocking and shows a progress
        /// dialog owned by depObj while the server data is fetched.
        /// </summary>
        private static void CreateNewWorkItemInEditor(DependencyObject depObj, ProjectAreaWorkingCopy projectArea,  WorkItemType workItemType) {
            IProgressViewer progressViewer = new ProgressMonitorDialog(depObj, WorkItemUIResources.Creating_Work_Item);
            Dictionary<String, Object> arguments = new Dictionary<String, Object>();
            arguments.Add("projectArea", projectArea);
            arguments.Add("type", workItemType);
            arguments.Add("dependencyObject", depObj);

            OperationRunner<Dictionary<String, Object>, bool> operation = new OperationRunner<Dictionary<String, Object>, bool>(progressViewer);

            operation.IsBlocking = true;
            operation.Run(CreateNewWorkItemInEditorRun, arguments, CreateNewWorkItemInEditorCompleted);
        }

        private static bool CreateNewWorkItemInEditorRun(Dictionary<String, Object> argument, IProgressMonitor monitor) {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "CreateWorkItemInEditorBinding: Entering CreateNewWorkItemInEditorRun");
            try {
                // The monitor is given 100 units: 25 reported here, 25 for the presentation fetch,
                // 2 for the null-value details and 25 at the end.
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
                monitor.Worked(25);
                ProjectAreaWorkingCopy projectArea = null;

                if (argument.ContainsKey("projectArea")) {
                    projectArea = argument["projectArea"] as ProjectAreaWorkingCopy;
                }

                // When no type is supplied, the string stays empty and the presentation fetch is
                // skipped, but the null-value details are still fetched for the area.
                string type = string.Empty;
                if (argument.ContainsKey("type")) {
                    // A direct cast, unlike the as-casts in the completion callback, so a value of
                    // another type throws inside the operation.
                    type = ((WorkItemType)argument["type"]).Identifier;
                }

                //Fetch the Editor Presentation Description from the Web service
                if (projectArea != null && !string.IsNullOrEmpty(type) ) {
                    WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(projectArea, type, false, new SubProgressMonitor(monitor, 25));
                }

                if (projectArea != null) {
                    WorkItemEditorPresentation.DefaultInstance.RetrieveNullValueDetailsFromServer(projectArea, false, new SubProgressMonitor(monitor, 2));
                }

                monitor.Worked(25);
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "CreateWorkItemInEditorBinding: Exiting CreateNewWorkItemInEditorRun");
            } finally {
                // The finally block closes the monitor even when a server fetch throws.
                monitor.Done();
            }

            // The constant result is never read, because the completion callback ignores its
            // result parameter.
            return true;
        }

        /// <summary>
        /// Runs after the fetch and opens the editor from the dictionary alone. The result,
        /// iscanceled and exception parameters are not consulted, so the editor opens whenever both
        /// an area and a type are present.
        /// </summary>
        private static void CreateNewWorkItemInEditorCompleted(Dictionary<String, Object> argument, Boolean result, Boolean iscanceled, Exception exception) {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "CreateWorkItemInEditorBinding : Entering CreateNewWorkItemInEditorCompleted");

            ProjectAreaWorkingCopy projectArea = null;

            if (argument.ContainsKey("projectArea")) {
                projectArea = argument["projectArea"] as ProjectAreaWorkingCopy;
            }

            WorkItemType wiType = null;
            if (argument.ContainsKey("type"))
            {
                wiType = argument["type"] as WorkItemType;
            }

            // Both the area and the type are needed to fill the editor data, so without either no
            // editor is opened.
            if ((projectArea == null) || (wiType == null)) {
                return;
            }
            
            // Create the data object for the new editor and set the captions on the tab
            DependencyObject depObj = argument["dependencyObject"] as DependencyObject;
            // Built from the area's repository first; the project area and type id are filled in
            // below, once a controller exists.
            OpenWorkItemEditorData openWorkItemEditorData = new OpenWorkItemEditorData(projectArea.Parent, null, -1);

            try {
                // Get the editor and set the parent projectAreaWC
                RtcEditViewController viewController = RtcEditorManager.DefaultInstance.GetControllerForNew(depObj, OpenWorkItemEditViewControllerFactory.DefaultInstance);
                // With no dependency object available, the controller is given the dispatcher of
                // the thread running this callback.
                if (depObj == null)
                {
                    viewController.CurrentDispatcher = Dispatcher.CurrentDispatcher;
                }

                openWorkItemEditorData.ProjectArea = projectArea;
                openWorkItemEditorData.TypeId = wiType.Identifier;

                // Uses a 24-hour clock: at 2:05:09 PM this is "14:05:09". The same value feeds the
                // stored timestamp, the tab caption and the untitled caption, so all three agree.
                string timeStamp = DateTime.Now.ToString("HH:mm:ss");
                openWorkItemEditorData.NewWorkItemTimeStampCaption = timeStamp; //Store original timestamp so that in an unlikely case that caption is re-calculated, it does not differ from its previous values.
                string editorCaption = String.Format(WorkItemUIResources.Editor_Tab_TypeCaption_Format, wiType.DisplayName, timeStamp); //Set caption details till the time the work item gets actually saved.
                openWorkItemEditorData.CaptionTabString = String.Format(WorkItemUIResources.Editor_Tab_UntitledCaption_Format, timeStamp, WorkItemUIResources.Editor_untitled); //Set caption details till the time the work item gets actually saved.

                // Set the data in the editor view controller
                viewController.SetEditorData(openWorkItemEditorData);

                // Now create the editor with the data
                viewController.CreateTabbedEditor(editorCaption, wiType.IconURL, null);
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "CreateWorkItemInEditorBinding : Exiting CreateNewWorkItemInEditorCompleted");
            }
            catch (Exception ex) {
                // Failures while building the editor are only traced at Error level; nothing is
                // shown to the user.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error Opening Work Item Editor" + ex.Message);
            }
        }
    }
}
