/*
 * Shown modally by LoginHandler.ChallengeUser on the UI thread, which reports success only when
 * DialogResult is true. The constructor fills the labels and fields from the repository and picks
 * the focus. OnOK writes the entries back into the repository's ConnectionInfo.
 */
using System;
using System.Windows;
using com.ibm.team.process.ui.authentication.resources;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// Asks for the user id and password of a repository; OK puts them into its connection info.
    /// </summary>
    public partial class LoginDialog : Window
    {
        private readonly ITeamRepository repository;

        public LoginDialog(ITeamRepository repository)
        {
            InitializeComponent();
            this.repository = repository;
            Title = AuthenticationUIResources.Login_Title;
            // A message left on the repository replaces the generic prompt; with none, the prompt
            // names the repository URI.
            Text_Message.Text = String.IsNullOrEmpty(repository.ErrorMessage)
                ? String.Format(AuthenticationUIResources.Login_Message, repository.ConnectionInfo.RepositoryURI)
                : repository.ErrorMessage;
            Label_UserId.Content = AuthenticationUIResources.UserId_Label;
            Label_Password.Content = AuthenticationUIResources.Password_Label;
            Button_OK.Content = AuthenticationUIResources.OK_Button;
            Button_Cancel.Content = AuthenticationUIResources.Cancel_Button;
            TextBox_UserId.Text = repository.ConnectionInfo.UserName;
            // Focus goes to the first field still to fill: with a known user id only the password
            // is missing.
            if (String.IsNullOrEmpty(TextBox_UserId.Text))
            {
                TextBox_UserId.Focus();
            }
            else
            {
                PasswordBox_Password.Focus();
            }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // The user id is trimmed, but the password is kept exactly as typed.
            repository.ConnectionInfo.UserName = TextBox_UserId.Text.Trim();
            repository.ConnectionInfo.Password = PasswordBox_Password.Password;
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            // Closing it any other way leaves the connection info untouched, since only this
            // handler writes it.
            DialogResult = true;
        }
    }
}
