using System;
using System.Collections.Generic;
using com.ibm.team.foundation.search.data;

namespace com.ibm.team.foundation.search.events
{
    public class SearchResultsEventArgument : EventArgs
    {
        public String RepositoryURL { get; private set; }
        public IList<ISearchResultObject> ObjectList { get; private set; }

        public SearchResultsEventArgument(String repositoryURL, IList<ISearchResultObject> objectList)
        {
            RepositoryURL = repositoryURL;
            ObjectList = objectList;
        }
    }

    /// <summary>
    /// Carries the results that the user opens (double click or Enter) in a result page to the
    /// parts that open such items, such as the change set explorer for change sets.
    /// </summary>
    public class SearchResultsEventMediator
    {
        private static readonly Object lockInstance = new Object();

        private static SearchResultsEventMediator instance;

        /// <summary>
        /// Raised with the results opened and the repository they come from; each listener picks
        /// the results of the ObjectType it opens.
        /// </summary>
        public event EventHandler<SearchResultsEventArgument> DoubleClicked;

        private SearchResultsEventMediator()
        {
        }

        public static SearchResultsEventMediator DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new SearchResultsEventMediator();
                    }
                }
                return instance;
            }
        }

        public void RaiseDoubleClickedEvent(object sender, String repositoryURL, IList<ISearchResultObject> objectList)
        {
            EventHandler<SearchResultsEventArgument> handler = DoubleClicked;
            if (handler != null)
            {
                handler(sender, new SearchResultsEventArgument(repositoryURL, objectList));
            }
        }
    }
}
