using System;
using com.ibm.team.repository.common.wrapper;

namespace com.ibm.team.process.common.wrapper
{
    /// <summary>
    /// A team area of a repository, as menus and searches hand it around.
    /// </summary>
    public class TeamAreaWrapper : RepositoryWrapper
    {
        public TeamAreaWrapper(String repoURL, String itemId, String name)
            : base(repoURL)
        {
            ItemId = itemId;
            Name = name;
        }

        public String ItemId { get; private set; }

        public String Name { get; private set; }
    }
}
