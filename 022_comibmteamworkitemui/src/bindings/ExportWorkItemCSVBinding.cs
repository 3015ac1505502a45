/*
 * Exports a query's results as CSV, but only when the owning repository is logged in and the query
 * does not declare parameters. On execution the query DTO's CSV export link is passed to a
 * non-blocking operation, with progress in the status bar. That operation drops the link's first
 * path segment and downloads the bytes through the repository content REST service. The completion
 * callback then asks for a target file and writes the bytes unchanged. The repository and link
 * travel to the worker as a two-element object array, read back by position.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.bindings {
    internal class ExportWorkItemCSVBinding : CommandBinding {
        public ExportWorkItemCSVBinding() {
            this.Command =  WorkItemCommands.ExportAsCSV;
            CanExecute += new CanExecuteRoutedEventHandler(ExportWorkItemBinding_CanExecute);
            Executed += new ExecutedRoutedEventHandler(ExportWorkItemBinding_Executed);
        }

        private void ExportWorkItemBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            QueryDTO dto = CommandHandlersUtil.GetQueryDTOFromTeamArtifacts(sender);
            // Without a query DTO there is no link to export, so nothing starts, but the event is
            // still handled.
            if (dto != null)
            {
                string csvLink = dto.CsvExportLink;
                GetExportContents(projectArea.Parent, csvLink);
            }

            e.Handled = true;
        }

        private void ExportWorkItemBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            if (projectArea == null || projectArea.Parent.State != TeamRepositoryState.STATE_LOGGED_IN) {
                e.CanExecute = false;
                return;
            }
            // A missing DTO leaves the command enabled; only a DTO whose HasParameters is true
            // disables it.
            QueryDTO  dto = CommandHandlersUtil.GetQueryDTOFromTeamArtifacts(sender);
            if (dto != null)
            {
                if (dto.HasParameters == true)
                {
                    e.CanExecute = false;
                    return;
                }
            }
            e.CanExecute = true;
        }

        private static void GetExportContents(ITeamRepository repository, string csvLink) {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "ExportWorkItemCSVBinding: Entering GetExportContents");
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.ExportWorkItems);
            // IsBlocking is false, so the UI stays responsive during the download and progress is
            // shown in the status bar.
            OperationRunner<object[], byte[]> operation = new OperationRunner<object[], byte[]>(progressViewer) { IsBlocking = false };
            operation.Run(GetExportContentsOperation, new object[2] { repository, csvLink }, GetExportContentsCompleted);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "ExportWorkItemCSVBinding: Exiting GetExportContents");
        }

        private static byte[] GetExportContentsOperation(object[] par, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.ExportWorkItems, 40);
            try {

                ITeamRepository repository = par[0] as ITeamRepository;
                string csvLink = par[1] as string;

                // The service interface is resolved per repository, so the link is fetched against
                // the repository that owns the project area.
                ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
                IRepositoryContentService service = serviceInterfaceManager.GetResourceRestServiceInterface<IRepositoryContentService>();
                // The whole monitor goes to getContent, and the remaining 40 units are reported
                // afterwards.
                byte[] exportContents = service.getContent(ProcessURL(csvLink), monitor);
                monitor.Worked(40);

                return exportContents;
            } finally {
                monitor.Done();
            }
        }

        private static void GetExportContentsCompleted(object[] argument, byte[] result, bool isCanceled, Exception exception) {
            // Cancellation returns without prompting. A download error is reported, and no save
            // dialog appears.
            if (isCanceled) {
                return;
            }
            if (exception != null) {
                ExceptionHandler.Handle(WorkItemUIResources.ExportWorkItems, WorkItemUIResources.Error_ExportingWorkItem, exception);
                return;
            }
            try {
                System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Filter = "Comma Separated Values files (*.csv)|*.csv|All files (*.*)|*.*";
                dialog.RestoreDirectory = true;
                dialog.DefaultExt = ".csv";
                
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    string fileName = dialog.FileName;                    

                    // File.Create truncates an existing file, and the downloaded bytes are written
                    // verbatim with no text encoding applied.
                    using (FileStream fs = File.Create(fileName)) {
                        using (BinaryWriter writer = new BinaryWriter(fs)) {
                            writer.Write(result);
                        }
                    }
                }
            } catch (Exception e) {
                ExceptionHandler.Handle(WorkItemUIResources.ExportWorkItems, WorkItemUIResources.Error_ExportingWorkItem, e);
            }
        }
        /// <summary>
        /// This method will process the url returned by the server which is of the form : '/com.ibm.team.repository.common/com.ibm.team.repository.webcontent/resources/exportCsv/workitemquery/erbTveQ7EeOu7IgSZLbJlA/4/35/1321401584874/csv'
        /// it trims the leading /com.ibm.team.repository.common/ segment from the url
        /// </summary>
        private static string ProcessURL(string url)
        {
            // Example: "/a/b/c" becomes "a/b/c" after the first Substring, then IndexOf finds the
            // slash at 1, giving "b/c". A link without a leading slash is returned unchanged. For
            // "/a", IndexOf returns -1, so Substring(0) keeps "a".
            if (url.StartsWith("/"))
            {
                url = url.Substring(1);
                url = url.Substring(url.IndexOf("/") + 1);               
            }
            return url;
        }
    }
}
