using System;
using System.Collections.Generic;
using System.Net;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.service.transport.http;
using com.ibm.team.repository.transport;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    /// <summary>
    /// Logs in to and out of the server of a repository over HTTP and keeps the session, with its
    /// cookies, of each repository that is logged in; the service interfaces of a repository call
    /// the server with that session.
    /// </summary>
    public class RepositoryRestServiceProxy : IRepositoryRemoteService
    {
        /// <summary>
        /// Form login: the user id and password are posted here as j_username and j_password.
        /// </summary>
        public const string LOGIN_PATH = "j_security_check";

        public const string LOGOUT_PATH = "logout";

        private static readonly RepositoryRestServiceProxy instance = new RepositoryRestServiceProxy();

        private readonly Dictionary<ITeamRepository, RepositoryHttpSession> sessions = new Dictionary<ITeamRepository, RepositoryHttpSession>();
        private readonly Dictionary<ITeamRepository, ServiceInterfaceManager> managers = new Dictionary<ITeamRepository, ServiceInterfaceManager>();

        public static RepositoryRestServiceProxy DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Posts the credentials of the connection (a certificate login presents its certificate),
        /// moves the repository to LOGIN_PHASE_1 and reads the server's information into it. A
        /// refused login fails with AuthenticationRequiredException; the repository then has no
        /// session.
        /// </summary>
        public void Login(ITeamRepository repository, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, repository.ConnectionInfo.DisplayName, 2);
            try
            {
                RepositoryHttpSession session = new RepositoryHttpSession();
                TeamRepositoryConnectionInfo info = repository.ConnectionInfo;
                HttpWebRequest request = HttpTransport.CreateRequest(repository, "POST", HttpTransport.ResolveURI(repository, LOGIN_PATH), session.CC);
                string form = String.Empty;
                if (info.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.USERNAME_PASSWORD)
                {
                    form = "j_username=" + Uri.EscapeDataString(info.UserName ?? String.Empty)
                        + "&j_password=" + Uri.EscapeDataString(info.Password ?? String.Empty);
                }
                HttpTransport.Send(request, form, "application/x-www-form-urlencoded", monitor, null);
                monitor.Worked(1);
                lock (sessions)
                {
                    sessions[repository] = session;
                }
                repository.State = TeamRepositoryState.STATE_LOGIN_PHASE_1;
                try
                {
                    ServerInformation serverInfo = GetServiceInterfaceManagerForRepository(repository)
                        .GetModeledRestServiceInterface<IRepositoryRestService>().getServerInformation(monitor);
                    repository.ServerInfo = serverInfo;
                    if (serverInfo != null && !String.IsNullOrEmpty(serverInfo.RepositoryId))
                    {
                        repository.RepositoryId = serverInfo.RepositoryId;
                    }
                }
                catch (Exception)
                {
                    RemoveSession(repository);
                    throw;
                }
                monitor.Worked(1);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Ends the server's session and forgets it; a repository that is not logged in has
        /// nothing to end.
        /// </summary>
        public void Logout(ITeamRepository repository)
        {
            RepositoryHttpSession session = RemoveSession(repository);
            if (session != null)
            {
                HttpWebRequest request = HttpTransport.CreateRequest(repository, "POST", HttpTransport.ResolveURI(repository, LOGOUT_PATH), session.CC);
                HttpTransport.Send(request, null, null, null, null);
            }
        }

        /// <summary>
        /// One manager per repository, made on first demand.
        /// </summary>
        public ServiceInterfaceManager GetServiceInterfaceManagerForRepository(ITeamRepository repository)
        {
            lock (managers)
            {
                ServiceInterfaceManager manager;
                if (!managers.TryGetValue(repository, out manager))
                {
                    manager = new ServiceInterfaceManager(repository, delegate(ITeamRepository repo)
                    {
                        return GetCurrentSessionForRepository(repo).CC;
                    });
                    managers[repository] = manager;
                }
                return manager;
            }
        }

        /// <summary>
        /// The session of the repository's login; without one the user has to log in, which is
        /// raised as AuthenticationRequiredException.
        /// </summary>
        public RepositoryHttpSession GetCurrentSessionForRepository(ITeamRepository repository)
        {
            lock (sessions)
            {
                RepositoryHttpSession session;
                if (!sessions.TryGetValue(repository, out session))
                {
                    throw new AuthenticationRequiredException();
                }
                return session;
            }
        }

        private RepositoryHttpSession RemoveSession(ITeamRepository repository)
        {
            lock (sessions)
            {
                RepositoryHttpSession session;
                if (sessions.TryGetValue(repository, out session))
                {
                    sessions.Remove(repository);
                }
                return session;
            }
        }
    }
}
