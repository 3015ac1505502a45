/*
 * Implements the WPF command binding for showing a work item in its plan. The command is enabled
 * only for a menu item whose parameter is a work item display wrapper on a logged-in repository.
 * Executing it runs a background operation behind a progress dialog: WorkerRun fetches the work
 * item, reads its project area, target iteration and team area attributes, and asks the plans
 * client for the matching plan. WorkerCompleted then opens that plan's web URI, or reports an
 * error. The three attribute getters share one linear scan over the work item's attribute array.
 */
using System;
using System.Windows.Input;
using System.Windows;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.plans.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;
using System.Diagnostics;
using System.Web;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.bindings
{
	/// <summary>
	/// Show Work Item in Plan Command Binding Class
	/// </summary>
	public class ShowWorkItemInPlanBinding : CommandBinding
	{
        #region Constructors
		/// <summary>
        /// Create the command binding, initializing the command and executed/canexecute handlers
		/// </summary>
		public ShowWorkItemInPlanBinding()
		{
			this.Command = WorkItemCommands.ShowWorkItemInPlan;
			// Register Executed and CanExecute delegates
			this.Executed += ShowWorkItemInPlan_Executed;
			this.CanExecute += ShowWorkItemInPlan_CanExecute;
		}
		#endregion Constructors

        private void ShowWorkItemInPlan_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, so every early return below, and any sender that is not a MenuItem,
            // leaves the command unavailable.
            e.CanExecute = false;

            if (sender is MenuItem)
            {
                MenuItem item = sender as MenuItem;
                if (item == null)
                {
                    return;
                }

                WorkItemDisplayWrapper wrapper = item.CommandParameter as WorkItemDisplayWrapper;
                if (wrapper == null)
                {
                    return;
                }

                // The repository is looked up by the wrapper's URL. Enablement needs both a known
                // repository for that URL and a logged-in state, so an item from a disconnected
                // repository gives a greyed-out entry.
                ITeamRepository repositoryClient = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                e.CanExecute = repositoryClient != null && repositoryClient.State == TeamRepositoryState.STATE_LOGGED_IN;
            }
        }

        /// <summary>
        /// Only a menu item carrying a WorkItemDisplayWrapper as CommandParameter starts the plan
        /// lookup. The menu item itself becomes the parent of the progress dialog.
        /// </summary>
        private void ShowWorkItemInPlan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem item = sender as MenuItem;
                WorkItemDisplayWrapper wrapper = item.CommandParameter as WorkItemDisplayWrapper;
                if (wrapper == null)
                {
                    return;
                }

                GetIterationIDandOpenPlan(item, wrapper);
            }
        }

        //note: parent is used to let the operations runner know what window to parent its window to.
        void GetIterationIDandOpenPlan(DependencyObject parent, WorkItemDisplayWrapper wrapper)
        {
            // The runner is handed WorkerRun, the wrapper and WorkerCompleted. The completion
            // callback receives the worker's return value, a cancellation flag and any exception.
            var monitor = new ProgressMonitorDialog(parent, WorkItemUIResources.Plan_OpenPlan_Title);

            var operation = new OperationRunner<WorkItemDisplayWrapper, object>(monitor);
            operation.Run(WorkerRun, wrapper, WorkerCompleted);
        }

        /// <summary>
        /// Returns the plan for the work item, or null when the work item cannot be loaded or lacks
        /// any of the three attributes. Exceptions are not caught here, but the finally block still
        /// marks the monitor done.
        /// </summary>
        public object WorkerRun(WorkItemDisplayWrapper wrapper, IProgressMonitor monitor)
        {
            // The monitor is begun with 100 units: 10 after the repository lookup, 50 to the work
            // item fetch's sub-monitor, 50 after reading attributes, and 50 to the plan request's
            // sub-monitor.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);

            try
            {
                ITeamRepository itemRepository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);

                monitor.Worked(10);

                //Retrieve the target iteration and project area and team area URLs.
                var workingCopy = WorkItemClient.DefaultInstance.GetWorkItem(
                           wrapper.WorkItemItemID,
                           itemRepository,
                           true,
                           false,
                           false,
                           false,
                           new SubProgressMonitor(monitor, 50)
                           );
                // A null work item ends the operation with a null result, which WorkerCompleted
                // turns into the info message.
                if (workingCopy == null)
                {
                    monitor.Worked(100);
                    return null;
                }

                // Each getter returns null if the attribute is missing or its value is not a
                // UIItemDTO.
                var projectArea = GetProjectAreaId(workingCopy);
                var target = GetIterationValue(workingCopy);
                var teamArea = GetTeamAreaId(workingCopy);

                monitor.Worked(50);
                // Cancellation is checked only here, after the work item fetch and before the plan
                // request.
                ProgressMonitorUtil.CheckCancel(monitor);

                // The plan request needs all three: the project area ID, the iteration's label and
                // ID, and the team area ID. If any is missing, the result is null.
                if ((null != projectArea) && (null != target) && (null != teamArea))
                {
                    return PlansClient.DefaultInstance.GetWorkItemInPlan(itemRepository,
                                                            projectArea.Id,
                                                            target.Label,
                                                            teamArea.Id,
                                                            target.Id,
                                                            new SubProgressMonitor(monitor, 50));
                }

                monitor.Worked(100);
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Cancellation is only traced and does not return. A cancelled run without an error falls
        /// through to the plan and message checks below.
        /// </summary>
        public void WorkerCompleted(WorkItemDisplayWrapper wrapper, object returnVal, bool isCanceled, Exception error)
        {
            if (isCanceled)
            {
                RTCTrace.Msg(TraceLevel.Warning, "ShowWorkItemInPlan::WorkerCompleted: IsCanceled true");
            }
            if (error != null)
            {
                // The error message is formatted with the work item's ID. Returning here skips the
                // info dialog, so the user sees one report.
                ExceptionHandler.HandleException(WorkItemUIResources.Plan_OpenPlan_Title,
                    String.Format(WorkItemUIResources.Plan_OpenPlan_error_message, wrapper.WorkItemID.ToString()), error);
                return;
            }

            var planWrapper = returnVal as com.ibm.team.plans.client.wrappers.PlanWrapper;
            if ((null != planWrapper) && !String.IsNullOrEmpty(planWrapper.WebURI))
            {
                // The URL-encoded copy is used only for the well-formedness check. The unencoded
                // WebURI is what gets opened.
                var url = HttpUtility.UrlEncode(planWrapper.WebURI);

                if (System.Uri.IsWellFormedUriString(url, System.UriKind.RelativeOrAbsolute))
                {
                    //launch the plan browser
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(new Uri(planWrapper.WebURI));
                    return;
                }
            }

            // Reached for a null or non-plan result, an empty WebURI or a failed URI check, so the
            // user gets feedback whenever no plan was opened.
            MessageDialog.Info(WorkItemUIResources.Plan_OpenPlan_Title,
                                String.Format(WorkItemUIResources.Plan_OpenPlan_error_message, wrapper.WorkItemID.ToString()));
        }

        /// <summary>
        /// Scans the attributes in order and returns the value of the first one keyed "target". It
        /// returns null for a null or empty array, no match, or a value that is not a UIItemDTO.
        /// </summary>
        private UIItemDTO GetIterationValue(WorkItemDTO workingCopy)
        {
            if ((workingCopy.Attributes != null) && (workingCopy.Attributes.Length > 0))
            {
                for (int i = 0; i < workingCopy.Attributes.Length; i++)
                {
                    if ((workingCopy.Attributes[i].Key.Equals("target")))
                    {
                        return workingCopy.Attributes[i].Value as UIItemDTO;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan as GetIterationValue, keyed on "projectArea".
        /// </summary>
        private UIItemDTO GetProjectAreaId(WorkItemDTO workingCopy)
        {
            if ((workingCopy.Attributes != null) && (workingCopy.Attributes.Length > 0))
            {
                for (int i = 0; i < workingCopy.Attributes.Length; i++)
                {
                    if ((workingCopy.Attributes[i].Key.Equals("projectArea")))
                    {
                        return workingCopy.Attributes[i].Value as UIItemDTO;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan, keyed on "teamArea".
        /// </summary>
        private UIItemDTO GetTeamAreaId(WorkItemDTO workingCopy)
        {
            if ((workingCopy.Attributes != null) && (workingCopy.Attributes.Length > 0))
            {
                for (int i = 0; i < workingCopy.Attributes.Length; i++)
                {
                    if ((workingCopy.Attributes[i].Key.Equals("teamArea")))
                    {
                        return workingCopy.Attributes[i].Value as UIItemDTO;
                    }
                }
            }

            return null;
        }
	}
}
