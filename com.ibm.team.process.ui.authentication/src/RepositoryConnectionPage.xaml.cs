using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.ui.authentication.resources;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// The input of a new repository connection. After every change of the URI or user id it
    /// tells whether the input is usable: Error when the URI cannot be used, Unset when it can
    /// but the user id is still missing (the login will ask for it), Set when both are given.
    /// </summary>
    public partial class RepositoryConnectionPage : UserControl
    {
        private readonly RepositoryConnectionPagePreferencesManager prefsManager = new RepositoryConnectionPagePreferencesManager();

        public event EventHandler<RepositoryConnectionPageEventArgs> RepositoryConnectionPageErrorEvent;
        public event EventHandler<RepositoryConnectionPageEventArgs> RepositoryConnectionPageSetEvent;
        public event EventHandler<RepositoryConnectionPageEventArgs> RepositoryConnectionPageUnsetEvent;

        public RepositoryConnectionPage()
        {
            InitializeComponent();
            Label_URI.Content = AuthenticationUIResources.URI_Label;
            Label_Name.Content = AuthenticationUIResources.Name_Label;
            Label_UserId.Content = AuthenticationUIResources.UserId_Label;
            Label_Password.Content = AuthenticationUIResources.Password_Label;
            // What was tried last time is offered again.
            TextBox_URI.Text = prefsManager.GetURI();
            TextBox_UserId.Text = prefsManager.GetUserId();
            TextBox_Name.Text = prefsManager.GetHostName();
        }

        public void InitializeFromExistingConnectionInfo(TeamRepositoryConnectionInfo info)
        {
            TextBox_URI.Text = info.RepositoryURI;
            TextBox_Name.Text = info.Name;
            TextBox_UserId.Text = info.UserName;
            PasswordBox_Password.Password = info.Password ?? String.Empty;
        }

        /// <summary>
        /// The connection the input describes; it is named after the URI's host when no name was
        /// given.
        /// </summary>
        public TeamRepositoryConnectionInfo NewConnectionInfo
        {
            get
            {
                string hostName;
                int port;
                RepositoryUtils.ParseRepositoryURI(TextBox_URI.Text, out hostName, out port);
                TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
                string uri = TextBox_URI.Text.Trim();
                info.RepositoryURI = uri.EndsWith("/") ? uri : uri + "/";
                info.Name = TextBox_Name.Text.Trim().Length > 0 ? TextBox_Name.Text.Trim() : hostName;
                info.UserName = TextBox_UserId.Text.Trim();
                info.Password = PasswordBox_Password.Password;
                return info;
            }
        }

        private void OnInputChanged(object sender, TextChangedEventArgs e)
        {
            string hostName;
            int port;
            if (RepositoryUtils.ParseRepositoryURI(TextBox_URI.Text, out hostName, out port) != RepositoryParseResult.NO_ERROR)
            {
                Raise(RepositoryConnectionPageErrorEvent, RepositoryConnectionPageErrorID.SERVER_URI_INVALID, AuthenticationUIResources.URI_Invalid);
            }
            else if (TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(TextBox_URI.Text.Trim()) != null)
            {
                Raise(RepositoryConnectionPageErrorEvent, RepositoryConnectionPageErrorID.SERVER_URI_ALREADY_SPECIFIED,
                    String.Format(AuthenticationUIResources.URI_Already_Specified, TextBox_URI.Text.Trim()));
            }
            else if (TextBox_UserId.Text.Trim().Length == 0)
            {
                Raise(RepositoryConnectionPageUnsetEvent, RepositoryConnectionPageErrorID.USER_ID_NOT_SPECIFIED, AuthenticationUIResources.UserId_Not_Specified);
            }
            else
            {
                Raise(RepositoryConnectionPageSetEvent, RepositoryConnectionPageErrorID.NO_ERROR, null);
            }
        }

        private void Raise(EventHandler<RepositoryConnectionPageEventArgs> handler, RepositoryConnectionPageErrorID id, string message)
        {
            if (handler != null)
            {
                handler(this, new RepositoryConnectionPageEventArgs(id, message));
            }
        }
    }
}
