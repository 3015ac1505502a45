/*
 * Routes requests to show work item, project and attachment pages either to the system's default
 * browser, when the user preference asks for it, or to Visual Studio web tool windows supplied by
 * a global shell service. Before opening a new tool window it tries to bring forward one that
 * already shows the location. For a work item it may instead repoint an open work item window from
 * the same project area by replacing the id at the end of that window's URL. When a work item
 * location comes without a project area, the area is fetched in the background by an
 * OperationRunner, and a callback then reuses or opens a window. Links naming a work item by
 * itemName or itemOid open in the work item editor when the repository is logged in, and otherwise
 * fall back to the web view.
 */
using System;
using System.Diagnostics;
using System.Text;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.web;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui;
using com.ibm.team.workitem.ui.editors.utils;

namespace com.ibm.team.workitem.ui.web.internalimpl
{
    /// <summary>
    /// One shared instance, created on first access, that keeps the Visual Studio web UI service it
    /// looked up in its constructor.
    /// </summary>
    internal class VisualStudioWorkItemWebUIProvider : IWorkItemWebUIProvider
    {
        public static VisualStudioWorkItemWebUIProvider Instance
        {
            get
            {
                // The instance is created on the first read of this property and stored in the
                // static field for every later call.
                return instance ?? (instance = new VisualStudioWorkItemWebUIProvider());
            }
        }

        private VisualStudioWorkItemWebUIProvider()
        {
            // The service is looked up once here and reused by every method below; `as` yields
            // null when the registered service does not implement this interface.
            webUIProvider = Package.GetGlobalService(typeof(SWebUIProvider)) as IVisualStudioWebUIProvider;
        }

        /// <summary>
        /// Handles a plain Uri by exact comparison of AbsoluteUri strings with each open window's
        /// displayed URL, unlike the Location overloads, which match on substrings.
        /// </summary>
        public void OpenWebURL(Uri webUrl)
        {
        	// The preference is read on every call, so a change takes effect on the next open
        	// without recreating the singleton.
        	if(ClientEnvironment.CurrentPreferenceProvider.UseExternalBrowser)
        	{
                BrowserUtil.OpenInDefaultBrowser(webUrl);
                return;  
            }
                
            ToolWindowPane[] toolWindows = webUIProvider.GetWebUIToolWindows();
            foreach (ToolWindowPane toolWindow in toolWindows)
            {
                // Panes may be null or have no frame yet; such panes are skipped rather than
                // shown.
                if (toolWindow != null && toolWindow.Frame != null)
                {
                    // Every usable pane is assumed to be a WebUIToolWindow; any other pane type
                    // makes this direct cast throw, and this overload has no catch.
                    WebUIToolWindow vsWindow = (WebUIToolWindow)toolWindow;
                    Uri displayedUrl = vsWindow.GetCurrentUriDisplayed();
                    if (displayedUrl != null && displayedUrl.AbsoluteUri.Equals(webUrl.AbsoluteUri))
                    {
                        // If showing this window fails, the loop keeps looking, because another
                        // window may show the same URL.
                        bool status = ShowToolWindow(toolWindow);
                        if (status)
                        {
                            return;
                        }
                    }
                }
            }

            // Reached only when no open window with this exact URL could be shown.
            webUIProvider.OpenWebURL(webUrl.AbsoluteUri);
        }

        /// <summary>
        /// Opens with reuse enabled by default; the same preference check repeats in the overload
        /// it calls.
        /// </summary>
        public void OpenWebURL(Location location)
        {
        	if(ClientEnvironment.CurrentPreferenceProvider.UseExternalBrowser)
        	{
                BrowserUtil.OpenInDefaultBrowser(location.WebURL);
                return;  
            }

            OpenWebURL(location, true);
        }

