/*
 * Command handler that opens a workspace's files in the repository file browser view, labelled
 * with the workspace name. CmdExecuted builds the input from the workspace wrapper and loads the
 * view. Failures are reported through ExceptionHandler and are not thrown.
 */
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser.resources;
using com.ibm.team.scm.ui.filebrowser.view;
using System;
using System.Windows.Input;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.scm.ui.filebrowser.handlers
{
    /**
     * Handler class to load repository as tree in File Browser View for Workspace 
     * 
     */
    internal class WorkspaceShowFileHandler
    {
        private readonly IRepositoryFileBrowserView sccProviderPkg;
        private readonly WorkspaceWrapper workspaceWrapper;

        public WorkspaceShowFileHandler(IRepositoryFileBrowserView sccProviderPkg, WorkspaceWrapper workspaceWrapper)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.workspaceWrapper = workspaceWrapper;
        }

        /// <summary>
        /// The event is marked handled whether loading worked or an error was reported.
        /// </summary>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                LoadContents();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(RepositoryBrowserResources.ShowRepositoryFiles, RepositoryBrowserResources.COULD_NOT_OPEN_REPOSITORY_FILES_FOR_WORKSPACE, e);
            }

            args.Handled = true;            
        }

        private void LoadContents()
        {
            // When the provider has no view, the command does nothing.
            RepositoryBrowserView fileBrowserView = sccProviderPkg.GetFileBrowserView();
            if (fileBrowserView != null)
            {
                var input = HandlerUtil.ShowFileInputFromWorkspace(workspaceWrapper);
                fileBrowserView.LabelContent = workspaceWrapper.Name;
                fileBrowserView.LoadContents(input);
            }
        }

        /// <summary>
        /// The command is enabled only when a workspace wrapper was supplied.
        /// </summary>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (workspaceWrapper != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
    }
}
