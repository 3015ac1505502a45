using System;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.foundation.search.data
{
    /// <summary>
    /// One row of a search result: the item found, the repository it comes from and its kind.
    /// </summary>
    public interface ISearchResultObject
    {
        /// <summary>
        /// The item found, as the server sent it.
        /// </summary>
        Value DTO { get; }

        String RepositoryURL { get; }

        /// <summary>
        /// The kind of result, such as "ChangeSet", which tells listeners what DTO holds.
        /// </summary>
        String ObjectType { get; }
    }
}
