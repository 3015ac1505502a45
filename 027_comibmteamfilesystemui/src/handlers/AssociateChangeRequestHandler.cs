/*
 * Lets the user link one or more change sets to change requests in a connected project area.
 * CreateOperation runs a blocking background step that asks the filesystem REST client for the
 * link types available in the repository's connected project areas. ProcessChangeRequestInfo then
 * lets the user pick one, GetOslcPicker fetches and parses that type's OSLC service document, and
 * GetChangeRequest shows the web picker. GetChangeRequest stores the resulting
 * AssociateChangeRequestOperation in the shared operation field, which CreateOperation returns
 * once both blocking runs finish. Fetching the service document may need authentication, which is
 * tried in turns: cached cookies, WinINet cookies, then an OAuth browser login.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using Arguments = com.ibm.team.filesystem.client.operations.AssociateChangeRequestOperation.Arguments;

namespace com.ibm.team.filesystem.ui.handlers
{
	public class AssociateChangeRequestHandler : OperationCommandHandler
	{
		/// <summary>
		/// Assumed by GetRepositoryURL to all share one repository URL, which EvaluateCanExecute
		/// enforces before the command can run.
		/// </summary>
		private readonly ChangeSetWrapper[] csWrappers;
		/// <summary>
		/// Assigned only by GetChangeRequest, after the user confirms the picker, and returned from
		/// CreateOperation.
		/// </summary>
		private AbstractOperation operation;

		public AssociateChangeRequestHandler(DependencyObject parentControl, ChangeSetWrapper[] csWrappers) 
			: base(parentControl, FilesystemCommands.AssociateChangeRequest)
		{
            this.csWrappers = csWrappers;
            operation = null;
		}

		public override string ActionTitle
		{
			get { return FilesystemUIResources.AssociateChangeRequest; }
		}

		protected override string ErrorMessage
		{
			get { return FilesystemUIResources.ErrorAssociateChangeRequest; }
		}
		
		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // The runner is blocking, so this method does not return until both the type lookup
            // and the chained picker run in ProcessChangeRequestInfo have finished.
            IProgressViewer progressViewer = new ProgressMonitorDialog(null, FilesystemUIResources.SearchingThroughProjectAreas);

			OperationRunner<string,AssociateChangeRequestInfoDTO[]> runner = new OperationRunner<string, AssociateChangeRequestInfoDTO[]>(progressViewer);
            runner.IsBlocking = true;
			// GetChangeRequestInfo receives the repository URL, and its result, cancel flag and
			// exception are passed to ProcessChangeRequestInfo.
			runner.Run(GetChangeRequestInfo, GetRepositoryURL(), ProcessChangeRequestInfo);

			return operation;
		}

		public override bool PostRun(AbstractOperation oper, bool exceptionOrCancelled)
		{
            // The refresh event fires only when an operation was created and completed without an
            // exception or a cancel, so views reload the change sets that now carry links.
            if (oper != null && !exceptionOrCancelled)
			{
				ScmEventMediator.DefaultInstance.OnChangeSetsRefreshed(Command, GetRepositoryURL(), GetChangeSetIDs());
			}
			return true;
		}
		
		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			// The command is enabled only when every selected change set comes from the same
			// repository.
			return AreUnderRepository(csWrappers);
		}

		/// <summary>
		/// Returns null when the repository has no connected project areas, which
		/// ProcessChangeRequestInfo reports as having no change request type.
		/// </summary>
		private static AssociateChangeRequestInfoDTO[] GetChangeRequestInfo(string repoURL, IProgressMonitor monitor)
		{
			AssociateChangeRequestInfoDTO[] result = null;
			try
			{
				// The work is split into 100 units: 20 to obtain the REST client and 70 for the
				// query.
				monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.GeneralProgressMessage, 100);

                IFilesystemDaemonRestService fsclient = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(new SubProgressMonitor(monitor, 20));
                monitor.Worked(20);

                com.ibm.team.filesystem.client.rest.parameters.ParmsAssociateChangeRequestInfo parms = new com.ibm.team.filesystem.client.rest.parameters.ParmsAssociateChangeRequestInfo();
                parms.projectAreaItemIds = GetConnectedProjectAreas(repoURL);

                if (parms.projectAreaItemIds != null && parms.projectAreaItemIds.Length > 0)
                {
                    parms.repositoryUrl = repoURL;

                    result = fsclient.getAssociateChangeRequestInfo(parms, new SubProgressMonitor(monitor, 70));
                    monitor.Worked(70);
                }
            }
			finally
			{
				monitor.Done();
			}

			return result;
		}

		/// <summary>
		/// This runs as the first runner's completion callback. A cancel returns silently, and an
		/// exception is reported before returning.
		/// </summary>
		private void ProcessChangeRequestInfo(string repoURL, AssociateChangeRequestInfoDTO[] result, bool iscanceled, Exception exception)
		{
			if (iscanceled)
			{
				return;
			}

			if (exception != null)
			{
				ExceptionHandler.HandleException(FilesystemUIResources.SearchingThroughProjectAreas, FilesystemUIResources.GeneralFailedMessage, exception);
				return;
			}
			
			if (result == null || result.Length == 0)
			{
				MessageDialog.Info(null, FilesystemUIResources.AssociateChangeRequest, FilesystemUIResources.NoChangeRequestType);
				return;
			}
			
                // Have user choose ChangeRequest Type
                // create the items based on result array
                List<SelectionListItem> items = new List<SelectionListItem>(result.Length);
                foreach (AssociateChangeRequestInfoDTO dto in result)
                {
                    // Each list entry shows the DTO's ProjectLinkLabel, and the DTO itself is kept
                    // as the handle so the chosen one can be read back after the dialog closes.
                    items.Add(new SelectionListItem(dto.ProjectLinkLabel, dto));
                }

                // display your dialog
                ProjectAreaSelectionDialog dlg = new ProjectAreaSelectionDialog(null, FilesystemUIResources.SelectTypeDlgTitle, items, 300, 300);
                WPFUtil.ShowModalDialog(dlg);

                // The chain continues only when the dialog was confirmed and an item is selected.
                // The dialog's createCR flag decides whether GetOslcPicker looks for a creation
                // dialog or a selection dialog.
                if (dlg.DialogResult == true && dlg.GetSelectedItem() != null)
                {
                    AssociateChangeRequestInfo info = new AssociateChangeRequestInfo();
                    info.Dto = dlg.GetSelectedItem().Handle as AssociateChangeRequestInfoDTO;
                    info.ConsumerRepoUri = repoURL;
                    info.ParentControl = ParentControl;
                    info.isCreateCR = dlg.createCR;

                    IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, FilesystemUIResources.SearchingThroughProjectAreas);
                    OperationRunner<AssociateChangeRequestInfo, PickerInfo> runner = new OperationRunner<AssociateChangeRequestInfo, PickerInfo>(progressViewer);
                    runner.IsBlocking = true;
                    // Chains a second blocking run: GetOslcPicker builds the picker description,
                    // and GetChangeRequest shows it and builds the operation.
                    runner.Run(GetOslcPicker, info, GetChangeRequest);
                }
		}

		/// <summary>
		/// Returns null when there is no consumer repository URI or when the repository is not
		/// logged in after validation. Otherwise it returns whatever ParseXML makes of the service
		/// document at the DTO's ProjectLinkTargetServiceUrl.
		/// </summary>
		private static PickerInfo GetOslcPicker(AssociateChangeRequestInfo argument, IProgressMonitor monitor)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.GeneralProgressMessage, 100);

				string backingServiceURI = argument.ConsumerRepoUri != null ? argument.ConsumerRepoUri : string.Empty;
				if (!string.IsNullOrEmpty(backingServiceURI))
				{
					IProgressViewer progressViewer = new VsStatusbarProgressViewer(argument.ParentControl, string.Format(FilesystemUIResources.LoggingIntoRepository, backingServiceURI));
					// Validation may prompt for login, so its progress is shown on the status bar
					// with the repository URI.
					ITeamRepository repo = RepositoryConnectionUtils.ValidateRepositoryConnection(argument.ParentControl, backingServiceURI, progressViewer);
					if (repo != null && com.ibm.team.repository.common.TeamRepositoryState.STATE_LOGGED_IN == repo.State)
					{
						byte[] content = GetContentFromURI(argument.ParentControl, repo, argument.Dto.ProjectLinkTargetServiceUrl);
                        return ParseXML(content, argument.isCreateCR, argument.ParentControl);
					}
					else
					{
						return null;
					}
				}

				return null;
			}
			finally
			{
				monitor.Done();
			}
		}
				
		/// <summary>
		/// A null picker or an empty PickerURL ends the flow with an information message. In that
		/// case the operation field is not set.
		/// </summary>
		private void GetChangeRequest(AssociateChangeRequestInfo argument, PickerInfo pickerInfo, bool iscanceled, Exception exception)
        {
			if (iscanceled)
			{
				return;
			}

			if (exception != null)
			{
				ExceptionHandler.HandleException(FilesystemUIResources.AssociateChangeRequest, FilesystemUIResources.GeneralFailedMessage, exception);
				return;
			}

			if (pickerInfo == null || string.IsNullOrEmpty(pickerInfo.PickerURL))
			{
				MessageDialog.Info(null, FilesystemUIResources.AssociateChangeRequest, FilesystemUIResources.ErrorFetchingChangeRequestLink);
				return;
			}

			// When creating, the title comes from the service document. When selecting, a fixed
			// resource title is used.
			OSLCPicker pd = new OSLCPicker(null, argument.isCreateCR ? pickerInfo.Title : FilesystemUIResources.SelectChangeRequestTitle, pickerInfo.Width, pickerInfo.Height);
			pd.ShowPicker(pickerInfo.PickerURL);

			List<Arguments.OslcData> oslcLinks = new List<Arguments.OslcData>();
			Arguments arg = new Arguments();
			// These per-change-set arrays are built from the same wrapper order, so index i in
			// ChangesetIDs, changesetUri and changesetComment refers to the same change set.
			arg.SourceRepo     = GetRepositoryURL();
			List<string> changesets = GetChangeSetIDs();
			arg.ChangesetIDs   = changesets != null ? changesets.ToArray() : null;
			arg.parent		   = ParentControl;
			List<string> uris  = GetChangeSetURIs();
			arg.changesetUri   = uris != null ? uris.ToArray() : null;
			List<string> comments = GetChangeSetComments();
			arg.changesetComment = comments != null ? comments.ToArray() : null;

			IGenericWebService webservice = null;
			if (!string.IsNullOrEmpty(argument.ConsumerRepoUri))
			{
				ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.ConsumerRepoUri));
				webservice = manager.GetGenericContentInterface();
			}

			// The operation is created only when the picker was confirmed and returned a selection
			// list.
			if (pd.DialogResult == true)
			{
				if (pd.SelectedElements != null)
				{
					foreach (OSLCPicker.PickerResult selected in pd.SelectedElements)
					{
					  string repoUri = null;
					  string repoId = null;
						try
						{
							if (webservice != null)
							{
								// Each selected item's repository details are requested in OSLC
								// 2.0 XML form, asking only for its rtc_cm:repository property.
								webservice.setAcceptHeader("application/xml");
								webservice.setOslcVersion("2.0");
								XmlDocument repodoc = new XmlDocument();
								repodoc.XmlResolver = null;
								repodoc.Load(new MemoryStream(webservice.getContent(selected.URL + "?oslc.properties=rtc_cm:repository{*}")));
								XmlNodeList nlist = repodoc.GetElementsByTagName("rtc_cm:Repository");
								// Only the first rtc_cm:Repository element is read. Its rtc_cm:id
								// child gives the repository ID, and its rtc_cm:publicUri
								// rdf:resource attribute, when present, gives the repository URL.
								XmlNode repoNode = nlist[0];
								if (repoNode != null)
								{
								    repoId = repoNode["rtc_cm:id"].FirstChild.Value;
									if (repoNode["rtc_cm:publicUri"] != null)
									{
										repoUri = repoNode["rtc_cm:publicUri"].GetAttribute("rdf:resource");
									}
								}
							}
						}
						catch(Exception ex)
						{
							// A failed lookup is only traced, and the link is still added below
							// with null repository ID and URL.
							RTCTrace.Msg(TraceLevel.Error, ex);
						}
						finally
						{
							// Puts the shared web service back to OSLC 1.0 after each item's 2.0
							// request.
							webservice.setOslcVersion("1.0");
						}
						Arguments.OslcData oslcData = new Arguments.OslcData();
						oslcData.Label = selected.Label;
						oslcData.OslcLink = selected.URL;
						oslcData.repoId = repoId;
						oslcData.repoUrl = repoUri;
						oslcLinks.Add(oslcData);
                    }
					arg.OslcLinks = oslcLinks.ToArray();

					operation = new AssociateChangeRequestOperation(arg);
				}
			}
		}

		/// <summary>
		/// Returns null when there are no wrappers.
		/// </summary>
		private string GetRepositoryURL()
		{
			if (csWrappers != null && csWrappers.Length > 0)
			{
				return csWrappers[0].RepositoryURL;
			}
			return null;
		}

		/// <summary>
		/// Returns null for no wrappers, and otherwise one ID per wrapper in array order.
		/// </summary>
		private List<string> GetChangeSetIDs()
		{
			if (csWrappers != null && csWrappers.Length > 0)
			{
				List<string> items = new List<string>(csWrappers.Length);
				foreach (ChangeSetWrapper wrapper in csWrappers)
				{
					items.Add(wrapper.ChangeSetId);
				}
				
				return items;
			}
			
			return null;
		}
		
        private List<string> GetChangeSetURIs()
        {
            if (csWrappers != null && csWrappers.Length > 0)
            {
                List<string> items = new List<string>(csWrappers.Length);
                foreach (ChangeSetWrapper wrapper in csWrappers)
                {
                    // The web URI of each wrapper, in the same order as GetChangeSetIDs.
                    items.Add(wrapper.GetWebURI());
                }

                return items;
            }

            return null;
        }

        private List<string> GetChangeSetComments()
        {
            if (csWrappers != null && csWrappers.Length > 0)
            {
                List<string> items = new List<string>(csWrappers.Length);
                foreach (ChangeSetWrapper wrapper in csWrappers)
                {
                    // The comment of each wrapper, in the same order as the ID and URI lists.
                    items.Add(wrapper.ChangeSetComment);
                }

                return items;
            }

            return null;
        }

		/// <summary>
		/// Returns the item IDs of the project areas connected to the repository, or null when
		/// there are none. GetChangeRequestInfo skips the REST query when it gets null.
		/// </summary>
		private static string[] GetConnectedProjectAreas(string repoURI)
		{
			ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(repoURI);
			List<ProjectAreaWorkingCopy> projectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas(repo);
			if (projectAreas == null || projectAreas.Count == 0)
			{
				return null;
			}
			
			List<string> items = new List<string>(projectAreas.Count);
			foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
			{
				items.Add(projectArea.DTO.ItemId);
			}
			
			return items.ToArray();
		}

		/// <summary>
		/// Returns true only for a non-empty array whose first URL is non-empty and equal to every
		/// other wrapper's URL. For example, URLs A, A, B give false, and an empty first URL gives
		/// false.
		/// </summary>
		private static bool AreUnderRepository(ChangeSetWrapper[] wrappers)
		{
			if (wrappers != null && wrappers.Length > 0)
			{
				String repoURL = wrappers[0].RepositoryURL;
				if (!string.IsNullOrEmpty(repoURL))
				{
					foreach (ChangeSetWrapper wrapper in wrappers)
	                {
						if (!string.Equals(repoURL, wrapper.RepositoryURL))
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
		/// A TeamRepositoryException hands over to the authenticated fetch. Any other failure is
		/// shown on the UI thread through the parent's dispatcher, traced, and turned into an empty
		/// array.
		/// </summary>
		private static byte[] GetContentFromURI(DependencyObject parent, ITeamRepository repository, string uri)
		{
		    IXMLContentService service = GetXmlContentService(repository);
		    try
		    {
				return service.getContent(uri);
			}
			catch (TeamRepositoryException)
			{
				return GetAuthenticatedUri(parent, repository, uri);
			}
			catch (Exception e)
			{
				parent.Dispatcher.Invoke(new ThreadStart(() =>
				{
					ExceptionHandler.HandleException(parent, FilesystemUIResources.AssociateChangeRequest, FilesystemUIResources.ErrorAssociateChangeRequest, e);
				}));
				RTCTrace.Msg(TraceLevel.Error, e);
			}

			return new byte[0];
		}

		private static IXMLContentService GetXmlContentService(ITeamRepository repository)
		{
			ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
			return manager.GetXmlContentInterface();
		}

		/// <summary>
		/// Shows a browser dialog at the OAuth URI and returns the cookie it captured. Callers
		/// reach it through the parent's dispatcher.
		/// </summary>
		private static string showPickerInUIThread(string oauthUri)
		{
			WebBrowserDialog wbd = new WebBrowserDialog();
			wbd.show(oauthUri);
			return wbd.ResultCookie;
		}

        /// <summary>
        /// WinINet cookie lookup, used by TryGetStoredCookie first to learn the buffer size and
        /// then to read the cookie.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetCookie", SetLastError = true)]
        public static extern bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size);

		/// <summary>
		/// Fetches the content through the repository's proxy URL, which is the repository URI
		/// followed by proxy?uri= and the target URI. It tries, in order, the cookie cached in
		/// ChangeRequestCookieMap, a WinINet stored cookie, a plain fetch, and an OAuth login. It
		/// returns an empty array when none of them yields data.
		/// </summary>
		private static byte[] GetAuthenticatedUri(DependencyObject parent, ITeamRepository repository, string uri)
		{
			ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
			IGenericWebService service = manager.GetGenericContentInterface();
			string url = repository.ConnectionInfo.RepositoryURI + "proxy?uri=" + uri;
			string oauthUri = null;
			byte[] result = new byte[0];
			string cookie = string.Empty;

			// check the cookies first
			ChangeRequestCookieMap.map.TryGetValue(url, out cookie);
			result = TryGetResponse(service, cookie, uri, url);

			// An empty result means the cached cookie is missing or no longer works, so its entry
			// is dropped before the next attempt.
			if (result.Length == 0)
			{
				ChangeRequestCookieMap.map.Remove(url);
			}
			else
			{
				return result;
			}

			// check the cookie jar next
			cookie = TryGetStoredCookie(uri);
            result = TryGetResponse(service, cookie, uri, url);
			if (result.Length > 0)
			{
				// Add cannot meet an existing key here, because any entry for url was removed
				// above.
				ChangeRequestCookieMap.map.Add(url, cookie);
				return result;
			}

            // next see if we can get this new way
			try
			{
				return service.getContent(url);
			}
			catch (OSLCTeamRepositoryException e)
			{
				// The plain fetch may fail with the OAuth login URL in the X-jazz-web-oauth-url
				// header. Other exception types are not caught here and propagate to the caller.
				oauthUri = e.httpResponse.Headers.Get("X-jazz-web-oauth-url");
			}

			if (string.IsNullOrEmpty(oauthUri))
			{
				return new byte[0];
			}
			
			// The browser login must run on the UI thread. Invoke blocks until it closes, so
			// cookie is set before the retry below.
			parent.Dispatcher.Invoke(DispatcherPriority.Input, (ThreadStart)delegate
			{
				cookie = showPickerInUIThread(oauthUri);
			});
			
			result = TryGetResponse(service, cookie, uri, url);
			if (result.Length == 0)
			{
				// final attempt (use the old way)
				string token = ChangeRequestUtils.GetOAuthTokens(oauthUri, cookie);
				result = ChangeRequestUtils.GetData(repository.ConnectionInfo.RepositoryURI, uri, token, "text/xml");
			}

			if (result.Length > 0)
			{
				// The indexer overwrites any existing entry, so the cookie that worked is kept for
				// later calls with the same proxy URL.
				ChangeRequestCookieMap.map[url] = cookie;
			}

			return result;
		}

		private static string TryGetStoredCookie(string uri)
		{
			int dwSize = 0;
			int dwIndex = 0;
			StringBuilder szCookies = new StringBuilder(dwSize);
			Uri url = new Uri(uri);
			// Splitting on the absolute path leaves the scheme and authority as the first part.
			string[] urlParts = uri.Split(new string[] {url.AbsolutePath}, System.StringSplitOptions.RemoveEmptyEntries);
			string key = urlParts[0];
			do
			{
				try
				{
				   // Called with a zero-sized buffer, so the call only reports the needed size in
				   // dwSize.
				   InternetGetCookie(key, null, szCookies, ref dwSize);
				}
				catch (Exception) {}
				if (dwSize == 0)
				{
					key += url.Segments[dwIndex ++];
				}
			} while (dwSize < 1 && dwIndex != url.Segments.Length);
	
			if (dwSize > 0) 
			{
				szCookies = new StringBuilder(dwSize);
				// Second call, now with a buffer of the reported size, reads the cookie text.
				InternetGetCookie(key, null, szCookies, ref dwSize);
				return szCookies.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns an empty array without any request when the cookie or either URI is empty.
		/// Otherwise it sends the cookie with a text/xml Accept header, first to the direct URI and
		/// then to the proxy URI. Failures of the direct request are ignored, and failures of the
		/// proxy request are traced.
		/// </summary>
		private static byte[] TryGetResponse(IGenericWebService service, string cookie, string uri, string proxyQualifiedUri)
		{
			byte[] result = new byte[0];
			if (string.IsNullOrEmpty(cookie) || string.IsNullOrEmpty(uri) || string.IsNullOrEmpty(proxyQualifiedUri))
			{
				return result;
			}

			service.setAcceptHeader("text/xml");
			service.setCookie(cookie);
			try
			{
				result = service.getContent(uri);
				return result;
			}
			catch (Exception) {}

			try
			{
				result = service.getContent(proxyQualifiedUri);
			}
			catch (Exception e)
			{
				RTCTrace.Msg(TraceLevel.Error, e);
			}
			return result;
		}

		/// <summary>
		/// Must run on the UI thread because it shows a modal dialog. It returns the chosen dialog
		/// element, or null when the dialog is cancelled or nothing is selected.
		/// </summary>
		private static XmlElement GetCRType(List<SelectionListItem> items)
        {
			SimpleSelectionDialog dlg = new SimpleSelectionDialog(null, FilesystemUIResources.SelectChangeRequestType, items, 300, 300);
            WPFUtil.ShowModalDialog(dlg);

			if (dlg.DialogResult == true && dlg.GetSelectedItem() != null)
            {
				return dlg.GetSelectedItem().Handle as XmlElement;
            }
			return null;
		}

		/// <summary>
		/// Holds the web picker's address, title and hinted size in pixels, as read from the
		/// service document.
		/// </summary>
		private class PickerInfo
		{
			public string PickerURL;
			public string Title;
			public int Width;
			public int Height;

			public PickerInfo()
			{
			}
		}

        /// <summary>
        /// Needs exactly one oslc_cm:changeRequests element, and returns null otherwise. Any parse
        /// or lookup failure is traced and also gives null, which GetChangeRequest reports as a
        /// failure to fetch the link.
        /// </summary>
        private static PickerInfo ParseXML(byte[] xmlDoc, bool isCreateCR, DependencyObject parent)
        {
			try
			{
				XmlDocument creationServiceDoc = new XmlDocument();
				creationServiceDoc.XmlResolver = null;
				creationServiceDoc.Load(new MemoryStream(xmlDoc));

	            XmlNodeList nlist = creationServiceDoc.GetElementsByTagName("oslc_cm:changeRequests");
				if (nlist.Count == 1)
				{
					XmlElement root = nlist[0] as XmlElement;
					XmlNodeList dlgList;
					if (isCreateCR)
						dlgList = root.GetElementsByTagName("oslc_cm:creationDialog");
					else
						dlgList = root.GetElementsByTagName("oslc_cm:selectionDialog");

					XmlElement pickerElm = null;
					if (isCreateCR == false)
					{
						// by convention either we will have one selection recommended
						// or a creation recommended or both or none
						foreach (object node in dlgList)
						{
							if (node is XmlElement)
							{
								XmlElement dialogue = node as XmlElement;
								// If several selection dialogs are marked default, the last one in
								// document order wins. If none is marked, pickerElm stays null and
								// the method returns null.
								if (dialogue.GetAttribute("oslc_cm:default").Equals("true", StringComparison.InvariantCultureIgnoreCase))
								{
									pickerElm = dialogue;
								}
							}							
						}
					}
					else
					{
						// let user select among multiple types
						// create the items based on result array
						List<SelectionListItem> items = new List<SelectionListItem>(dlgList.Count);
                        foreach (object node in dlgList)
			            {
							if (node is XmlElement)
							{
				                // Each creation dialog is listed under its first dc:title, with
				                // the element kept as the handle.
				                items.Add(new SelectionListItem((node as XmlElement).GetElementsByTagName("dc:title")[0].InnerText, node));
							}
			            }

						// show dialog
				        parent.Dispatcher.Invoke(DispatcherPriority.Input, (ThreadStart) delegate
				        {
		    			    pickerElm = GetCRType(items);
   				        });
					}

					if (pickerElm != null)
					{
						PickerInfo info = new PickerInfo();
						XmlNodeList elementList = pickerElm.GetElementsByTagName(@"oslc_cm:url");
						// Uses the first oslc_cm:url and first dc:title under the chosen dialog
						// element.
						info.PickerURL = elementList[0].InnerText;
						info.Title = pickerElm.GetElementsByTagName(@"dc:title")[0].InnerText;

						// Get hinted size
						info.Width = GetValue(pickerElm.GetAttribute(@"oslc_cm:hintWidth"));
						info.Height = GetValue(pickerElm.GetAttribute(@"oslc_cm:hintHeight"));
						return info;
					}
				}
			}
			catch (Exception e)
			{
				RTCTrace.Msg(TraceLevel.Error, @"Error parsing service document");
				RTCTrace.Msg(TraceLevel.Error, e);
			}
			return null;
        }

		/// <summary>
		/// Parses a hint such as 640px into 640. Anything without the px suffix, anything
		/// unparsable, and anything under 500 gives 500, so 300px becomes 500 and 50% becomes 500.
		/// </summary>
		private static int GetValue(string size)
		{
			int value = 500;
			if (!string.IsNullOrEmpty(size) && size.EndsWith(@"px"))
			{
				if (!int.TryParse(size.Substring(0, size.Length - 2), out value) || value < 500)
				{
					value = 500;
				}
			}
			return value;
		}
	}
}