        /// <summary>
        /// Tries an open window that already matches the location. For a ResourceLocation it then
        /// fetches the project area in the background, and for any other location it opens a new
        /// window. Exceptions are traced as warnings rather than passed to the caller.
        /// </summary>
        public void OpenWebURL(Location location, bool reuseExistingToolWndow)
        {
        	if(ClientEnvironment.CurrentPreferenceProvider.UseExternalBrowser)
        	{
                BrowserUtil.OpenInDefaultBrowser(location.WebURL);
                return;  
            }

            try
            {
                if (reuseExistingToolWndow)
                {
                    // find a tool window with same url
                    if (FoundMatchingToolWindow(location))
                    {
                        return;
                    }
                    
                    // The project area is not known here, so GetProjectArea runs under the runner
                    // with a hidden progress viewer and FindOrCreateToolWindow receives its
                    // result; this method returns before any window appears.
                    if (location is ResourceLocation)
                    {
						ResourceLocation resourceLocation = (ResourceLocation)location;
    					HiddenProgressViewer progressViewer = new HiddenProgressViewer();
    					OperationRunner<ResourceLocation, ProjectAreaWorkingCopy> runner = new OperationRunner<ResourceLocation, ProjectAreaWorkingCopy>(progressViewer);
    					runner.Run(GetProjectArea, resourceLocation, FindOrCreateToolWindow);
                    }
                    else
                    {
                        // just launch a new tool window
                        webUIProvider.OpenWebURL(location.WebURL.AbsoluteUri);
                    }
                }
                else
                {
                    // just launch a new tool window
                    webUIProvider.OpenWebURL(location.WebURL.AbsoluteUri);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "WebUIProvider::OpenWebURL : error - " + e);
            }
        }

        /// <summary>
        /// Same defaulting as the Location overload: reuse is on unless the caller asks otherwise.
        /// </summary>
        public void OpenWebURL(ResourceLocation location, ProjectAreaWorkingCopy projectArea)
        {
        	if(ClientEnvironment.CurrentPreferenceProvider.UseExternalBrowser)
        	{
                BrowserUtil.OpenInDefaultBrowser(location.WebURL);
                return;  
            }

            OpenWebURL(location, projectArea, true);
        }

        /// <summary>
        /// With a known project area the order is: a window showing the same location, then a
        /// window of the same project area repointed to this item, then a new window. A null area
        /// falls back to the Location overload, which fetches the area itself.
        /// </summary>
        public void OpenWebURL(ResourceLocation location, ProjectAreaWorkingCopy projectArea, bool reuseExistingToolWndow)
        {
        	if(ClientEnvironment.CurrentPreferenceProvider.UseExternalBrowser)
        	{
                BrowserUtil.OpenInDefaultBrowser(location.WebURL);
                return;  
            }
            
            if (projectArea != null)
            {
                try
                {
                    if (reuseExistingToolWndow)
                    {
                        // find a tool window with same url
                        if (FoundMatchingToolWindow(location))
                        {
                            return;
                        }
                        
                        // find a tool window that we can reuse based on the project area
                        if (FoundReusableToolWindow(location, projectArea))
                        {
                            return;
                        }
                    
                        // just launch a new tool window
                        webUIProvider.OpenWebURL(location.WebURL.AbsoluteUri);
                    }
                    else
                    {
                        // just launch a new tool window
                        webUIProvider.OpenWebURL(location.WebURL.AbsoluteUri);
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "WebUIProvider::OpenWebURL with ResourceLocation : error - " + e);
                }
            }
            else
            {
                // With no project area, the Location overload fetches it in the background because
                // this location is a ResourceLocation.
                OpenWebURL(location, reuseExistingToolWndow);
            }
        }

        /// <summary>
        /// Splits the link on '/' and checks the second-to-last segment for the work item or
        /// attachment service and the third-to-last for itemName or itemOid. For example,
        /// ".../itemName/com.ibm.team.workitem.WorkItem/42" passes, and the last segment is not
        /// checked here. Links with three or fewer segments, null or empty links are rejected.
        /// </summary>
        public bool OpenUrl_CanOpenUrl(string navUri)
        {
			if (!string.IsNullOrEmpty(navUri))
			{
	            String[] uris = navUri.ToString().Split('/');
	            if (uris.Length > 3)
	            {
	                String service = uris[uris.Length - 2];
	                String resource = uris[uris.Length - 3];
	                return  (WorkItem_Service.Equals(service) || Attachment_Service.Equals(service)) &&
	                    (ResourceCode_Id.Equals(resource) || ResourceCode_ItemId.Equals(resource));
	            }
			}
            return false;
        }

