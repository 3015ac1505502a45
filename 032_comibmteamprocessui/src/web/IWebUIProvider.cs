/*
 * COM-visible interface for opening a web URL, optionally with a title and key, and for listing
 * the web UI tool window panes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.process.ui.web
{
    [ComVisible(true)]
    [Guid("1866692A-C40D-4043-922E-BE25964DC334")]
    public interface IWebUIProvider
    {
        void OpenWebURL(String webUrl);
        void OpenWebURL(String webUrl, String title, String key);

        ToolWindowPane[] GetWebUIToolWindows();
    }
}
