/*
 * Backs the change-flow-target picker: a search command turns search text and a selection type
 * into the SearchResult list, and a save command writes the chosen target. Search results come
 * from FlowTargetDataHandler. It matches the active workspace's existing flow targets locally,
 * queries the target repository for workspaces and streams, drops repository hits that duplicate
 * local ones, and places local hits above a separator row. The merged list is cached along with
 * stream-only and workspace-only views, so switching the selection type refilters without another
 * query until the search text changes. Saving either changes the workspace's flow target or
 * changes the flow target of each component listed in the input.
 */
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    public class ChangeFlowTargetViewModel
    {
        // Fields
        private string _searchText = string.Empty;
        /// <summary>
        /// Replaced rather than cleared on each search, so callers must read SearchResult again
        /// afterwards.
        /// </summary>
        private List<WorkspaceViewModel> _searchResult;
        private ScmClient scmclient = ScmClient.DefaultInstance;
        private ICommand _searchCommand;
        private ICommand _saveCommand;
        /// <summary>
        /// Cache of the merged search result; allStreams and allWorkspaces are filtered views built
        /// from it on demand and are reset together with it.
        /// </summary>
        private List<WorkspaceViewModel> allStreamsCumWorkspaces;
        private List<WorkspaceViewModel> allStreams;
        private List<WorkspaceViewModel> allWorkspaces;
        private FlowTargetPickerData _data;
        private FlowTargetDataHandler handler;
        /// <summary>
        /// Fetched on the first search that has an active workspace id, then reused for the life of
        /// this view model.
        /// </summary>
        private WorkspaceDTO _workspaceDto;

        // Constructor
        public ChangeFlowTargetViewModel(FlowTargetPickerData _data)
        {
            this._data = _data;
            _searchResult = new List<WorkspaceViewModel>();
            handler = new FlowTargetDataHandler();                       
            _searchCommand = new SearchWorkspaceCommand(this);
            _saveCommand = new SaveFlowTargetCommand(this);
        }

        // Properties
        public List<WorkspaceViewModel> SearchResult
        {
            get
            {
                return _searchResult;
            }
        }

        public ICommand Search
        {
            get
            {
                return _searchCommand;
            }
        }

        public ICommand Save
        {
            get
            {
                return _saveCommand;
            }
        }

        // Search
        private void PerformSearch(string _searchText, SelectionType type, IProgressMonitor monitor)
        {
            // Fetch if you need to
            if (_workspaceDto == null && _data.Input.ActiveWorkspaceItemId != null)
            {
                _workspaceDto = scmclient.GetWorkspace(_data.Input.SourceRepository, _data.Input.ActiveWorkspaceItemId, null);
            }

            // Corner case handling. Search may return faster than response of search request
            // something like searching for Streams and suddenly switching to Workspaces
            // should search before dumping results.
            if(this._searchText.ToLower().Equals(_searchText.ToLower()))
            {
                // if done with search, return results and update models here
                if (allStreamsCumWorkspaces == null)
                {
                    // Reached when the text matches the previous search ignoring case, such as
                    // "Dev" after "dev"; the repository is queried only when no merged result is
                    // cached yet.
                    allStreamsCumWorkspaces = allStreams = allWorkspaces = null;
                    allStreamsCumWorkspaces = handler.PerformSearch(_searchText, _data.Input.TargetRepository, _workspaceDto, monitor);
                }
            }
            else
            {
                // New text: store it and discard all three caches so the stream and workspace
                // views are rebuilt from the fresh result.
                this._searchText = _searchText;
                allStreamsCumWorkspaces = allStreams = allWorkspaces = null;
                allStreamsCumWorkspaces = handler.PerformSearch(_searchText, _data.Input.TargetRepository, _workspaceDto, monitor);
            }

            // filter out data from allStreamsCumWorkspaces
            _searchResult = FilterItemsToDisplay(type);
        }        

        // Save
        private void DoSave(BasicWorkspaceDetails selection, bool isSetAsDefault, bool isCachedWorkspace, IProgressMonitor monitor)
        {
            // selection supplies the target's ItemId. The source repository, active workspace and
            // target repository all come from the input, so TargetRepository must be set before
            // saving.
            FilesystemClient client = FilesystemClient.DefaultInstance;
            // A workspace-level change is the only path that uses the default and cached flags;
            // otherwise only the listed components are retargeted.
            if (_data.Input.WorkspaceToBeChanged)
            {
                client.AddOrChangeWorkspaceFlowTarget(_data.Input.SourceRepository, _data.Input.ActiveWorkspaceItemId,
                                                _data.Input.TargetRepository, selection.ItemId, isSetAsDefault, isCachedWorkspace,
                                                true, monitor);
            }
            else
            {
                // Collects each component's item id into an array for a single component-change
                // call; an empty component list passes an empty array.
                List<ComponentSyncDTO> components = _data.Input.ComponentToChange;
                List<string> ids = new List<string>();
                foreach (ComponentSyncDTO component in components)
                {
                    ids.Add(component.ComponentItemId);
                }
                string[] arr = ids.ToArray();
                client.ChangeComponentFlowTarget(_data.Input.SourceRepository, _data.Input.ActiveWorkspaceItemId,
                                                _data.Input.TargetRepository, selection.ItemId, arr, monitor);
            }            
        }

        // Filter items to display
        private List<WorkspaceViewModel> FilterItemsToDisplay(SelectionType type)
        {
            // COMMON returns the merged list itself, caching a new empty list when no search has
            // produced one.
            if (type.Equals(SelectionType.COMMON))
            {
                return allStreamsCumWorkspaces ?? (allStreamsCumWorkspaces = new List<WorkspaceViewModel>());
            }
            else if (type.Equals(SelectionType.STREAM))
            {
                // On first use after a search, allStreams is assigned a new empty list that
                // GetStream fills and returns; later calls return that cached list. For a merged
                // list [workspace W, separator, stream S] the stream view is [separator, S].
                return allStreams ?? handler.GetStream(allStreamsCumWorkspaces, allStreams = new List<WorkspaceViewModel>());
            }
            else if (type.Equals(SelectionType.WORKSPACE))
            {
                // Follows the same pattern as streams, keeping entries not marked as streams plus
                // the separator.
                return allWorkspaces ?? handler.GetWorkspace(allStreamsCumWorkspaces, allWorkspaces = new List<WorkspaceViewModel>());
            }
            // Any other selection type shows an empty list.
            return new List<WorkspaceViewModel>();
        }

        // Update result
        private void UpdateResult(List<WorkspaceViewModel> result)
        {
            // Clears and refills the existing list in place, so the list instance stays the same.
            _searchResult.Clear();
            foreach (WorkspaceViewModel wvm in result)
            {
                _searchResult.Add(wvm);
            }
        }

        // Inner class SearchWorkspaceCommand
        private class SearchWorkspaceCommand : ICommand
        {
            private ChangeFlowTargetViewModel _cftViewModel;

            public SearchWorkspaceCommand(ChangeFlowTargetViewModel _cftViewModel)
            {
                this._cftViewModel = _cftViewModel;
            }

            /// <summary>
            /// Always enabled, and CanExecuteChanged below ignores subscribers, so no re-query
            /// notice is ever raised.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // The parameter must be a ParmsChangeFlowTarget carrying the search text, the
                // radio selection type and a progress monitor.
                ParmsChangeFlowTarget param = parameter as ParmsChangeFlowTarget;
                _cftViewModel.PerformSearch(param.SearchCriteria, param.RadioSelectionType, param.Monitor);
            }

            event System.EventHandler ICommand.CanExecuteChanged { add { } remove { } }
        }

        //Inner class SaveFlowTargetCommand
        private class SaveFlowTargetCommand : ICommand
        {
            private ChangeFlowTargetViewModel _cftViewModel;

            public SaveFlowTargetCommand(ChangeFlowTargetViewModel _cftViewModel)
            {
                this._cftViewModel = _cftViewModel;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // The parameter must be a ParmsSaveFlowTarget carrying the selected target, both
                // flags and a progress monitor.
                ParmsSaveFlowTarget param = parameter as ParmsSaveFlowTarget;
                _cftViewModel.DoSave(param.Selection, param.IsSetAsDefault, param.IsCachedWorkspace, param.Monitor);
            }

            event System.EventHandler ICommand.CanExecuteChanged { add { } remove { } }
        }
    }

    // Performs searching, filtering and joining of the searh results
    // plugged in as a helper class of the viewmodel
    internal class FlowTargetDataHandler
    {
        private ScmClient scmclient = ScmClient.DefaultInstance;

        /// <summary>
        /// Local matching runs only when a workspace DTO is present, and the repository query runs
        /// only for non-empty text, so empty text with no DTO yields an empty list. Repository hits
        /// that share an ItemId with a local hit are removed before the two lists are merged.
        /// </summary>
        public List<WorkspaceViewModel> PerformSearch(string searchText, ITeamRepository repository, WorkspaceDTO workspaceDto, IProgressMonitor monitor)
        {
            // output structures
            List<WorkspaceViewModel> localMatches = new List<WorkspaceViewModel>();
            List<WorkspaceViewModel> repositoryMatches = new List<WorkspaceViewModel>();

            // make sure nulls are not entertained from here on
            if (workspaceDto != null)
            {
                PerformLocalSearch(searchText, workspaceDto, localMatches);
            }
            // Do backend search only if there is a non-empty search criteria
            // This is irrespective of whether workspace dto is fetched on our behalf
            if (!string.IsNullOrEmpty(searchText))
            {
                PerformRepositorySearch(searchText, repository, repositoryMatches, monitor);
            }
            // Remove duplicates, if redundant
            repositoryMatches.RemoveAll(new Predicate(localMatches).condition);
            // Merge results
            return MergeSearchResults(localMatches, repositoryMatches);
        }

        // Match with existing flow targets first
        private List<WorkspaceViewModel> PerformLocalSearch(string searchText, WorkspaceDTO workspaceDto, List<WorkspaceViewModel> localMatches)
        {
            // Wildcards are stripped because local matching tests for contained text, so "dev*" is
            // tested as "dev".
            searchText = searchText ?? string.Empty;
            searchText = searchText.Replace("?", string.Empty).Replace("*", string.Empty);

            // Searching current flow targets
            com.ibm.team.scm.Workspace[] flowTargets = workspaceDto.FlowTargets;
            // A workspace with no flow targets produces no local matches.
            if (flowTargets == null)
            {
                return localMatches;
            }
            foreach (com.ibm.team.scm.Workspace targ in flowTargets)
            {
                WorkspaceViewModel targ_wrapper = new WorkspaceViewModel(targ);
                if ((targ_wrapper.NameContainsText(searchText) || targ_wrapper.OwnerContainsText(searchText)))
                {
                    localMatches.Add(targ_wrapper);
                }
            }
            return localMatches;
        }

        // Match with the repository now
        private List<WorkspaceViewModel> PerformRepositorySearch(string searchText, ITeamRepository repository, List<WorkspaceViewModel> repositoryMatches, IProgressMonitor monitor)
        {
            // Converts the text to the query's wildcard form: "*" becomes "%" and a trailing "%"
            // is added when missing. For example, "dev*team" becomes "dev%team%" and "dev%" stays
            // as it is.
            searchText = searchText ?? string.Empty;
            searchText = searchText.Replace("*", "%");
            if (!searchText.EndsWith("%"))
            {
                searchText += "%";
            }

            WorkspaceListDTO wdto_list = scmclient
                                    .GetWorkspacesAndStreamsBasedOnCriteria(repository, searchText, 100, monitor);
            // A null list or null Items gives no repository matches.
            if (wdto_list != null)
            {
                if (wdto_list.Items == null)
                {
                    return repositoryMatches;
                }

                // fetch streams and workspaces
                foreach (WorkspaceListItemDTO wdto_item in wdto_list.Items)
                {
                    // Each returned item gets its own WorkspaceViewModel, so duplicates with local
                    // hits are detected by ItemId, not by reference.
                    repositoryMatches.Add(new WorkspaceViewModel(wdto_item.Workspace));
                }
            }

            return repositoryMatches;
        }        

        // Merge search results
        // Merge local results and repository results at the top of the search results list
        private List<WorkspaceViewModel> MergeSearchResults(List<WorkspaceViewModel> localMatches, List<WorkspaceViewModel> repositoryMatches)
        {
            // create a dummy view model
            WorkspaceViewModel dummyWrapper = ChangeFlowTargetConstants.DUMMY_WORKSPACE;
            // Merge results
            if (repositoryMatches.Count > 0)
            {
                // The separator is inserted only when repository hits exist. Each local hit is
                // then inserted at index 0, so local hits end up above the separator in reverse
                // order: local [A, B] and repository [X] give [B, A, separator, X].
                repositoryMatches.Insert(0, dummyWrapper);
                foreach (WorkspaceViewModel wvm in localMatches)
                {
                    repositoryMatches.Insert(0, wvm);
                }
                return repositoryMatches;
            }

            // With no repository hits the local list is returned as it is, without a separator.
            return localMatches;
        }

        // Get streams from iterating over a collection
        public List<WorkspaceViewModel> GetStream(List<WorkspaceViewModel> itemsCollection, List<WorkspaceViewModel> allStreams)
        {
            // dummy
            WorkspaceViewModel dummyWrapper = ChangeFlowTargetConstants.DUMMY_WORKSPACE;
            if (itemsCollection != null)
            {
                foreach (WorkspaceViewModel wvm in itemsCollection)
                {
                    // The separator is kept by comparing references with the shared instance, so
                    // it appears in both filtered views.
                    if (wvm.Workspace.Stream || wvm == dummyWrapper)
                    {
                        allStreams.Add(wvm);
                    }
                }
            }
            return allStreams;
        }

        // Get workspace from iterating over a collection
        public List<WorkspaceViewModel> GetWorkspace(List<WorkspaceViewModel> itemsCollection, List<WorkspaceViewModel> allWorkspaces)
        {
            // dummy
            WorkspaceViewModel dummyWrapper = ChangeFlowTargetConstants.DUMMY_WORKSPACE;
            if (itemsCollection != null)
            {
                foreach (WorkspaceViewModel wvm in itemsCollection)
                {
                    // Keeps everything not marked as a stream, plus the separator.
                    if (!wvm.Workspace.Stream || wvm == dummyWrapper)
                    {
                        allWorkspaces.Add(wvm);
                    }
                }
            }
            return allWorkspaces;
        }

        // Matches items whose workspace is already in the given list
        private class Predicate
        {
            private List<WorkspaceViewModel> sublist;

            public Predicate(List<WorkspaceViewModel> sublist)
            {
                this.sublist = sublist;
            }

            /// <summary>
            /// Linearly scans the local list for a matching workspace ItemId and serves as the
            /// RemoveAll condition; its cost grows with the product of both list sizes.
            /// </summary>
            public bool condition(WorkspaceViewModel match)
            {
                foreach (WorkspaceViewModel wvm in sublist)
                {
                    if (wvm.Workspace.ItemId.Equals(match.Workspace.ItemId))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
