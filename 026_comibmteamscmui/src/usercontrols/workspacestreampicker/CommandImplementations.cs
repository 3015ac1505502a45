using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.common.@internal;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    /// <summary>
    /// An internal data holder object for the workspace/stream picker. This holds all the data that 
    /// is required to search for workspaces/streams on the server. 
    /// </summary>
    internal class SearchInputData
    {
        //The workspace registry is a stored list of all workspaces and streams in a repository
        //that a developer has ever viewed. If we're doing a search for a repository other than the one we originally opened, then we can't 
        //rely on the workspace registry anymore.
        private List<BasicWorkspaceDetails> cachedWorkspaceTargetMap;
        private List<BasicWorkspaceDetails> cachedStreamTargetMap;

        /// <summary>
        /// The repository that the workspace/stream data context works with
        /// </summary>
        public ITeamRepository Repository { get; set; }

        /// <summary>
        /// The repository that the picker is currently searching against
        /// </summary>
        public ITeamRepository SearchRepository { get; set; }

        /// <summary>
        /// Cached list of workspaces and their corresponding details
        /// </summary>
        public List<BasicWorkspaceDetails> CachedWorkspaceTargets
        {
            get
            {
                // Rebuilt on every read, keeping only entries whose URL equals SearchRepository's
                // URI exactly and case-sensitively. Changing SearchRepository therefore changes
                // the result without touching the stored list.
                List<BasicWorkspaceDetails> filteredlist = new List<BasicWorkspaceDetails>();
                foreach (BasicWorkspaceDetails i in cachedWorkspaceTargetMap)
                {
                    if (i.repositoryUrl == SearchRepository.ConnectionInfo.RepositoryURI)
                    {
                        filteredlist.Add(i);
                    }
                }
                return filteredlist;
            }
        }

        /// <summary>
        /// Cached list of streams and their corresponding details
        /// </summary>
        public List<BasicWorkspaceDetails> CachedStreamTargets
        {
            get
            {
                List<BasicWorkspaceDetails> filteredlist = new List<BasicWorkspaceDetails>();
                foreach (BasicWorkspaceDetails i in cachedStreamTargetMap)
                {
                    if (i.repositoryUrl == SearchRepository.ConnectionInfo.RepositoryURI)
                    {
                        filteredlist.Add(i);
                    }
                }
                return filteredlist;
            }
        }

        /// <summary>
        /// Whether we are only loading streams
        /// </summary>
        public bool StreamsOnly { get; set; }

        /// <summary>
        /// Whether we are only loading workspaces
        /// </summary>
        public bool WorkspacesOnly { get; set; }

        /// <summary>
        /// The selection type
        /// </summary>
        public SelectionType SelectionType { get; set; }

        /// <summary>
        /// Overload for inputdata
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="cachedWorkspaceTargets"></param>
        /// <param name="cachedStreamTargets"></param>
        public SearchInputData(ITeamRepository repository, List<BasicWorkspaceDetails> cachedWorkspaceTargets, List<BasicWorkspaceDetails> cachedStreamTargets)
            : this(repository, false, false, cachedWorkspaceTargets, cachedStreamTargets)
        {

        }

        /// <summary>
        /// Overload for inputdata
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="streamsOnly"></param>
        /// <param name="workspacesOnly"></param>
        /// <param name="cachedWorkspaceTargets"></param>
        /// <param name="cachedStreamTargets"></param>
        public SearchInputData(ITeamRepository repository, bool streamsOnly, bool workspacesOnly, List<BasicWorkspaceDetails> cachedWorkspaceTargets, List<BasicWorkspaceDetails> cachedStreamTargets)
        {
            Repository = repository;
            SearchRepository = repository;

            StreamsOnly = streamsOnly;
            WorkspacesOnly = workspacesOnly;
            // If both flags are true, streamsOnly wins.
            if (streamsOnly) {
                SelectionType = SelectionType.STREAM;
            }
            else if (workspacesOnly) {
                SelectionType = SelectionType.WORKSPACE;
            }
            else {
                SelectionType = SelectionType.COMMON;
            }
                        
            // Kept by reference, so later changes to the caller's lists show through the filtered
            // getters.
            cachedWorkspaceTargetMap = cachedWorkspaceTargets;
            cachedStreamTargetMap = cachedStreamTargets;
        }
    }

    /// <summary>
    /// The searches against local cache of workspaces/streams.
    /// </summary>
    internal class SearchStreamWorkspace
    {
        /// <summary>
        /// Reassigned after each search rather than refilled, so holders of an earlier SearchResult
        /// list keep the old items.
        /// </summary>
        private List<WorkspaceStreamItem> _searchResult;
        private ICommand _searchCommand;
        private String _searchText = String.Empty;
        private String _repository = String.Empty;
        private ScmClient scmclient = ScmClient.DefaultInstance;
        private SearchInputData searchData;
        /// <summary>
        /// Null means not yet fetched for the current key. An empty list means it was fetched and
        /// found nothing.
        /// </summary>
        private List<WorkspaceStreamItem> allStreamsAndWorkspaces;
        private List<WorkspaceStreamItem> allStreams;
        private List<WorkspaceStreamItem> allWorkspaces;

        private SearchHandler handler;

        /// <summary>
        /// Constructor
        /// </summary>
        public SearchStreamWorkspace(SearchInputData searchData)
        {
            _searchResult = new List<WorkspaceStreamItem>();
            handler = new SearchHandler();
            _searchCommand = new SearchWorkspaceCommand(this);
            this.searchData = searchData;
        }

        #region Properties

        /// <summary>
        /// Returns the search workspace Result
        /// </summary>
        public List<WorkspaceStreamItem> SearchResult
        {
            get
            {
                return _searchResult;
            }
        }

        /// <summary>
        /// Returns the search workspace Command
        /// </summary>
        public ICommand Search
        {
            get
            {
                return _searchCommand;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Search for streams based on the filter text.
        /// </summary>
        /// <param name="_searchText"></param>
        private void PerformSearch(String _searchText, ITeamRepository _repository, SelectionType type, IProgressMonitor monitor)
        {
            // The three per-kind lists act as one cache keyed by search text and repository URI,
            // both compared case-insensitively. When the key matches, only a kind not yet fetched
            // goes to the server, so switching among stream, workspace and common views with the
            // same text costs at most one query per kind.
            if (this._searchText.ToLower().Equals(_searchText.ToLower())
                && this._repository.ToLower().Equals(_repository.ConnectionInfo.RepositoryURI.ToLower()))
            {
                //since the searchtext and repository are the same and we have data stored in one of the searches, return the appropriate list of streams/workspaces
                if (type == SelectionType.STREAM && allStreams == null)
                {
                    // The handler reads the kind to search from the shared input data, so it must
                    // be set before every call.
                    searchData.SelectionType = type;
                    allStreams = handler.PerformSearch(_searchText, _repository, searchData, monitor);
                }
                else if (type == SelectionType.WORKSPACE && allWorkspaces == null)
                {
                    searchData.SelectionType = type;
                    allWorkspaces = handler.PerformSearch(_searchText, _repository, searchData, monitor);
                }
                else if (type == SelectionType.COMMON && allStreamsAndWorkspaces == null)
                {
                    searchData.SelectionType = type;
                    allStreamsAndWorkspaces = handler.PerformSearch(_searchText, _repository, searchData, monitor);
                }
            }
            else
            {
                //nullify everything
                this._searchText = _searchText;
                // Any other text or repository, such as "ab" after "a", starts a new key and drops
                // results for all kinds.
                this._repository = _repository.ConnectionInfo.RepositoryURI;

                searchData.SelectionType = type;

                //should null everything out again
                allWorkspaces = allStreamsAndWorkspaces = allStreams = null;
                // All three lists were just cleared, so only the requested kind is filled. The
                // other two stay null until the cached branch fetches them for this same key.
                List<WorkspaceStreamItem> searchResult = handler.PerformSearch(_searchText, _repository, searchData, monitor);
                switch (type)
                {
                    case SelectionType.STREAM:
                        allStreams = searchResult;
                        break;
                    case SelectionType.WORKSPACE:
                        allWorkspaces = searchResult;
                        break;
                    case SelectionType.COMMON:
                        allStreamsAndWorkspaces = searchResult;
                        break;
                }
            }

            // If the handler returned null, GetItemsToDisplay stores an empty list in its place.
            // That kind then counts as fetched and is not queried again until the key changes.
            _searchResult = GetItemsToDisplay(type);
        }

        /// <summary>
        /// Return the result for streams or workspaces based on the selection type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<WorkspaceStreamItem> GetItemsToDisplay(SelectionType type)
        {
            // A kind other than the three known ones gets a fresh empty list that is not cached.
            if (type.Equals(SelectionType.COMMON))
            {
                return allStreamsAndWorkspaces ?? (allStreamsAndWorkspaces = new List<WorkspaceStreamItem>());
            }
            if (type.Equals(SelectionType.STREAM))
            {
                return allStreams ?? (allStreams = new List<WorkspaceStreamItem>());
            }
            if (type.Equals(SelectionType.WORKSPACE))
            {
                return allWorkspaces ?? (allWorkspaces = new List<WorkspaceStreamItem>());
            }
            return new List<WorkspaceStreamItem>();
        }

        private void UpdateResult(List<WorkspaceStreamItem> result)
        {
            _searchResult.Clear();
            foreach (WorkspaceStreamItem item in result)
            {
                _searchResult.Add(item);
            }
        }

        #endregion

        #region Implementation of SearchWorkspaceCommand

        /// <summary>
        /// Internal class implementation of search command
        /// </summary>
        private class SearchWorkspaceCommand : ICommand
        {
            private SearchStreamWorkspace searchStreamWorkspace;

            public SearchWorkspaceCommand(SearchStreamWorkspace searchStreamWorkspace)
            {
                this.searchStreamWorkspace = searchStreamWorkspace;
            }

            /// <summary>
            /// Always executable, so CanExecuteChanged below never needs to fire and its accessors
            /// do nothing.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                //parameter passed in is a copy of searchInput in WorkspaceStreamPicker. Setting searchRepository
                //as the repository so future calls will return workspaces/streams for the repository being searched against.
                ParmsSearchCriteria input = parameter as ParmsSearchCriteria;
                // Set before searching so the cached-target getters filter by the repository now
                // being searched.
                searchStreamWorkspace.searchData.SearchRepository = input.Repository;
                searchStreamWorkspace.PerformSearch(input.SearchString, input.Repository, input.RadioSelectionType, input.Monitor);
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }
        }

        #endregion
    }
}
