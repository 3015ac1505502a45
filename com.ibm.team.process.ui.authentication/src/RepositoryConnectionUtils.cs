using System;
using System.Windows;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication.resources;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// Logs the user in to a repository from the UI: missing credentials are asked for, a refused
    /// login can be tried again, and the caller reads the repository's State afterwards.
    /// </summary>
    public static class RepositoryConnectionUtils
    {
        public static bool IsRepoLoggedIn(ITeamRepository repository)
        {
            return repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN;
        }

        /// <summary>
        /// Logs in with a progress dialog over the parent; returns when the login has ended.
        /// </summary>
        public static void Login(DependencyObject parent, ITeamRepository repository)
        {
            Login(parent, repository, new ProgressMonitorDialog(parent, String.Format(AuthenticationUIResources.Login_Progress, repository.ConnectionInfo.DisplayName)));
        }

        /// <summary>
        /// Logs in on a worker thread, showing the progress in the viewer; returns when the login
        /// has ended. A failure the handler did not report is shown to the user.
        /// </summary>
        public static void Login(DependencyObject parent, ITeamRepository repository, IProgressViewer viewer)
        {
            LoginHandler handler = new LoginHandler(parent);
            OperationRunner<ITeamRepository, object> runner = new OperationRunner<ITeamRepository, object>(viewer);
            runner.IsBlocking = true;
            runner.Run(delegate(ITeamRepository repo, IProgressMonitor monitor)
            {
                repo.Login(handler, monitor);
                return null;
            }, repository, delegate(ITeamRepository repo, object result, bool isCancelled, Exception error)
            {
                if (isCancelled)
                {
                    repo.CancelLogin();
                }
                else if (error != null)
                {
                    handler.OnLoginError(repo);
                }
            });
        }
    }
}
