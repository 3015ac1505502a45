using com.ibm.team.foundation.search.ui;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// <code> IJazzScmSearchProvider </code> extends search view providers. One example is the active
    /// changes search view.</summary>
    public interface IJazzScmSearchProvider : ISearchViewProvider
    {
        /// <summary>
        /// Gets whether or not Jazz SCM is active
        /// </summary>
        /// <returns>True if Jazz SCM is active; False otherwise</returns>
        bool IsJazzScmActive();
    }
}
