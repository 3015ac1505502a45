/*
 * Opens a repository workspace or stream in a tabbed editor, reusing the editor if one is already
 * open. PerformExecute asks the editor manager for a controller keyed by the item ID. An
 * already-open editor is simply shown. Otherwise the repository is looked up by URL, editor data
 * is set on the controller, and a tab is created with the stream or workspace caption and icon.
 * ErrorMessage gives the failure text, naming the item as a stream or a workspace.
 */
using System.Windows;
using System.Windows.Input;

using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;

using com.ibm.team.foundation.core.tracing;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.core.operationrunner;

using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.editors.workspace;
using com.ibm.team.scm.ui.editors;
using com.ibm.team.repository.common.exception;
using System;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    public class OpenWorkspaceCommandHandler : CommandHandler
    {
        private readonly WorkspaceWrapper workspaceWrapper;
        readonly DependencyObject parent;

        public OpenWorkspaceCommandHandler(WorkspaceWrapper workspaceWrapper, DependencyObject parent)
            : base(parent, SCMUILibraryCommands.OpenWorkspace)
        {
            this.workspaceWrapper = workspaceWrapper;
            this.parent = parent;
        }

        public override string ActionTitle
        {
            get { return SCMUIConstants.OPEN_WORKSPACE_ACTION_NAME; }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
             // With no wrapper the command does nothing.
             if (workspaceWrapper != null)
            {
                // ViewHint is set on a new wrapper built from the held one, so the held wrapper is
                // left unchanged. The new wrapper goes to the editor tab.
                WorkspaceWrapper taggedWorkspace = new WorkspaceWrapper(workspaceWrapper);
                taggedWorkspace.ViewHint = WrapperViewContext.VIEW;
                bool isAlreadyOpen;

                // The controller is looked up by item ID. isAlreadyOpen reports whether an editor
                // for that ID already exists.
                RtcEditViewController controller = RtcEditorManager.DefaultInstance.GetController(parent, workspaceWrapper.ItemId, out isAlreadyOpen, WorkspaceEditViewControllerFactory.DefaultInstance);
                if (isAlreadyOpen)
                {
                    controller.ShowEditor();
                }
                else
                {
                    ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workspaceWrapper.RepositoryURL);
                    WorkspaceEditorData data = new WorkspaceEditorData(repo, workspaceWrapper.ItemId, workspaceWrapper.Name, workspaceWrapper.IsStream);
                    controller.SetEditorData(data);
                    // Streams and repository workspaces share one editor but get different
                    // captions and icons.
                    if (workspaceWrapper.IsStream)
                    {
                        controller.CreateTabbedEditor(SCMUILibraryResources.STREAM_CAPTION, SCMImageCollection.GetImageUri("stream_obj.gif"), taggedWorkspace);
                    }
                    else
                    {
                        controller.CreateTabbedEditor(SCMUILibraryResources.REPOSITORY_WORKSPACE_CAPTION, SCMImageCollection.GetImageUri("workspace_obj.gif"), taggedWorkspace);
                    }
                }
            }
        }
    	
		protected override string ErrorMessage
		{
			get
			{
                // The message is chosen by IsStream so that it names the right kind of item.
                if (workspaceWrapper.IsStream)
				    return String.Format(SCMUILibraryResources.OPEN_STREAM_FAILED_MESSAGE, workspaceWrapper.Name);

			    return String.Format(SCMUILibraryResources.OPEN_WORKSPACE_FAILED_MESSAGE, workspaceWrapper.Name);
			}
		}
    }
}
