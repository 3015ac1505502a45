using System;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.authentication.resources;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// What a login from the UI asks of the user. The repository calls it on the login's worker
    /// thread; every dialog is shown on the UI thread.
    /// </summary>
    public class LoginHandler : ILoginHandler
    {
        private readonly DependencyObject parent;
        private readonly Dispatcher dispatcher;

        public LoginHandler(DependencyObject parent)
        {
            this.parent = parent;
            dispatcher = parent != null ? parent.Dispatcher
                : Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// A user name and password login needs both; certificate logins carry their own.
        /// </summary>
        public bool ValidateUserAuthenticationInfo(ITeamRepository repository, out Exception exp)
        {
            exp = null;
            TeamRepositoryConnectionInfo info = repository.ConnectionInfo;
            if (info.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.USERNAME_PASSWORD
                && (String.IsNullOrEmpty(info.UserName) || String.IsNullOrEmpty(info.Password)))
            {
                exp = new ArgumentException(AuthenticationUIResources.Login_Credentials_Required);
            }
            return exp == null;
        }

        /// <summary>
        /// Asks for the user id and password; false when the user cancels.
        /// </summary>
        public bool ChallengeUser(ITeamRepository repository)
        {
            return dispatcher.Invoke(new Func<bool>(delegate
            {
                LoginDialog dialog = new LoginDialog(repository);
                WPFUtil.ParentToWin32Window(parent, dialog);
                return WPFUtil.ShowModalDialog(dialog) == true;
            }));
        }

        public bool CheckForLoginRetries(ITeamRepository repository)
        {
            return dispatcher.Invoke(new Func<bool>(delegate
            {
                return MessageDialog.YesNo(parent, AuthenticationUIResources.Login_Failed_Title,
                    String.Format(AuthenticationUIResources.Login_Retry_Question, repository.ConnectionInfo.DisplayName, repository.ErrorMessage),
                    MessageBoxResult.Yes) == MessageBoxResult.Yes;
            }));
        }

        public void OnLoginError(ITeamRepository repository)
        {
            dispatcher.Invoke(new Action(delegate
            {
                MessageDialog.Error(parent, AuthenticationUIResources.Login_Failed_Title,
                    String.Format(AuthenticationUIResources.Login_Failed_Message, repository.ConnectionInfo.DisplayName, repository.ErrorMessage));
            }));
        }
    }
}
