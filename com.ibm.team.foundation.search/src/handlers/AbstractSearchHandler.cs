using System;
using com.ibm.team.foundation.search.ui;

namespace com.ibm.team.foundation.search.handlers
{
    /// <summary>
    /// The base of the search menu commands. The package hands CmdExecute and CmdCanExecute to the
    /// menu command; a subclass opens its search dialog and shows the results in the search view
    /// that the provider hands out.
    /// </summary>
    public abstract class AbstractSearchHandler
    {
        protected readonly ISearchViewProvider searchViewProvider;

        protected AbstractSearchHandler(ISearchViewProvider searchViewProvider)
        {
            this.searchViewProvider = searchViewProvider;
        }

        /// <summary>
        /// The search view, asked of the provider each time (it shows the view); null when there
        /// is none.
        /// </summary>
        protected SearchView SearchView
        {
            get
            {
                return searchViewProvider != null ? searchViewProvider.GetSearchView() : null;
            }
        }

        /// <summary>
        /// Sets whether the menu command (the sender) is visible and enabled.
        /// </summary>
        public abstract void CmdCanExecute(object sender, EventArgs e);

        /// <summary>
        /// Runs the search when the menu command (the sender) is chosen.
        /// </summary>
        public abstract void CmdExecute(object sender, EventArgs args);
    }
}
