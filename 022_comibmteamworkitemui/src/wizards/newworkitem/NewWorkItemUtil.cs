/*
 * Shows the New Work Item wizard modally. When the user confirms, it opens the web page that
 * creates a work item of the chosen type in the chosen project area. The two entry points differ
 * only in how the wizard is built: from a project area, or from a repository. Both then call
 * CreateWorkItem, which fetches the server time in an operation with a hidden progress viewer. In
 * the completion callback it builds the create URL from that time stamp.
 */
using com.ibm.team.foundation.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.ui.wizards;
using System;
using System.Windows;

namespace com.ibm.team.workitem.ui.wizards.newworkitem
{
    public class NewWorkItemUtil
    {
        /// <summary>
        /// Popup a modal New Work Item wizard
        /// </summary>
        public static void CreateNewWorkItem(DependencyObject parent, ProjectAreaWorkingCopy projectArea)
        {
            NewWorkItemWizardMain wizard = new NewWorkItemWizardMain(parent, projectArea);
            WPFUtil.ShowModalDialog(wizard);
            // == true on the dialog result treats both false and null as not confirmed, so nothing
            // is created.
            if (wizard.DialogResult == true)
            {
                // The project area is read back from the wizard rather than the argument, so a
                // choice made in the wizard is used.
                ProjectAreaWorkingCopy projArea = wizard.ProjectArea;
                string typeId = wizard.Type.Identifier;

                CreateWorkItem(projArea, typeId);
            }
        }

        /// <summary>
        /// Popup a modal New Work Item wizard with Open Other Project Area Functionality
        /// </summary>
        public static void CreateNewWorkItem(DependencyObject parent, ITeamRepository repository)
        {
            // Built from the repository alone, so the project area comes only from the user's
            // choice in the wizard.
            NewWorkItemWizardMain wizard = new NewWorkItemWizardMain(parent, repository);
            WPFUtil.ShowModalDialog(wizard);
            if (wizard.DialogResult == true)
            {
                ProjectAreaWorkingCopy projArea = wizard.ProjectArea;
                string typeId = wizard.Type.Identifier;

                CreateWorkItem(projArea, typeId);
            }
        }

        private static void CreateWorkItem(ProjectAreaWorkingCopy projectArea, string typeId)
        {
            // We should perform this operation silently, as explained in defect #127136.
            // So, we create a hidden progressviewer here.
            IProgressViewer progressViewer = new HiddenProgressViewer();

            // The operation takes the working copy as input and yields the time stamp string as
            // its result.
            OperationRunner<ProjectAreaWorkingCopy, String> runner = new OperationRunner<ProjectAreaWorkingCopy, string>(progressViewer);
            runner.Run((ProjectAreaWorkingCopy projAreaWC, IProgressMonitor monitor) =>
            {
                // The returned stamp reaches the callback below as timeStamp.
                return GetTimeFromRepository(projAreaWC, monitor);
            },
            projectArea,
            (ProjectAreaWorkingCopy projectAreaWorkingCopy, string timeStamp, bool isCancelled, Exception error) =>
            {
                // A cancelled run opens no page.
                if (isCancelled)
                {
                    return;
                }

                try
                {
                    // typeId is captured from the enclosing call; the URL combines the project
                    // area, the type and the server time stamp.
                    Location location = WorkItemWebUrl.GetCreateWorkItemWebUrl(projectAreaWorkingCopy, typeId, timeStamp);
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(location);
                }
                catch (Exception exception)
                {
                    // A failure while building or opening the URL is only traced as a warning; no
                    // message is shown.
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "NewWorkItemUtil::CreateWorkItem: error " + exception); ;
                }
            });
        }

        private static string GetTimeFromRepository(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // Reserves 10 units of work; the finally block ends the monitor even when fetching or
            // parsing throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Empty, 10);
            try
            {
                string time = WorkItemClient.DefaultInstance.GetTime(projectArea.Parent, monitor);
                // DateTime.Parse follows the current culture; a string it cannot read throws out
                // of the operation.
                DateTime dateTime = DateTime.Parse(time);

                // Turns the server time into the stamp format that DateLabelProvider produces.
                return DateLabelProvider.GetTimeStamp(dateTime);
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
