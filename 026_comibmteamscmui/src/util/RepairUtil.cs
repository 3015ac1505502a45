/*
 * Repairs the metadata of one sandbox after logging in to every team repository the default client
 * knows. Logins run first. If any repository is still not logged in afterwards, an error dialog is
 * shown and no repair starts. Otherwise the repair runs through a blocking operation runner with a
 * progress dialog. Its completion callback then stays silent on cancel, reports an error, or shows
 * an info message when there were no repositories.
 */
namespace com.ibm.team.scm.ui.util {
	using System;

	using System.Windows;

	using com.ibm.team.foundation.core.operationrunner;
	using com.ibm.team.foundation.ui;
	using com.ibm.team.foundation.ui.operationrunner;
	using com.ibm.team.process.ui.authentication;
	using com.ibm.team.repository.client.internalimpl;
	using com.ibm.team.repository.common;

	using com.ibm.team.scm.ui.resources;

	using com.ibm.team.filesystem.client;

	public class RepairUtil {

		public static void RepairMetadata(DependencyObject parent, string sandbox) {
			TeamRepositoryClient client = TeamRepositoryClient.DefaultInstance;

			ITeamRepository[] repositories = client.GetTeamRepositories();

			// Making sure we're logged in.
			foreach (ITeamRepository repo in repositories) {
				RepositoryConnectionUtils.Login(parent, repo);
				// The loop stops at the first repository still not logged in after Login, so later
				// repositories are not tried.
				if (repo.State != TeamRepositoryState.STATE_LOGGED_IN) {
					string repoName = repo.ConnectionInfo.Name;

					string s = null;
					string messageCode = null, userAction = null, userExplanation = null;

					// An empty error message selects the cancel texts (message, id, action,
					// explanation), and a non-empty one selects the error texts. Both use the
					// repository's connection name.
					bool errorMessageIsEmpty = string.IsNullOrEmpty(repo.ErrorMessage);
					if (errorMessageIsEmpty) {
						s = String.Format(SCMUILibraryResources.REPAIR_FAILED_LOGIN_CANCEL, repoName);
						messageCode = SCMUILibraryResources.REPAIR_FAILED_LOGIN_CANCEL_MessageId;
						userAction = SCMUILibraryResources.REPAIR_FAILED_LOGIN_CANCEL_UserAction;
						userExplanation = SCMUILibraryResources.REPAIR_FAILED_LOGIN_CANCEL_UserExplanation;
					} else {
						s = String.Format(SCMUILibraryResources.REPAIR_FAILED_LOGIN_ERROR, repoName);
						messageCode = SCMUILibraryResources.REPAIR_FAILED_LOGIN_ERROR_MessageId;
						userAction = SCMUILibraryResources.REPAIR_FAILED_LOGIN_ERROR_UserAction;
						userExplanation = SCMUILibraryResources.REPAIR_FAILED_LOGIN_ERROR_UserExplanation;
					}

					MessageDetails repairFailedMessage = new MessageDetails(s, messageCode, userAction, userExplanation);
					MessageDialog.Error(SCMUILibraryResources.REPAIR_FAILED_TITLE, repairFailedMessage);

					return;
				}
			}

			ProgressMonitorDialog dialog = new ProgressMonitorDialog(parent, SCMUILibraryResources.PROGRESS_INFORMATION);
			OperationRunner<object, bool> runner = new OperationRunner<object, bool>(dialog);
			runner.IsBlocking = true;
			runner.Run(
				delegate(object nullObject, IProgressMonitor monitor) {
					// The work is sized at 10 units, and all of them are handed to the sub-monitor
					// passed to Repair.
					monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REPAIRING_METADATA, 10);
					try {
						FilesystemClient instance = FilesystemClient.DefaultInstance;
						return instance.Repair(sandbox, new SubProgressMonitor(monitor, 10)
							);
					} finally {
						// Done runs in finally, so the monitor is closed even if Repair throws.
						monitor.Done();
					}
				},
				null,
				delegate(object nullObj, bool result, bool isCancelled, Exception error) {
					// Cancellation is checked before the error, so a cancelled run reports nothing
					// even when an error is also passed.
					if (isCancelled) {
						return;
					}
					if (error != null) {
						ExceptionHandler.Handle(SCMUILibraryResources.REPAIR_FAILED_TITLE,
								String.Format(SCMUILibraryResources.REPAIR_ERROR, sandbox), error);
						return;
					}

					// With no repositories the login loop has nothing to check, so the repair
					// still runs. This message then follows a repair that did not fail.
					if (repositories.Length <= 0) {
						MessageDialog.Info(SCMUILibraryResources.NO_SHARING_INFO_TITLE, SCMUILibraryResources.NO_SHARING_INFO_MESSAGE);						
					}
				}
			);
		}
	}
}
