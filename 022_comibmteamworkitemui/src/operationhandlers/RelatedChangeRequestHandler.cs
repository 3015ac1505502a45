/*
 * Lets a user link the open work item to artifacts on another server. CreateOperation asks for a
 * service provider, then runs GetOslcPicker in the background to fetch that provider's picker
 * descriptions over REST, and passes the result to GetChangeRequest, which opens the picker and
 * raises a link-added event with the chosen URLs. Before the REST call, repository session cookies
 * are copied into the WinINet cookie store. A failed call is treated as an OAuth challenge:
 * HandleAuthentication may show a browser login and then retries. Cookies from those logins are
 * cached per provider in the static RelatedChangeRequestCookieMap. Every dialog runs on the parent
 * control's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.transport;
using com.ibm.team.repository;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.rest.internalrest;
using com.ibm.team.workitem.ui.editors.data;
using com.ibm.team.workitem.ui.editors.presentation;
using System.Diagnostics;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.editors;
using System.Windows.Threading;
using System.Threading;
using com.ibm.team.workitem.common.model;
using com.ibm.team.process.@internal.common;
using com.ibm.team.calm.foundation.rest.dto;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.process.ui.utils;
using com.ibm.team.workitem.client;
using System.Threading;
using com.ibm.team.foundation.ui.dialogs;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.operationhandlers
{
    /// <summary>
    /// CALM related handler
    /// </summary>
    class RelatedChangeRequestHandler : OperationCommandHandler
    {
        private AbstractOperation operation = null;
        private readonly string parentId;
        private ProjectAreaWorkingCopy projectArea = null;
        /// <summary>
        /// Taken from the link fields at construction; when it is null, CreateOperation shows
        /// nothing and returns null.
        /// </summary>
        private readonly List<ServiceProviderDTO> calmServiceProviders = null;
        private readonly EditorLinksDataFields editorLinksDataFields;

        /// <summary>
        /// WinINet cookie reader. On return, size holds the length the cookie data needs, which
        /// GetInternetCookie uses first to probe and then to size its buffer.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size);

        /// <summary>
        /// WinINet cookie writer, used by SetSessionCookies so that WinINet-based web requests
        /// share the repository session.
        /// </summary>
        [DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName,
            string lpszCookieData);

        /// <summary>
        /// The base class binds the handler to the AddRelatedArtifacts command. parentControl also
        /// supplies the Dispatcher that every dialog here is marshalled to.
        /// </summary>
        public RelatedChangeRequestHandler(DependencyObject parentControl, string id, ProjectAreaWorkingCopy projectArea, EditorLinksDataFields fields)
            : base(parentControl, WorkItemCommands.AddRelatedArtifacts)
        {
            this.ParentControl = parentControl;
            this.parentId = id;
            this.calmServiceProviders = fields.CalmServiceProviders;
            editorLinksDataFields = fields;
            this.projectArea = projectArea;
        }

        public override string ActionTitle
        {
            get { return WorkItemUIResources.AssociateWorkItem_Menu; }
        }

        protected override string ErrorMessage
        {
            get { return WorkItemUIResources.ErrorAssociateWorkItem; }
        }

        /// <summary>
        /// Returns null when there are no providers or the user cancels. Otherwise it starts the
        /// background lookup and returns the operation field.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {

            if (calmServiceProviders == null)
            {
                return null;
            }

            List<SelectionListItem> items = new List<SelectionListItem>(calmServiceProviders.Count);
            foreach (ServiceProviderDTO srvProviderDTO in calmServiceProviders)
            {
                items.Add(new SelectionListItem(srvProviderDTO.Name, srvProviderDTO));
            }
            string dialogTitle = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, WorkItemUIResources.EditorLinksTab_calm_InitialWindow_Title, editorLinksDataFields.DisplayName);
            // Each list item shows the provider name and carries its DTO as Handle. The dialog's
            // createCR flag later decides between creation and selection pickers.
            ProjectAreaSelectionDialog dialog = new ProjectAreaSelectionDialog(null, dialogTitle, items, GetPickerTypeLabel(), 300, 300);
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true && dialog.GetSelectedItem() != null)
            {
                ServiceProviderInfo providerDTO = new ServiceProviderInfo()
                {
                    Dto = (dialog.GetSelectedItem().Handle as ServiceProviderDTO),
                    ConsumerRepoUri = GetRepositoryURL(),
                    ParentControl = this.ParentControl,
                    ProjectArea = projectArea,
                    IsShowCreateRequestTrue = dialog.createCR
                };

                IProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.EditorLinksTab_Calm_GeneralProgress);
                // Blocking mode, so the runner waits for the lookup to finish before
                // CreateOperation returns.
                OperationRunner<ServiceProviderInfo, PickerDescriptionDTO> operationRunner =
                    new OperationRunner<ServiceProviderInfo, PickerDescriptionDTO>(viewer)
                    {
                        IsBlocking = true
                    };
                // GetOslcPicker runs with providerDTO. Its result, a cancel flag and any exception
                // it throws are then handed to GetChangeRequest.
                operationRunner.Run(GetOslcPicker, providerDTO, GetChangeRequest);
                return operation;
            }
            return null;
        }

        /// <summary>
        /// Display the label based on link type 
        /// </summary>
        private string GetPickerTypeLabel()
        {
            if (string.IsNullOrEmpty(editorLinksDataFields.Id))
            {
                return string.Empty;
            }
            switch (editorLinksDataFields.Id)
            {
                case "com.ibm.team.workitem.linktype.cm.affectedByDefect":
                    {
                        return WorkItemUIResources.OSLC_Label_Defect;
                    }
                case "com.ibm.team.workitem.linktype.trackedworkitem":
                case "com.ibm.team.workitem.linktype.cm.affectsPlanItem":
                case "com.ibm.team.workitem.linktype.tracksworkitem":
                    {
                        return WorkItemUIResources.OSLC_Label_PlanItem;
                    }

                case "com.ibm.team.workitem.linktype.affectsExecutionResult":
                    {
                        return WorkItemUIResources.OSLC_Label_TestCaseResult;
                    }

                case "com.ibm.team.workitem.linktype.blocksTestExecutionRecord":
                case "com.ibm.team.workitem.linktype.qm.relatedExecutionRecord":
                    {
                        return WorkItemUIResources.OSLC_Label_TestExecutionRecord;
                    }

                case "com.ibm.team.workitem.linktype.implementsRequirement":
                case "com.ibm.team.workitem.linktype.rm.relatedRequirement":
                case "com.ibm.team.workitem.linktype.rm.tracksRequirement":
                    {
                        return WorkItemUIResources.OSLC_Label_Requirement;
                    }

                case "com.ibm.team.workitem.linktype.qm.relatedTestCase":
                case "com.ibm.team.workitem.linktype.testedByTestCase":
                    {
                        return WorkItemUIResources.OSLC_Label_TestCase;
                    }

                case "com.ibm.team.workitem.linktype.qm.relatedTestPlan":
                    {
                        return WorkItemUIResources.OSLC_Label_TestPlan;
                    }

                case "com.ibm.team.workitem.linktype.qm.relatedTestScript":
                    {
                        return WorkItemUIResources.OSLC_Label_TestScript;
                    }
                case "com.ibm.team.workitem.linktype.relatedChangeManagement":
                    {
                        return WorkItemUIResources.OSLC_Label_ChangeRequest;
                    }
                default:
                    {
                        return WorkItemUIResources.OSLC_Label_ChangeRequest;
                    }
            }
        }

        /// <summary>
        /// The command is always enabled. Missing providers are handled inside CreateOperation
        /// instead.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs args)
        {
            return true;
        }

        /// <summary>
        /// Get PickerDescriptionDTO
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="monitor"></param>
        private PickerDescriptionDTO GetOslcPicker(ServiceProviderInfo argument, IProgressMonitor monitor)
        {
            // The repository is looked up by the URI that GetRepositoryURL took from the project
            // area's connection.
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(argument.ConsumerRepoUri);
            ICALMFoundationRestService workitemClient = WorkItemClient.GetCALMService(repository);
            try
            {
                // Reserves 100 units of work. The finally block calls Done even when the lookup
                // throws.
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.EditorLinksTab_Calm_GeneralProgress, 100);
                // Runs before the REST call so that the repository session cookies are already in
                // the WinINet store. Its failures are logged, not thrown.
                SetSessionCookies(repository);
                // The same parameter object is reused by HandleAuthentication, which adds OAuth
                // fields to it before retrying.
                ParmsGetCALMPickerDescription param = new ParmsGetCALMPickerDescription()
               {
                   projectAreaItemId = argument.ProjectArea.DTO.ItemId,
                   serviceDocumentUrl = argument.Dto.ServiceDocumentUrl,
                   itemLinkType = argument.Dto.ItemLinkType
               };
                try
                {
                    PickerDescriptionDTO[] descriptionDto = workitemClient.getAllPickerDescriptions(param);
                    return GetPickerDTOFromPickerArray(descriptionDto, argument.IsShowCreateRequestTrue);
                }
                catch (OSLCTeamRepositoryException exp)
                {
                    // Only this exception type counts as an authentication challenge. Any other
                    // exception reaches GetChangeRequest as its exception argument.
                    return HandleAuthentication(exp, workitemClient, param, argument.IsShowCreateRequestTrue);
                }

            }
            finally
            {
                monitor.Done();
            }
        }




        /// <summary>
        /// Handle HTTP 401 and get picker
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="workitemClient"></param>
        /// <param name="param"></param>
        private PickerDescriptionDTO HandleAuthentication(OSLCTeamRepositoryException exp, ICALMFoundationRestService workitemClient,
            ParmsGetCALMPickerDescription param, bool IsShowCreateRequestTrue)
        {
            if (exp == null)
            {
                return null;
            }
            WebResponse webResponse = exp.httpResponse;
            string domain = webResponse.Headers.Get("X-jazz-web-oauth-url");
            // The header value is converted from HTML and then URL-decoded before it is parsed.
            string oauthUri = System.Web.HttpUtility.UrlDecode(HtmlToStringConverter.Convert(domain));
            // Only a URL with two '?' characters is handled. For "a?b?c" the parts are "a", "b"
            // and "c", and the third part holds the query parameters.
            string[] res = oauthUri.Split('?');
            if (res.Length == 3)
            {
                string extra = res[2];
                // Each "key=value" pair goes into the dictionary. A repeated key makes Add throw,
                // and that exception leaves the method.
                string[] splittedParameters = extra.Split('&');
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                foreach (string str in splittedParameters)
                {
                    string[] reqParameters = str.Split('=');
                    parameters.Add(reqParameters[0], reqParameters[1]);
                }
                if (parameters.ContainsKey("oauth_token"))
                {
                    param.oauth_token = parameters["oauth_token"];
                }
                if (parameters.ContainsKey("request_token_secret"))
                {
                    param.request_token_secret = parameters["request_token_secret"];
                }
                if (parameters.ContainsKey("oauth_provider"))
                {
                    // The provider value is decoded a second time because it is itself a URL
                    // embedded in the query.
                    param.oauth_provider = System.Web.HttpUtility.UrlDecode(parameters["oauth_provider"]);
                }
                try
                {
                    string oauthCookie = null;

                    if (string.IsNullOrEmpty(param.oauth_provider))
                    {
                        // With no provider, the key "undefined" is used both in the request and in
                        // the cookie cache.
                        param.oauth_provider = "undefined";
                    }
                    else
                    {
                        // Non-empty only when WinINet already holds a JSESSION cookie for the
                        // provider URL.
                        oauthCookie = GetInternetCookie(param.oauth_provider);
                    }
                    if (!string.IsNullOrEmpty(oauthCookie))
                    {
                        // A session already exists, so the browser is shown with the first and
                        // third parts joined, leaving out the middle part. The cookie it returns
                        // is not kept.
                        string mergecookies = res[0] + "?" + res[2];
                        ShowandCloseAuthenticationDialog(this.ParentControl, mergecookies);
                    }
                    else
                    {
                        // No session cookie was found: a cached cookie for the provider is used if
                        // there is one, otherwise the browser login is shown.
                        GetAuthenticatedUri(this.ParentControl, domain, true, param.oauth_provider);
                    }
                    PickerDescriptionDTO[] descriptionDto = workitemClient.getAllPickerDescriptions(param);
                    return GetPickerDTOFromPickerArray(descriptionDto, IsShowCreateRequestTrue);
                }
                catch (OSLCTeamRepositoryException)
                {
                    GetAuthenticatedUri(this.ParentControl, domain, false, param.oauth_provider);
                    PickerDescriptionDTO[] descriptionDto = workitemClient.getAllPickerDescriptions(param);
                    return GetPickerDTOFromPickerArray(descriptionDto, IsShowCreateRequestTrue);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the view from the picker array with includeCreationPage true/false
        /// </summary>
        /// <param name="descriptionDto"></param>
        private PickerDescriptionDTO GetPickerDTOFromPickerArray(PickerDescriptionDTO[] descriptionDto, bool IsShowCreateRequestTrue)
        {
            if (IsShowCreateRequestTrue)
            {
                List<PickerDescriptionDTO> creationPickerTypes = new List<PickerDescriptionDTO>();
                foreach (PickerDescriptionDTO picker in descriptionDto)
                {
                    if (picker.PickerType.Equals("CREATION"))
                    {
                        creationPickerTypes.Add(picker);
                    }
                }
                if (creationPickerTypes.Count > 1)
                {
                    List<SelectionListItem> items = new List<SelectionListItem>(creationPickerTypes.Count);
                    PickerDescriptionDTO pickerDTO = null;

                    foreach (PickerDescriptionDTO picker in creationPickerTypes)
                    {
                        items.Add(new SelectionListItem(picker.Label, picker));
                    }

                    // Invoke is synchronous, so pickerDTO is set on the UI thread before this
                    // background thread returns it.
                    this.ParentControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input,
                         new System.Threading.ThreadStart(() =>
                        {
                            pickerDTO = GetCRType(items);
                        }
                    ));
                    return pickerDTO;
                }
                else if (creationPickerTypes.Count == 1)
                {
                    return creationPickerTypes[0];
                }

            }
            else
            {
                List<PickerDescriptionDTO> selectionPickerTypes = new List<PickerDescriptionDTO>();
                foreach (PickerDescriptionDTO picker in descriptionDto)
                {
                    if (picker.PickerType.Equals("SELECTION"))
                    {
                        selectionPickerTypes.Add(picker);
                    }
                }
                if (selectionPickerTypes.Count > 1)
                {
                    List<SelectionListItem> items = new List<SelectionListItem>(selectionPickerTypes.Count);
                    PickerDescriptionDTO pickerDTO = null;

                    foreach (PickerDescriptionDTO picker in selectionPickerTypes)
                    {
                        items.Add(new SelectionListItem(picker.Label, picker));
                    }

                    this.ParentControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input,
                         new System.Threading.ThreadStart(() =>
                         {
                             pickerDTO = GetCRType(items);
                         }
                     ));
                    return pickerDTO;
                }
                else if (selectionPickerTypes.Count == 1)
                {
                    return selectionPickerTypes[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Request CR Type
        /// </summary>
        /// <param name="items"></param>
        private static PickerDescriptionDTO GetCRType(List<SelectionListItem> items)
        {
            {
                SimpleSelectionDialog dialog =
                    new SimpleSelectionDialog(null, WorkItemUIResources.SelectChangeRequestType, items, 300, 300);
                WPFUtil.ShowModalDialog(dialog);
                if (dialog.DialogResult == true && dialog.GetSelectedItem() != null)
                {
                    return dialog.GetSelectedItem().Handle as PickerDescriptionDTO;
                }
                return null;
            }
        }

        /// <summary>
        /// Pops up authentication dialog when authentication is needed
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="oauthUri"></param>
        private string GetAuthenticatedUri(DependencyObject parent, string oauthUri, bool isCachetrue, string provider)
        {
            string cacheCookie = string.Empty;
            string cookie = string.Empty;
            if (isCachetrue)
            {
                // TryGetValue sets cacheCookie to null when nothing is cached, and the
                // IsNullOrEmpty check below covers both null and empty.
                RelatedChangeRequestCookieMap.map.TryGetValue(provider, out cacheCookie);
            }
            if (string.IsNullOrEmpty(cacheCookie))
            {
                parent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input,
                                  new System.Threading.ThreadStart(() =>
                                  {
                                      cookie = ShowPickerInUIThread(oauthUri);
                                  }
                              ));
            }
            else
            {
                cookie = cacheCookie;
            }
            if (!string.IsNullOrEmpty(cookie))
            {
                // Removing first lets Add act as a replace, since Add throws on an existing key.
                if (RelatedChangeRequestCookieMap.map.ContainsKey(provider))
                {
                    RelatedChangeRequestCookieMap.map.Remove(provider);
                }
                RelatedChangeRequestCookieMap.map.Add(provider, cookie);
                return cookie;
            }
            return null;
        }


        /// <summary>
        /// Gets cookies for HTTP401 authentication
        /// </summary>
        /// <param name="uri"></param>
        private static string GetInternetCookie(string uri)
        {
            int datasize = 0;
            int iterator = 0;
            StringBuilder cookieData = new StringBuilder(datasize);
            Uri authenticationUri = new Uri(uri);
            string[] fulluri = uri.Split(new[] { authenticationUri.AbsolutePath }, StringSplitOptions.RemoveEmptyEntries);
            string url = fulluri[0];
            do
            {
                try
                {
                    // Probe call with an empty buffer, made only to learn datasize. Exceptions
                    // thrown here are ignored so the probing can go on.
                    InternetGetCookie(url, null, cookieData, ref datasize);
                }
                catch (Exception)
                {
                }
                if (datasize == 0)
                {
                    url += authenticationUri.Segments[iterator++];
                }
            } while (datasize < 1 && iterator != authenticationUri.Segments.Length);

            if (datasize > 0)
            {
                // Second call with a buffer of the reported size, which actually reads the cookie
                // data.
                cookieData = new StringBuilder(datasize);
                InternetGetCookie(url, null, cookieData, ref datasize);
                string cookieString = cookieData.ToString();
                if (!string.IsNullOrEmpty(cookieString) && cookieString.Contains("JSESSION"))
                {
                    return cookieData.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Invokes HTTP 401 picker in UI Thread
        /// </summary>
        /// <param name="oauthUri"></param>
        private static string ShowPickerInUIThread(string oauthUri)
        {
            WebBrowserDialog webBrowserPickerDialog = new WebBrowserDialog();
            webBrowserPickerDialog.show(oauthUri);
            return webBrowserPickerDialog.ResultCookie;
        }

        /// <summary>
        /// Invoked by UI Thread
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="oauthUri"></param>
        private void ShowandCloseAuthenticationDialog(DependencyObject parent, string oauthUri)
        {
            parent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input,
                                  new System.Threading.ThreadStart(() =>
                                  {
                                      ShowPickerInUIThread(oauthUri);
                                  }
                              ));
        }
        /// <summary>
        /// Gets the Change Request depending upon the selection
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="pickerDTO"></param>
        /// <param name="iscanceled"></param>
        /// <param name="exception"></param>
        private void GetChangeRequest(ServiceProviderInfo argument, PickerDescriptionDTO pickerDTO, bool iscanceled, Exception exception)
        {
            if (iscanceled)
            {
                return;
            }
            if (exception != null)
            {
                ExceptionHandler.HandleException(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.EditorLinksTab_Calm_GeneralError, exception);
                return;
            }
            else if (pickerDTO == null)
            {
                MessageDetails details = new MessageDetails(WorkItemUIResources.EditorLinksTab_Calm_GeneralError);
                MessageDialog.Error(argument.ParentControl, WorkItemUIResources.ERROR_TITLE, details);
                return;
            }
            else if (string.IsNullOrEmpty(pickerDTO.Url))
            {
                MessageDetails details = new MessageDetails(WorkItemUIResources.editortab_Calm_Notsupported);
                MessageDialog.Error(argument.ParentControl, string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, WorkItemUIResources.ERROR_TITLE, editorLinksDataFields.DisplayName), details);
                return;
            }

            // The picker window is sized from the provider's width and height hints, using
            // GetSize.
            OSLCPicker pickerDialog = new OSLCPicker(argument.ParentControl, pickerDTO.Title, GetSize(pickerDTO.WidthHint) , GetSize(pickerDTO.HeightHint));
            pickerDialog.ShowPicker(pickerDTO.Url);
            if (pickerDialog.DialogResult == true && pickerDialog.SelectedElements != null)
            {

                List<OSLCLinkReturnParams> linkParams = new List<OSLCLinkReturnParams>();
                // Each selected element's URL and label become one link parameter. The event
                // carries the work item id, the provider's link type and the IsSource flag so the
                // links tab can add the links.
                foreach (OSLCPicker.PickerResult result in pickerDialog.SelectedElements)
                {
                    linkParams.Add(new OSLCLinkReturnParams(result.URL, result.Label));
                }
                WorkItemEventMediator.DefaultInstance.RaiseOnEditorLinksTabCALMLinkAddedEvent(parentId, argument.Dto.ItemLinkType, linkParams, editorLinksDataFields.IsSource);
            }
        }

        /// <summary>
        /// Gets the size with threshold padding-50px
        /// </summary>
        /// <param name="size"></param>
        private int GetSize(string size)
        {
            int finalSize = 500;
            if (!string.IsNullOrEmpty(size) && size.EndsWith("px"))
            {
                if (!Int32.TryParse(size.Substring(0, size.Length - 2), out finalSize))
                {
                    // TryParse sets finalSize to 0 when it fails, so the default has to be set
                    // again here.
                    finalSize = 500;
                }

            }
            return finalSize + 50;
        }

        /// <summary>
        /// Gets Repository URL
        /// </summary>
        private string GetRepositoryURL()
        {
            // This URI is what GetOslcPicker later uses to look up the repository.
            return this.projectArea.Parent.ConnectionInfo.RepositoryURI;
        }

        /// <summary>
        /// Sets Repository Session cookies for repository and authentication uri
        /// </summary>
        /// <param name="repo"></param>
        private static void SetSessionCookies(ITeamRepository repo)
        {
            try
            {
                if (repo == null)
                {
                    return; 
                }
                System.Net.CookieCollection coockies = GetRepositorySessionCookies(repo);
                Uri authenticationUri = new Uri(repo.ConnectionInfo.RepositoryURI);
                string[] fulluri = repo.ConnectionInfo.RepositoryURI.Split(new[] { authenticationUri.AbsolutePath }, StringSplitOptions.RemoveEmptyEntries);
                string url = fulluri[0];
                if (coockies != null)
                {
                    foreach (Cookie c in coockies)
                    {
                        if (!c.Expired)
                        {
                            InternetSetCookie(url, c.Name, c.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Exception during evaluating and setting session cookies");
                RTCTrace.Exception(e);
            }
        }

        /// <summary>
        /// Asks for the cookies once. On AuthenticationRequiredException it re-authenticates when
        /// the repository can do so, otherwise it shows the login, and then asks once more; a
        /// second failure propagates to SetSessionCookies.
        /// </summary>
        private static CookieCollection GetRepositorySessionCookies(ITeamRepository repository)
        {
            CookieCollection capabilities;
            try
            {
                capabilities = WebUIUtils.GetRepositorySessionCookies(repository);
                return capabilities;
            }
            catch (AuthenticationRequiredException)
            {
                //swallow exception, attempt to authenticate below
            }

            if (repository.CanReauthenticate())
            {
                repository.ReAuthenticate();
            }
            else
            {
                RepositoryConnectionUtils.Login(null, repository);
            }
            return WebUIUtils.GetRepositorySessionCookies(repository);
        }
    }

    /// <summary>
    /// CALM related
    /// </summary>
    class ServiceProviderInfo
    {
        public DependencyObject ParentControl { get; set; }

        public ServiceProviderDTO Dto { get; set; }

        public string ConsumerRepoUri { get; set; }

        public ProjectAreaWorkingCopy ProjectArea { get; set; }

        public Boolean IsShowCreateRequestTrue { get; set; }
    }

    /// <summary>
    /// Map for storing cookies
    /// </summary>
    public class RelatedChangeRequestCookieMap
    {
        /// <summary>
        /// Static, so it is shared by all handlers for the life of the process. The keys are
        /// provider URLs or "undefined".
        /// </summary>
        public static Dictionary<string, string> map = new Dictionary<string, string>();
    }
    }
