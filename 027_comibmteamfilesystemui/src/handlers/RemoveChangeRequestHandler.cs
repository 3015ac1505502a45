/*
 * Removes links to change requests from one or more change sets. CreateOperation first fetches the
 * change sets with their OSLC links under a blocking progress dialog. The completion callback
 * lists the distinct link comments for the user to choose from, and builds the removal operation
 * only when something is chosen. CreateOperation returns that operation through a shared field.
 * While it runs in the background, a login failure for an OSLC provider opens a browser login on
 * the UI thread. The resulting cookie and OAuth tokens are then applied and the operation is
 * retried. On success, listeners are told to refresh the affected change sets.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Windows;
    using System.Windows.Input;

    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.client.operations;
    using com.ibm.team.filesystem.rest.client.core;
    using com.ibm.team.filesystem.ui;
    using com.ibm.team.filesystem.ui.resources;

    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.dialogs;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.foundation.ui.wpf;

    using com.ibm.team.process.ui.web;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.client.internalimpl;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.service.rest;
    using com.ibm.team.repository.service.rest.internalimpl;
    using com.ibm.team.scm.common.events;
    using com.ibm.team.scm.common.rest;
    using com.ibm.team.scm.common.wrappers;
    using com.ibm.team.scm.rich.rest.dto;

    /// <summary>
    /// handles removing associated change request(s) from a changeset
    /// </summary>
    public class RemoveChangeRequestHandler : OperationCommandHandler
    {
        /// <summary>
        /// Change sets to edit. The repository URL of the first one is used for every request, and
        /// EvaluateCanExecute allows the command only when all of them share that URL.
        /// </summary>
        private readonly ChangeSetWrapper[] csWrappers;

        /// <summary>
        /// Written by ProcessChangeRequestInfo and returned by CreateOperation. It stays null when
        /// the user cancels, an error occurs, no links exist or nothing is selected.
        /// </summary>
        private AbstractOperation operation;

        /// <summary>
        /// creates operation handler for RemoveChangeRequest command
        /// </summary>
        /// <param name="parentControl"></param>
        /// <param name="wrappers">empty if just empty CS or no CS</param>
        public RemoveChangeRequestHandler(DependencyObject parentControl, ChangeSetWrapper[] wrappers)
            : base(parentControl, FilesystemCommands.RemoveChangeRequest)
        {
            this.csWrappers = wrappers;
            this.operation = null;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.RemoveChangeRequestsCmd;
            }

        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.RemoveChangeRequestFailed;
            }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            if(this.csWrappers == null || this.csWrappers.Length == 0) 
            {
                return null;
            }

            // Reset before each run so that a value from an earlier run is never returned.
            this.operation = null;
            IProgressViewer progressViewer = new ProgressMonitorDialog(null, FilesystemUIResources.RemoveChangeRequestsCmd);
            OperationRunner<ChangeSetWrapper[], ScmChangeSetList> runner =
                new OperationRunner<ChangeSetWrapper[], ScmChangeSetList>(progressViewer);
            // The runner is set to blocking so that Run is expected to return only after
            // ProcessChangeRequestInfo has had the chance to set the operation field read on the
            // next line.
            runner.IsBlocking = true;
            runner.Run(new OperationRunner<ChangeSetWrapper[], ScmChangeSetList>.RunWithProgress(GetChangeRequestInfo),
                this.csWrappers, new OperationRunner<ChangeSetWrapper[], ScmChangeSetList>.RunCompleted(ProcessChangeRequestInfo));
            return operation;
        }

        private string showLoginDialog(string oauthUri)
        {
            WebBrowserDialog dialog = new WebBrowserDialog();
            dialog.show(oauthUri);
            return dialog.ResultCookie;
        }

        /// <summary>
        /// Retries the base run after each OSLC login failure. It stops when the same item URL
        /// fails twice in a row, and result is then still false because no call has succeeded.
        /// </summary>
        protected override bool RunOperationInBackground(AbstractOperation operation, IProgressMonitor monitor)
        {
            bool retry = false;
            bool result = false;
            string itemURLPrev = string.Empty;
            do
            {
                try
                {
                    retry = false;
                    result = base.RunOperationInBackground(operation, monitor);
                }
                catch (OslcLoginFailedException e)
                {
                    string cookie = string.Empty;
                    if (itemURLPrev == e.itemURL) break;
                    itemURLPrev = e.itemURL;

                    // This runs on a background thread, so the login dialog is shown through the
                    // parent control's dispatcher. Invoke waits until the dialog returns its
                    // cookie.
                    this.ParentControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new System.Threading.ThreadStart(delegate()
                    {
                        cookie = showLoginDialog(e.URL);

                    }));

                    // The cookie is set on the consumer repository's generic content interface,
                    // and the OAuth tokens are derived from it. Both are applied before the retry,
                    // so the next attempt carries the new login.
                    ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance
                                        .GetServiceInterfaceManagerForRepository(TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(e.ConsumerRepo));

                    IGenericWebService genericContentInterface = serviceInterfaceManager.GetGenericContentInterface();
                    genericContentInterface.setCookie(cookie);

                    (operation as RemoveChangeRequestOperation).Suffix = ChangeRequestUtils.GetOAuthTokens(e.URL, cookie);


                    retry = true;
                }
            } while (retry);

            return result;
        }

        /// <summary>
        /// Always returns true. The refresh event fires only for a non-null operation that finished
        /// without an exception or cancellation.
        /// </summary>
        public override bool PostRun(AbstractOperation oper, bool exceptionOrCancelled)
        {
            if (oper != null && !exceptionOrCancelled)
            {
                ScmEventMediator.DefaultInstance.OnChangeSetsRefreshed(
                        this.Command, GetRepositoryURL(this.csWrappers), GetChangeSetIDs(this.csWrappers));
            }

            return true;
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            return AreUnderRepository(this.csWrappers);
        }

        /// <summary>
        /// Splits the work as 10 + 10 + 80 = 100 units: setup, service lookup, then the change-set
        /// fetch itself. The finally block closes the monitor even when the request throws.
        /// </summary>
        private ScmChangeSetList GetChangeRequestInfo(ChangeSetWrapper[] argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor,
                            FilesystemUIResources.GeneralProgressMessage, 100);
                monitor.Worked(10);

                ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(GetRepositoryURL(this.csWrappers));
                ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance
                                    .GetServiceInterfaceManagerForRepository(repo);
                IScmRichClientRestService scmRichClientRestService = serviceInterfaceManager.GetModeledRestServiceInterface<IScmRichClientRestService>();
                monitor.Worked(10);


                List<string> changesetIds = GetChangeSetIDs(this.csWrappers);
                // OSLC links are requested because they are the only part of the result used
                // later; reasons are left out.
                ParmsGetChangeSets parmsGetChangeSets = new ParmsGetChangeSets()
                {
                    changeSetItemIds = changesetIds != null ? changesetIds.ToArray() : null,
                    includeOslcLinks = true,
                    includeReasons = false
                };

                return scmRichClientRestService.getChangeSets(parmsGetChangeSets, new SubProgressMonitor(monitor, 80));
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// A cancel returns silently, and an error is reported. Otherwise, the user is told when
        /// none of the change sets has a link.
        /// </summary>
        private void ProcessChangeRequestInfo(ChangeSetWrapper[] argument, ScmChangeSetList result, bool iscanceled, Exception exception)
        {
            if (iscanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.HandleException(
                    FilesystemUIResources.RemoveChangeRequestFailed, 
                    FilesystemUIResources.GeneralFailedMessage, exception);
                return;
            }

            ScmOslcLink[] oslcLinks = GetOslcLinks(result);
            if(oslcLinks == null || oslcLinks.Length == 0)
            {
                MessageDialog.Info(null, 
                    FilesystemUIResources.RemoveChangeRequestsCmd, 
                    FilesystemUIResources.NoChangeRequestsMsg);
                return;
            }
            List<ScmOslcLink> oslcLinksToRemove;
            if(GetChangeRequestsToRemove(oslcLinks, out oslcLinksToRemove))
            {
                this.operation = new RemoveChangeRequestOperation(ParentControl, result, oslcLinksToRemove, GetRepositoryURL(argument), 
                    FilesystemUIResources.RemoveChangeRequestsCmd);
            }
        }

        /// <summary>
        /// Shows one checkbox per distinct non-empty link comment; later links with a comment
        /// already seen are skipped. Returns true only when the dialog is confirmed and at least
        /// one OslcData item is selected. In that case the out list holds the selected links, and
        /// otherwise it is empty.
        /// </summary>
        private static bool GetChangeRequestsToRemove(ScmOslcLink[] oslcLinks, out List<ScmOslcLink> oslcLinksToRemove)
        {
            oslcLinksToRemove = new List<ScmOslcLink>();
            if(oslcLinks != null && oslcLinks.Length > 0)
            {
                List<string> comments = new List<string>();
                List<OslcData> choices = new List<OslcData>();
                foreach(ScmOslcLink oslcLink in oslcLinks)
                {
                    if(!string.IsNullOrEmpty(oslcLink.TargetComment) 
                        && !comments.Contains(oslcLink.TargetComment))
                    {
                        // title back from GET operation is html encoded. The actual may have & but get html encoded to &amp; which confuses
                        // the Delete call. So html decode before we give the string to the select list here.
                        oslcLink.TargetComment = HttpUtility.HtmlDecode(oslcLink.TargetComment);
                        comments.Add(oslcLink.TargetComment);
                        choices.Add(new OslcData(oslcLink));
                    }
                }

                CheckedListSelectionDialog dialog = new CheckedListSelectionDialog(null, 
                                FilesystemUIResources.RemoveChangeRequestsCmd, 
                                FilesystemUIResources.RemoveChangeRequestsSelectMsg, 
                                choices.ToArray());
                WPFUtil.ShowModalDialog(dialog);
                // DialogResult is a nullable bool, so comparing to true treats both
                // closed-without-result and false as cancel.
                if(dialog.DialogResult == true)
                {
                    object[] selections = dialog.GetSelectedItems();
                    if(selections != null)
                    {
                        for(int i = 0; i < selections.Length; i++)
                        {
                            if(selections[i] is OslcData)
                            {
                                oslcLinksToRemove.Add(((OslcData) selections[i]).Link);
                            }
                        }
                    }
                    return oslcLinksToRemove.Count > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null for a null result or change-set array, and otherwise a flat array of every
        /// change set's links, which may be empty.
        /// </summary>
        private static ScmOslcLink[] GetOslcLinks(ScmChangeSetList result)
        {
            if (result == null || result.ChangeSets == null)
            {
                return null;
            }

            List<ScmOslcLink> oslcLinks = new List<ScmOslcLink>();
            foreach (ScmChangeSet cs in result.ChangeSets)
            {
                if (cs.OslcLinks != null && cs.OslcLinks.Length > 0)
                {
                    oslcLinks.AddRange(cs.OslcLinks);
                }
            }

            return oslcLinks.ToArray();
        }

        /// <summary>
        /// Uses only the first wrapper's URL; null for a null or empty array.
        /// </summary>
        private static string GetRepositoryURL(ChangeSetWrapper[] csWrappers)
        {
            if (csWrappers != null && csWrappers.Length > 0)
            {
                return csWrappers[0].RepositoryURL;
            }

            return null;
        }

        private static List<string> GetChangeSetIDs(ChangeSetWrapper[] csWrappers)
        {
            if (csWrappers != null && csWrappers.Length > 0)
            {
                List<string> changesetids = new List<string>(csWrappers.Length);
                foreach (ChangeSetWrapper wrapper in csWrappers)
                {
                    changesetids.Add(wrapper.ChangeSetId);
                }

                return changesetids;
            }
            return null;
        }

        /// <summary>
        /// For example, wrappers with URLs R, R, R give true, while R, S give false. A first
        /// wrapper with a null or empty URL gives false.
        /// </summary>
        private static bool AreUnderRepository(ChangeSetWrapper[] wrappers)
        {
            if (wrappers != null && wrappers.Length > 0)
            {
                string repositoryURI = wrappers[0].RepositoryURL;
                if (!string.IsNullOrEmpty(repositoryURI))
                {
                    foreach (ChangeSetWrapper w in wrappers)
                    {
                        if (!string.Equals(repositoryURI, w.RepositoryURL))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps a link for the checked list dialog. Its ToString returns the link's target
        /// comment, which was HTML-decoded before the wrapper was created.
        /// </summary>
        private class OslcData : ICheckedSelectionDialogData
        {

            public ScmOslcLink Link { get; private set; }
            public OslcData(ScmOslcLink linkData)
            {
                Link = linkData;
            }

            public Uri Icon
            {
                get
                {
                    return Icons.GetImageUri("images\\wi_general.gif");
                }
            } 

            public override string ToString()
            {
                return Link.TargetComment;
            }
        }

    }

}
