using System;
using System.IO;
using System.Windows.Media;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui.util
{
    /// <summary>
    /// Opens the installed help at the page of a view.
    /// </summary>
    public static class ProductHelpUtil
    {
        /// <summary>
        /// Each page is the file of that name (.html) in the help folder of the installation.
        /// </summary>
        public enum HelpPage
        {
            CHANGE_SETS,
            RepositoryBrowserView,
            SourceControlEditor,
            TEAM_CONCERT_WORK_ITEM_EXPLORER,
            TEAM_SETUP_WORKSPACES,
            WORKSPACE_LOCAL_CREATE
        }

        public static ImageSource HelpIcon
        {
            get { return UiUtilsImageCollection.GetImage("help.png"); }
        }

        public static string HelpToolTip
        {
            get { return UiUtilsResources.Help_ToolTip; }
        }

        /// <summary>
        /// Opens the page in the browser when the help system is enabled and the page is
        /// installed; otherwise tells the user that the help is not there.
        /// </summary>
        public static void ShowRTCHelp(HelpPage page)
        {
            string file = null;
            if (ClientEnvironment.IsHelpSystemEnabled)
            {
                file = Path.Combine(ClientEnvironment.CurrentApplicationInstallRegistry.HelpPath, page + ".html");
            }
            if (file != null && File.Exists(file))
            {
                BrowserUtil.OpenInDefaultBrowser(new Uri(file));
            }
            else
            {
                MessageDialog.Info(UiUtilsResources.Help_Title, UiUtilsResources.Help_Not_Available);
            }
        }
    }
}
