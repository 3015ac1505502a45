/*
 * Fetches the team repositories known to the filesystem daemon through its REST client and offers
 * them either as a map keyed by repository item id or as a single lookup. Each public call
 * triggers a fresh fetch, and nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.ui.util
{
    public class RepositoryUtil
    {
        public static com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO GetRepositoryByUUID(string repositoryUUID, IProgressMonitor monitor)
        {
            IDictionary<String, com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO> repositories = GetRepositoriesByUUID(monitor);
            // A missing id returns null; the map is a Dictionary, so a null repositoryUUID makes
            // ContainsKey throw.
            if (repositories.ContainsKey(repositoryUUID))
            {
                return repositories[repositoryUUID];
            }
            return null;
        }

        public static IDictionary<String, com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO> GetRepositoriesByUUID(IProgressMonitor monitor)
        {
            IDictionary<string, com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO> repositories = new Dictionary<string, com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO>(1);

            com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO[] untedRepositories = GetRepositories(monitor);
            if (untedRepositories != null)
            {
                foreach (com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO repository in untedRepositories)
                {
                    // When two entries share an id, the first one in the returned array is kept.
                    if (!repositories.ContainsKey(repository.RepositoryItemIdId))
                    {
                        repositories[repository.RepositoryItemIdId] = repository;
                    }
                }
            }

            return repositories;
        }


        #region private

        private static com.ibm.team.filesystem.rest.client.core.TeamRepositoryDTO[] GetRepositories(IProgressMonitor monitor)
        {
            // The work is split into 10 units for obtaining the client and 40 for the fetch,
            // adding up to the 50 begun here.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ui.resources.FilesystemUIResources.FetchingRepositories, 50);
            com.ibm.team.filesystem.client.IFilesystemDaemonRestService client = com.ibm.team.filesystem.client.FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(new SubProgressMonitor(monitor, 10));
            try
            {
                if (client != null)
                {
                    com.ibm.team.filesystem.rest.client.core.TeamRepositoriesDTO repos = client.getTeamRepositories(new SubProgressMonitor(monitor, 40));
                    return repos.Repositories;
                }
            }
            finally
            {
                // Done runs on every exit, including a null client and an exception from the
                // fetch; a null client yields null, which GetRepositoriesByUUID turns into an
                // empty map.
                monitor.Done();
            }
            return null;
        }
        #endregion
    }
}
