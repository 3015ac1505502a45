/*
 * Opens the load wizard for one repository workspace, passing on the component item ids it was
 * given. The command is disabled for streams. On execute it resolves the repository from the
 * wrapper's URL, shows LoadWizardData with the DEFAULT load option, and reports any exception
 * through ExceptionHandler under the Load Workspace title.
 */
using System;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class LoadWorkspaceHandler : CommandHandler
    {
        private readonly WorkspaceWrapper wrapper;
        private readonly string[] initialComponentItemIds;

        public LoadWorkspaceHandler(WorkspaceWrapper wrapper, string[] initialComponentItemIds)
            : base(null, PendingChangesCommands.LoadWorkspace)
        {
            this.wrapper = wrapper;
            this.initialComponentItemIds = initialComponentItemIds;
            // No parent control is used, so the wizard and any error report receive a null
            // ParentControl.
            base.ParentControl = null;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.LoadWorkspace;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemsWhileLoadingWorkspace;
            }
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Only non-stream wrappers enable the command; a stream cannot be loaded through this
            // handler.
            return !wrapper.IsStream;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
                ITeamRepository repository = client.GetTeamRepository(wrapper.RepositoryURL);
                // A null repository becomes an UnknownRepositoryException that carries the URL and
                // the client's known repositories. The catch below reports it like any other
                // failure.
                if (repository == null)
                {
                    throw new UnknownRepositoryException(wrapper.RepositoryURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
                }

                LoadWizardData data = new LoadWizardData(ParentControl, repository, wrapper.ItemId, initialComponentItemIds, LoadWizardData.LoadRepoOption.DEFAULT);
                data.Show();
            } catch (Exception e)
            {
                ExceptionHandler.Handle(ParentControl, FilesystemUIResources.LoadWorkspace, e.Message, e);
            } 
        }
    }
}
