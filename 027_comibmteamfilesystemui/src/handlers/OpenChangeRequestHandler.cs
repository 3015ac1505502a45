/*
 * Opens in the web UI the change requests linked to a set of change sets. CreateOperation starts a
 * blocking OperationRunner with a progress dialog. The runner calls GetChangeRequestInfo, which
 * fetches the change sets with their OSLC links over the SCM rich-client REST service.
 * ProcessChangeRequestInfo then receives the result, collects the link targets without duplicates
 * and opens each one. CreateOperation returns null on every path, and all the work is done by the
 * runner it starts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.utils;
using com.ibm.team.repository.common.transport;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.ui.handlers
{
    internal class OpenChangeRequestHandler : OperationCommandHandler
    {
        /// <summary>
        /// The change sets chosen by the caller. They are read both when the command runs and from
        /// the worker, and are never replaced after construction.
        /// </summary>
        private readonly ChangeSetWrapper[] csWrappers;

        private AbstractOperation operation;

        public OpenChangeRequestHandler(DependencyObject parentControl, ChangeSetWrapper[] csWrappers)
            : base(parentControl, FilesystemCommands.OpenChangeRequest)
        {
            this.csWrappers = csWrappers;
        }

        public override string ActionTitle { get { return FilesystemUIResources.OpenChangeRequests; } }

        protected override string ErrorMessage { get { return FilesystemUIResources.ErrorOpenChangeRequest; } }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // A null or empty selection returns before any progress dialog opens or any server is
            // contacted.
            if (csWrappers == null || csWrappers.Length == 0)
            {
                return null; //nothing to do
            }

            IProgressViewer progressViewer = new ProgressMonitorDialog(null, FilesystemUIResources.OpenChangeRequests);
            OperationRunner<ChangeSetWrapper[], ScmChangeSetList> runner = new OperationRunner<ChangeSetWrapper[], ScmChangeSetList>(progressViewer);
            runner.IsBlocking = true;
            // GetChangeRequestInfo does the remote fetch, with the wrapper array as its argument.
            // ProcessChangeRequestInfo gets that array back together with the result, the cancel
            // flag and any exception.
            runner.Run(GetChangeRequestInfo, csWrappers, ProcessChangeRequestInfo);
            return null;
        }

        private ScmChangeSetList GetChangeRequestInfo(ChangeSetWrapper[] argument, IProgressMonitor monitor)
        {
            try
            {
                // Work is split out of 100 units: 10 after starting, 10 after the service lookup,
                // and 80 handed to the REST call through a SubProgressMonitor.
                monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.GeneralProgressMessage, 100);
                monitor.Worked(10);
                // The ids of all wrappers are sent to the repository of the first wrapper, since
                // GetRepositoryURL reads only index 0.
                ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(GetRepositoryURL(csWrappers));
                ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo);
                IScmRichClientRestService service = manager.GetModeledRestServiceInterface<IScmRichClientRestService>();
                monitor.Worked(10);
                // OSLC links are requested because the link list is the only part of the result
                // that ProcessChangeRequestInfo reads. Reasons are not requested.
                ParmsGetChangeSets parms = new ParmsGetChangeSets()
                {
                     changeSetItemIds = GetChangeSetIDs(csWrappers),
                     includeOslcLinks = true,
                     includeReasons = false
                };
                return service.getChangeSets(parms, new SubProgressMonitor(monitor, 80));
            }
            finally
            {
                // Done runs in finally, so the monitor is closed even when the service lookup or
                // the REST call throws. The exception itself is not caught here.
                monitor.Done();
            }
        }

        private void ProcessChangeRequestInfo(ChangeSetWrapper[] argument, ScmChangeSetList result, Boolean iscanceled, Exception exception)
        {
            // Cancellation is checked first, so a cancelled fetch shows neither an error nor the
            // no-change-requests message.
            if (iscanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.HandleException(FilesystemUIResources.OpenChangeRequests,
                    FilesystemUIResources.GeneralFailedMessage, exception);
                return;
            }

            // Null and empty are treated the same. Either one shows the info dialog, for example
            // for a null result or for change sets whose OslcLinks are all empty.
            ScmOslcLink[] links = GetOslcLinks(result);
            if (links == null || links.Length == 0)
            {
                MessageDialog.Info(null, FilesystemUIResources.OpenChangeRequests, FilesystemUIResources.NoChangeRequestsMsg);
                return;
            }

            //different change sets could point at the same CR - collapse the list
            List<String> uriList = new List<String>(links.Length);
            // Example: links that target A, B, A produce the list [A, B], which is opened in
            // first-seen order.
            foreach (ScmOslcLink link in links)
            {
                if (!uriList.Contains(link.TargetUri))
                {
                    uriList.Add(link.TargetUri);
                }
            }

            OpenChangeRequests(uriList);
        }

        private static void OpenChangeRequests(IEnumerable<String> crUrl)
        {
            foreach (String item in crUrl)
            {
                // One web UI open happens for each distinct URI.
                WebUIUtils.OpenInWebUI(item);
            }
        }

        private static ScmOslcLink[] GetOslcLinks(ScmChangeSetList result)
        {
            // Null goes back to the caller, which handles it the same way as an empty array.
            if (result == null || result.ChangeSets == null)
            {
                return null;
            }

            List<ScmOslcLink> links = new List<ScmOslcLink>();
            foreach (ScmChangeSet changeSet in result.ChangeSets)
            {
                if (changeSet.OslcLinks != null && changeSet.OslcLinks.Length > 0)
                {
                    links.AddRange(changeSet.OslcLinks);
                }
            }

            return links.ToArray();
        }

        private static String GetRepositoryURL(ChangeSetWrapper[] csWrappers)
        {
            if (csWrappers != null && csWrappers.Length > 0)
            {
                // Only the first wrapper's URL is used, and null is returned for a null or empty
                // array.
                return csWrappers[0].RepositoryURL;
            }

            return null;
        }

        private static String[] GetChangeSetIDs(ChangeSetWrapper[] csWrappers)
        {
            if (csWrappers != null && csWrappers.Length > 0)
            {
                List<string> ids = new List<string>(csWrappers.Length);

                foreach (ChangeSetWrapper wrapper in csWrappers)
                {
                    // The ids keep the order of the wrappers.
                    ids.Add(wrapper.ChangeSetId);
                }

                return ids.ToArray();
            }

            return null;
        }
    }
}
