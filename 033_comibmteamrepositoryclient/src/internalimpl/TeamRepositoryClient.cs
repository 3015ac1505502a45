using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.resources;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.repository.client.internalimpl
{
	/// <summary>
	/// Keeps the client's repository connections, one per repository URI, and their preferences:
	/// the connections saved in the preferences file are there again at the next start. The
	/// connections' lifecycle is told through the repository event mediator.
	/// </summary>
	public class TeamRepositoryClient : ITeamRepositoryClient
	{
		private static TeamRepositoryClient instance;
		private static readonly object lockInstance = new object();

		private readonly List<ITeamRepository> repositories = new List<ITeamRepository>();
		private readonly Dictionary<ITeamRepository, Contributor> contributors = new Dictionary<ITeamRepository, Contributor>();
		private readonly TeamRepositoryPersistenceManager persistenceManager;

		/// <summary>
		/// The client of the platform, with the connections of the default preferences file.
		/// </summary>
		public static TeamRepositoryClient DefaultInstance
		{
			get
			{
				lock (lockInstance)
				{
					if (instance == null)
						instance = new TeamRepositoryClient(null);
				}
				return instance;
			}
		}

		/// <summary>
		/// A client that keeps its connections in the given preferences file (the default one when
		/// null).
		/// </summary>
		public TeamRepositoryClient(String preferencesFileName)
		{
			persistenceManager = preferencesFileName == null
				? new TeamRepositoryPersistenceManager(this)
				: new TeamRepositoryPersistenceManager(preferencesFileName, this);
			persistenceManager.LoadRepositoriesFromPreferences();
			// The user a repository is logged in as is asked for once per login.
			TeamRepositoryEventMediator.DefaultInstance.RepositoryLoggedOut += delegate(object sender, RepositoryOperationEventArgs e)
			{
				lock (contributors)
				{
					contributors.Remove(e.repository);
				}
			};
		}

		/// <summary>
		/// Adds a saved connection without saving it again.
		/// </summary>
		internal ITeamRepository CreateSharedTeamRepositoryFromPreferences(String uuid, TeamRepositoryConnectionInfo connectionInfo)
		{
			TeamRepository repository = new TeamRepository(connectionInfo, uuid);
			Put(repository);
			return repository;
		}

		/// <summary>
		/// Adds a new connection, which replaces one to the same URI, and saves it.
		/// </summary>
		public ITeamRepository CreateNewRepositoryConnection(TeamRepositoryConnectionInfo connectionInfo)
		{
			ITeamRepository repository = new TeamRepository(connectionInfo, null);
			AddTeamRepository(repository);
			return repository;
		}

		/// <summary>
		/// The connection to the URI, or null when there is none.
		/// </summary>
		public ITeamRepository GetTeamRepository(String repositoryURI)
		{
			return GetTeamRepository(repositoryURI, RepositoryFlags.DEFAULT);
		}

		/// <summary>
		/// The shared connection to the URI, or null. With UNSHARED, a new connection of its own
		/// with a copy of the shared one's settings, which the client does not keep; with
		/// NO_CREATE as well, only when a shared connection exists.
		/// </summary>
		public ITeamRepository GetTeamRepository(String repositoryURI, int flags)
		{
			ITeamRepository shared = Find(repositoryURI);
			if ((flags & RepositoryFlags.UNSHARED) == 0 || (shared == null && (flags & RepositoryFlags.NO_CREATE) != 0))
			{
				return (flags & RepositoryFlags.UNSHARED) == 0 ? shared : null;
			}
			TeamRepositoryConnectionInfo connectionInfo;
			if (shared != null)
			{
				connectionInfo = new TeamRepositoryConnectionInfo(shared.ConnectionInfo);
			}
			else
			{
				connectionInfo = new TeamRepositoryConnectionInfo();
				connectionInfo.RepositoryURI = repositoryURI;
			}
			return new TeamRepository(connectionInfo, shared != null ? shared.RepositoryId : null);
		}

		/// <summary>
		/// An artifact belongs to the connection whose repository URI, or the server's public URI,
		/// its URI starts with.
		/// </summary>
		public bool DoesArtifactBelongToaManagedRepository(string artifactUri, out ITeamRepository repository)
		{
			foreach (ITeamRepository candidate in GetTeamRepositories())
			{
				if (artifactUri.StartsWith(RepositoryURIUtil.WithSeparator(candidate.ConnectionInfo.RepositoryURI), StringComparison.OrdinalIgnoreCase)
					|| (candidate.ServerInfo != null && !String.IsNullOrEmpty(candidate.ServerInfo.PublicUri)
						&& artifactUri.StartsWith(RepositoryURIUtil.WithSeparator(candidate.ServerInfo.PublicUri), StringComparison.OrdinalIgnoreCase)))
				{
					repository = candidate;
					return true;
				}
			}
			repository = null;
			return false;
		}

		public ITeamRepository GetTeamRepositoryById(String repositoryId)
		{
			foreach (ITeamRepository repository in GetTeamRepositories())
			{
				if (repository.RepositoryId == repositoryId)
				{
					return repository;
				}
			}
			return null;
		}

		public void AddTeamRepository(ITeamRepository repository)
		{
			Put(repository);
			persistenceManager.StoreRepository(repository);
			TeamRepositoryEventMediator.DefaultInstance.OnRepositoryAdded(repository);
		}

		/// <summary>
		/// Forgets the connection and its saved entry; a logged-in connection stays logged in.
		/// </summary>
		public void RemoveTeamRepository(ITeamRepository repository)
		{
			lock (repositories)
			{
				repositories.Remove(repository);
			}
			persistenceManager.RemoveRepository(repository);
			TeamRepositoryEventMediator.DefaultInstance.OnRepositoryRemoved(repository);
		}

		/// <summary>
		/// The user the repository is logged in as, asked of the server once per login; null when
		/// the repository is not logged in.
		/// </summary>
		public Contributor GetCurrentLoggedInContributor(ITeamRepository repository)
		{
			if (repository.State != TeamRepositoryState.STATE_LOGGED_IN)
			{
				return null;
			}
			lock (contributors)
			{
				Contributor contributor;
				if (contributors.TryGetValue(repository, out contributor))
				{
					return contributor;
				}
			}
			try
			{
				Contributor contributor = GetRepositoryService(repository).getCurrentContributor(null);
				lock (contributors)
				{
					contributors[repository] = contributor;
				}
				return contributor;
			}
			catch (TeamRepositoryException e)
			{
				throw new TeamRepositoryException(RepositoryClientResources.ERROR_FETCHING_CONTRIBUTOR, e);
			}
		}

		/// <summary>
		/// Takes the new settings and saves them; a changed URI moves the saved entry.
		/// </summary>
		public void ChangeTeamRepositoryProperties(ITeamRepository repository, TeamRepositoryConnectionInfo newConnectionInfo)
		{
			persistenceManager.RemoveRepository(repository);
			repository.ConnectionInfo = newConnectionInfo;
			persistenceManager.StoreRepository(repository);
			TeamRepositoryEventMediator.DefaultInstance.OnRepositoryConnectionPropertiesChanged(repository);
		}

		public ITeamRepository[] GetTeamRepositories()
		{
			lock (repositories)
			{
				return repositories.ToArray();
			}
		}

		/// <summary>
		/// The connections that are logged in.
		/// </summary>
		public ITeamRepository[] GetConnectedTeamRepositories()
		{
			return Array.FindAll(GetTeamRepositories(), repository => repository.State == TeamRepositoryState.STATE_LOGGED_IN);
		}

		public LicensesInfo2DTO GetServerLicenseInfo(ITeamRepository repository, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryClientResources.FETCHING_LICENSES, 1);
			try
			{
				return GetRepositoryService(repository).getLicenses(new SubProgressMonitor(monitor, 1));
			}
			finally
			{
				monitor.Done();
			}
		}

		public ContributorLicenseTypeDTO[] GetAssignedUserLicenses(ITeamRepository repository, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryClientResources.FETCHING_ASSIGNED_LICENSES, 1);
			try
			{
				return GetRepositoryService(repository).getAssignedLicenses(new SubProgressMonitor(monitor, 1));
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Asks the server again and keeps the answer as the repository's ServerInfo.
		/// </summary>
		public ServerInformation GetServerInformation(ITeamRepository repository, IProgressMonitor monitor)
		{
			ServerInformation serverInfo = GetRepositoryService(repository).getServerInformation(monitor);
			repository.ServerInfo = serverInfo;
			return serverInfo;
		}

		/// <summary>
		/// Gives the licences that the user's session holds back to the server and logs out.
		/// </summary>
		public void TerminateLeases(ITeamRepository repository)
		{
			if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
			{
				IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(null, RepositoryClientResources.TERMINATING_LEASE, 1);
				GetRepositoryService(repository).postTerminateLeases(monitor);
				monitor.Done();
				repository.Logout();
			}
		}

		public void StoreTeamRepositoryPreferences(ITeamRepository repository)
		{
			persistenceManager.StoreRepository(repository);
		}

		private static IRepositoryRestService GetRepositoryService(ITeamRepository repository)
		{
			return RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository)
				.GetModeledRestServiceInterface<IRepositoryRestService>();
		}

		private ITeamRepository Find(String repositoryURI)
		{
			lock (repositories)
			{
				return repositories.Find(repository => RepositoryURIUtil.SameRepositoryURI(repository.ConnectionInfo.RepositoryURI, repositoryURI));
			}
		}

		/// <summary>
		/// Keeps the connection in place of one to the same URI.
		/// </summary>
		private void Put(ITeamRepository repository)
		{
			lock (repositories)
			{
				repositories.RemoveAll(existing => RepositoryURIUtil.SameRepositoryURI(existing.ConnectionInfo.RepositoryURI, repository.ConnectionInfo.RepositoryURI));
				repositories.Add(repository);
			}
		}
	}
}
