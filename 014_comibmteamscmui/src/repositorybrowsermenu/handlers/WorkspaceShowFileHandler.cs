/*
 * Opens the repository file browser at workspace level. CmdExecuted loads the file browser tool
 * window's view with input from HandlerUtil.ShowFileInputFromWorkspace and labels it with the
 * workspace name. Errors while loading go to the exception handler with a workspace-specific
 * message.
 */
using System;
using com.ibm.team.scm.common.wrappers;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.filebrowser.view;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.handlers
{
    class WorkspaceShowFileHandler
    {
        private readonly JazzSccProvider sccProviderPkg;

        private readonly WorkspaceWrapper workspaceWrapper;

        public WorkspaceShowFileHandler(JazzSccProvider sccProviderPkg, WorkspaceWrapper workspaceWrapper)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.workspaceWrapper = workspaceWrapper;
        }

        /// <summary>
        /// Handled is set after the try, so the event stops routing even when loading fails.
        /// </summary>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                LoadContents();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(ScmUIResources.SHOW_REPOSITORY_FILES, ScmUIResources.COULD_NOT_OPEN_REPOSITORY_FILES_FOR_WORKSPACE, e);
            }

            args.Handled = true;
        }

        private void LoadContents()
        {
            // Nothing is loaded if the tool window's view is not a RepositoryBrowserView.
            var repositoryBrowserView = sccProviderPkg.GetToolWindow_FileBrowser().GetFileBrowserView() as RepositoryBrowserView;
            if (repositoryBrowserView != null)
            {
                var parmsRepositoryFileBrowser = HandlerUtil.ShowFileInputFromWorkspace(workspaceWrapper);
                repositoryBrowserView.LabelContent = workspaceWrapper.Name;
                repositoryBrowserView.LoadContents(parmsRepositoryFileBrowser);
            }
        }

        /// <summary>
        /// Enabled whenever a workspace wrapper was supplied. The menu contribution never builds
        /// this handler without one.
        /// </summary>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (workspaceWrapper != null)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }
    }
}
