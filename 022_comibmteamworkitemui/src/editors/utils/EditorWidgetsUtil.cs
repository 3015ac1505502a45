/*
 * Opens hyperlinks clicked in work item editors, and finds controls in the WPF visual tree of
 * editor slots. A link URI is first matched to a repository the client already manages. If that
 * repository's connection validates to a logged-in state, the last three path segments decide
 * whether a work item editor opens by numeric id or by item oid. Any other URI, or a repository
 * that is missing or not logged in, is sent to the web UI provider instead. The link-opening
 * methods catch exceptions internally and trace their messages.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Linq;
using System.Windows.Threading;
using System.Diagnostics;

using com.ibm.team.repository.common;

using com.ibm.team.repository.client;


using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.utils;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.web.internalimpl;

namespace com.ibm.team.workitem.ui.editors.utils
{
    /// <summary>
    /// This class consolidates utility methods intended for Editor and Widget operations.
    /// </summary>
    public class EditorWidgetsUtil
    {
        /// <summary>
        /// When this path segment is third from the end of a work item URI, the last segment is a
        /// numeric work item id.
        /// </summary>
        private const string ResourceCode_Id = "itemName";
        /// <summary>
        /// When this path segment is third from the end, the last segment is an item id string
        /// rather than a number.
        /// </summary>
        private const string ResourceCode_ItemId = "itemOid";
        /// <summary>
        /// These service names are expected second from the end of the URI path.
        /// </summary>
        private const string WorkItem_Service = "com.ibm.team.workitem.WorkItem";
        private const string Attachment_Service = "com.ibm.team.workitem.Attachment";

        public static System.Windows.Controls.Label GetLabelControl(System.Windows.Controls.ItemsControl slotControl, DetailsAttribute attribute)
        {
            // ContainerFromItem yields null when no container has been generated for the
            // attribute, for example before layout or under virtualization, so null is returned
            // without searching.
            DependencyObject itemContainer = slotControl.ItemContainerGenerator.ContainerFromItem(attribute);
            if (itemContainer != null)
            {
                return FindVisualChild<Label>(itemContainer);
            }
            return null;
        }

        public static void OnHyperLinkClickOnFlowDocument(object sender, RoutedEventArgs e)
        {

            // Only clicks whose original source is a Hyperlink are handled, and other sources are
            // ignored. A hyperlink without a NavigateUri is skipped inside the try.
            Hyperlink hyperlink = e.OriginalSource as Hyperlink;
            if (hyperlink == null) {
                return;
            }
            Uri navUri = hyperlink.NavigateUri;
            try
            {
                if (navUri != null)
                {
                    // Opening is handed to OpenArtifactUtil with the sender as the owning element,
                    // and any exception it raises is traced, not rethrown.
                    OpenArtifactUtil.OpenArtifact(sender as DependencyObject, navUri.ToString());
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, ex.Message);
            }
        }

        public static void OnHyperLinkClickOnFlowDocument(DependencyObject control, Uri navUri)
        {
            try
            {
                // A null navUri makes this call throw, which lands in the catch below and is only
                // traced.
                ITeamRepository repository = GetConnectedRepositoryForUri(navUri.ToString());
                if (repository == null)
                {
                    // The URI is not from a managed repository, so it opens in the web UI, and the
                    // null check below skips the editor path.
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(navUri);
                }


                if (repository != null)
                {
                    // Validation may return a different repository or null, so the result is
                    // checked again before its state is tested.
                    repository = RepositoryConnectionUtils.ValidateRepositoryConnection(control, repository.ConnectionInfo.RepositoryURI);

                    if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        HandleOpeningUriLink(control, repository, navUri);
                    }                
                    else
                    {
                        VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(navUri);
                    }
                }                
            }   
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Searches depth-first, testing each child before searching its own subtree, and returns
        /// the first match in that order. Returns null if depObj is null or nothing matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }

        private static void HandleOpeningUriLink(DependencyObject dependencyObject, ITeamRepository repository, Uri navUri)
        {
            try
            {
                if (navUri != null)
                {
                    // Example: ".../itemName/com.ibm.team.workitem.WorkItem/42" split on '/' ends
                    // with "itemName", the service name and "42". The length check guarantees
                    // those last three indices exist.
                    String[] navUriParts = navUri.ToString().Split(new char[] { '/' });
                    if (navUriParts.Length > 3)
                    {
                        string processArea = navUriParts[navUriParts.Length - 2];
                        string resourceCode = navUriParts[navUriParts.Length - 3];

                        if (WorkItem_Service.Equals(processArea))
                        {
                            if (ResourceCode_Id.Equals(resourceCode))
                            {
                                int workItemId;
                                // A non-numeric last segment under itemName falls through to the
                                // web URL at the end.
                                if (Int32.TryParse(navUriParts[navUriParts.Length - 1], out workItemId))
                                {
                                    WorkItemEditorProviderUtil.OpenWorkIteminEditor(dependencyObject, repository, workItemId);
                                    return;
                                }
                            }
                            else if (ResourceCode_ItemId.Equals(resourceCode))
                            {
                                string workItemoid = navUriParts[navUriParts.Length - 1];
                                
                                //fix for defect 219328 and 100157161                                
                                //It's ugly; but we can not change Client side code to flip oid query parameter.
                                if (workItemoid.Contains("?") && workItemoid.IndexOf('?') > 1)
                                {
                                    workItemoid = workItemoid.Substring(0, workItemoid.IndexOf('?'));
                                }                                
                                
                                WorkItemEditorProviderUtil.OpenWorkIteminEditor(dependencyObject, repository, workItemoid);
                                return;
                            }
                        }
                    }
                    // This line is reached for any other service or resource segment, for URIs
                    // that are too short, and for unparsable ids, so the link still opens in the
                    // browser.
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(navUri);
                }
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Error, exception.Message);
            }
        }

        
        /// <summary>
        /// Uses the same segment test as HandleOpeningUriLink but also accepts the attachment
        /// service, so attachment URIs pass here yet are opened on the web by that handler. Null or
        /// empty input returns false.
        /// </summary>
        public static bool OpenUrl_CanOpenUrl(string navUri)
        {
            if (!String.IsNullOrEmpty(navUri))
            {
                String[] navUriParts = navUri.ToString().Split(new char[] { '/' });
                if (navUriParts.Length > 3)
                {
                    string processArea = navUriParts[navUriParts.Length - 2];
                    string resourceCode = navUriParts[navUriParts.Length - 3];

                    return (WorkItem_Service.Equals(processArea) || Attachment_Service.Equals(processArea)) && (ResourceCode_Id.Equals(resourceCode) || ResourceCode_ItemId.Equals(resourceCode));
                }
            }
            return false;
        }
        

        public static bool OpenUrl_OpenUrl(DependencyObject dependencyObject, string uriString)
        {           
			try
            {
                // An invalid string makes the Uri constructor throw, and that is the path that
                // returns false.
                Uri navUri = new Uri(uriString);
                ITeamRepository repository = GetConnectedRepositoryForUri(uriString);


                if (repository != null)
                {
                     repository = RepositoryConnectionUtils.ValidateRepositoryConnection(dependencyObject, repository.ConnectionInfo.RepositoryURI);
                     if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                     {
                         HandleOpeningUriLink(dependencyObject, repository, navUri);
                         // True means an open was attempted. HandleOpeningUriLink traces its own
                         // errors, so a failure inside it still returns true.
                         return true;
                     }
                }

                VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(navUri);
                return true;
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// this method is used to check if url belongs to a repository to which client is currently connected.
        /// This method doesn't take care of case where repository to which client is connected is not logically a valid resource
        /// </summary>
        static ITeamRepository GetConnectedRepositoryForUri(string uri)
        {
            ITeamRepository repo;

            // The out repository is returned only when the call reports true and the repository is
            // non-null. Every other case yields null.
            if (TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(uri, out repo))
            {
                if (repo != null)
                {
                    return repo;
                }
            }
            return null;
        }

        /// <summary>
        /// CheckStringEndForSlash 
        /// </summary>
        /// <param name="urlString">Url string to be checked for "/" at the end</param>
        /// <returns>string with endslash</returns>

        static string CheckStringEndForSlash(string urlString)
        {
            if (string.IsNullOrEmpty(urlString))
                return urlString;
            if (urlString.EndsWith("/"))
                return urlString;
            else
                return (urlString + "/");
        }
    }
}
