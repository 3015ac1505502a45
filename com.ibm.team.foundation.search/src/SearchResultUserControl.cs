using System;
using System.Windows.Controls;
using com.ibm.team.foundation.search.data;

namespace com.ibm.team.foundation.search
{
    /// <summary>
    /// A page of the search view that lists the results of one kind of search. The search view
    /// shows one page at a time and disposes a page when another one replaces it.
    /// </summary>
    public abstract class SearchResultUserControl : UserControl, IDisposable
    {
        /// <summary>
        /// Computes the input's results and shows them in this page.
        /// </summary>
        public abstract void LoadResults(ISearchInput input);

        /// <summary>
        /// Subclasses drop their data and event subscriptions first, then call this, which lets go
        /// of the page's content.
        /// </summary>
        public virtual void Dispose()
        {
            Content = null;
        }
    }
}
