/*
 * Runs the Open command for one component. It asks the editor manager for a controller keyed by
 * the component id. If an editor for that id is already open, it only brings it forward. Otherwise
 * it fills the controller with editor data built from the component's repository, id and name, and
 * opens a new tabbed editor.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.editors.component;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Opens the component editor (name, owner, read access) on a component, as
    /// OpenWorkspaceCommandHandler opens the workspace editor; an editor already open on the
    /// component is brought to the front.
    /// </summary>
    public class OpenComponentCommandHandler : CommandHandler
    {
        private readonly ComponentWrapper componentWrapper;
        private readonly DependencyObject parent;

        public OpenComponentCommandHandler(ComponentWrapper componentWrapper, DependencyObject parent)
            : base(parent, ApplicationCommands.Open)
        {
            this.componentWrapper = componentWrapper;
            this.parent = parent;
        }

        public override string ActionTitle
        {
            get { return ApplicationCommands.Open.Text; }
        }

        protected override string ErrorMessage
        {
            // Formatted with the component name and an empty string as the second argument.
            get { return String.Format(ScmUILibrary_VSResources.OPEN_COMPONENT_FAILED_MESSAGE, componentWrapper.ComponentName, String.Empty); }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // A null wrapper makes the command do nothing.
            if (componentWrapper == null)
            {
                return;
            }
            bool isAlreadyOpen;
            // The component id is the key. When isAlreadyOpen comes back true, the existing editor
            // is shown and no new data is built.
            RtcEditViewController controller = RtcEditorManager.DefaultInstance.GetController(parent, componentWrapper.ComponentId, out isAlreadyOpen, ComponentEditViewControllerFactory.DefaultInstance);
            if (isAlreadyOpen)
            {
                controller.ShowEditor();
                return;
            }
            // The repository is looked up from the wrapper's URL. The id and name are copied from
            // the wrapper.
            ComponentEditorData data = new ComponentEditorData(TeamRepositoryClient.DefaultInstance.GetTeamRepository(componentWrapper.RepositoryURL),
                componentWrapper.ComponentId, componentWrapper.ComponentName);
            controller.SetEditorData(data);
            // Editor data is set before the tabbed editor is created, and the caption is taken
            // from the controller at that point.
            controller.CreateTabbedEditor(controller.GetCaption(), SCMImageCollection.GetImageUri("compont_obj.gif"), componentWrapper);
        }
    }
}