        /// <summary>
        /// Returns true whether the link opens in the editor or in the web view, and false only
        /// when an exception is caught, for example from a URI string that cannot be parsed.
        /// </summary>
        public bool OpenUrl_OpenUrl(System.Windows.DependencyObject dependencyObject, string uriString)
        {
            try
            {
                Uri uri = new Uri(uriString);
                ITeamRepository repository = EditorWorkItemUtils.GetConnectedRepositoryForUri(uriString);
                if (repository != null)
                {
                    // The connection found for the URI is checked again against its repository
                    // URI, and the result replaces it; a null result sends the link to the web
                    // view below.
                    repository = RepositoryConnectionUtils.ValidateRepositoryConnection(dependencyObject, repository.ConnectionInfo.RepositoryURI);
                }

                if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    HandleOpeningUriLink(dependencyObject, repository, uri);
                    return true;
                }
                else
                {
                    // Goes through the provider currently registered in the client environment,
                    // not necessarily this instance.
                    WorkItemClientUIEnvironment.CurrentWorkItemWebUIProvider.OpenWebURL(uri);
                    return true;
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Opens a work item link in the editor when its segments name the work item service with
        /// itemName or itemOid. Attachment links, short links, other services and non-numeric
        /// itemName ids fall through to the web view at the end.
        /// </summary>
        public void HandleOpeningUriLink(System.Windows.DependencyObject dependencyObject, ITeamRepository repository, Uri navUri)
        {
            try
            {
                if (navUri != null)
                {
                    String[] uris = navUri.ToString().Split('/');
                    if (uris.Length > 3)
                    {
                        String service = uris[uris.Length - 2];
                        String resource = uris[uris.Length - 3];

                        //try to open work item in the editor            
                        if (WorkItem_Service.Equals(service))
                        {
                            if (ResourceCode_Id.Equals(resource))
                            {
                                int workItemId;
                                // An itemName id must parse as an int; "42" opens work item 42,
                                // while "42abc" fails and the link goes to the web view instead.
                                if (Int32.TryParse(uris[uris.Length - 1], out workItemId))
                                {
                                    WorkItemEditorProviderUtil.OpenWorkIteminEditor(dependencyObject, repository, workItemId);
                                    return;
                                }
                            }
                            else if (ResourceCode_ItemId.Equals(resource))
                            {
                                string workItemId = uris[uris.Length - 1];
                                // A query string is cut off only when '?' is at index 2 or later,
                                // so "_abc?x=1" becomes "_abc", while a segment with '?' at index
                                // 0 or 1 is passed unchanged.
                                if(workItemId.Contains("?") && workItemId.IndexOf('?') > 1)
                                {
                                    workItemId = workItemId.Substring(0, workItemId.IndexOf('?'));
                                }
                                
                                WorkItemEditorProviderUtil.OpenWorkIteminEditor(dependencyObject, repository, workItemId);
                                return;
                            }
                        }
                    }

                    // Fallback for every link the editor branch did not handle and return from.
                    WorkItemClientUIEnvironment.CurrentWorkItemWebUIProvider.OpenWebURL(navUri);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, e.Message);
            }
        }

        // look for a tool window that displays the Uri location
        // if we find one, just make it visible and give it focus
        // return true if we found such a tool window
        private bool FoundMatchingToolWindow(Location location)
        {
            ToolWindowPane[] toolWindows = webUIProvider.GetWebUIToolWindows();
            foreach (ToolWindowPane toolWindow in toolWindows)
            {
                if (toolWindow != null && toolWindow.Frame != null)
                {
                    WebUIToolWindow vsWindow = (WebUIToolWindow)toolWindow;
                    Uri displayedUrl = vsWindow.GetCurrentUriDisplayed();
                    // Matching here is by substrings of the displayed URL (see LocationMatches);
                    // the first matching window that shows successfully ends the search.
                    if (LocationMatches(displayedUrl, location))
                    {
                        bool status = ShowToolWindow(toolWindow);
                        if (status)
                        {
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }
        
        // look for a tool window that we can reuse based on the project area
        // if we find one, just update its URL and make it visible and give it focus
        // return true if we found such a window
        private bool FoundReusableToolWindow(ResourceLocation location, ProjectAreaWorkingCopy projectArea)
        {
            ToolWindowPane[] toolWindows = webUIProvider.GetWebUIToolWindows();
            foreach (ToolWindowPane toolWindow in toolWindows)
            {
                if (toolWindow != null && toolWindow.Frame != null)
                {
                    WebUIToolWindow vsWindow = (WebUIToolWindow)toolWindow;
                    Uri displayedUrl = vsWindow.GetCurrentUriDisplayed();
                    if (CanReuseToolWindow(displayedUrl, location, projectArea))
                    {
                        WebUIToolWindow webUIToolWindow = (WebUIToolWindow)toolWindow;
                        // The window is repointed before Show is attempted, so it keeps the new
                        // URL even when Show fails and the search continues with the next window.
                        webUIToolWindow.UpdateElementHost(new Uri(GetModifiedUri(displayedUrl, location)));

                        bool status = ShowToolWindow(webUIToolWindow);
                        if (status)
                        {
                            return true;
                        }
                    }
                }               
            }
            
            return false;
        }

        /// <summary>
        /// Runs under the OperationRunner with 200 units of work: 100 for fetching the work item
        /// and 100 for looking up its project area. Returns null when the work item, its attributes
        /// or a non-empty "projectArea" value is missing.
        /// </summary>
        private static ProjectAreaWorkingCopy GetProjectArea(ResourceLocation location, IProgressMonitor monitor)
        {
            ProjectAreaWorkingCopy projectArea = null;
            
            monitor = ProgressMonitorUtil.BeginWork(monitor, "Fetching Project Area", 200);
            try
            {
                IWorkItemClient wiclient = WorkItemClient.DefaultInstance;
                WorkItemDTO workItem = wiclient.GetWorkItemById(location.ItemIdPropertyValue, location.Repository,
                                                                    true, false, false, false, new SubProgressMonitor(monitor, 100));
                ProgressMonitorUtil.CheckCancel(monitor);

                if (workItem != null && workItem.Attributes != null)
                {
                    string projectAreaUUID = string.Empty;
                    AttributeEntry[] attributes = workItem.Attributes;
                    foreach (AttributeEntry entry in attributes)
                    {
                        // Only the first "projectArea" attribute is used; its value is expected to
                        // be a UIItemDTO whose Id is the area's UUID.
                        if (entry.Key.Equals("projectArea"))
                        {
                            projectAreaUUID = ((UIItemDTO)entry.Value).Id;
                            break;
                        }
                    }
                    ProgressMonitorUtil.CheckCancel(monitor);

                    if (!string.IsNullOrEmpty(projectAreaUUID))
                    {
                        // get the project area
                        IProcessClient processClient = ProcessClient.GetInstance();
                    	projectArea = processClient.GetProjectAreaByUUID(location.Repository, projectAreaUUID, new SubProgressMonitor(monitor, 100));
                    }
                }
            }
            finally
            {
                // Completing the monitor in finally keeps progress reporting consistent when the
                // fetch or a cancellation check throws.
                ProgressMonitorUtil.Done(monitor);
            }
            
            return projectArea;
        }
        
        /// <summary>
        /// Callback for the background project area fetch. A cancelled or failed fetch opens
        /// nothing, and so does a null project area. Because the exact-match search ran before the
        /// fetch, only the reuse step and a new window remain.
        /// </summary>
        private void FindOrCreateToolWindow(ResourceLocation location, ProjectAreaWorkingCopy projectArea, bool isCanceled, Exception error)
        {
            if (isCanceled)
            {
                return;
            }
            if (error != null)
            {
                return;
            }
            
            try
            {
                if (projectArea != null && !FoundReusableToolWindow(location, projectArea))
                {
                    // just launch a new tool window
                    webUIProvider.OpenWebURL(location.WebURL.AbsoluteUri);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "WebUIProvider::FindOrCreateToolWindow: error " + e);
            }
        }

        /// <summary>
        /// Requires the location's host name somewhere in the displayed URL. A ProjectLocation
        /// matches when its area name, action and parameter string all appear. A work item
        /// ResourceLocation compares its id with the text after the last key. Other resource types
        /// need both the item id and the query to appear. Any other location type never matches.
        /// </summary>
        private static bool LocationMatches(Uri displayedUrl, Location location)
        {
            if (displayedUrl != null)
            {
                string displayedUrlString = displayedUrl.ToString();
                if (displayedUrlString.Contains(location.HostName))
                {
                    if (location is ProjectLocation)
                    {
                        ProjectLocation projectLocation = (ProjectLocation)location;
                        if (displayedUrlString.Contains(projectLocation.ProjectAreaName) &&
                            displayedUrlString.Contains(projectLocation.ActionName) &&
                            displayedUrlString.Contains(projectLocation.ParameterString))
                        {
                            return true;
                        }
                    }
                    else if (location is ResourceLocation)
                    {
                        ResourceLocation resourceLocation = (ResourceLocation)location;

                        // to view a work item in a web page
                        // workItemId appears after '?id='
                        if (resourceLocation.ItemTypeName.Equals(WorkItem_Service))
                        {
                            string keyString = string.Empty;
                            int lastKeyIndex = -1;
                            // On a viewWorkItem page the id follows the last "id=", so
                            // "...viewWorkItem&id=42" yields "42". This check runs first, so it
                            // wins even when the service name also appears.
                            if (displayedUrlString.Contains("com.ibm.team.workitem.viewWorkItem"))
                            {
                                keyString = "id=";
                                lastKeyIndex = displayedUrlString.LastIndexOf(keyString);
                            }
                            else if (displayedUrlString.Contains(WorkItem_Service))
                            {
                                // For URLs naming the work item service, the id is taken as the
                                // text after the last '/'.
                                keyString = "/";
                                lastKeyIndex = displayedUrlString.LastIndexOf(keyString);
                            }

                            if (lastKeyIndex > -1)
                            {
                                // Everything after the key is taken, so "id=42&x=1" yields
                                // "42&x=1" and does not equal "42".
                                string id = displayedUrlString.Substring(lastKeyIndex + keyString.Length);
                                if (id.Equals(resourceLocation.ItemIdPropertyValue))
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            if (displayedUrlString.Contains(resourceLocation.ItemIdPropertyValue) &&
                                displayedUrlString.Contains(resourceLocation.Query))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Decides whether an open window may be repointed to another work item. Project locations
        /// are never reused. A window on the same host qualifies when it shows a viewWorkItem page
        /// containing the project area's name, or any URL naming the work item service.
        /// </summary>
        private static bool CanReuseToolWindow(Uri displayedUrl, Location location, ProjectAreaWorkingCopy projectArea)
        {
            if (location is ProjectLocation)
            {
                // reusing tool window is only supported for work item locations
                return false;
            }

            if (displayedUrl != null)
            {
                string displayedUrlString = displayedUrl.ToString();
                if (displayedUrlString.Contains(location.HostName))
                {
                    if (location is ResourceLocation)
                    {
                        if (displayedUrlString.Contains("com.ibm.team.workitem.viewWorkItem"))
                        {
                            string projectAreaName = projectArea.DTO.Name;
                            System.Web.HttpUtility.UrlEncode(projectAreaName, Encoding.UTF8);
                            if (displayedUrlString.Contains(projectAreaName))
                            {
                                return true;
                            }
                        }
                        else if (displayedUrlString.Contains(WorkItem_Service))
                        {
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Uses the same key choice as LocationMatches: keeps the URL up to and including the last
        /// "id=" or '/', then appends the new item id. For example, "...&amp;id=42" with id 57
        /// becomes "...&amp;id=57", and anything after the old id is dropped. Without either key,
        /// the location's own web URL is returned.
        /// </summary>
        private static string GetModifiedUri(Uri displayedUrl, ResourceLocation location)
        {
            string keyString = string.Empty;
            int lastKeyIndex = -1;
            string displayedUrlString = displayedUrl.ToString();
            if (displayedUrlString.Contains("com.ibm.team.workitem.viewWorkItem"))
            {
                keyString = "id=";
                lastKeyIndex = displayedUrlString.LastIndexOf(keyString);
            }
            else if (displayedUrlString.Contains(WorkItem_Service))
            {
                keyString = "/";
                lastKeyIndex = displayedUrlString.LastIndexOf(keyString);
            }

            if (lastKeyIndex > -1)
            {
                string newUri = displayedUrlString.Substring(0, lastKeyIndex + keyString.Length);
                newUri += location.ItemIdPropertyValue;
                return newUri;
            }
            else
            {
                return location.WebURL.AbsoluteUri;
            }
        }

        /// <summary>
        /// Shows the pane's frame and reports whether that worked. A failing HRESULT from Show is
        /// turned into an exception by ThrowOnFailure, traced with its type, message and stack, and
        /// reported as false so callers move on to the next window.
        /// </summary>
        private bool ShowToolWindow(ToolWindowPane window)
        {
            bool successfulShow = false;
            if (window != null && window.Frame != null)
            {
                try
                {
                    IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                    ErrorHandler.ThrowOnFailure(windowFrame.Show());
                    successfulShow = true;
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("{0} thrown", e.GetType().Name));
                    RTCTrace.Msg(TraceLevel.Warning, e.Message);
                    RTCTrace.Msg(TraceLevel.Warning, e.StackTrace);
                }
            }
            
            return successfulShow;
        }
        
        /// <summary>
        /// Path segment names compared with the split link segments; string Equals makes these
        /// ordinal, case-sensitive comparisons.
        /// </summary>
        private const string ResourceCode_Id = "itemName";
        private const string ResourceCode_ItemId = "itemOid";

        /// <summary>
        /// Also searched for as a substring of displayed URLs to recognise work item pages.
        /// </summary>
        private const string WorkItem_Service = "com.ibm.team.workitem.WorkItem";
        private const string Attachment_Service = "com.ibm.team.workitem.Attachment";

        /// <summary>
        /// Backing field for Instance; null until the first access.
        /// </summary>
        private static VisualStudioWorkItemWebUIProvider instance;

        /// <summary>
        /// Source of the tool window list and of new web windows for all methods of this class.
        /// </summary>
        private readonly IVisualStudioWebUIProvider webUIProvider;
    }
}
