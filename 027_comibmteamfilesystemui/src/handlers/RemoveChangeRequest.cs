/*
 * Removes the links between a change set and the change requests selected under it in the pending
 * changes tree. PerformExecute asks for confirmation, then hands the selected items to an
 * OperationRunner that calls WorkerRun in the background behind a progress dialog, and afterwards
 * calls WorkerCompleted. For each selected link, WorkerRun first tries to delete the back link on
 * the change request side. If that fails with a login error, it runs a browser login on the UI
 * thread, stores the cookie and retries with OAuth tokens. It then removes the link from the
 * change set through FilesystemClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using System.Windows;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.common.util;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.repository.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.client;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using System.Xml;

namespace com.ibm.team.filesystem.ui.handlers
{
    class RemoveChangeRequest : OperationCommandHandler
    {
        private PendingChangesControl control;

        public RemoveChangeRequest(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.RemoveChangeRequest)
        {
            this.control = parentControl;
        }

        /// <summary>
        /// Required by the base class. The work is done in WorkerRun, so no operation is created here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        /// <returns></returns>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return null;
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem menu = new ContributedMenuItem();
            menu.Command = PendingChangesCommands.RemoveChangeRequest;
            menu.Header = PendingChangesCommands.RemoveChangeRequest.Text;
            menu.CommandBindings.Add(Binding);
            menu.MenuGroup = MenuGroup.ACTION_GROUP_1;
            menu.Relevance = 8;
            return menu;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            string question = FilesystemUIResources.RemoveCRConfirm;
            MessageBoxResult requiresSetResult;
            // Cancel is the default answer, and any result other than OK stops here, including a
            // dialog closed without a choice.
            requiresSetResult = MessageDialog.OkCancel(ParentControl, FilesystemUIResources.RemoveChangeRequestsMenu, question, MessageBoxResult.Cancel);
            if (requiresSetResult != MessageBoxResult.OK)
            {
                return;
            }
            IProgressViewer progressViewer = new ProgressMonitorDialog(control, ActionTitle);
            // The runner passes the same list to WorkerRun and then to WorkerCompleted, together
            // with the result, the cancel flag and any exception thrown by WorkerRun.
            OperationRunner<List<TreeItem>, object> runner = new OperationRunner<List<TreeItem>, object>(progressViewer);
            runner.Run(WorkerRun, selectedItems, WorkerCompleted);
            return;
        }

        /// <summary>
        /// Opens a browser dialog at the login URI and returns the cookie it captured; it is
        /// reached only through the Dispatcher, because it creates UI.
        /// </summary>
        private String showLoginDialog(String oauthUri)
        {
            WebBrowserDialog loginDialog = new WebBrowserDialog();
            loginDialog.show(oauthUri);
            return loginDialog.ResultCookie;
        }

        private object WorkerRun(List<TreeItem> treeitems, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.RemovingChangeRequest, 10);
            if (treeitems == null || treeitems.Count < 1)
            {
                return null;
            }

            // All selected items are treated as children of one change set, taken from the first
            // item's parent; if that parent's handle is not a ChangeSetSyncDTO, nothing is
            // removed.
            ChangeSetSyncDTO aChangeSet = treeitems[0].Parent.Handle as ChangeSetSyncDTO;
            if (aChangeSet == null)
            {
                return null;
            }
            try
            {
                monitor.Worked(1);
                foreach (TreeItem item in treeitems)
                {
                    // Selected items whose handle is not an OslcLinkDTO are skipped without a
                    // message.
                    OslcLinkDTO linkInfo = item.Handle as OslcLinkDTO;
                    if (linkInfo != null)
                    {
                        XmlDocument linkExtraInfo = new XmlDocument();
                        // With no resolver, LoadXml does not fetch external DTDs or entities
                        // referenced by the link's extra info.
                        linkExtraInfo.XmlResolver = null;
                        if (linkInfo.TargetExtraInfo != null)
                        {
                            linkExtraInfo.LoadXml(linkInfo.TargetExtraInfo);
                        }
                        // When TargetExtraInfo is null the document stays empty, DocumentElement
                        // is null and crId is null. A root element without a "uri" attribute
                        // throws here, outside the inner try, and that ends the whole run.
                        String crId = (linkExtraInfo.DocumentElement != null) ? linkExtraInfo.DocumentElement.Attributes["uri"].Value : null;
                        try
                        {
                            ChangeRequestUtils.TryRemoveBackLink(ParentControl, aChangeSet.RepositoryUrl, linkInfo.TargetUri, aChangeSet.ChangeSetItemId);
                        }
                        catch (OslcLoginFailedException logxcpt)
                        {
                            // Dispatcher.Invoke blocks this worker thread until the login dialog
                            // closes on the UI thread, so the cookie is set before the lines below
                            // use it.
                            String cookie = string.Empty;
                            ParentControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input,
                                            (System.Threading.ThreadStart)(delegate()
                                            {
                                                cookie = showLoginDialog(logxcpt.URL);
                                            }));
                            // The cookie is given to the generic web service of the change set's
                            // repository and then used to fetch OAuth tokens for a second attempt.
                            ServiceInterfaceManager sim = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(aChangeSet.RepositoryUrl));
                            IGenericWebService ws = sim.GetGenericContentInterface();
                            ws.setCookie(cookie);
                            //test on fresh auth state
                            String oauthKeys = ChangeRequestUtils.GetOAuthTokens(logxcpt.URL, cookie);
                            // An exception from this retry is not caught by the sibling catch
                            // below; it leaves WorkerRun and reaches WorkerCompleted as the error.
                            ChangeRequestUtils.TryRemoveBackLink(ParentControl, aChangeSet.RepositoryUrl, linkInfo.TargetUri, aChangeSet.ChangeSetItemId, oauthKeys);
                        }
                        catch (Exception e)
                        {
                            // Other back-link failures are only traced, and the link is still
                            // removed from the change set below.
                            RTCTrace.Msg(TraceLevel.Error, e);
                        }
                        // Runs after the back-link attempt whether it succeeded, or failed and was
                        // only traced.
                        FilesystemClient.DefaultInstance.RemoveChangeRequest(aChangeSet.RepositoryUrl, aChangeSet.ChangeSetItemId, crId, linkInfo.TargetUri, true, monitor);
                    }
                }
            }
            finally
            {
                // Runs even when an exception escapes the loop, so the progress dialog is always
                // closed.
                monitor.Worked(1);
                monitor.Done();
            }
            return null;
        }

        /// <summary>
        /// A cancelled run shows nothing, the result is ignored, and an error is reported under
        /// ActionTitle with ErrorMessage.
        /// </summary>
        private void WorkerCompleted(List<TreeItem> treeitems, object result, bool isCancelled, System.Exception error)
        {
            if (isCancelled)
            {
                return;
            }

            if (error != null)
            {
                ExceptionHandler.HandleException(control, ActionTitle, ErrorMessage, error);
            }
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.RemoveChangeRequestsMenu;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.RemoveChangeRequestFailed;
            }
        }


    }
}
