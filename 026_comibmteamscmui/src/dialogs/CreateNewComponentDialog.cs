using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// Asks for the name of a new component. In a workspace editor (edit mode) the name is only
    /// handed back, to be created when the editor saves; otherwise the component is created in
    /// the workspace at once.
    /// </summary>
    public class CreateNewComponentDialog
    {
        private readonly DependencyObject parent;
        private readonly bool editMode;

        public CreateNewComponentDialog(DependencyObject parent, bool editMode)
        {
            this.parent = parent;
            this.editMode = editMode;
        }

        /// <summary>
        /// The name entered, or null when the user cancelled or entered none.
        /// </summary>
        public string CreateNewComponentInEditMode()
        {
            InputDialog dialog = new InputDialog(parent, SCMUILibraryResources.CREATE_NEW_COMPONENT_TITLE, SCMUILibraryResources.NEW_COMPONENT_INPUT, String.Empty);
            if (WPFUtil.ShowModalDialog(dialog) != true || String.IsNullOrEmpty(dialog.Result) || dialog.Result.Trim().Length == 0)
            {
                return null;
            }
            return dialog.Result.Trim();
        }

        /// <summary>
        /// Asks for the name and creates the component in the workspace.
        /// </summary>
        public void CreateNewComponent(ITeamRepository repository, com.ibm.team.scm.Workspace workspace)
        {
            string name = CreateNewComponentInEditMode();
            if (name == null || editMode)
            {
                return;
            }
            OperationRunner<string, List<ComponentWorkingCopy>> runner = new OperationRunner<string, List<ComponentWorkingCopy>>(
                new ProgressMonitorDialog(parent, SCMUILibraryResources.CREATE_NEW_COMPONENT_TITLE));
            runner.Run(delegate(string componentName, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CREATE_NEW_COMPONENT_MESSAGE, 1);
                try
                {
                    return FilesystemClient.DefaultInstance.CreateComponents(repository, workspace, new[] { componentName }, new SubProgressMonitor(monitor, 1));
                }
                finally
                {
                    monitor.Done();
                }
            }, name, delegate(string componentName, List<ComponentWorkingCopy> created, bool isCancelled, Exception error)
            {
                if (error != null)
                {
                    ExceptionHandler.Handle(parent, SCMUILibraryResources.CREATE_NEW_COMPONENT_TITLE, SCMUILibraryResources.CREATE_NEW_COMPONENT_ERROR, error);
                }
                else if (!isCancelled && created != null)
                {
                    ScmEventMediator.DefaultInstance.OnComponentCreated(this, repository, workspace, created);
                }
            });
        }
    }
}
