using System;
using System.Collections.ObjectModel;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.foundation.search.data
{
    /// <summary>
    /// One search that the search view shows: it computes its results and keeps them in
    /// SearchEntries, where the result page reads them.
    /// </summary>
    public interface ISearchInput
    {
        /// <summary>
        /// Names the search; each result page loads only the inputs whose description is its ID.
        /// </summary>
        String Description { get; }

        /// <summary>
        /// The results of the last Compute.
        /// </summary>
        ObservableCollection<ISearchResultObject> SearchEntries { get; }

        /// <summary>
        /// Runs the search (off the UI thread) and fills SearchEntries.
        /// </summary>
        void Compute(IProgressMonitor monitor);
    }
}
