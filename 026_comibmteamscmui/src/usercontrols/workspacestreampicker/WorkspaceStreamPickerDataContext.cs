/*
 * Builds the data behind the workspace/stream picker. Each constructor gathers workspace and
 * stream details for one repository and merges in loaded workspaces from that same repository. It
 * then wraps both lists in a SearchInputData, which later filters them by the repository being
 * searched. PopulateItems replaces the contents of ItemsToDisplay wholesale with a search result.
 * InitialSelectionType has no backing field of its own and reads and writes SearchInput directly;
 * every constructor sets SearchInput, so it is usable as soon as the object exists.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.scm.common.wrappers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    /// <summary>
    /// The data context class of Workspaces and streams that the user can pick from
    /// </summary>
    public class WorkspaceStreamPickerDataContext
    {
        /// <summary>
        /// Constructor. SearchData created with a local cache of workspaces and streams.
        /// </summary>
        /// <param name="repository"></param>
        ///
        public WorkspaceStreamPickerDataContext(ITeamRepository repository)
            : this(repository, false, false, false)
        {
        }

        /// <summary>
        /// Overload constructor.
        /// </summary>
        /// <param name="repository"></param>
        ///
        public WorkspaceStreamPickerDataContext(ITeamRepository repository, bool showRepositoryPicker)
            : this(repository, showRepositoryPicker, false, false)
        {
        }

        //Added for Multiple Source Selecting.
        public WorkspaceStreamPickerDataContext(ITeamRepository repository, bool showRepositoryPicker, bool streamsOnly, bool workspacesOnly, bool allowMultipleWorkspaces)

            : this (repository, showRepositoryPicker, streamsOnly, workspacesOnly)
        {
            // Runs after the four-argument constructor has already built SearchInput. Only this
            // overload sets multiple selection; the other constructors leave
            // AllowMultipleSelection at false.
            AllowMultipleSelection = allowMultipleWorkspaces;
        }

        /// <summary>
        /// The field initializer runs before any constructor body, so ItemsToDisplay is non-null
        /// for every overload, including the one that takes ready-made lists.
        /// </summary>
        private WorkerThreadObservableCollection<WorkspaceStreamItem> _ItemsToDisplay = new WorkerThreadObservableCollection<WorkspaceStreamItem>();

        /// <summary>
        /// Overloaded Constructor of WorkspaceStreamPickerDataContext 
        /// to accept input whether to show repository picker or no
        /// and whether to load only streams or only workspaces.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="showRepositoryPicker"></param>
        /// <param name="streamsOnly"></param>
        /// <param name="workspacesOnly"></param>
        public WorkspaceStreamPickerDataContext(ITeamRepository repository, bool showRepositoryPicker, bool streamsOnly, bool workspacesOnly)
        {
            // Workspaces are limited to the current contributor, while streams cover the whole
            // repository. Both are later converted with this repository's URI, so the URI filter
            // in SearchInputData matches them.
            List<WorkspaceWorkingCopy> workspaceWorkingCopies = WorkspaceRegistry.DefaultInstance.GetCachedWorkspacesForCurrentContributor(repository);
            List<StreamWorkingCopy> streamWorkingCopies = WorkspaceRegistry.DefaultInstance.GetCachedStreamsInRepository(repository);

            List<BasicWorkspaceDetails> cachedWorkspaceTargets = GetTargetList(workspaceWorkingCopies, repository);

            // Loaded workspaces can belong to any repository, so only those whose RepositoryURL
            // equals this repository's URI are considered. One is added only when no cached entry
            // shares its ItemId. For example, cached {A, B} plus loaded {B, C} in this repository
            // gives {A, B, C}; a loaded D from another repository is ignored.
            List<WorkspaceWrapper> loadedWorkspaces = WorkspaceRegistry.DefaultInstance.GetLoadedWorkspaces();
            foreach (WorkspaceWrapper workspaceWrapper in loadedWorkspaces) {
                if (workspaceWrapper.RepositoryURL.Equals(repository.ConnectionInfo.RepositoryURI)) {
                    bool exists = false;
                    foreach (BasicWorkspaceDetails currWorkDetails in cachedWorkspaceTargets) {
                        if (currWorkDetails.ItemId.Equals(workspaceWrapper.ItemId)) {
                            exists = true;
                            break;
                        }
                    }

                    if (exists == false) {
                        // The false and null fill the stream and owner slots, in the same argument
                        // order GetTargetList uses: item id, repository URI, name, stream flag,
                        // owner.
                        BasicWorkspaceDetails newWorkDetails = new BasicWorkspaceDetails(workspaceWrapper.ItemId,
                                                                                         workspaceWrapper.RepositoryURL,
                                                                                         workspaceWrapper.Name,
                                                                                         false,
                                                                                         null);
                        cachedWorkspaceTargets.Add(newWorkDetails);
                    }
                }
            }
            // Streams are converted after the merge, and loaded workspaces are only ever added to
            // the workspace list, never to the stream list.
            List<BasicWorkspaceDetails> cachedStreamTargets = GetTargetList(streamWorkingCopies, repository);
            // SearchInputData derives the starting SelectionType from the two flags. If both are
            // true, streamsOnly wins and the type is STREAM; if neither is true, it is COMMON.
            SearchInput = new SearchInputData(repository, streamsOnly, workspacesOnly, cachedWorkspaceTargets, cachedStreamTargets);
            this.showRepositoryPicker = showRepositoryPicker;
        }

        /// <summary>
        /// Constructor. Conditions given, will validate to SearchData with cached list to pass into pick constructor.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="cachedWorkspaceTargets"></param>
        /// <param name="cachedStreamTargets"></param>
        ///
        public WorkspaceStreamPickerDataContext(ITeamRepository repository, List<BasicWorkspaceDetails> cachedWorkspaceTargets, List<BasicWorkspaceDetails> cachedStreamTargets, bool showRepositoryPicker)
        {

            // This is the same merge as in the other constructor, but it appends to the caller's
            // cachedWorkspaceTargets list in place, so the caller's list gains the extra entries.
            // That list must be non-null. The stream list is passed through unchanged.
            List<WorkspaceWrapper> loadedWorkspaces = WorkspaceRegistry.DefaultInstance.GetLoadedWorkspaces();
            foreach (WorkspaceWrapper workspaceWrapper in loadedWorkspaces)
            {
                if (workspaceWrapper.RepositoryURL.Equals(repository.ConnectionInfo.RepositoryURI))
                {
                    bool exists = false;
                    foreach (BasicWorkspaceDetails currWorkDetails in cachedWorkspaceTargets)
                    {
                        if (currWorkDetails.ItemId.Equals(workspaceWrapper.ItemId))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (exists == false)
                    {
                        BasicWorkspaceDetails newWorkDetails = new BasicWorkspaceDetails(workspaceWrapper.ItemId,
                                                                                         workspaceWrapper.RepositoryURL,
                                                                                         workspaceWrapper.Name,
                                                                                         false,
                                                                                         null);
                        cachedWorkspaceTargets.Add(newWorkDetails);
                    }
                }
            }

            this.showRepositoryPicker = showRepositoryPicker;
            // This SearchInputData overload passes false for both flags, so the selection type
            // starts as COMMON until InitialSelectionType is assigned.
            SearchInput = new SearchInputData(repository, cachedWorkspaceTargets, cachedStreamTargets);
        }

        #region public parameters

        /// <summary>
        /// Needed by WorkspaceStreamPickerCommandArguments
        /// </summary>
        public ParmsSearchCriteria SearchCriteria { get; set; }

        /// <summary>
        /// The intial selection type
        /// </summary>
        public SelectionType InitialSelectionType {
            // Getting or setting this changes the same SelectionType that SearchInputData chose
            // from the constructor flags. Setting it after construction overrides that choice.
            get { return SearchInput.SelectionType; }
            set { SearchInput.SelectionType = value; }
        }

        /// <summary>
        /// Whether or not to show the repository picker
        /// </summary>
        internal bool showRepositoryPicker { get; private set; }

        /// <summary>
        /// Whether or not to allow multiple workspace selection.
        /// </summary>
        public bool AllowMultipleSelection { get; set; }

        /// <summary>
        /// The final selected Workspace.
        /// </summary>
        public WorkspaceStreamItem SelectedWorkspace { get; set; }

        /// <summary>
        /// The list of final selected Workspaces.
        /// </summary>
        public List<WorkspaceStreamItem> SelectedWorkspaces { get; set; }

        /// <summary>
        /// The list of workspace to display
        /// </summary>
        public WorkerThreadObservableCollection<WorkspaceStreamItem> ItemsToDisplay
        {
            get
            {
                return _ItemsToDisplay;
            }
        }

        /// <summary>
        /// The search data content
        /// </summary>
        internal SearchInputData SearchInput { get; set; }



        #endregion

        #region Internal Methods

        /// <summary>
        /// Populates the Items to display List Workspace/Stream
        /// </summary>
        /// <param name="workspaces"></param>
        internal void PopulateItems(List<WorkspaceStreamItem> workspaces)
        {
            // Clearing first makes repeated calls replace the shown items rather than append to
            // them. An empty input list leaves the collection empty.
            _ItemsToDisplay.Clear();
            foreach (WorkspaceStreamItem workspace in workspaces)
            {
                _ItemsToDisplay.Add(workspace);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates one BasicWorkspaceDetails per working copy, in input order, with capacity preset
        /// to the input count. Every entry is stamped with the passed repository's URI rather than
        /// any value from the DTO, which is what the URI filter in SearchInputData compares
        /// against.
        /// </summary>
        private List<BasicWorkspaceDetails> GetTargetList(List<WorkspaceWorkingCopy> workspaceWorkingCopies, ITeamRepository repository)
        {
            List<BasicWorkspaceDetails> workspaceTargets = new List<BasicWorkspaceDetails>(workspaceWorkingCopies.Count);
            foreach (WorkspaceWorkingCopy wspace in workspaceWorkingCopies)
            {
                workspaceTargets.Add(new BasicWorkspaceDetails(wspace.DTO.ItemId, repository.ConnectionInfo.RepositoryURI, wspace.DTO.Name,
                    wspace.DTO.Stream, wspace.DTO.Owner));
            }
            return workspaceTargets;
        }

        /// <summary>
        /// This is the stream counterpart with the same field layout. The compiler picks this
        /// overload over the workspace one by the element type of the list passed in.
        /// </summary>
        private List<BasicWorkspaceDetails> GetTargetList(List<StreamWorkingCopy> streamWorkingCopies, ITeamRepository repository)
        {
            List<BasicWorkspaceDetails> streamTargets = new List<BasicWorkspaceDetails>(streamWorkingCopies.Count);
            foreach (StreamWorkingCopy stream in streamWorkingCopies)
            {
                streamTargets.Add(new BasicWorkspaceDetails(stream.DTO.ItemId, repository.ConnectionInfo.RepositoryURI, stream.DTO.Name,
                    stream.DTO.Stream, stream.DTO.Owner));
            }
            return streamTargets;
        }

        #endregion
    }
}
