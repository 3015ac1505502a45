/*
 * Command handler that opens a component's files in the repository file browser view.
 * CmdCanExecute enables the command only for a component with a workspace id. CmdExecuted builds
 * browser input from the component, sets the view's label and loads the view, and reports any
 * failure through ExceptionHandler.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser.resources;
using com.ibm.team.scm.ui.filebrowser.view;
using System;
using System.Windows.Input;

namespace com.ibm.team.scm.ui.filebrowser.handlers
{
    /**
     * Handler class to load repository as tree in File Browser View 
     * 
     */
    internal class ComponentShowFileHandler
    {
        private readonly IRepositoryFileBrowserView sccProviderPkg;
        private readonly ComponentWrapper componentWrapper;

        public ComponentShowFileHandler(IRepositoryFileBrowserView sccProviderPkg, ComponentWrapper componentWrapper)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.componentWrapper = componentWrapper;
        }

        /// <summary>
        /// Any exception from loading is reported instead of thrown, and the event is marked
        /// handled either way.
        /// </summary>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                LoadContents();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(RepositoryBrowserResources.ShowRepositoryFiles, RepositoryBrowserResources.COULD_NOT_OPEN_REPOSITORY_FILES_FOR_COMPONENT, e);
            }
            args.Handled = true;
        }

        private void LoadContents()
        {
            // If the provider returns no view, nothing is loaded or labelled.
            RepositoryBrowserView fileBrowserView = sccProviderPkg.GetFileBrowserView();
            if (fileBrowserView != null)
            {
                var input = HandlerUtil.ShowFileInputFromComponent(componentWrapper);
                fileBrowserView.LabelContent = GetContentMessage(componentWrapper);
                fileBrowserView.LoadContents(input);
            }
        }

        /// <summary>
        /// Builds a label of the form "workspace - component". When the sync data says the
        /// component was added in the target or removed locally, the target workspace name is used.
        /// Otherwise the owning workspace name is used. Example: workspace "Dev", component "Core"
        /// gives "Dev - Core".
        /// </summary>
        private string GetContentMessage(ComponentWrapper component)
        {
            string value = string.Empty;
            if (component.DescribingDTO != null && component.DescribingDTO is com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO)
            {
                com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO compSyncDTO = (com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO)(object)this.componentWrapper.DescribingDTO;
                if (compSyncDTO.TargetAddedType || compSyncDTO.LocalRemovedType)
                {
                    // A null target name still leaves " - " here, so the workspace fallback is
                    // skipped and the label becomes " - Core".
                    value = (compSyncDTO.TargetWorkspaceName ?? string.Empty) + " - ";
                }
            }
            if (string.IsNullOrEmpty(value) && component.WorkspaceWrapper != null)
            {
                value = component.WorkspaceWrapper.Name + " - ";
            }
            value += component.ComponentName;
            return value;
        }

        /// <summary>
        /// The command is enabled only when a component wrapper exists and it has a workspace id.
        /// </summary>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (componentWrapper != null && componentWrapper.WorkspaceId != null)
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
