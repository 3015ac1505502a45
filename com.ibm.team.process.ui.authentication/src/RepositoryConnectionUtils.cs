using System;
using System.Windows;
using System.Windows.Controls;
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
    public static partial class RepositoryConnectionUtils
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

        /// <summary>
        /// The repository of the URI, logged in first when it is not; null when there is no such
        /// connection or the login did not succeed.
        /// </summary>
        public static ITeamRepository ValidateRepositoryConnection(DependencyObject parent, string repositoryURI)
        {
            ITeamRepository repository = com.ibm.team.repository.client.TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);
            if (repository != null && !IsRepoLoggedIn(repository))
            {
                Login(parent, repository);
            }
            return IsRepoLoggedIn(repository) ? repository : null;
        }

        /// <summary>
        /// Asks for the URI, user and password of a new repository connection in a dialog over
        /// the parent, creates the connection and logs in to it; null when the user cancels.
        /// </summary>
        public static ITeamRepository CreateNewRepositoryConnection(DependencyObject parent)
        {
            RepositoryConnectionPage page = new RepositoryConnectionPage();
            Button ok = new Button { Content = AuthenticationUIResources.OK_Button, IsDefault = true, IsEnabled = false, MinWidth = 75, Margin = new Thickness(4) };
            Button cancel = new Button { Content = AuthenticationUIResources.Cancel_Button, IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel content = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            content.Children.Add(buttons);
            content.Children.Add(page);
            Window dialog = new Window { Title = AuthenticationUIResources.Login_Title, Content = content, SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize, Owner = parent != null ? Window.GetWindow(parent) : null };
            page.RepositoryConnectionPageSetEvent += delegate { ok.IsEnabled = true; };
            page.RepositoryConnectionPageUnsetEvent += delegate { ok.IsEnabled = false; };
            page.RepositoryConnectionPageErrorEvent += delegate { ok.IsEnabled = false; };
            ok.Click += delegate { dialog.DialogResult = true; };
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            ITeamRepository repository = com.ibm.team.repository.client.TeamPlatform.GetTeamRepositoryClient().CreateNewRepositoryConnection(page.NewConnectionInfo);
            Login(parent, repository);
            return repository;
        }
    }
}
