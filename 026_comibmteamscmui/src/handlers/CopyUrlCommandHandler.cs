/*
 * Supplies the CopyUrl command binding for one repository workspace. When run, it puts a URL for
 * that workspace on the clipboard as text. The URL is the repository URL, given a trailing slash
 * when it lacks one, followed by a fixed resource path and the workspace item id. Any exception
 * while building or copying the URL is shown in an error dialog instead of being propagated.
 */
using System;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.commands;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Command to perform the copy repository workspace url action.
    /// </summary>
    public class CopyUrlCommandHandler
    {
        private readonly WorkspaceWrapper wrapper;
        private readonly DependencyObject parent;
        public CopyUrlCommandHandler(WorkspaceWrapper wrapper, DependencyObject parent)
        {
            this.wrapper = wrapper;
            this.parent = parent;
        }

        /// <summary>
        /// With no workspace there is no binding at all; otherwise each read builds a new
        /// CommandBinding.
        /// </summary>
        public CommandBinding Binding
        { get {
                return wrapper != null ? new CommandBinding(SCMUILibraryCommands.CopyUrl,
                CmdExecuted, CmdCanExecute) : null;
        } }

        private void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = wrapper != null;
        }

        private void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (wrapper != null)
                {
                    com.ibm.team.foundation.ui.util.ClipboardUtils.CopyToClipboardAsText(GetUrl(wrapper));
                }
            }
            catch (Exception ex)
            {
                com.ibm.team.foundation.ui.MessageDetails details = new com.ibm.team.foundation.ui.MessageDetails(ex.Message);
                com.ibm.team.foundation.ui.MessageDialog.Error(com.ibm.team.foundation.ui.util.CommonMessages.ERROR_TITLE, details);
            }
        }

        private static string GetUrl(WorkspaceWrapper wrapper)
        {
            // Example: a repository URL "R" becomes
            // "R/resource/itemOid/com.ibm.team.scm.Workspace/" followed by the item id. "R/" is
            // used unchanged, so no double slash appears.
            string repoUrl = wrapper.RepositoryURL.EndsWith("/") ? wrapper.RepositoryURL : wrapper.RepositoryURL + "/";
            return string.Format("{0}resource/itemOid/com.ibm.team.scm.Workspace/{1}", repoUrl, wrapper.ItemId);
        }

    }
}
