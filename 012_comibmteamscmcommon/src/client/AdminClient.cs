using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// Looks up the users of a repository for the source control editors.
    /// </summary>
    public class AdminClient
    {
        private static readonly AdminClient defaultInstance = new AdminClient();

        public static AdminClient DefaultInstance
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The user with the item id, with name, user id and e-mail; null when there is none.
        /// </summary>
        public ContributorWorkingCopy GetContributorByUUID(ITeamRepository repository, String contributorItemId, IProgressMonitor monitor)
        {
            ScmContributorList found = ScmClient.DefaultInstance.GetUserDetails(repository, new List<String> { contributorItemId }, monitor);
            if (found == null || found.Contributors == null || found.Contributors.Length == 0)
            {
                return null;
            }
            ScmContributor contributor = found.Contributors[0];
            return new ContributorWorkingCopy(contributor.ItemId, repository)
            {
                Name = contributor.Name,
                UserId = contributor.UserId,
                EmailAddress = contributor.EmailAddress
            };
        }
    }
}
