/*
 * Builds and keeps current the top-level tree shown in the Team Artifacts view. The
 * repository-connections root sits at index 0, the connected project areas follow it in name
 * order, and a feeds root and a My Team Areas root are placed by group order. The constructor
 * attaches handlers to the repository, process, transport, feed, domain and UI mediators, builds
 * the whole tree once, and then fires the feeds-initialized event. Later events patch single
 * nodes: repository items are restyled in place, project-area items are removed and re-inserted,
 * and feed items are added, removed or retitled. The counter numOfProjectAreas is shared state
 * that AddProjectArea and RemoveProjectArea keep equal to the number of project-area items, and
 * RedrawTeamArtifactsView resets it along with the cached roots before rebuilding everything.
 */
namespace com.ibm.team.process.ui.teamartifacts {
    using com.ibm.team.feeds;
    using com.ibm.team.feeds.events;
    using com.ibm.team.feeds.model;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.events;
    using com.ibm.team.process;
    using com.ibm.team.process.client;
    using com.ibm.team.process.common;
    using com.ibm.team.process.common.events;
    using com.ibm.team.process.ui.events;
    using com.ibm.team.process.ui.internalimpl;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.common.events;
    using System.Text;

    /**
     * Manages the ObservableCollection {@link TreeItems} 
     * to display the {@link MyTeamArtifactsView}.
     * 
     */
    public class TeamArtifactTWDataProvider
    {

        /// <summary>
        /// Platform clients and event mediators are fetched once when the provider is created, and
        /// the handlers wired in the constructor stay attached to these same instances.
        /// </summary>
        private ITeamRepositoryClient teamRepositoryClient = TeamPlatform.GetTeamRepositoryClient();
        private IProcessClient processClient = ProcessFactory.GetProcessClient();    
        private ITeamRepositoryEventMediator mediator = TeamPlatform.GetTeamRepositoryEventMediator();        
        private IProcessEventMediator processEventMediator = ProcessEventMediator.DefaultInstance;
        private FeedsEventMediator feedsEventMediator = FeedsEventMediator.DefaultInstance;
        private DomainUpdateEventMediator domainUpdateEventMediator = DomainUpdateEventMediator.DefaultInstance;

        /// <summary>
        /// One handle object serves as the repository root's handle each time that root is rebuilt.
        /// </summary>
        private DummyHandle repoConnHandle = new DummyHandle();
        
        /// <summary>
        /// Number of project-area items currently in items. They occupy indices 1 through this
        /// count, right after the repository root, and AddProjectArea uses this range both to look
        /// for duplicates and to choose the insertion point.
        /// </summary>
        private int numOfProjectAreas;
        /// <summary>
        /// Top-level collection handed out by GetItems. RedrawTeamArtifactsView clears and refills
        /// it in place rather than replacing it, so anyone holding the reference sees the rebuild.
        /// </summary>
        private TreeItems items;
        
        /// <summary>
        /// Cached roots. Each Populate method creates its root only while the field is null, which
        /// is why RedrawTeamArtifactsView sets them back to null before rebuilding.
        /// </summary>
        private TreeItem repoItem;
        private TreeItem FeedItem;
        private TreeItem myTeamAreas ;

        /// <summary>
        /// Index value that means append to the end in AddChannel; any index above it means insert
        /// at that position.
        /// </summary>
        private readonly int DEFAULT_INDEX = -1;
        /// <summary>
        /// Lock taken only when the unread count of a channel changes.
        /// </summary>
        private object lockinstance = new object();

        private TransportErrorEventMediator transportMediator = TransportErrorEventMediator.DefaultInstance;

        /**
        * Returns the items that are used to display the Team Artifacts view.
        * 
        */
        public TreeItems GetItems() {
            // Returns the live collection, not a copy; later events keep changing its contents.
            return items;
        }

