/*
 * Command handler that promotes a snapshot into a workspace or stream the user chooses.
 * CreateOperation asks for the target through a search wizard and builds the promote operation.
 * After a successful run, RunCompleted opens the snapshot search for the workspace the operation
 * returned. The command can only execute while a snapshot wrapper is present.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.wizards;

namespace com.ibm.team.filesystem.ui.handlers
{
	/// <summary>
	/// Handler for promote snapshot.
	/// </summary>
	public class PromoteSnapshotHandler : OperationCommandHandler
	{
	    private readonly SnapshotWrapper wrapper;
	    private readonly ISearchViewProvider searchViewProvider;

	    public PromoteSnapshotHandler(DependencyObject parent, string cfa, SnapshotWrapper wrapper, ISearchViewProvider searchViewProvider) : base(parent, PendingChangesCommands.PromoteSnapshot) 
		{   
            this.wrapper = wrapper;
            this.searchViewProvider = searchViewProvider;
		}

	    public override string ActionTitle
	    {
	        get { return FilesystemUIResources.SnapshotPromoteTitle; }
	    }

	    protected override string ErrorMessage
	    {
	        get { return FilesystemUIResources.GeneralFailedMessage; }
	    }

	    protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
	    {
	        FlowTargetInputObject input = new FlowTargetInputObject();

	        // The snapshot's repository is used as both source and target, and the snapshot's
	        // workspace is passed as the active one.
	        ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wrapper.RepositoryURL);
	        input.SourceRepository = repository;
	        input.TargetRepository = repository;
	        input.ActiveWorkspaceItemId = wrapper.WorkspaceWrapper.ItemId;

            SearchWorkspaceStreamWizardData wizardData = new SearchWorkspaceStreamWizardData(input);
	        WizardMainDialogBox wizardDialog = new WizardMainDialogBox(ParentControl, wizardData);

            // The comparison with true treats a cancelled or undecided dialog as no choice; in
            // that case, or with no selection, null is returned and no operation is built.
            if (WPFUtil.ShowModalDialog(wizardDialog) == true && wizardData.GetSelectedData() != null)
            {

                Workspace workspace = wizardData.GetSelectedData().Workspace;
                return new PromoteSnapshotOperation(wrapper, workspace);
            }
	        return null;
	    }

	    protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error) 
		{
            // Cancellation and errors are left entirely to the base handler.
            if (cancelled || error != null)
            {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }

            try
            {
                if (operation != null && operation is PromoteSnapshotOperation)
                {
                    PromoteSnapshotOperation promoteOp = operation as PromoteSnapshotOperation;
                    Workspace workspace = promoteOp.Result;
                    // A null Result means no workspace came back, so no search is opened.
                    if (workspace != null)
                    {

                        // Wraps the returned workspace under the snapshot's repository URL so the
                        // snapshot search can query it.
                        WorkspaceWrapper wsWrapper = new WorkspaceWrapper(wrapper.RepositoryURL, workspace.ItemId, workspace.Name, workspace, null, workspace.Stream);

                        ShowSnapshotsHandler showSnapshotsHandler = new ShowSnapshotsHandler(wsWrapper, searchViewProvider);
                        showSnapshotsHandler.SearchSnapShots();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while opening the search are reported under this handler's title and
                // message, and base completion still runs afterwards.
                ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, ex);
            }

            base.RunCompleted(operation, result, cancelled, error);
        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            // Without a snapshot wrapper the command cannot execute.
            if (wrapper == null)
            {
                return false;
            }
            return true;
        }
	}
}
