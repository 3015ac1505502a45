/*
 * Shows a query's results as HTML, but only when the owning repository is logged in and the query
 * does not declare parameters. On execution the repository URI is joined with the query DTO's HTML
 * export link, after ProcessURL drops the link's first path segment. The result must be a
 * well-formed absolute URI, and it is then opened in a BrowserDialog. The type also defines a
 * download path shaped like the CSV export's, which fetches the bytes on a non-blocking operation
 * and writes them to a chosen .html file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.query.rest.dto;
namespace com.ibm.team.workitem.ui.bindings {
    public class ExportWorkItemHTMLBinding : CommandBinding {
        /// <summary>
        /// Ties the command to its handlers; no state is kept, so each call recomputes everything
        /// from the sender.
        /// </summary>
        public ExportWorkItemHTMLBinding() {
            this.Command = WorkItemCommands.ExportAsHTML;
            CanExecute += new CanExecuteRoutedEventHandler(ExportWorkItemBinding_CanExecute);
            Executed += new ExecutedRoutedEventHandler(ExportWorkItemBinding_Executed);
        }

        private void ExportWorkItemBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            QueryDTO dto = CommandHandlersUtil.GetQueryDTOFromTeamArtifacts(sender);
            // Without a query DTO nothing is opened, but the event is still handled.
            if (dto != null)
            {
                string getQueryURL = dto.HtmlExportLink;
                
                // The processed link is appended to RepositoryURI with no separator added, so any
                // slash between the two must already end RepositoryURI. Example: a link "/a/b/c"
                // contributes "b/c".
                string query = projectArea.Parent.ConnectionInfo.RepositoryURI + ProcessURL(getQueryURL);
                
                // A string that does not form an absolute URI is dropped silently, with no message
                // and no browser.
                bool isValid = System.Uri.IsWellFormedUriString(query, UriKind.Absolute);
                
                if (isValid)
                {
                    BrowserDialog browserDiag = new BrowserDialog(true);
                    browserDiag.show(query);
                }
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
            QueryDTO dto = CommandHandlersUtil.GetQueryDTOFromTeamArtifacts(sender);
            if (dto != null)
            {
                if (dto.HasParameters == true)
                {
                    e.CanExecute = false;
                    return;
                }
            }
            e.CanExecute = true;
            return;
        }

        private static void GetExportContents(ITeamRepository repository, string csvLink) {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "ExportWorkItemHTMLBinding: Entering GetExportContents");
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.ExportWorkItems);
            OperationRunner<object[], byte[]> operation = new OperationRunner<object[], byte[]>(progressViewer) { IsBlocking = false };
            operation.Run(GetExportContentsOperation, new object[2] { repository, csvLink }, GetExportContentsCompleted);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "ExportWorkItemHTMLBinding: Exiting GetExportContents");
        }

        private static byte[] GetExportContentsOperation(object[] par, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.ExportWorkItems, 40);
            try {
                ITeamRepository repository = par[0] as ITeamRepository;
                string exportLink = par[1] as string;

                ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
                IRepositoryContentService service = serviceInterfaceManager.GetResourceRestServiceInterface<IRepositoryContentService>();
                byte[] exportContents = service.getContent(ProcessURL(exportLink), monitor);
                monitor.Worked(40);

                return exportContents;
            } finally {
                monitor.Done();
            }
        }

        private static void GetExportContentsCompleted(object[] argument, byte[] result, bool isCanceled, Exception exception) {
            if (isCanceled) {
                return;
            }
            if (exception != null) {
                ExceptionHandler.Handle(WorkItemUIResources.ExportWorkItems, WorkItemUIResources.Error_ExportingWorkItem, exception);
                return;
            }
            try {
                System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
                saveDialog.Filter = "HTML files (*.html)|*.html|All files (*.*)|*.*";
                saveDialog.RestoreDirectory = true;
                saveDialog.DefaultExt = ".html";

                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    using (FileStream stream = File.Create(saveDialog.FileName)) {
                        using (BinaryWriter binaryWriter = new BinaryWriter(stream)) {
                            binaryWriter.Write(result);
                        }
                    }
                }
            } catch (Exception e) {
                ExceptionHandler.Handle(WorkItemUIResources.ExportWorkItems, WorkItemUIResources.Error_ExportingWorkItem, e);
            }
        }

        /// <summary>
        /// This method will process the url returned by the server which is of the form : '/com.ibm.team.repository.common/com.ibm.team.repository.webcontent/resources/exportHtml/workitemquery/erbTveQ7EeOu7IgSZLbJlA/4/35/1321401584874/html'
        /// it trims the leading /com.ibm.team.repository.common/ segment from the url
        /// </summary>
        private static string ProcessURL(string url) {
            // Example: "/a/b/c" loses its leading slash to become "a/b/c", then everything up to
            // and including the first remaining slash, giving "b/c". Links without a leading slash
            // pass through unchanged.
            if (url.StartsWith("/"))
            {
                url = url.Substring(1);
                url = url.Substring(url.IndexOf("/") + 1);
            }
            return url;
        }
    }
}
