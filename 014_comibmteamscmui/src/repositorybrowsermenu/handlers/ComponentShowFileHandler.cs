/*
 * Opens the repository file browser on a component. The menu's command binding calls CmdExecuted,
 * which finds the file browser tool window's view, builds its input through
 * HandlerUtil.ShowFileInputFromComponent and sets a label before loading. The label and the input
 * both prefer the target workspace of a ComponentSyncDTO when the component is marked target-added
 * or local-removed. Otherwise they fall back to the component's own workspace.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser.view;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.handlers
{
    class ComponentShowFileHandler
    {
        private readonly JazzSccProvider sccProviderPkg;

        private readonly ComponentWrapper componentWrapper;

        public ComponentShowFileHandler(JazzSccProvider sccProviderPkg, ComponentWrapper componentWrapper)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.componentWrapper = componentWrapper;
        }

        /// <summary>
        /// Handled is set after the try, so the event stops routing whether loading succeeds or an
        /// error is reported.
        /// </summary>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                LoadContents();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(ScmUIResources.SHOW_REPOSITORY_FILES, ScmUIResources.COULD_NOT_OPEN_REPOSITORY_FILES_FOR_COMPONENT, e);
            }

            args.Handled = true;
        }

        private void LoadContents()
        {
            // If the tool window's view is not a RepositoryBrowserView, the command does nothing.
            var repositoryBrowserView = sccProviderPkg.GetToolWindow_FileBrowser().GetFileBrowserView() as RepositoryBrowserView;
            if (repositoryBrowserView != null)
            {
                var parmsRepositoryFileBrowser = HandlerUtil.ShowFileInputFromComponent(componentWrapper);
                repositoryBrowserView.LabelContent = GetContentMessage(componentWrapper);
                repositoryBrowserView.LoadContents(parmsRepositoryFileBrowser);
            }
        }

        /// <summary>
        /// Builds the label as "workspace - component": for example, workspace Dev and component
        /// Core give "Dev - Core". With no workspace name found, the label is just the component
        /// name.
        /// </summary>
        private String GetContentMessage(ComponentWrapper component)
        {
            var workspaceItemName = string.Empty;
            if (component.DescribingDTO != null && component.DescribingDTO is ComponentSyncDTO)
            {
                var componentDTO = (ComponentSyncDTO)componentWrapper.DescribingDTO;
                if (componentDTO.TargetAddedType || componentDTO.LocalRemovedType)
                {
                    workspaceItemName = componentDTO.TargetWorkspaceName + " - ";
                }
            }

            // no workspace item name found in CompnentWrapper, using it from Workspace Wrapper
            if (string.IsNullOrEmpty(workspaceItemName) && component.WorkspaceWrapper != null)
            {
                workspaceItemName = component.WorkspaceWrapper.Name + " - ";
            }

            var resultName = workspaceItemName + component.ComponentName;
            return resultName;
        }

        /// <summary>
        /// Enabled only when there is a wrapper with a workspace id, because
        /// ShowFileInputFromComponent keys the browser input on that id.
        /// </summary>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (componentWrapper != null && componentWrapper.WorkspaceId != null)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }
    }
}
