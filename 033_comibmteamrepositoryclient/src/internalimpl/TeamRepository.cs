using System;
using System.Net;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.resources;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;

namespace com.ibm.team.repository.client.internalimpl
{
	/// <summary>
	/// A connection to one repository. Logging in and out goes through RepositoryClientProxy; each
	/// change of State, RepositoryId and each login failure or cancel is told through the
	/// repository event mediator.
	/// </summary>
	public class TeamRepository : ITeamRepository
	{
		/// <summary>
		/// The id of a repository whose server has not told it yet.
		/// </summary>
		public const string UNKNOWN_UUID = "unknown";

		private string repositoryId;
		private TeamRepositoryState state = TeamRepositoryState.STATE_INITIAL;
		private IProxyAuthenticationHandler proxyAuthenticationHandler;
		private volatile bool loginCanceled;

		public TeamRepository(TeamRepositoryConnectionInfo connectionInfo, string repositoryId)
		{
			ConnectionInfo = connectionInfo;
			this.repositoryId = repositoryId;
		}

		public string RepositoryId
		{
			get { return repositoryId; }
			set
			{
				if (repositoryId != value)
				{
					repositoryId = value;
					TeamRepositoryEventMediator.DefaultInstance.OnRepositoryIdChanged(this);
				}
			}
		}

		public TeamRepositoryState State
		{
			get { return state; }
			set
			{
				if (state != value)
				{
					state = value;
					TeamRepositoryEventMediator.DefaultInstance.OnRepositoryStateChanged(this);
				}
			}
		}

		public TeamRepositoryErrorState ErrorState { get; set; }

		public string ErrorMessage { get; set; }

		public TeamRepositoryConnectionInfo ConnectionInfo { get; set; }

		public ServerInformation ServerInfo { get; set; }

		public void Login(ILoginHandler loginHandler)
		{
			Login(loginHandler, null);
		}

		/// <summary>
		/// Without a handler a failed login is raised as a TeamRepositoryException with the
		/// ErrorMessage. With one, the handler is asked for missing credentials, and after a
		/// refusal whether to try again; when it gives up the login ends with OnLoginError, or as
		/// canceled when the user gives no credentials.
		/// </summary>
		public void Login(ILoginHandler loginHandler, IProgressMonitor monitor)
		{
			loginCanceled = false;
			while (true)
			{
				Exception invalid;
				if (loginHandler != null && !loginHandler.ValidateUserAuthenticationInfo(this, out invalid))
				{
					ErrorState = TeamRepositoryErrorState.ERROR_STATE_AUTH_REQUIRED;
					ErrorMessage = invalid != null ? invalid.Message : null;
					if (!loginHandler.ChallengeUser(this))
					{
						EndCanceledLogin();
						return;
					}
					continue;
				}
				ErrorState = TeamRepositoryErrorState.ERROR_STATE_NONE;
				ErrorMessage = null;
				State = TeamRepositoryState.STATE_LOGGING_IN;
				try
				{
					RepositoryClientProxy.DefaultInstance.Login(this, monitor);
				}
				catch (OperationCanceledException)
				{
					EndCanceledLogin();
					return;
				}
				catch (Exception e)
				{
					RecordLoginError(e);
					if (loginHandler == null)
					{
						throw new TeamRepositoryException(ErrorMessage, e);
					}
					if (ErrorState == TeamRepositoryErrorState.ERROR_STATE_AUTH
						? loginHandler.CheckForLoginRetries(this) && loginHandler.ChallengeUser(this)
						: ErrorState == TeamRepositoryErrorState.ERROR_STATE_PROXY_AUTH_REQUIRED
							&& proxyAuthenticationHandler != null && proxyAuthenticationHandler.ChallengeNetworkUser(this))
					{
						continue;
					}
					loginHandler.OnLoginError(this);
					return;
				}
				if (loginCanceled)
				{
					RepositoryClientProxy.DefaultInstance.Logout(this);
					EndCanceledLogin();
					return;
				}
				State = TeamRepositoryState.STATE_LOGGED_IN;
				return;
			}
		}

		/// <summary>
		/// A refused login is ERROR_STATE_AUTH, a proxy that wants credentials
		/// ERROR_STATE_PROXY_AUTH_REQUIRED, anything else ERROR_STATE_IO. The repository is left
		/// logged out and the error is told to the mediator.
		/// </summary>
		private void RecordLoginError(Exception e)
		{
			WebException webException = e.InnerException as WebException;
			HttpWebResponse response = webException != null ? webException.Response as HttpWebResponse : null;
			if (e is AuthenticationRequiredException)
			{
				ErrorState = TeamRepositoryErrorState.ERROR_STATE_AUTH;
				ErrorMessage = RepositoryClientResources.INVALID_CREDENTIALS;
			}
			else if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
			{
				ErrorState = TeamRepositoryErrorState.ERROR_STATE_PROXY_AUTH_REQUIRED;
				ErrorMessage = e.Message;
			}
			else
			{
				ErrorState = TeamRepositoryErrorState.ERROR_STATE_IO;
				ErrorMessage = e.Message;
			}
			State = TeamRepositoryState.STATE_LOGGED_OUT;
			TeamRepositoryEventMediator.DefaultInstance.OnRepositoryLoginError(this);
		}

		private void EndCanceledLogin()
		{
			State = TeamRepositoryState.STATE_LOGGED_OUT;
			TeamRepositoryEventMediator.DefaultInstance.OnRepositoryLoginCanceled(this);
		}

		public void SetProxyAuthenticationHandler(IProxyAuthenticationHandler proxyAuthHandler)
		{
			proxyAuthenticationHandler = proxyAuthHandler;
		}

		/// <summary>
		/// A login under way ends as canceled once the server has answered.
		/// </summary>
		public void CancelLogin()
		{
			loginCanceled = true;
		}

		/// <summary>
		/// A login without asking the user needs a certificate, or a user name and password.
		/// </summary>
		public bool CanReauthenticate()
		{
			return ConnectionInfo.AuthType != TeamRepositoryConnectionInfo.AuthenticationType.USERNAME_PASSWORD
				|| (!String.IsNullOrEmpty(ConnectionInfo.UserName) && ConnectionInfo.Password != null);
		}

		public void ReAuthenticate()
		{
			Login(null, null);
		}

		/// <summary>
		/// Tells AboutToLogout, ends the session and tells LoggedOut, even when the server could not
		/// be told.
		/// </summary>
		public void Logout()
		{
			State = TeamRepositoryState.STATE_LOGGING_OUT;
			try
			{
				RepositoryClientProxy.DefaultInstance.Logout(this);
			}
			finally
			{
				State = TeamRepositoryState.STATE_LOGGED_OUT;
			}
		}

		/// <summary>
		/// Forgets what the server told at login, so that the next use logs in anew.
		/// </summary>
		public void InvalidateRepository()
		{
			ServerInfo = null;
			State = TeamRepositoryState.STATE_INITIAL;
		}

		public bool IsARenamedRepository()
		{
			return ErrorState == TeamRepositoryErrorState.INVALID_RENAMED;
		}
	}
}
