/*
 * Keeps one shared proxy that passes login and logout calls for a team repository on to the remote
 * repository service it holds. Each call throws TeamRepositoryException when that service
 * reference is null.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.resources;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.repository.client.internalimpl
{
	public class RepositoryClientProxy
	{
		/// <summary>
		/// Created on the first read of DefaultInstance. Every read takes lockInstance, so
		/// concurrent first reads cannot build two instances.
		/// </summary>
		private static RepositoryClientProxy instance = null;
		private static readonly object lockInstance = new object();

		private IRepositoryRemoteService repositoryService;
		private RepositoryClientProxy()
		{
			// Set once, when the single instance is built. The null checks in Login and Logout
			// cover the case where this default is null.
			repositoryService = RepositoryRestServiceProxy.DefaultInstance;
		}

		public static RepositoryClientProxy DefaultInstance
		{
			get
			{
				lock (lockInstance)
				{
					if (instance == null)
						instance = new RepositoryClientProxy();
				}
				return instance;
			}
		}

		/// <summary>
		/// Passes a null monitor and otherwise behaves like the two-argument overload.
		/// </summary>
		public void Login(ITeamRepository repository)
		{
			if (repositoryService != null)
				repositoryService.Login(repository, null);
			else
				throw new TeamRepositoryException(RepositoryClientResources.NULL_REPOSITORY_SERVICE);
		}

		public void Login(ITeamRepository repository, IProgressMonitor monitor)
		{
			if (repositoryService != null)
				repositoryService.Login(repository, monitor);
			else
				throw new TeamRepositoryException(RepositoryClientResources.NULL_REPOSITORY_SERVICE);
		}

		public void Logout(ITeamRepository repository)
		{
			if (repositoryService != null)
				repositoryService.Logout(repository);
			else
				throw new TeamRepositoryException(RepositoryClientResources.NULL_REPOSITORY_SERVICE);
		}
	}
}
