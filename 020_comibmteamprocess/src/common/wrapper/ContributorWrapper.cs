using System;
using com.ibm.team.repository.common.wrapper;

namespace com.ibm.team.process.common.wrapper
{
    /// <summary>
    /// A user of a repository, as menus, caches and searches hand it around.
    /// </summary>
    public class ContributorWrapper : RepositoryWrapper
    {
        public ContributorWrapper(String repoURL, String userName, String userId, String itemId, String emailAddress)
            : base(repoURL)
        {
            UserName = userName;
            UserId = userId;
            ItemId = itemId;
            EmailAdress = emailAddress;
        }

        /// <summary>
        /// The name shown for the user.
        /// </summary>
        public String UserName { get; private set; }

        /// <summary>
        /// The id the user logs in with.
        /// </summary>
        public String UserId { get; private set; }

        public String ItemId { get; private set; }

        public String EmailAdress { get; private set; }
    }
}
