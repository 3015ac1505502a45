/*
 * Lets the user paste a team invitation, checks it as they type, and on Finish creates a
 * repository connection, logs in and connects the named project area. Each text change runs
 * ParseInvite, which resets the four invite fields, refills them from key=value lines and enables
 * Finish only when all four are present and the URI parses. OnFinish disables the window and calls
 * AcceptTeamInvite. That method builds the connection from those fields, logs in, and hands the
 * project-area lookup to an OperationRunner. The runner's completion callback, WorkerComplete,
 * re-enables the window on the UI thread and either shows the error or closes the dialog. The
 * hyperlink built in the constructor offers another route: it closes this dialog and opens the
 * project-area connection wizard for the same parent.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.resources;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;
using System.Collections.Generic;
using System.Windows.Documents;

namespace com.ibm.team.process.ui.dialogs
{
    public partial class AcceptTeamInviteDialog : Window
    {
        #region Member variables
        
        // Pointer to parent
        private DependencyObject _parent;

        // Shared character constants
        private const char EQUALS = '=';

        /// <summary>
        /// Invite values filled by ParseInvite; they are reset to empty strings on every text
        /// change, so they never keep values from an earlier invite text.
        /// </summary>
        private string _repositoryURI;
        private string _userName;
        private string _userId;

        private string _projectAreaName;

        // Host name stored in the preferences
        private string _hostName;

        /// <summary>
        /// Used in WorkerComplete to store the URI, user ID and host name when the accept ends with
        /// an error.
        /// </summary>
        private RepositoryConnectionPagePreferencesManager prefsManager = new RepositoryConnectionPagePreferencesManager();

        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Finish starts disabled and is enabled only by ParseInvite once a complete invite has
        /// been entered.
        /// </summary>
        public AcceptTeamInviteDialog(DependencyObject parent)
        {
            InitializeComponent();

            // Kept so the connect-to-project-area link can launch its wizard for the same parent
            // after this dialog has closed.
            _parent = parent;
            WPFUtil.ParentToWin32Window(parent, this);
            _Button_Finish.IsEnabled = false;
            _Button_Cancel.IsEnabled = true;
            CreateConnectToProjectAreaLink();
          }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds the clickable message from a resource string; the appended newline puts a line
        /// break after the link text.
        /// </summary>
        private void CreateConnectToProjectAreaLink()
        {
            string message = ProcessUIResources.TEAM_INVITE_CONNECT_TO_PROJECT_AREA_MESSAGE;
            message += "\n";

            Run runMessage = new Run(message);
            Hyperlink linkToConnectProjectArea = new Hyperlink(runMessage);
            linkToConnectProjectArea.Name = "ConnectToProjectAreaLink";
            linkToConnectProjectArea.Click += ConnectToProjectAreas;
            _TextBox_ConnectToProjectArea.Inlines.Add(linkToConnectProjectArea);
        }

        /// <summary>
        /// Closes this dialog before launching the wizard, so the two windows are not open
        /// together; Handled stops the click from routing further up the element tree.
        /// </summary>
        private void ConnectToProjectAreas(object sender, RoutedEventArgs e)
        {
            this.Close();
            ProcessWizardLauncher.ConnectToProjectAreas(_parent);
            e.Handled = true;
        }


        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void OnCancel(object obj, RoutedEventArgs args)
        {
            Close();
        }

        /// <summary>
        /// Disabling the whole window blocks a second Finish or a Cancel while the accept runs;
        /// WorkerComplete turns it back on.
        /// </summary>
        private void OnFinish(object obj, RoutedEventArgs args)
        {
            this.IsEnabled = false;
            AcceptTeamInvite();
        }

        private void AcceptTeamInvite()
        {
            ITeamRepositoryClient repoClient = TeamPlatform.GetTeamRepositoryClient();
            TeamRepositoryConnectionInfo connectionInfo = new TeamRepositoryConnectionInfo();
            connectionInfo.RepositoryURI = _repositoryURI;
            // append a trailing slash to repositoryURI
            if (!connectionInfo.RepositoryURI.EndsWith("/") && connectionInfo.RepositoryURI.Length > 0)
            {
                connectionInfo.RepositoryURI = connectionInfo.RepositoryURI + "/";
            }

            string repositoryHostname;
            int repositoryPort;
            // The parsed host name becomes the connection's name and is remembered for the
            // preferences; ParseInvite has already rejected URIs that fail this parse.
            RepositoryParseResult parseResult = RepositoryUtils.ParseRepositoryURI(_repositoryURI, out repositoryHostname, out repositoryPort);

            // Invite user
            connectionInfo.UserName = _userId;
            connectionInfo.Name = repositoryHostname;

            // Remember the host name
            _hostName = connectionInfo.Name;

            connectionInfo.ConnectionTimeout = 480;
            ITeamRepository createdRepository = repoClient.CreateNewRepositoryConnection(connectionInfo);

            // login the repository first
            EmbeddedProgressViewer loginProgressViewer = new EmbeddedProgressViewer(Block_Progress, true, null);
            // Login is called against this window before the project-area step is queued on the
            // runner.
            RepositoryConnectionUtils.Login(this, createdRepository, loginProgressViewer);

            // connect to project area
            EmbeddedProgressViewer viewer = new EmbeddedProgressViewer(Block_Progress, true, null);
            // The runner is set to blocking and reports progress in Block_Progress; its delegate
            // receives createdRepository as repo, and WorkerComplete receives the outcome.
            OperationRunner<ITeamRepository, object> connectRunner = new OperationRunner<ITeamRepository, object>(viewer);
            connectRunner.IsBlocking = true;
            connectRunner.Run(delegate(ITeamRepository repo, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.CONNECT_TO_PROJECT_AREA_MESSAGE, 100);
                try
                {
                    monitor.Worked(10);
                    // Fetches every project area of the repository, passing 80 of the 100 work
                    // units to a sub-monitor.
                    List<ProjectAreaWorkingCopy> projectAreas = ProcessFactory.GetProcessClient().GetAllProjectAreas(repo, new SubProgressMonitor(monitor, 80));
                    monitor.Worked(50);
                    ProjectAreaWorkingCopy projectArea = null;
                    // Names are compared with string.Equals, so the match is exact and
                    // case-sensitive, and the first area with that name wins.
                    foreach (ProjectAreaWorkingCopy pa in projectAreas)
                    {
                        if (_projectAreaName.Equals(pa.DTO.Name))
                        {
                            projectArea = pa;
                            break;
                        }
                    }
                    if (projectArea != null)
                    {
                        List<ProjectAreaWorkingCopy> pa2Connect = new List<ProjectAreaWorkingCopy>();
                        pa2Connect.Add(projectArea);
                        ProcessFactory.GetProcessClient().ConnectProjectAreas(pa2Connect);
                    }
                    else
                    {
                        // When no area matches, nothing is connected and this exception leaves the
                        // delegate after the finally block has closed the monitor.
                        string errorMessage = string.Format(ProcessUIResources.TEAM_INVITE_PROJECT_AREA_NOT_FOUND_ERROR, _projectAreaName);
                        throw new TeamRepositoryException(errorMessage);
                    }
                }
                finally
                {
                    // This step runs whether the connect succeeded or threw, so the monitor is
                    // always marked done.
                    monitor.Worked(10);
                    monitor.Done();
                }
                return null;
            }, createdRepository, new OperationRunner<ITeamRepository, object>.RunCompleted(WorkerComplete));

        }
        
        /// <summary>
        /// Completion callback of the runner. Dispatcher.Invoke runs the body synchronously on the
        /// window's UI thread, because the body touches controls.
        /// </summary>
        private void WorkerComplete(ITeamRepository repository, object returnValue, bool isCancelled, Exception error)
        {
            UIThread uiThread = delegate
            {
                // Re-enable the dialog
                this.IsEnabled = true;

                // On error the dialog stays open with the message in the error block and Finish
                // disabled. Editing the invite text reruns ParseInvite and can re-enable Finish.
                // Without an error the dialog closes.
                if (error != null)
                {
                    try
                    {
                        _Button_Finish.IsEnabled = false;
                        _Button_Cancel.IsEnabled = true;
                        _Text_Block_Message.Visibility = Visibility.Hidden;
                        _Text_Block_Error.Visibility = Visibility.Visible;
                        _Text_Block_Error.Text = error.Message;

                        //save preferences
                        prefsManager.StoreURI(_repositoryURI);
                        prefsManager.StoreUserId(_userId);
                        prefsManager.StoreHostName(_hostName);
                    }
                    catch (Exception e)
                    {
                        // A failure while updating controls or storing preferences is only traced,
                        // so it does not escape into the dispatcher.
                        RTCTrace.Msg(TraceLevel.Warning, "AccepptTeamInviteDoalog::WorkerComplete: " + e.ToString());
                    }
                }
                else
                {
                    // close the dialog
                    Close();
                }
            };

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, uiThread);
        }

        /// <summary>
        /// Runs on every text change. Example: a line K=v, with K equal to the repository key, sets
        /// _repositoryURI to v. A line K=a=b splits into three parts and is ignored, as is any line
        /// without '='.
        /// </summary>
        private void ParseInvite()
        {
            _repositoryURI = string.Empty;
            _userName = string.Empty;
            _userId = string.Empty;
            _projectAreaName = string.Empty;
            _Button_Finish.IsEnabled = false; 
            _Text_Block_Message.Visibility = Visibility.Visible;
            _Text_Block_Error.Visibility = Visibility.Hidden;
            string inviteText = _TextBox_TeamInvite.Text;
            if (inviteText == null || inviteText.Length == 0)
            {
                // no invite parameters so return
                return;
            }

            // Lines are split on Environment.NewLine and empty entries are dropped; a later line
            // with the same key overwrites an earlier one.
            String[] lines = inviteText.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (String line in lines)
            {
                String[] parts = line.Split(EQUALS);
                if (parts != null && parts.Length == 2)
                {
                    // Keys must equal the resource strings exactly, with no trimming. The
                    // repository and project-area values are trimmed, while the user ID and user
                    // name are kept as written.
                    if (parts[0].Equals(ProcessUIResources.TEAM_INVITE_REPOSITORY))
                    {
                        if (!String.IsNullOrEmpty(parts[1]))
                        {
                            _repositoryURI = parts[1].Trim();
                        }
                    }
                    else if (parts[0].Equals(ProcessUIResources.TEAM_INVITE_USER_ID))
                    {
                        _userId = parts[1];
                    }
                    else if (parts[0].Equals(ProcessUIResources.TEAM_INVITE_USER_NAME))
                    {
                        _userName = parts[1];
                    }
                    else if (parts[0].Equals(ProcessUIResources.TEAM_INVITE_PROJECT_AREA))
                    {
                        if (!String.IsNullOrEmpty(parts[1]))
                        {
                            _projectAreaName = parts[1].Trim();
                        }
                    }
                }
            }

            // The checks run in a fixed order and stop at the first failure, so only one error
            // message shows; Finish stays disabled because it was turned off at the start.
            if (_repositoryURI.Equals(string.Empty) || _repositoryURI.Trim().Length == 0)
            {
                _Text_Block_Message.Visibility = Visibility.Hidden;
                _Text_Block_Error.Visibility = Visibility.Visible;
                _Text_Block_Error.Text = ProcessUIResources.TEAM_INVITE_NO_URI_ERROR;
                return;
            }

            if (_userId.Equals(string.Empty) || _userId.Trim().Length == 0)
            {
                _Text_Block_Message.Visibility = Visibility.Hidden;
                _Text_Block_Error.Visibility = Visibility.Visible;
                _Text_Block_Error.Text = ProcessUIResources.TEAM_INVITE_NO_USER_ID_ERROR;
                return;
            }

            if (_userName.Equals(string.Empty) || _userName.Trim().Length == 0)
            {
                _Text_Block_Message.Visibility = Visibility.Hidden;
                _Text_Block_Error.Visibility = Visibility.Visible;
                _Text_Block_Error.Text = ProcessUIResources.TEAM_INVITE_NO_USER_NAME_ERROR;
                return;
            }

            if (_projectAreaName.Equals(string.Empty) || _projectAreaName.Trim().Length == 0)
            {
                _Text_Block_Message.Visibility = Visibility.Hidden;
                _Text_Block_Error.Visibility = Visibility.Visible;
                _Text_Block_Error.Text = ProcessUIResources.TEAM_INVITE_NO_PROJECT_AREA_NAME_ERROR;
                return;
            }

            string repositoryHostname;
            int repositoryPort;
            // A URI that is present but does not parse is reported with the same no-URI message.
            RepositoryParseResult parseResult = RepositoryUtils.ParseRepositoryURI(_repositoryURI, out repositoryHostname, out repositoryPort);
            if (parseResult != RepositoryParseResult.NO_ERROR)
            {
                _Text_Block_Message.Visibility = Visibility.Hidden;
                _Text_Block_Error.Visibility = Visibility.Visible;
                _Text_Block_Error.Text = ProcessUIResources.TEAM_INVITE_NO_URI_ERROR;
                _Button_Finish.IsEnabled = false;
                return;
            }
            // Reached only when every field is present and the URI parses.
            _Button_Finish.IsEnabled = true;
        }
        #endregion

        #region Event Handler
        private void _TextBox_TeamInvite_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParseInvite();
        }
        #endregion
        
        #region Delegates
        /// <summary>
        /// Parameterless delegate type used to hand WorkerComplete's body to Dispatcher.Invoke.
        /// </summary>
        public delegate void UIThread();
        #endregion

    }
}
