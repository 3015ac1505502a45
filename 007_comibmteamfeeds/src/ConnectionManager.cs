/*
 * Keeps one process-wide map from repository URI to ITeamRepository, reached through a lazily
 * created singleton. The map is a static field filled by the private constructor, so it exists
 * only after DefaultInstance has been read once. Lookups, additions and removals all key on
 * ConnectionInfo.RepositoryURI.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.repository.common;

namespace com.ibm.team.feeds
{
    public class ConnectionManager
    {
        /// <summary>
        /// Static, yet created in the instance constructor; GetRepository therefore allows for it
        /// being null.
        /// </summary>
        private static Dictionary<string, ITeamRepository> repositories;
        private static ConnectionManager instance = null;

        private ConnectionManager()
        {
            repositories = new Dictionary<string, ITeamRepository>();
        }

        public static ConnectionManager DefaultInstance
        {
            get
            {
                // Lazy creation with no lock; the first read builds both the instance and the map.
                if (instance == null)
                {
                    instance = new ConnectionManager();
                }
                return instance;
            }
        }

        public ITeamRepository GetRepository(String key)
        {
            // A null or empty key, or a map not yet created, yields null rather than throwing.
            if (repositories == null || String.IsNullOrEmpty(key))
            {
                return null;
            }

            if (repositories.ContainsKey(key))
            {
                return repositories[key];
            }

            return null;
        }

        public void AddRepository(ITeamRepository repository)
        {
            if (repository == null)
            {
                return;
            }

            // The key is the repository's URI, so two objects with the same URI share one slot.
            String key = repository.ConnectionInfo.RepositoryURI;
            if (repositories.ContainsKey(key))
            {
                // If the same instance is already stored, nothing changes; a different instance
                // with the same URI replaces the old one.
                if (repository == repositories[key])
                {
                    return;
                }

                repositories[key] = repository;
            }
            else
            {
                repositories.Add(key, repository);
            }
        }

        public void RemoveRepository(ITeamRepository repository)
        {
            if (repository == null)
            {
                return;
            }

            // Removal matches by URI only, so any repository object with that URI removes
            // whichever one is stored.
            String key = repository.ConnectionInfo.RepositoryURI;
            if (repositories.ContainsKey(key))
            {
                repositories.Remove(key);
            }
        }
    }
}
