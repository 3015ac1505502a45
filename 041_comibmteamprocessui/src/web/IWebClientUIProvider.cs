using System;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// Opens web pages of the repositories inside the client. The title and key name the page
    /// when it is listed among the open ones (see WebUIToolWindow).
    /// </summary>
    public interface IWebClientUIProvider
    {
        void OpenWebURL(String webUrl);

        void OpenWebURL(String webUrl, String title, String key);
    }

    /// <summary>
    /// The service type under which the package registers its IVisualStudioWebUIProvider.
    /// </summary>
    public interface SWebUIProvider
    {
    }
}
