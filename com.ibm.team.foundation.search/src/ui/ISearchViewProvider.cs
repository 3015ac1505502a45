namespace com.ibm.team.foundation.search.ui
{
    /// <summary>
    /// Hands out the search results view, so that searches can show their results in it.
    /// </summary>
    public interface ISearchViewProvider
    {
        /// <summary>
        /// Returns the search view, shown; null when it cannot be had.
        /// </summary>
        SearchView GetSearchView();
    }
}
