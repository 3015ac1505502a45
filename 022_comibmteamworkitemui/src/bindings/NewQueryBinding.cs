/*
 * Binds the create-query command to handlers that enable it only for a project area whose parent
 * repository is logged in, and that open a web query editor. Running the command first fetches the
 * server time through an operation runner with a hidden progress viewer and formats it as a
 * timestamp. That timestamp then goes to a callback, which builds the create-query URL and opens
 * it. Cancellation ends quietly, and errors are traced instead of rethrown.
 */
using System;
using com.ibm.team.workitem.ui.commands;
using System.Windows.Input;

using com.ibm.team.process.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.client.internalimpl;

namespace com.ibm.team.workitem.ui.bindings
{
    public class NewQueryBinding : CommandBinding
    {
        public NewQueryBinding()
        {
            this.Command = WorkItemCommands.CreateQuery;
            this.CanExecute += new CanExecuteRoutedEventHandler(CmdCanExecuteCreateQuery);
            this.Executed += new ExecutedRoutedEventHandler(CmdExecutedCreateQuery);
        }

        public void CmdExecutedCreateQuery(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            ShowNewQueryEditor(projectArea);

            // Marks the routed command as handled so it goes no further up the element tree.
            e.Handled = true;
        }

        public void CmdCanExecuteCreateQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            // The command is disabled when no project area is resolved from the sender, when that
            // area has no parent repository, or when the repository isn't logged in.
            e.CanExecute = projectArea != null && projectArea.Parent != null &&
                           projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN;
        }

        public static void ShowNewQueryEditor(ProjectAreaWorkingCopy projectArea)
        {
            IProgressViewer viewer = new HiddenProgressViewer();

            OperationRunner<ProjectAreaWorkingCopy, string> runner =
                new OperationRunner<ProjectAreaWorkingCopy, string>(viewer);
            // Runs GetTimeFromRepository with the project area, then passes its result, the cancel
            // flag and any error to ShowQueryEditor.
            runner.Run(GetTimeFromRepository, projectArea, ShowQueryEditor);
        }

        private static string GetTimeFromRepository(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // Begins ten units of work. The finally block finishes the monitor even if fetching or
            // parsing throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 10);
            string result;
            try
            {
                string date = WorkItemClient.DefaultInstance.GetTime(projectArea.Parent, monitor);
                // A server string that DateTime.Parse can't read throws here, so no timestamp is
                // produced.
                DateTime dateTime = DateTime.Parse(date);
                result = com.ibm.team.foundation.ui.labels.DateLabelProvider.GetTimeStamp(dateTime);
            }
            finally
            {
                monitor.Done();
            }
            return result;
        }

        private static void ShowQueryEditor(ProjectAreaWorkingCopy projectArea, string timeStamp, bool isCancelled, Exception error)
        {
            // A cancelled run returns without logging or opening anything.
            if (isCancelled)
                return;

            if (error != null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "NewQueryBinding::ShowQueryEditor error "
                       + error);
                return;
            }

            try
            {
                // Failures while building or opening the URL are caught and traced as warnings,
                // while errors passed in from the fetch are traced at error level.
                Location workitemEditorLocation = WorkItemWebUrl.GetCreateQueryWebUrl(projectArea, timeStamp);
                VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(workitemEditorLocation);
            }
            catch (Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "NewQueryBinding::ShowQueryEditor error " + e);
            }
        }
    }
}
