/*
 * Helpers for showing repository web pages. One method reads the session cookies of a logged-in
 * repository. Two overloads open a URI either in the default browser or through the Visual Studio
 * web UI provider service, depending on the UseExternalBrowser preference.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Media.Media3D;

using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.repository.service.transport.http;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.process.ui.utils
{
    public class WebUIUtils
    {
        /// <summary>
        /// Returns the cookies for the repository URI only when the repository is logged in, has a
        /// session with a cookie container, and has at least one unexpired cookie. The whole
        /// collection is returned, including any expired cookies; otherwise the result is null.
        /// </summary>
        public static CookieCollection GetRepositorySessionCookies(ITeamRepository repository)
        {
            if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                RepositoryHttpSession session = RepositoryRestServiceProxy.DefaultInstance.GetCurrentSessionForRepository(repository);
                if (session != null && session.CC != null)
                {
                    CookieCollection cookieCollection = session.CC.GetCookies(new Uri(repository.ConnectionInfo.RepositoryURI));
                    foreach (Cookie cookie in cookieCollection)
                    {
                        if (!cookie.Expired)
                        {
                            return cookieCollection;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty URI is ignored.
        /// </summary>
        public static void OpenInWebUI(String uri)
        {
            if (!String.IsNullOrEmpty(uri))
            {
                if (Preferences.Instance.UseExternalBrowser)
                {
                    BrowserUtil.OpenInDefaultBrowser(uri);
                }
                else
                {
                    // If the provider service is not available, the cast yields null and nothing
                    // opens, with no error reported.
                    IVisualStudioWebUIProvider webuiProviderService = Package.GetGlobalService(typeof(SWebUIProvider)) as IVisualStudioWebUIProvider;
                    if (webuiProviderService != null)
                    {
                        webuiProviderService.OpenWebURL(uri);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the one-argument overload but also passes title and key to the provider; the
        /// external browser receives only the URI.
        /// </summary>
        public static void OpenInWebUI(String uri, String title, String key)
        {
            if (!String.IsNullOrEmpty(uri))
            {
                if (Preferences.Instance.UseExternalBrowser)
                {
                    BrowserUtil.OpenInDefaultBrowser(uri);
                }
                else
                {
                    IVisualStudioWebUIProvider webuiProviderService = Package.GetGlobalService(typeof(SWebUIProvider)) as IVisualStudioWebUIProvider;
                    if (webuiProviderService != null)
                    {
                        webuiProviderService.OpenWebURL(uri, title, key);
                    }
                }
            }
        }
    }
}