        /// <summary>
        /// Handlers are attached first and the tree is built once here. InitializeFeedFilters runs
        /// only after the feed root has been filled.
        /// </summary>
        public TeamArtifactTWDataProvider() {
            items = new TreeItems();
            items.Clear();  // to start with an empty list of TreeItem(s)                           
            
            // All repository lifecycle handlers find their tree item with FindSubItem on repoItem
            // and change only children of the repository root.
            mediator.RepositoryAdded += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryAdded);
            mediator.RepositoryRemoved += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryRemoved);
            mediator.RepositoryLoggingIn += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryLoggingIn);
            mediator.RepositoryLoggedIn += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryLoggedIn);
            mediator.RepositoryLoggedOut += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryLoggedOut);
            mediator.RepositoryLoginError += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryLoginError);        
            mediator.RepositoryLoginCanceled += new EventHandler<RepositoryOperationEventArgs>(RepositoryLoginCancel);
            mediator.RepositoryConnectionPropertiesChanged += new EventHandler<RepositoryOperationEventArgs>(this.RepositoryPropertiesChanged);
            
            // These handlers keep the project-area items in sync. The My Team Areas root later
            // attaches its own handlers for several of the same events, so both sets run on those
            // events.
            processEventMediator.ProjectAreasConnected += new EventHandler<ProjectAreaOperationEventArgs>(this.ProjectAreaConnected);
            processEventMediator.ProjectAreaDisconnected += new EventHandler<ProjectAreaOperationEventArgs>(this.ProjectAreaDisconnected);
            processEventMediator.ProjectAreaLoggedOut += new EventHandler<ProjectAreaOperationEventArgs>(this.ProjectAreaLoggedOut);
            processEventMediator.ProjectAreasLoggedIn += new EventHandler<ProjectAreaOperationEventArgs>(this.ProjectAreaLoggedIn);
            processEventMediator.ProjectAreasRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(this.ProjectAreaRefreshed);

            transportMediator.ScmLoginError += new EventHandler<FailedRequestEventArgs>(this.transportMediator_ScmLoginError);

            // A channel status change and an unread count change both lead to UpdateFeedTitle,
            // through its two overloads.
            feedsEventMediator.RefreshFeeds += new EventHandler<FeedsEventArgs>(this.RefreshFeeds);
            feedsEventMediator.ChannelStatusChanged += new EventHandler<ChannelEventArgs>(this.UpdateFeedTitle);
            feedsEventMediator.NewsUnreadCountChanged += new EventHandler<NewsEventArgs>(this.UpdateFeedTitle);
            feedsEventMediator.ChannelAdded += new EventHandler<ChannelEventArgs>(this.AddChannel);
            feedsEventMediator.ChannelRemoved += new EventHandler<ChannelEventArgs>(this.RemoveChannel);

            domainUpdateEventMediator.DomainAdded += new EventHandler<DomainUpdateEventArgs>(this.Domain_Added);
            domainUpdateEventMediator.DomainRemoved += new EventHandler<DomainUpdateEventArgs>(this.Domain_Removed);

            ProcessUIEventMediator.DefaultInstance.CollapseAllNodes += new EventHandler(this.CollapseAllNodes);            

            PopulateTreeViewItems();

            InitializeFeedFilters();
        }

        /// <summary>
        /// The order sets the layout. The repository root must be at index 0 before project areas
        /// are added, because AddProjectArea counts positions from index 1. The loaded event is
        /// raised once repositories and project areas are in place, before the feeds and My Team
        /// Areas roots exist.
        /// </summary>
        private void PopulateTreeViewItems() {
            PopulateRepoConnectionTreeItems();
            PopulateProjectAreaTreeItems();            
            ProcessUIEventMediator.DefaultInstance.RaiseTeamArtifactsLoaded(new TreeLoadedEventArgs(items));
            PopulateFeedTreeItems();
            PopulateMyTeamAreasItems(); 
        }

        /************************** My Team Areas *************************************/
        private void PopulateMyTeamAreasItems() {                        
            if (myTeamAreas == null)
            {
                // This root gets GroupOrder 30, the largest of the values used in this class (1,
                // 2, 20, 30), and is placed with InsertByGroup.
                myTeamAreas = new TATreeItem(resources.TeamArtifactsResources.MY_TEAM_AREAS_TITLE, TATreeItemType.MY_TEAM_AREA_ROOT, null, new MyTeamAreaRootDummyHandle());
                // A placeholder child is added before any team areas are known.
                myTeamAreas.Add( new UnresolvedChildrenPlaceholderItem(myTeamAreas) );
                myTeamAreas.GroupOrder = 30;
                TreeItem.InsertByGroup(items, myTeamAreas);                                

                // register callbacks here (instead of ProcessArea view data provider since we use a different UI for My Team Areas)
                processEventMediator.ProjectAreasLoggedIn += new EventHandler<ProjectAreaOperationEventArgs>(this.MyTeamAreas_ProjectAreaLoggedIn);
                processEventMediator.ProjectAreaLoggedOut += new EventHandler<ProjectAreaOperationEventArgs>(this.MyTeamAreas_ProjectAreaLoggedOut);
                processEventMediator.ProjectAreaDisconnected += new EventHandler<ProjectAreaOperationEventArgs>(this.MyTeamAreas_ProjectAreaDisconnected);
                processEventMediator.ProjectAreasRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(this.MyTeadAreas_ProjectAreasRefreshed); 
            }
        }        

        /// <summary>
        /// A refresh removes the My Team Areas entries for the project areas in the event and then
        /// adds them again, so the root ends up with freshly added entries.
        /// </summary>
        private void MyTeadAreas_ProjectAreasRefreshed(object sender, ProjectAreaOperationEventArgs e)
        {
            MyTeamAreasManager.Instance.RemoveMyTeamAreas(myTeamAreas, e);
            MyTeamAreasManager.Instance.AddMyTeamAreas(myTeamAreas, e);
        }

        /// <summary>
        /// Logging in adds entries for the project areas carried by the event.
        /// </summary>
        private void MyTeamAreas_ProjectAreaLoggedIn(object sender, ProjectAreaOperationEventArgs e)
        {
            MyTeamAreasManager.Instance.AddMyTeamAreas(myTeamAreas, e);
        }

        /// <summary>
        /// Logging out and disconnecting are handled alike: both remove the entries for the
        /// affected project areas.
        /// </summary>
        private void MyTeamAreas_ProjectAreaLoggedOut(object sender, ProjectAreaOperationEventArgs e)
        {
            MyTeamAreasManager.Instance.RemoveMyTeamAreas(myTeamAreas, e);
        }

        private void MyTeamAreas_ProjectAreaDisconnected(object sender, ProjectAreaOperationEventArgs e)
        {
            MyTeamAreasManager.Instance.RemoveMyTeamAreas(myTeamAreas, e);
        }
        
        /***************************************************************/

        /************************** Repository Connections *************************************/
        private void PopulateRepoConnectionTreeItems() {
            // The root is created once with GroupOrder 1. It is inserted directly at index 0
            // rather than by group, which keeps it ahead of the project areas whose positions are
            // counted from 1.
            if (repoItem == null) {                
                repoItem = new TATreeItem(resources.TeamArtifactsResources.REPOSITORY_CONNECTIONS_TITLE, TATreeItemType.REPOSITORY_CONNECTIONS_ROOT, null, repoConnHandle);
                repoItem.GroupOrder = 1;
                items.Insert(0, repoItem);
            }
            // Children are rebuilt on every call, whether or not the root is new.
            PopulateRepoObjects();
        }

        /**
         * Add the Repository Connection objects, as well as pending Logins and Error objects 
         * in the TreeView.
         * 
         */
        private void PopulateRepoObjects() {
            // Clearing first means each call shows exactly the repositories the client now
            // reports, with no duplicates from an earlier fill.
            repoItem.Clear();
            // The enumeration from the client is copied into a list before the loop, so adding
            // tree items does not iterate the client's sequence while it is being changed.
            List<ITeamRepository> repositoryList = new List<ITeamRepository>(teamRepositoryClient.GetTeamRepositories());            
            if (repositoryList != null && repositoryList.Count > 0) {                
                foreach (ITeamRepository teamRepository in repositoryList) {                    
                    AddARepositoryObject(teamRepository);
                }
            }            
        }
        
        /*
        * Initialize the feed filters
        *
        */
        private void InitializeFeedFilters()
        {
            // Called once from the constructor, after the whole tree including the feed root has
            // been built; a full redraw does not call it again.
            FeedHelper.FireFeedsInitializedEvent();            
        }

        /**
         * Add a repository object to the TreeView with the Server / User information.
         * 
         * @param repository
         */
        private void AddARepositoryObject(ITeamRepository repository) {            
            // The display name comes from the connection info. RepositoryPropertiesChanged later
            // overwrites the item name from the same source.
            String repoName = repository.ConnectionInfo.DisplayName;
            TATreeItem repoObject = null;
            // Any state other than logged in is shown with the plain repository icon; error
            // details are shown only when an error is recorded while the state is logged out.
            if (repository.State != TeamRepositoryState.STATE_LOGGED_IN) {                
                repoObject = new TATreeItem(repoName, TATreeItemType.REPOSITORY_CONNECTIONS_OBJECT, ProcessImageCollection.GetImageUri("repository_rep.gif"), repoItem, repository, false);
                if (repository.ErrorState != TeamRepositoryErrorState.ERROR_STATE_NONE && repository.State == TeamRepositoryState.STATE_LOGGED_OUT) {                                  
                    repoObject.UpdateRepositoryState(false,false,true,true,false, repository.ErrorMessage);                   
                }
            }
            else {                
                repoObject = new TATreeItem(repoName, TATreeItemType.REPOSITORY_CONNECTIONS_OBJECT, ProcessImageCollection.GetImageUri("repository_logged_in.gif"), repoItem, repository,true);                                                                   
            }
            TreeItem.InsertByName(repoItem, repoObject);                        
        }
        /**
         * Adding the Repository Objects in the TreeView display.
         * 
         */
        private void RepositoryAdded(object sender, RepositoryOperationEventArgs e) {
            // Events that carry no repository are ignored.
            if (e.repository != null) {
                AddARepositoryObject(e.repository);
            }        
        }

        /**
         * Removing the Repository Objects from the TreeView display.
         * 
         */
        private void RepositoryRemoved(object sender, RepositoryOperationEventArgs e) {
            if (e.repository != null) {
                TreeItem treeItem = repoItem.FindSubItem(e.repository);
                repoItem.Remove(treeItem);
            }            
        }

        /**
         * Updating Repository State having state information as: Logging In.
         * 
         */
        private void RepositoryLoggingIn(object sender, RepositoryOperationEventArgs e) {
            if (e.repository != null) {
                // The general logging-in state and the first login phase get the same logging-in
                // flags. An event arriving in any other state changes nothing.
                if ((e.repository.State == TeamRepositoryState.STATE_LOGGING_IN) ||
                    (e.repository.State == TeamRepositoryState.STATE_LOGIN_PHASE_1)) {
                    TreeItem treeItem = repoItem.FindSubItem(e.repository);
                    if (treeItem != null) {                        
                        TATreeItem taTreeItem = treeItem as TATreeItem;
                        if (taTreeItem != null) {
                            taTreeItem.UpdateRepositoryState(true, false, false, false, false, String.Empty);                            
                        }
                    }
                }
            }            
        }
        
        /**
         * Updating Repository State having state information as: Logged In.
         * 
         */
        private void RepositoryLoggedIn(object sender, RepositoryOperationEventArgs e) {            
            // The state is checked again when the event is handled, and the item is left unchanged
            // if the repository is no longer logged in. The logged-in, login-cancel and logged-out
            // handlers lock the tree item, so these three do not interleave on the same item.
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_IN) {                   
                TreeItem treeItem = repoItem.FindSubItem(e.repository);
                if (treeItem != null) {
                    lock (treeItem) {
                        TATreeItem taTreeItem = treeItem as TATreeItem;
                        if (taTreeItem != null) {
                            taTreeItem.UpdateRepositoryState(false, true, false, false, false, String.Empty);                            
                        }
                    }
                }
            }        
        }
        /**
         * Updating Repository State having state information as: Logging In Cancel.
         * 
         */
        private void RepositoryLoginCancel(object sender, RepositoryOperationEventArgs e) {
            // A cancel is applied only when the repository is back in the logged-out state. Unlike
            // the error path of a logout, it never carries an error message.
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_OUT) {               
                TreeItem treeItem = repoItem.FindSubItem(e.repository);
                if (treeItem != null) {
                    lock (treeItem) {
                        TATreeItem taTreeItem = treeItem as TATreeItem;
                        if (taTreeItem != null) {
                            taTreeItem.UpdateRepositoryState(false, false,false,true,true, String.Empty);                            
                        }
                    }
                }
            }        
        }
        /**
         * Updating Repository State having state information as: Logged Out.
         * 
         */
        private void RepositoryLoggedOut(object sender, RepositoryOperationEventArgs e) {
            if (e.repository != null && e.repository.State == TeamRepositoryState.STATE_LOGGED_OUT) {                
                TreeItem treeItem = repoItem.FindSubItem(e.repository);
                if (treeItem != null) {
                    lock (treeItem) {
                        TATreeItem taTreeItem = treeItem as TATreeItem;
                        if (taTreeItem != null) {
                            // With an error recorded, the logged-out item gets the same flags and
                            // message as a login error. Without one, it gets the plain logged-out
                            // flags and an empty message.
                            if (e.repository.ErrorState != TeamRepositoryErrorState.ERROR_STATE_NONE) {
                                taTreeItem.UpdateRepositoryState(false, false, true, true, false, e.repository.ErrorMessage);                                
                            }
                            else {
                                taTreeItem.UpdateRepositoryState(false, false,false,true,false, String.Empty);                                
                            }
                        }
                    }
                }
            }        
        }
        /**
         * Updating Repository State having state information as: Login Error.
         * 
         */
        private void RepositoryLoginError(object sender, RepositoryOperationEventArgs e) {
            // There is no state check here: whenever the item exists as a TATreeItem, a login
            // error event marks it with the repository's current error message.
            if (e.repository != null) {
                TreeItem treeItem = repoItem.FindSubItem(e.repository);
                if (treeItem != null) {
                    TATreeItem taTreeItem = treeItem as TATreeItem;
                    if (taTreeItem != null) {
                        taTreeItem.UpdateRepositoryState(false, false, true, true, false, e.repository.ErrorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// SCM transport login failures are shown exactly like repository login errors, using the
        /// repository's error message.
        /// </summary>
        private void transportMediator_ScmLoginError(object sender, FailedRequestEventArgs e) {
            if (e.repository != null) {
                TreeItem treeItem = repoItem.FindSubItem(e.repository);
                if (treeItem != null) {
                    TATreeItem taTreeItem = treeItem as TATreeItem;
                    if (taTreeItem != null) {                       
                        taTreeItem.UpdateRepositoryState(false, false, true, true, false, e.repository.ErrorMessage);
                    }                    
                }
            }
        }
        /***************************************************************/

        private void Domain_Added(object sender, DomainUpdateEventArgs e) {
            // A domain change first discards and rebuilds the whole tree, so the event raised next
            // carries the rebuilt items.
            RedrawTeamArtifactsView();
            ProcessUIEventMediator.DefaultInstance.RaiseTeamArtifactsDomainAdded(new TeamArtifactsDomainChangeArgs(e.domainName, items));
        }

        private void Domain_Removed(object sender, DomainUpdateEventArgs e) {
            // A removal is handled the same way as an addition: full rebuild first, then the event
            // carrying the new items.
            RedrawTeamArtifactsView();
            ProcessUIEventMediator.DefaultInstance.RaiseTeamArtifactsDomainRemoved(new TeamArtifactsDomainChangeArgs(e.domainName, items));
        }

        /**
         * Rebuild all the nodes in the View.
         * 
         */
        private void RedrawTeamArtifactsView() {
            // The lock on items keeps project-area updates on other threads from interleaving with
            // the rebuild. Setting the roots to null makes each Populate method create them again.
            // Resetting numOfProjectAreas to 0 keeps AddProjectArea's index range matched to the
            // now empty list.
            lock (items) {
                items.Clear();
                repoItem = null;
                FeedItem = null;
                myTeamAreas = null;
                numOfProjectAreas = 0;
                PopulateTreeViewItems();
            }
        }
        
        /**
         * Collapse All the nodes in the View.
         * 
         */
        private void CollapseAllNodes(object sender, EventArgs e) {
            // Acts only when the sender is the TreeView, and only the top-level containers are set
            // to collapsed; nested containers keep their own IsExpanded value.
            if (sender is TreeView) {
                TreeView tv = sender as TreeView;                
                foreach (TreeItem item in items)
                {
                    TreeViewItem i = tv.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    // i could happen to be null - this will be the case where there are no elements to show in the tree
                    if (i != null) {
                        i.IsExpanded = false;
                    }
                }
            }
        }

        private void RepositoryPropertiesChanged(object sender, RepositoryOperationEventArgs e) {                        
            if (e.repository != null) {                
                // The item takes the new display name. The repository's connected project areas
                // are notified and then removed and re-added, so their items are rebuilt from
                // whatever the working copies now report.
                TATreeItem taTreeItem = repoItem.FindSubItem(e.repository) as TATreeItem;
                String repoNameChange = e.repository.ConnectionInfo.DisplayName;
                taTreeItem.Name = repoNameChange;

                List<ProjectAreaWorkingCopy> paList = processClient.GetConnectedProjectAreas(e.repository);
                foreach (ProjectAreaWorkingCopy pa in paList)
                {
                    pa.RepositoryNameChanged();
                }
                RefreshProjectAreas(paList);
            }
        }

        /************************** Project Areas ****************************************/

        private void PopulateProjectAreaTreeItems() {
            // Initial fill with the connected project areas from the process client.
            // AddProjectArea skips any that are already shown.
            List<ProjectAreaWorkingCopy> paList = processClient.GetConnectedProjectAreas();                   
            AddProjectAreas(paList);
        }

        /// <summary>
        /// Refreshed, logged-in and logged-out events only rebuild project-area items that are
        /// already shown. A project area that is not in the tree is not added by them.
        /// </summary>
        private void ProjectAreaRefreshed(object sender, ProjectAreaOperationEventArgs e) {
            if (e != null) {
                List<ProjectAreaWorkingCopy> paList = e.GetProjectAreas();
                if (paList != null) {
                    RefreshProjectAreas(paList);
                }
            }
        }

        /// <summary>
        /// Handled exactly like a refresh.
        /// </summary>
        private void ProjectAreaLoggedIn(object sender, ProjectAreaOperationEventArgs e) {
            if (e != null) {
                List<ProjectAreaWorkingCopy> paList = e.GetProjectAreas();
                if (paList != null) {
                    RefreshProjectAreas(paList);
                }
            }
        }

        private void ProjectAreaLoggedOut(object sender, ProjectAreaOperationEventArgs e) {
            if (e != null) {
                List<ProjectAreaWorkingCopy> paList = e.GetProjectAreas();
                if (paList != null) {
                    RefreshProjectAreas(paList);
                }
            }
        }

        /// <summary>
        /// Connecting is the only process event here that adds new project-area items.
        /// </summary>
        private void ProjectAreaConnected(object sender, ProjectAreaOperationEventArgs e) {
            if (e != null) {
                List<ProjectAreaWorkingCopy> paList = e.GetProjectAreas();
                if (paList != null) {
                    AddProjectAreas(paList);
                }
            }
        }

        /// <summary>
        /// Disconnecting removes each item that is found and lowers numOfProjectAreas for each one.
        /// </summary>
        private void ProjectAreaDisconnected(object sender, ProjectAreaOperationEventArgs e) {
            if (e != null) {
                List<ProjectAreaWorkingCopy> paList = e.GetProjectAreas();
                if (paList != null) {
                    RemoveProjectAreas(paList);
                }
            }
        }
        
        /**
         * Look for the passing Project Area object, and update if it is found in TreeView.
         * 
         */
        private void RefreshProjectAreas(List<ProjectAreaWorkingCopy> paList) {
            // Monitor locks are reentrant, so the nested locks on items taken by
            // SetPAItemProperties, RemoveProjectArea and FindProjectArea on the same thread do not
            // block.
            lock (items) {
                foreach (ProjectAreaWorkingCopy projectArea in paList) {
                    // Project areas with no item in the tree are skipped.
                    TATreeItem paItem = FindProjectArea(projectArea);
                    if (paItem != null) {
                        SetPAItemProperties(projectArea, paItem);
                    }                   
                }
            }            
        }

        /// <summary>
        /// Properties are refreshed by removing the item and adding a new one. This recomputes the
        /// name, icon and sorted position and resets the children to a single placeholder, and
        /// numOfProjectAreas ends where it started.
        /// </summary>
        private void SetPAItemProperties(ProjectAreaWorkingCopy projectArea, TATreeItem paItem) {
            lock (items) {                
                RemoveProjectArea(projectArea);
                AddProjectArea(projectArea);
            }
        }
        
        private TATreeItem FindProjectArea(ProjectAreaWorkingCopy projectArea) {
            lock (items) {
                // Scans every top-level item, not only indices 1 to numOfProjectAreas. The cast
                // requires every top-level item to be a TATreeItem, or it throws
                // InvalidCastException. Matching uses ProjectAreaComparer rather than reference
                // equality.
                for (int i = 0; i < items.Count; i++) {
                    TATreeItem paItem = (TATreeItem) items[i];
                    if (paItem.Type == TATreeItemType.PROJECT_AREA && (new ProjectAreaComparer()).Equals((ProjectAreaWorkingCopy)paItem.Handle, projectArea)) {
                        return paItem;
                    }                    
                }
                return null;
            }            
        }

        private void AddProjectAreas(List<ProjectAreaWorkingCopy> paList) {
            
            foreach(ProjectAreaWorkingCopy projectArea in paList) {
                AddProjectArea(projectArea);
            }            
        }

        private void RemoveProjectAreas(List<ProjectAreaWorkingCopy> paList) {                  
            foreach (ProjectAreaWorkingCopy projectArea in paList) {
                RemoveProjectArea(projectArea);                
            }            
        }           
        
        private void RemoveProjectArea(ProjectAreaWorkingCopy projectArea) {
            lock (items) {                
                TATreeItem paItem = FindProjectArea(projectArea);
                if (paItem != null) {                    
                    items.Remove(paItem);
                    // Keeps the counter equal to the number of project-area items, which
                    // AddProjectArea uses as its search range.
                    numOfProjectAreas--;
                }
            }
        }
        
        private void AddProjectArea(ProjectAreaWorkingCopy pa) {
            lock (items) {
                // Index 0 holds the repository root, so project areas occupy 1 through
                // numOfProjectAreas. The default insertion point is just past them, before the
                // feeds and My Team Areas roots.
                int endOfPA = numOfProjectAreas + 1;  // skip the repo objects
                int size = numOfProjectAreas;
                int newMinIndex = endOfPA;
                bool foundMin = false;

                // With only the repository root present there is nothing to compare against.
                // Example: items are Repos, Alpha, Gamma, Feeds, My Team Areas with a count of 2.
                // Adding Beta gives endOfPA 3; Alpha sorts before Beta and Gamma does not, so Beta
                // is inserted at 2. Adding Zeta finds no larger name and goes in at 3.
                if (items.Count > 1) {
                    for (int i = 1; i <= size; i++) {
                        TreeItem item = items[i];
                        if (item.Handle is ProjectAreaWorkingCopy) {
                            ProjectAreaWorkingCopy pa1 = item.Handle as ProjectAreaWorkingCopy;
                            // The whole range is scanned even after the insertion point is found,
                            // so a duplicate later in the list still stops the add and leaves the
                            // counter unchanged.
                            if ((new ProjectAreaComparer()).Equals(pa1, pa)) { // no duplicates
                                return;
                            }
                            else if ((item.Name.CompareTo(pa.DisplayName) >= 0) && (!foundMin)) {
                                // String.CompareTo is culture-sensitive. The first item whose name
                                // sorts at or after the new name fixes the insertion point.
                                newMinIndex = i;
                                foundMin = true;
                            }                        
                        }
                    }
                }
                // A partially created project area gets the uninitialized icon, and in that case
                // the archived flag is not checked. Otherwise archived areas get the archived
                // icon.
                Uri imageUri = ProcessImageCollection.GetImageUri("projectarea_obj.gif");
                if (pa.State == ProjectAreaState.PARTIALLY_CREATED) {
                    imageUri = ProcessImageCollection.GetImageUri("uninitialized_pa_obj.gif");                    
                } else {
                    if (pa.DTO.Archived) {                        
                        imageUri = ProcessImageCollection.GetImageUri("projectarea_archived_obj.gif");
                    }
                }
                TATreeItem projectAreaItem = new TATreeItem(pa.DisplayName, TATreeItemType.PROJECT_AREA, imageUri, null, pa);
                // A new project-area item starts with one placeholder child, the same as the My
                // Team Areas root.
                projectAreaItem.Add( new UnresolvedChildrenPlaceholderItem(projectAreaItem) );
                projectAreaItem.GroupOrder = 2;
                items.Insert( newMinIndex, projectAreaItem );

                // The counter rises only after an actual insert; the duplicate path returns before
                // this line.
                numOfProjectAreas++;
            }
        }

        /***************************************************************/

        /************************** Feeds ****************************************/

        private void PopulateFeedTreeItems() {
            // The feeds root is created once with GroupOrder 20 and placed by group. Its channels
            // are rebuilt on every call.
            if (FeedItem == null)
            {
                FeedItem = new TATreeItem(resources.TeamArtifactsResources.FEEDS_TITLE, TATreeItemType.FEEDS_ROOT, null);
                FeedItem.GroupOrder = 20;
                TreeItem.InsertByGroup(items, FeedItem);                
            }
            PopulateFeedObjects( ref FeedItem );
        }

        /// <summary>
        /// Clears FeedItem rather than parent, which matches because both callers pass the feed
        /// root. If there is no default feed model, the root is left empty.
        /// </summary>
        private void PopulateFeedObjects(ref TreeItem parent) {
            FeedItem.Clear();
            FeedModel feed = FeedModel.DefaultInstance;
            if (feed == null) {
                return;
            }
            List<Channel> myChannels = feed.GetChannels().GetInternalContents();
            foreach (Channel channel in myChannels) {
                // DEFAULT_INDEX appends each channel in the order the model returns them.
                AddChannel(channel,DEFAULT_INDEX,parent);
            }            
        }
        
        /// <summary>
        /// Channels are deduplicated by URL: a channel whose URL is already shown is not added
        /// again.
        /// </summary>
        private void AddChannel(object sender, ChannelEventArgs e) {
            FeedTreeItem item = GetFeedObjectFromUrl(e.Channel.getUrl());
            if (item == null)
            {                
                AddChannel(e.Channel, DEFAULT_INDEX, FeedItem);
            }
        }

        private void AddChannel(Channel channel,int index,TreeItem parent) {
            String title = GetChannelTitle(channel);            
            // The error flag reflects whether the channel reports a last error. Channels with
            // unread items start in bold.
            bool hasError = (channel.getLastError() != null);
            FeedTreeItem feedObject = new FeedTreeItem(title,parent,channel, hasError);
            if (channel.getUnreadCount() > 0) {                    
                feedObject.FontWeight = System.Windows.FontWeights.Bold;
            }
            // Insertion holds a lock on the feed root, the same lock RemoveChannel takes. An index
            // above DEFAULT_INDEX inserts at that position; anything else appends.
            lock (FeedItem)
            {
                if (index > DEFAULT_INDEX)
                {
                    parent.Insert(index, feedObject);
                }
                else
                {
                    parent.Add(feedObject);
                }
            }
        }

        private void RemoveChannel(object sender, ChannelEventArgs e) {            
            // The lookup is by channel equality, not by URL as in AddChannel.
            FeedTreeItem feedObject = GetFeedObject(e.Channel);
            if (feedObject != null)
            {
                lock (FeedItem)
                {
                    FeedItem.Remove(feedObject);
                }
            }
        }

        /// <summary>
        /// A feeds refresh clears the root and rebuilds every channel item from the model.
        /// </summary>
        private void RefreshFeeds(object sender, FeedsEventArgs e) {            
            PopulateFeedObjects(ref FeedItem);
        }

        /// <summary>
        /// A status change updates the title, weight and style, then the error flag. A channel with
        /// no item in the tree is ignored.
        /// </summary>
        private void UpdateFeedTitle(object sender, ChannelEventArgs e) {
            FeedTreeItem feedObject = GetFeedObject(e.Channel);
            UpdateFeedTitle(e.Channel, feedObject);           
            if (feedObject != null) {
                feedObject.HasError = (e.Channel.getLastError() != null);
            }
        }

        /**
        * When the unread count number has changed, update the title of the feed.
        */
        private void UpdateFeedTitle(Object sender, NewsEventArgs e) {
            // Unread-count changes are serialized on lockinstance; the status-change overload
            // takes no lock.
            lock (lockinstance)
            {
                FeedTreeItem feedObject = GetFeedObject(e.Channel);            
                UpdateFeedTitle(e.Channel, feedObject);
            }
        }

        private FeedTreeItem GetFeedObject(Channel channel) {
            // foreach casts each child to FeedTreeItem, so the feed root is expected to hold only
            // the items AddChannel creates.
            foreach (FeedTreeItem item in FeedItem ) {
                if (item.Handle.Equals(channel)) {
                    return item;
                }
            }
            return null;
        }

        private FeedTreeItem GetFeedObjectFromUrl(String url) {
            foreach (FeedTreeItem item in FeedItem)
            {
                // Compares the stored channel's URL with the given one using string equality.
                if ((item.Handle as Channel).getUrl().Equals(url))
                {
                    return item;
                }
            }
            return null;
        }

        /**
        * Update the title of the feed.
        */
        private void UpdateFeedTitle(Channel channel, FeedTreeItem feedObject) {
            // The item is bold while unread items exist and italic while the channel is loading,
            // and returns to normal otherwise. The name is recomputed with GetChannelTitle.
            if (feedObject != null) {
                String title = GetChannelTitle(channel);                
                if (channel.getUnreadCount() > 0) {                 
                    feedObject.FontWeight = System.Windows.FontWeights.Bold;
                }
                else
                {
                    feedObject.FontWeight = System.Windows.FontWeights.Normal;
                }

                if (channel.isLoading())
                {
                    feedObject.FontStyle = System.Windows.FontStyles.Italic;
                }
                else
                {
                    feedObject.FontStyle = System.Windows.FontStyles.Normal;
                }

                feedObject.Name = title;
            }
        }
        /***************************************************************/

        /**
        * Returns the title of the channel as it is shown in the tree, with the unread count
        * and the repository name when present.
        */
        private string GetChannelTitle(Channel channel)
        {
            // Example: title Builds with 3 unread and repository name Dev gives Builds (3) [Dev].
            // With no unread items and no repository name, it is just Builds.
            StringBuilder title = new StringBuilder(channel.getTitle());
            if (channel.getUnreadCount() > 0)
            {
                title.Append(" (");
                title.Append(channel.getUnreadCount());
                title.Append(")");
            }

            if (channel.Info != null && !String.IsNullOrEmpty(channel.Info.RepositoryName))
            {
                title.Append(" [");
                title.Append(channel.Info.RepositoryName);
                title.Append("]");
            }

            return title.ToString();
        }   
    }
}
