/*
 * Keeps a list of contributors per repository URI with no duplicate item ids, shared through a
 * lazily created single instance. Every read and write of the map goes through one instance lock.
 * The constructor subscribes to the platform's logout event so that a repository's entry is
 * dropped when it logs out. GetContributors hands out an array copy, so callers cannot change the
 * cached list.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.common.wrapper;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.utils
{
    /// <summary>
    /// Cache to temporarily store contributors per repository.
    /// </summary>
    public class ContributorCache
    {
        /// <summary>
        /// Guards contributorMap for adds, reads and logout removals.
        /// </summary>
        private readonly Object lockInstance = new Object();

        /// <summary>
        /// lock object for the singleton instance.
        /// </summary>
        private static readonly Object lockClass = new Object();

        private static ContributorCache instance;

        private IDictionary<String, List<ContributorWrapper>> contributorMap;

        private ContributorCache()
        {
            contributorMap = new Dictionary<String, List<ContributorWrapper>>(1);
            // remove contributors on logout.
            TeamPlatform.GetTeamRepositoryEventMediator().RepositoryLoggedOut += new EventHandler<RepositoryOperationEventArgs>(ContributorCache_RepositoryLoggedOut);
        }

        /// <summary>
        /// Removal is keyed by the repository's URI string, so it clears only an entry that was
        /// added with that same string as repoURL.
        /// </summary>
        private void ContributorCache_RepositoryLoggedOut(object sender, RepositoryOperationEventArgs e)
        {
            lock (lockInstance)
            {
                // remove default contributors for logged-out repository.
                if (!String.IsNullOrEmpty(e.repository.ConnectionInfo.RepositoryURI))
                {
                    contributorMap.Remove(e.repository.ConnectionInfo.RepositoryURI);
                }
            }
        }

        public static ContributorCache DefaultInstance
        {
            get
            {
                // The check and the creation happen under lockClass, so there is one instance and
                // one logout subscription.
                lock (lockClass)
                {
                    if (instance == null)
                    {
                        instance = new ContributorCache();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Null arguments are ignored. Example: adding contributors with ids A, B and then A again
        /// under the same URL leaves [A, B].
        /// </summary>
        public void AddContributor(String repoURL, ContributorWrapper contributor)
        {
            if (repoURL != null && contributor != null)
            {
                lock (lockInstance)
                {
                    List<ContributorWrapper> contributors;
                    if (!contributorMap.ContainsKey(repoURL))
                    {
                        contributors = new List<ContributorWrapper>(1);
                        contributorMap[repoURL] = contributors;
                    }
                    else
                    {
                        contributors = contributorMap[repoURL];
                    }

                    if (contributors != null && NotContain(contributors, contributor))
                    {
                        contributors.Add(contributor);
                    }
                }
            }
        }

        public ContributorWrapper[] GetContributors(String repoURL)
        {
            if (repoURL != null)
            {
                lock (lockInstance)
                {
                    if (contributorMap.ContainsKey(repoURL))
                    {
                        List<ContributorWrapper> contributors = contributorMap[repoURL];
                        // Returns a copy of the list; an unknown or null URL yields null, not an
                        // empty array.
                        return contributors.ToArray();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan comparing ItemId with Equals; returns true when no entry has the same id.
        /// </summary>
        private static bool NotContain(IEnumerable<ContributorWrapper> contributors, ContributorWrapper contributor)
        {
            bool notContain = true;
            foreach (ContributorWrapper lcontributor in contributors)
            {
                if (lcontributor.ItemId.Equals(contributor.ItemId))
                {
                    notContain = false;
                    break;
                }
            }
            return notContain;
        }
    }
}
