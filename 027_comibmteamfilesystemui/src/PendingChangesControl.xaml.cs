/*
 * A WPF control that shows pending changes as a tree of TreeItem nodes grown under one root
 * collection, treeItemRoots, which every refresh input is built over. Refreshes are run by a new
 * PendingChangesRefreshManager per request; they start when the control loads, from toolbar and
 * menu commands, and from SyncCache events, which are first queued on the control's dispatcher at
 * Background priority. The filter menu points the tree's data context either at the full root or
 * at a per-type collection taken from it, and RrefreshFilterDataContext rebuilds that collection.
 * Context menus, search navigation, highlighting and in-place comment editing all work on the
 * TreeItems the tree currently shows. Build-error decoration, drag and drop, and rich hovers hand
 * their work to shared helper services.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.service.cli;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.dragdrop;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.core;
using com.ibm.team.RTC.NET.diagnostic;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;

namespace com.ibm.team.filesystem.ui
{
    public partial class PendingChangesControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each key is passed to LoadWizardData as the workspace argument, and each value is looked
        /// up as a repository through GetTeamRepository. OnLocalClick holds the lock on this
        /// instance while it iterates.
        /// </summary>
        public Dictionary<string, string> WkspRepoSet { get; set; }

        /// <summary>
        /// The unfiltered root of the tree. Every refresh input and every filtered collection is
        /// built from it, and it is the data context in full view.
        /// </summary>
        private TreeItem treeItemRoots = new TreeItem();

        /// <summary>
        /// Holds the last row that was right-clicked, set by OnMouseRightButtonDown.
        /// EditCommentInPlace edits this row, and nothing in this class clears it.
        /// </summary>
        private TreeViewItem contextTreeViewItem;
        /// <summary>
        /// True when the last scheduled-updates event carried a sync view. UpdateCaption passes it
        /// to the CaptionUpdate subscriber.
        /// </summary>
        private bool scheduledUpdates = false;
        /// <summary>
        /// Signature of the factory that the host assigns to GetIScmFunctions.
        /// </summary>
        public delegate IScmFunctions IScmFunctionsDelegate();

        /// <summary>
        /// The last sync view description read in UpdateCaption. It is refreshed only while
        /// CaptionUpdate has a subscriber.
        /// </summary>
        private string description = null;
        /// <summary>
        /// Built once in the constructor over the tree view, this control's dispatcher and the root
        /// collection.
        /// </summary>
        private SyncViewSameOccurrences sameOccurrences;
        /// <summary>
        /// Turns the set of selected node types into menu items in OnContextMenuOpening.
        /// </summary>
        private MenuItemManager menuItemManager;

        /// <summary>
        /// Backing field for FilterContextImage, so that assignments can raise PropertyChanged.
        /// </summary>
        private string filterContextImage;
        private string searchInputText;
        /// <summary>
        /// Matches from the most recent search, in navigation order. It is null when no search is
        /// active, and both find buttons check it before indexing.
        /// </summary>
        private List<TreeItem> searchResult;
        /// <summary>
        /// Position of the highlighted match in searchResult. -1 means none; LoadSearchResult sets
        /// it to 0, and the find buttons move it by one.
        /// </summary>
        private int currentIndexOfSearchResult = -1;

        /// <summary>
        /// Raised by the FilterContextImage and SearchInputText setters so that bindings pick up
        /// their new values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The collection the tree is bound to: either treeItemRoots or a filtered collection built
        /// by TreeItemsUtil. Setting it does not raise PropertyChanged, so each filter method also
        /// reassigns TreeView_PendingChanges.DataContext.
        /// </summary>
        public TreeItem ViewDataContext { get; set; }

        /// <summary>
        /// UNKNOWN means the full view. Any other value is the node type the view is filtered to,
        /// and RrefreshFilterDataContext reapplies it.
        /// </summary>
        public TreeItemType FilterContext { get; set; }

        /// <summary>
        /// Image path for the filter button. It notifies on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public string FilterContextImage
        {
            get
            {
                return filterContextImage;
            }
            set
            {
                filterContextImage = value;
                // An event with no subscribers is null, so it is checked before raising.
                if (PropertyChanged != null)
                {
                    PropertyChanged (this, new PropertyChangedEventArgs ("FilterContextImage"));
                }
            }
        }

        /// <summary>
        /// Text in the search box. It is reset to the resource prompt on load and whenever
        /// ClearSearchResult(true) runs.
        /// </summary>
        public string SearchInputText
        {
            get
            {
                return searchInputText;
            }
            set
            {
                searchInputText = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged (this, new PropertyChangedEventArgs ("SearchInputText"));
                }
            }
        }

        public FilterProjectsDelegate FilterProjects { get; set; }

        public UnloadProjectsDelegate UnloadProjects { get; set; }

        public ReloadProjectsDelegate ReloadProjects { get; set; }

        public ShareProjectsDelegate ShareProjects { get; set; }

        /// <summary>
        /// Lets the host hand over an IScmFunctions instance on demand through the delegate
        /// declared above.
        /// </summary>
        public IScmFunctionsDelegate GetIScmFunctions { get; set; }

        /// <summary>
        /// InitializeComponent must run first, because the following lines touch named elements.
        /// The SyncCache subscriptions are made here rather than on Loaded, so events that arrive
        /// earlier are still queued to Refresh.
        /// </summary>
        public PendingChangesControl ()
        {
            InitializeComponent ();

            ViewDataContext = treeItemRoots;
            // The control's own DataContext stays on the roots. The filter methods change only the
            // tree view's DataContext.
            this.DataContext = ViewDataContext;
            helpBtnImage.Source = ProductHelpUtil.HelpIcon;
            helpButton.ToolTip = ProductHelpUtil.HelpToolTip;

            WkspRepoSet = new Dictionary<string, string> ();

            // Loaded performs the first population. ExpandedEvent bubbles up from every
            // TreeViewItem, so one handler covers the whole tree.
            AddHandler (System.Windows.FrameworkElement.LoadedEvent, new RoutedEventHandler (OnPendingChangesLoaded));
            AddHandler (System.Windows.Controls.TreeViewItem.ExpandedEvent, new RoutedEventHandler (OnNodeExpanded));
            sameOccurrences = new SyncViewSameOccurrences (TreeView_PendingChanges, Dispatcher, treeItemRoots);
            menuItemManager = new MenuItemManager (this);

            // Both handlers only queue work on the dispatcher. The real handling happens in the
            // matching ...Main methods on the UI thread.
            SyncCache.Instance.SyncViewEvent += new SyncCache.SyncViewHandler (OnSyncViewEventHandler);
            SyncCache.Instance.ScheduledUpdatesEvent += new SyncCache.ScheduledUpdatesHandler (OnScheduledUpdatesEventHandler);

            // This runs after InitializeComponent because it assigns CommandParameter on toolbar
            // buttons defined in the markup.
            AddCommandBindings ();
        }

        void helpButton_Click (object sender, RoutedEventArgs e)
        {
            ProductHelpUtil.ShowRTCHelp (ProductHelpUtil.HelpPage.TEAM_SETUP_WORKSPACES);
        }

        #region Events
        /// <summary>
        /// Puts the view back in its initial state and then starts population. The information page
        /// is shown first, so the toolbar stays disabled until the refresh manager shows the tree.
        /// </summary>
        private void OnPendingChangesLoaded (object sender, RoutedEventArgs e)
        {
            SetInformationPage ();
            InitialPage.ParentControl = this;
            // Passing true also resets the search box to its prompt, not only the stored matches.
            ClearSearchResult (true);

            FilterContext = TreeItemType.UNKNOWN;
            FilterContextImage = "images\\zoom_fullview.gif";
            // Sets the search box prompt through the notifying setter so the bound box shows it.
            SearchInputText = FilesystemUIResources.SearchFiles_TextBox_InitialInput;

            // Starts an AUTOMATIC refresh with fullRefresh set to true over the roots.
            PopulateViewInBackground ();

            // These subscriptions are made here rather than in the constructor, so preference and
            // build handlers become active only once the control has loaded.
            ScmEventMediator.DefaultInstance.ScmPreferencesChanged += new EventHandler<ScmPreferencesEventArgs> (ScmPreferencesChanged);
            SolutionBuildEventMediator.DefaultInstance.BuildDone += new EventHandler<BuildEventArgs> (SolutionBuildDone);
        }

        /// <summary>
        /// Click target of the hyperlink built in ShowInformationMessage(). It opens one reload
        /// wizard per entry in WkspRepoSet.
        /// </summary>
        void OnLocalClick (object sender, RoutedEventArgs e)
        {
            lock (WkspRepoSet)
            {
                foreach (KeyValuePair<string, string> kvp in WkspRepoSet)
                {
                    // Each wizard is created with the RELOAD_OUT_OF_SYNC option and shown while
                    // the lock on WkspRepoSet is still held.
                    new LoadWizardData (
                        null,
                        TeamRepositoryClient.DefaultInstance.GetTeamRepository (kvp.Value),
                        kvp.Key, null, com.ibm.team.scm.ui.wizards.loadrepositoryworkspace.LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC).Show ();
                }
            }
        }

        /// <summary>
        /// Static because it needs no instance state. It only opens the error list view.
        /// </summary>
        static void OnOpenErrorViewClick (object sender, RoutedEventArgs e)
        {
            ScmUtil.OpenVsErrorListView ();
        }

        /// <summary>
        /// Only baseline nodes get special handling: their children are expanded through
        /// ExpandChildrenHandler. Every other node type expands normally and the event continues to
        /// bubble.
        /// </summary>
        private void OnNodeExpanded (object sender, RoutedEventArgs e)
        {
            TreeViewItem expanded = e.OriginalSource as TreeViewItem;

            if (expanded == null)
            {
                return;
            }

            // The Header is the bound TreeItem. Containers made for other data are ignored.
            TreeItem node = expanded.Header as TreeItem;

            if (node == null)
            {
                return;
            }

            // For example, expanding an INCOMING_BASELINE node calls ExpandChildren with true, and
            // the event is then marked handled so it stops bubbling.
            if (node.Type == TreeItemType.OUTGOING_BASELINE || node.Type == TreeItemType.INCOMING_BASELINE)
            {
                ExpandChildrenHandler.ExpandChildren (this, node, true);
                e.Handled = true;
            }
        }

        #endregion

        #region Scheduled updates

        /// <summary>
        /// Queues the real handler at Background priority on this control's dispatcher, so the
        /// refresh runs on the UI thread after this handler returns.
        /// </summary>
        void OnSyncViewEventHandler (object sender, SyncCache.SyncViewEventArgs e)
        {
            this.Dispatcher.BeginInvoke (DispatcherPriority.Background, new SyncCache.SyncViewHandler (OnSyncViewEventHandlerMain), sender, e);
        }

        /// <summary>
        /// A new synch view has been created because local or server changes have occurred.
        /// </summary>
        void OnSyncViewEventHandlerMain (object sender, SyncCache.SyncViewEventArgs e)
        {
            // Traces the refresh request at INFO level through the SyncCache logger.
            SyncCache.LOG ("PendingChangesControl.OnSyncViewEventHandlerMain - refreshing pending changes view", SyncCache.TRACING.INFO);

            // An AUTOMATIC input with fullRefresh set to true. The event is attached so the
            // refresh manager receives the sync view that triggered it.
            PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.AUTOMATIC, true);
            input.SyncViewEvent = e;

            Refresh (input);
        }

        /// <summary>
        /// Same dispatcher hand-off as OnSyncViewEventHandler, for scheduled-update events.
        /// </summary>
        void OnScheduledUpdatesEventHandler (object sender, SyncCache.ScheduledUpdatesEventArgs e)
        {
            this.Dispatcher.BeginInvoke (DispatcherPriority.Background, new SyncCache.ScheduledUpdatesHandler (OnScheduledUpdatesEventHandlerMain), sender, e);
        }

        /// <summary>
        /// Either a local change (CCLC will be refreshed) or a new server change event has occurred, so update the caption and describe the update, refreshing the view if there are locks
        /// </summary>
        void OnScheduledUpdatesEventHandlerMain (object sender, SyncCache.ScheduledUpdatesEventArgs e)
        {
            // Traces the refresh request at INFO level through the SyncCache logger.
            SyncCache.LOG ("PendingChangesControl.OnScheduledUpdatesEventHandlerMain - refreshing pending changes view", SyncCache.TRACING.INFO);

            // The caption is updated for every event. A full refresh follows only when the event
            // reports locked resources.
            scheduledUpdates = e.SyncView != null;
            UpdateCaption ();

            // Without locked resources, only the caption changes and the tree keeps its current
            // contents.
            if (e.LockedResources)
            {
                PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.AUTOMATIC, true);
                // The triggering event is attached so the refresh manager can read what it
                // reports.
                input.ScheduledUpdatesEvent = e;
                Refresh (input);
            }
        }

        /// <summary>
        /// Passed to the parent window to allow the caption to be updated to reflect scheduled updates. 
        /// </summary>
        public event EventHandler<CaptionUpdateArgs> CaptionUpdate;

        /// <summary>
        /// Reads the sync view description only when someone listens for CaptionUpdate, and then
        /// hands the listener both the flag and the text.
        /// </summary>
        private void UpdateCaption ()
        {
            if (CaptionUpdate != null)
            {
                description = SyncCache.Instance.GetSyncViewDescription ();
                CaptionUpdate (this, new CaptionUpdateArgs (scheduledUpdates, description));
            }
        }
        #endregion

        /// <summary>
        /// Binding CommandHandler for Accept, Deliver and CheckInAll
        /// </summary>
        private void AddCommandBindings ()
        {
            // Each handler is constructed with this control and contributes its own
            // CommandBinding. The Binding is what routes the command to that handler.
            CommandBindings.Add (new CheckInAllHandler (this).Binding);
            CommandBindings.Add (new DeliverHandler (this).Binding);
            CommandBindings.Add (new AcceptHandler (this).Binding);
            CommandBindings.Add (new ExpandChildrenHandler (this).Binding);
            CommandBindings.Add (new CollapseChildrenHandler (this).Binding);
            CommandBindings.Add (new FindLocksHandler (this).Binding);
            CommandBindings.Add (new FileSearchHandler (this).Binding);

            // The BUTTON parameter lets each handler recognize a toolbar invocation when it
            // executes.
            Button_CheckIn_All.CommandParameter = CheckInAllHandler.CommandSource.BUTTON;
            Button_Accept_All.CommandParameter = AcceptHandler.CommandSource.BUTTON;
            Button_Deliver_All.CommandParameter = DeliverHandler.CommandSource.BUTTON;
            Button_Expand_ChangeSet.CommandParameter = ExpandChildrenHandler.CommandSource.BUTTON;
            Button_Collapse_All.CommandParameter = CollapseChildrenHandler.CommandSource.BUTTON;
        }

        /// <summary>
        /// Set the context treeViewItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseRightButtonDown (object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked visual to its TreeViewItem. Selecting it makes the context
            // menu that opens next act on the clicked row, and storing it lets EditCommentInPlace
            // find the row later.
            TreeViewItem treeViewItem = CustomTreeView.FindParentTreeViewItem (e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true;
                contextTreeViewItem = treeViewItem;
            }
        }

        private void OnContextMenuOpening (object sender, ContextMenuEventArgs e)
        {
            // Only FrameworkElement senders can carry a ContextMenu, so other senders are ignored.
            FrameworkElement container = sender as FrameworkElement;
            if (container == null)
            {
                return;
            }

            // With nothing selected the method returns without changing any menu.
            List<object> selectedTreeItems = TreeView_PendingChanges.GetSelectedItems ();
            if (selectedTreeItems.Count == 0)
            {
                return;
            }
            else if (selectedTreeItems.Count == 1)
            {
                TreeItem treeItem = selectedTreeItems[0] as TreeItem;
                if (treeItem != null && treeItem.Type == TreeItemType.UNKNOWN)
                {
                    return;
                }
            }

            // The menu is created once per container and reused. ContextMenuHelper fills it on
            // each opening.
            ContextMenu contextMenu = container.ContextMenu;
            if (contextMenu == null)
            {
                contextMenu = new ContextMenu ();
                container.ContextMenu = contextMenu;
            }

            // For example, two outgoing change sets and one local change selected give types
            // {OUTGOING_CHANGESET, LOCALCHANGE} and up to three wrappers. Nodes without a wrapper
            // still add their type.
            List<object> treeWrappers = new List<object> (selectedTreeItems.Count);
            HashSet<TreeItemType> types = new HashSet<TreeItemType> ();

            foreach (object o in selectedTreeItems)
            {
                TreeItem treeItem = o as TreeItem;
                if (treeItem != null)
                {
                    types.Add (treeItem.Type);

                    if (treeItem.Wrapper != null)
                    {
                        treeWrappers.Add (treeItem.Wrapper);
                    }
                }
            }

            // The selection is built from the wrappers only, while the menu items are chosen from
            // the distinct node types.
            ContextMenuHelper.ContributeItemsToContextMenu (
                Selection.Create<object> (this, treeWrappers),
                menuItemManager.GetMenuItems (types).ToArray (),
                contextMenu);
        }

        #region Toolbar Button Events

        /// <summary>
        /// The tooltip work is left entirely to PendingChangesToolTip.
        /// </summary>
        private void OnToolTipOpening (object sender, ToolTipEventArgs e)
        {
            PendingChangesToolTip.OnToolTipOpening (sender, e);
        }

        /// <summary>
        /// The toolbar button always performs the REMOTE refresh. The other modes are reached only
        /// from the menu.
        /// </summary>
        private void OnRefresh_Button (object sender, RoutedEventArgs e)
        {
            RefreshRemoteChanges ();
        }

        private void OnRefresh_MenuItem (object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                // Each refresh menu item carries its ComputeChanges value as CommandParameter. Any
                // value outside the three cases does nothing.
                ComputeChanges optionSelected = (ComputeChanges)menuItem.CommandParameter;

                switch (optionSelected)
                {
                    case ComputeChanges.REMOTE:
                        RefreshRemoteChanges ();
                        break;
                    case ComputeChanges.LOCAL_REMOTE:
                        RefreshLocalAndRemoteChanges ();
                        break;
                    case ComputeChanges.LOCAL:
                        // The LOCAL refresh goes through its command handler, with the menu item
                        // as sender, instead of through PendingChangesRefreshManager.
                        RefreshLocalChangesHandler refreshLocalHandler = new RefreshLocalChangesHandler (this);
                        refreshLocalHandler.ExecuteCommandExplicitly (sender);
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Populate the view
        /// </summary>
        private void PopulateViewInBackground ()
        {
            // A new manager is created for each call, and none is kept between refreshes.
            PendingChangesRefreshManager refreshManager = new PendingChangesRefreshManager (this);
            PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.AUTOMATIC, true);
            refreshManager.Update (input);
        }

        /// <summary>
        /// Populate the view using output from VC tool
        /// </summary>
        private void RefreshRemoteChanges ()
        {
            // A REMOTE input with fullRefresh set to false.
            PendingChangesRefreshManager refreshManager = new PendingChangesRefreshManager (this);
            PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.REMOTE, false);
            refreshManager.Update (input);
        }

        /// <summary>
        /// Compute the remote and local changes. Local changes are compared from remote changes and the view displays the remote list and local changes
        /// </summary>
        private void RefreshLocalAndRemoteChanges ()
        {
            // A LOCAL_REMOTE input with fullRefresh set to false.
            PendingChangesRefreshManager refreshManager = new PendingChangesRefreshManager (this);
            PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.LOCAL_REMOTE, false);
            refreshManager.Update (input);
        }

        /// <summary>
        /// Post the command to the pending changes control to refresh.
        /// </summary>
        /// <param name="input">To compute</param>
        public void PostRefresh (PendingChangesRefreshInput input)
        {
            // ParameterizedThreadStart is used here only as a delegate type matching
            // Refresh(object). No thread is started; Refresh runs later on the dispatcher thread.
            this.Dispatcher.BeginInvoke (DispatcherPriority.Background, new ParameterizedThreadStart (Refresh), input);
        }

        /// <summary>
        /// Started by the Refresh or the Populate methods
        /// </summary>
        private void Refresh (object input)
        {
            // Input that is not a PendingChangesRefreshInput reaches Update as null.
            PendingChangesRefreshManager manager = new PendingChangesRefreshManager (this);
            manager.Update (input as PendingChangesRefreshInput);
        }

        /// <summary>
        /// Performs an AUTOMATIC refresh without fullRefresh. ScmPreferencesChanged calls it when
        /// the work item display preference changes.
        /// </summary>
        public void RefreshView ()
        {
            PendingChangesRefreshManager manager = new PendingChangesRefreshManager (this);
            PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.AUTOMATIC, false); //fullRefresh = false
            manager.Update (input);
        }

        #region UI update

        /// <summary>
        /// Shows the initial page instead of the tree, disables the toolbar and removes any
        /// message.
        /// </summary>
        internal void SetInformationPage ()
        {
            TreeView_PendingChanges.Visibility = Visibility.Collapsed;
            InitialPage.Visibility = Visibility.Visible;

            // Tool bar
            SetToolbarItems (false);
            HideInformationMessage ();
        }

        /// <summary>
        /// The inverse of SetInformationPage. It enables the toolbar as soon as the tree is shown.
        /// </summary>
        internal void ShowPendingChangesTreeView ()
        {
            InitialPage.Visibility = Visibility.Collapsed;
            TreeView_PendingChanges.Visibility = Visibility.Visible;

            // Tool bar
            SetToolbarItems (true);
            HideInformationMessage ();
        }

        /// <summary>
        /// Turns every toolbar control on or off together. The find next and previous buttons are
        /// not included, because the search state drives them.
        /// </summary>
        private void SetToolbarItems (bool flag)
        {
            Button_Refresh.IsEnabled = flag;
            Refresh_Menu.IsEnabled = flag;
            Button_CheckIn_All.IsEnabled = flag;
            Button_Accept_All.IsEnabled = flag;
            Button_Deliver_All.IsEnabled = flag;
            Button_Expand_ChangeSet.IsEnabled = flag;
            Button_Collapse_All.IsEnabled = flag;
            Button_FindLocks.IsEnabled = flag;
            Filter_Menu.IsEnabled = flag;
            Search_TextBox.IsEnabled = flag;
            Button_Search.IsEnabled = flag;
        }

        /// <summary>
        /// The old inlines are cleared first, so each message replaces the previous one rather than
        /// adding to it.
        /// </summary>
        internal void ShowInformationMessage (string message)
        {
            this.TextBlock_InformationMessage.Inlines.Clear ();
            InformationMessage.Visibility = Visibility.Visible;
            Run run = new Run (message);
            TextBlock_InformationMessage.Inlines.Add (run);
        }

        /// <summary>
        /// Shows the build-errors hint as a hyperlink that opens the error list view.
        /// </summary>
        internal void ShowBuildErrorInformationMessage ()
        {
            this.TextBlock_InformationMessage.Inlines.Clear ();
            InformationMessage.Visibility = Visibility.Visible;
            Run run = new Run (FilesystemUIResources.PendingChangesControlHintBuildErrors);
            Hyperlink hyperlink = new Hyperlink (run);
            hyperlink.Click += new RoutedEventHandler (OnOpenErrorViewClick);
            hyperlink.ToolTip = FilesystemUIResources.OpenErrorListViewToolTip;
            TextBlock_InformationMessage.Inlines.Add (hyperlink);
        }

        /// <summary>
        /// Shows a sentence followed by a hyperlink to OnLocalClick, which reloads every workspace
        /// held in WkspRepoSet.
        /// </summary>
        internal void ShowInformationMessage ()
        {
            this.TextBlock_InformationMessage.Inlines.Clear ();
            InformationMessage.Visibility = Visibility.Visible;
            Run run1 = new Run (FilesystemUIResources.ReloadOutOfSyncInfo1 + " ");
            Run run2 = new Run (FilesystemUIResources.ReloadOutOfSyncInfo2);

            Hyperlink hyper = new Hyperlink (run2);
            hyper.Click += new System.Windows.RoutedEventHandler (OnLocalClick);
            TextBlock_InformationMessage.Inlines.Add (run1);
            TextBlock_InformationMessage.Inlines.Add (hyper);
        }

        /// <summary>
        /// Collapses the message area and drops its inlines, so no old hyperlink handlers stay
        /// reachable.
        /// </summary>
        internal void HideInformationMessage ()
        {
            InformationMessage.Visibility = Visibility.Collapsed;
            this.TextBlock_InformationMessage.Inlines.Clear ();
        }
        #endregion

        /// <summary>
        /// Makes WPF query CanExecute again, so command-bound buttons reflect the tree's current
        /// contents.
        /// </summary>
        internal void ValidateCommandBindings ()
        {
            //An explicit request that the CommandManager re-query status for all commands.
            CommandManager.InvalidateRequerySuggested ();
        }

        /// <summary>
        /// A double click opens the compare editor only for change-level nodes. Any other node
        /// type, or no selection, does nothing.
        /// </summary>
        private void OnMouseDoubleClick_OpenEditor (object sender, MouseButtonEventArgs e)
        {
            TreeView treeView = sender as TreeView;

            if (treeView == null)
            {
                return;
            }

            // get the selected item
            TreeItem selectedItem = treeView.SelectedItem as TreeItem;

            if (selectedItem == null)
            {
                return;
            }

            // The six change-like node types that can be compared. Change set, workspace and
            // placeholder nodes fall through to the return.
            if (selectedItem.Type != TreeItemType.CHANGE_PATCH &&
                selectedItem.Type != TreeItemType.LOCALCHANGE &&
                selectedItem.Type != TreeItemType.CONFLICT &&
                selectedItem.Type != TreeItemType.CHANGE_OUTGOING &&
                selectedItem.Type != TreeItemType.CHANGE_INCOMING &&
                selectedItem.Type != TreeItemType.CHANGE_SUSPENDED)
            {
                return;
            }

            OpenInCompareEditorHandler command = new OpenInCompareEditorHandler (this);
            command.ExecuteCommandExplicitly (selectedItem);
        }

        /// <summary>
        /// F2 starts in-place comment editing, but only on change set nodes: outgoing, incoming or
        /// suspended.
        /// </summary>
        private void OnKeyDown (object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F2)
            {
                return;
            }

            TreeItem selectedItem = TreeView_PendingChanges.SelectedItem as TreeItem;
            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.Type != TreeItemType.OUTGOING_CHANGESET &&
                selectedItem.Type != TreeItemType.INCOMING_CHANGESET &&
                selectedItem.Type != TreeItemType.SUSPENDED_CHANGESET)
            {
                return;
            }

            // The row is found from the element that received the key, not from SelectedItem.
            // Marking the event handled keeps F2 from going further.
            TreeViewItem treeViewItem = CustomTreeView.FindParentTreeViewItem (e.OriginalSource as DependencyObject);
            EditNode (treeViewItem);
            e.Handled = true;
        }

        /// <summary>
        /// Edits the last right-clicked row. If no row has been right-clicked yet, EditNode
        /// receives null and returns.
        /// </summary>
        public void EditCommentInPlace ()
        {
            EditNode (contextTreeViewItem);
        }

        private void EditNode (TreeViewItem treeViewItem)
        {
            if (treeViewItem == null)
            {
                return;
            }

            // Uses the first comment editor found depth-first in the row's visual subtree. A row
            // whose template has none is left unchanged.
            EditableChangeSetCommentNode editNode = FindVisualChildOfType<EditableChangeSetCommentNode> (treeViewItem);
            if (editNode != null)
            {
                editNode.EditNode (this);
            }
        }

        /// <summary>
        /// Recurses up to the root first and expands on the way back down. For a file under a
        /// component under a workspace, the workspace is expanded, then the component; the node
        /// itself stays as it was.
        /// </summary>
        public void ExpandUpToNode (TreeItem node)
        {
            if (node.Parent == null)
                return;
            TreeItem parent = node.Parent;
            ExpandUpToNode (parent);
            if (!parent.Expanded)
            {
                parent.Expanded = true;
            }
        }

        #region Workitem Associations

        /// <summary>
        /// Turns the tree's selection into TreeItems, dropping anything that is not a TreeItem.
        /// </summary>
        public List<TreeItem> GetSelectedItems ()
        {
            List<TreeItem> treeItems = new List<TreeItem> ();

            foreach (object o in TreeView_PendingChanges.GetSelectedItems ())
            {
                TreeItem treeItem = o as TreeItem;
                if (treeItem != null)
                {
                    treeItems.Add (treeItem);
                }
            }

            return treeItems;
        }

        /// <summary>
        /// Returns only the top-level entries of the current data context, so in a filtered view it
        /// returns the filtered items. Their children are not included, and UNKNOWN placeholders
        /// are skipped.
        /// </summary>
        public List<TreeItem> GetVisibleNodes ()
        {
            List<TreeItem> nodes = new List<TreeItem> ();

            foreach (TreeItem node in ViewDataContext)
            {
                if (node.Type != TreeItemType.UNKNOWN)
                {
                    nodes.Add (node);
                }
            }

            return nodes;
        }

        /// <summary>
        /// Returns the TreeItem instances that pertain to a SCM entity that has a link to the specified work item.
        /// In this case, the client doesn't follow the chain of links through the Wrapper and Syncview objects to 
        /// determine if that they are related. Instead, the server returned a list of SCM entities
        /// and some additional information about the link.
        /// This method just matches up returned link descriptions to the SCM entities in the TreeView.
        /// </summary>
        /// <param name="workitemId">The work item id to be matched</param>
        /// <param name="changeSetType">The RTC type of the changeset to be matched</param>
        /// <returns>A collection of TreeItems that pertain to SCM entities that have a link to the specified work item.</returns>
        public List<TreeItem> GetChangeSetsAssociatedWithWorkitem (string workitemId, TreeItemType changeSetType)
        {
            // The matching is done in TreeItemsUtil over the unfiltered roots, whatever filter is
            // active.
            return TreeItemsUtil.GetChangeSetsAssociatedWithWorkitem (this, workitemId, changeSetType, treeItemRoots);
        }

        /// <summary>
        /// Depth-first pre-order search that keeps recursing below matches, so nested matches are
        /// also returned.
        /// </summary>
        private List<T> FindVisualChildrenOfType<T> (DependencyObject parent) where T : DependencyObject
        {
            List<T> results = new List<T> ();

            int count = VisualTreeHelper.GetChildrenCount (parent);
            for (int index = 0; index < count; ++index)
            {
                DependencyObject child = VisualTreeHelper.GetChild (parent, index);

                if (child is T)
                {
                    results.Add ((T)child);
                }

                results.AddRange (FindVisualChildrenOfType<T> (child));
            }

            return results;
        }

        /// <summary>
        /// Returns the first match in depth-first pre-order, or null when the subtree has none.
        /// </summary>
        private T FindVisualChildOfType<T> (DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount (parent);
            for (int index = 0; index < count; ++index)
            {
                DependencyObject child = VisualTreeHelper.GetChild (parent, index);

                if (child != null && child is T)
                {
                    return (T)child;
                }

                T match = FindVisualChildOfType<T> (child);

                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Maps each target workspace id to its repository URL from the cached sync view. On a
        /// duplicate id the first URL is kept, and with no sync view the map is empty.
        /// </summary>
        public Dictionary<string, string> GetStreamId2RepositoryURL ()
        {
            Dictionary<string, string> streamId2Url = new Dictionary<string, string> ();
            SyncViewDTO syncView = SyncCache.Instance.GetSyncView ();

            if (syncView != null && syncView.Workspaces != null)
            {
                string repoUrl;

                foreach (WorkspaceSyncDTO wsw in syncView.Workspaces)
                {
                    if (!streamId2Url.TryGetValue (wsw.TargetWorkspaceItemId, out repoUrl))
                    {
                        streamId2Url.Add (wsw.TargetWorkspaceItemId, wsw.RepositoryUrl);
                    }
                }
            }

            return streamId2Url;
        }

        /// <summary>
        /// Returns the text after the first colon, keeping any leading space: "123: Fix layout"
        /// gives " Fix layout". A label with no colon, or an empty or null one, is returned
        /// unchanged.
        /// </summary>
        private string GetSummaryfromLabel (string label)
        {
            if (!string.IsNullOrEmpty (label) && label.Contains (":"))
            {
                int startIndex = label.IndexOf (":") + 1;
                int condlength = label.Length - startIndex;
                return label.Substring (startIndex, condlength);
            }
            return label;
        }

        /// <summary>
        /// Parses the text before the first colon: "123: Fix layout" gives 123. A label with no
        /// colon gives 0. A prefix that is not a number makes int.Parse throw, which the drag
        /// code's catch logs.
        /// </summary>
        private int GetIdfromLabel (string label)
        {
            if (!string.IsNullOrEmpty (label) && label.Contains (":"))
            {
                String cond = label.Substring (0, label.IndexOf (":"));
                return int.Parse (cond);
            }
            return 0;
        }

        #region Filter
        //Menu item is checked; set the datacontext to reflect the filter.
        private void FullViewSelected (object sender, RoutedEventArgs e)
        {
            // Full view binds directly to the roots, so refreshes show up without rebuilding a
            // collection.
            FilterContext = TreeItemType.UNKNOWN;
            FilterContextImage = "images\\zoom_fullview.gif";
            ViewDataContext = treeItemRoots;
            TreeView_PendingChanges.DataContext = ViewDataContext;
        }

        //Menu item is checked; set the datacontext to reflect the filter.
        private void ShowOutgoingSelected (object sender, RoutedEventArgs e)
        {
            FilterContext = TreeItemType.OUTGOING_CHANGESET;
            FilterContextImage = "images\\out_folder_obj.gif";
            // Builds a new collection from the roots. When it is empty, an UNKNOWN placeholder
            // with a message is added; placeholders get no context menu and GetVisibleNodes skips
            // them.
            ViewDataContext = TreeItemsUtil.GetTreeItemCollectionOfType (this, FilterContext, treeItemRoots);

            if (ViewDataContext.Count == 0)
            {
                ViewDataContext.Add (new TreeItem (FilesystemUIResources.PC_ZoomMode_NoOutgoingChangeSets, TreeItemType.UNKNOWN));
            }

            TreeView_PendingChanges.DataContext = ViewDataContext;
        }

        //Menu item is checked; set the datacontext to reflect the filter.
        private void ShowIncomingSelected (object sender, RoutedEventArgs e)
        {
            // Same as the outgoing filter but for incoming change sets, with its own empty-view
            // message.
            FilterContext = TreeItemType.INCOMING_CHANGESET;
            FilterContextImage = "images\\in_folder_obj.gif";
            ViewDataContext = TreeItemsUtil.GetTreeItemCollectionOfType (this, FilterContext, treeItemRoots);

            if (ViewDataContext.Count == 0)
            {
                ViewDataContext.Add (new TreeItem (FilesystemUIResources.PC_ZoomMode_NoIncomingChangeSets, TreeItemType.UNKNOWN));
            }

            TreeView_PendingChanges.DataContext = ViewDataContext;
        }

        //Menu item is checked; set the datacontext to reflect the filter.
        private void ShowSuspendedSelected (object sender, RoutedEventArgs e)
        {
            // Same as the outgoing filter but for suspended change sets, with its own empty-view
            // message.
            FilterContext = TreeItemType.SUSPENDED_CHANGESET;
            FilterContextImage = "images\\suspend_folder.gif";
            ViewDataContext = TreeItemsUtil.GetTreeItemCollectionOfType (this, FilterContext, treeItemRoots);

            if (ViewDataContext.Count == 0)
            {
                ViewDataContext.Add (new TreeItem (FilesystemUIResources.PC_ZoomMode_NoSuspendedChangeSets, TreeItemType.UNKNOWN));
            }

            TreeView_PendingChanges.DataContext = ViewDataContext;
        }
        #endregion

        /// <summary>
        /// Clears the selection, then looks for an outgoing change set whose id and component both
        /// match. It returns true only if that row's container can be found; otherwise it keeps
        /// searching and finally returns false.
        /// </summary>
        public bool HighlightChangeSet (string changesetItemId, string componentItemId)
        {
            foreach (TreeItem item in GetSelectedItems ())
            {
                item.Selected = false;
            }

            TreeItem parent = TreeItemsUtil.GetTreeItemCollectionOfType (this, TreeItemType.OUTGOING_CHANGESET, treeItemRoots);

            foreach (TreeItem child in parent)
            {
                ChangeSetSyncDTO chset = child.Handle as ChangeSetSyncDTO;

                if (chset != null && chset.ChangeSetItemId.Equals (changesetItemId))
                {
                    // The component is read from FindHandleOfType on the matching node rather than
                    // from the change set handle.
                    ComponentSyncDTO sync = child.FindHandleOfType<ComponentSyncDTO> ();
                    if (sync != null && sync.ComponentItemId.Equals (componentItemId))
                    {
                        // Selecting, scrolling and focusing need the container. A match without a
                        // container is passed over.
                        TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, child);

                        if (import != null)
                        {
                            child.Selected = true;
                            import.BringIntoView ();
                            import.Focus ();
                            return true;
                        }
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Clears the selection and highlights the first workspace node whose id matches and whose
        /// container exists, returning whether it found one.
        /// </summary>
        public bool HighlightWorkspace (string workspaceItemId)
        {
            foreach (TreeItem item in GetSelectedItems ())
            {
                item.Selected = false;
            }

            TreeItem parent = TreeItemsUtil.GetTreeItemCollectionOfType (this, TreeItemType.WORKSPACE, treeItemRoots);

            foreach (TreeItem child in parent)
            {
                WorkspaceSyncDTO workspaceSyncDTO = child.Handle as WorkspaceSyncDTO;

                if (workspaceSyncDTO != null && workspaceSyncDTO.WorkspaceItemId.Equals (workspaceItemId))
                {
                    TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, child);

                    if (import != null)
                    {
                        child.Selected = true;
                        import.BringIntoView ();
                        import.Focus ();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the selection and highlights the first component node whose id matches and whose
        /// container exists, returning whether it found one.
        /// </summary>
        public bool HighlightComponent (string componentItemId)
        {
            foreach (TreeItem item in GetSelectedItems ())
            {
                item.Selected = false;
            }

            TreeItem parent = TreeItemsUtil.GetTreeItemCollectionOfType (this, TreeItemType.COMPONENT, treeItemRoots);

            foreach (TreeItem child in parent)
            {
                ComponentSyncDTO componentSyncDTO = child.Handle as ComponentSyncDTO;

                if (componentSyncDTO != null && componentSyncDTO.ComponentItemId.Equals (componentItemId))
                {
                    TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, child);

                    if (import != null)
                    {
                        child.Selected = true;
                        import.BringIntoView ();
                        import.Focus ();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Searches outgoing changes that are files, matching both the versionable id and the
        /// component.
        /// </summary>
        public FileItemWrapper HighlightFile (string fileItemItemId, string componentItemId)
        {
            foreach (TreeItem item in GetSelectedItems ())
            {
                item.Selected = false;
            }

            TreeItem parent = TreeItemsUtil.GetTreeItemCollectionOfType (this, TreeItemType.CHANGE_OUTGOING, treeItemRoots);

            foreach (TreeItem child in parent)
            {
                ChangeSyncDTO changeSyncDTO = child.Handle as ChangeSyncDTO;
                // Changes that are not files are skipped before the id is compared.
                bool changeSyncDTOIsFile = changeSyncDTO != null &&
                    FilesystemClient.IsFile (changeSyncDTO);

                if (changeSyncDTOIsFile)
                {
                    if (changeSyncDTO.VersionableItemId.Equals (fileItemItemId))
                    {
                        ComponentSyncDTO sync = child.FindHandleOfType<ComponentSyncDTO> ();
                        if (sync != null && sync.ComponentItemId.Equals (componentItemId))
                        {
                            // Once the ids match, the wrapper is returned even when no container
                            // is found. In that case nothing is selected. The result is null when
                            // the wrapper is not a FileItemWrapper.
                            TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, child);
                            if (import != null)
                            {
                                child.Selected = true;
                                import.BringIntoView ();
                                import.Focus ();
                            }
                            return child.Wrapper as FileItemWrapper;
                        }
                    }
                }
            }

            return null;
        }


        #region Filter
        /// <summary>
        /// Rebuilds the filtered collection after the roots change. Full view returns early because
        /// it is already bound to the roots.
        /// </summary>
        public void RrefreshFilterDataContext ()
        {
            if (FilterContext == TreeItemType.UNKNOWN)
            {
                return;
            }

            ViewDataContext = TreeItemsUtil.GetTreeItemCollectionOfType (this, FilterContext, treeItemRoots);

            if (ViewDataContext.Count == 0)
            {
                // Adds the same placeholder messages as the individual filter methods. Other
                // filter types are left with an empty view.
                switch (FilterContext)
                {
                    case TreeItemType.OUTGOING_CHANGESET:
                        ViewDataContext.Add (new TreeItem (FilesystemUIResources.PC_ZoomMode_NoOutgoingChangeSets, TreeItemType.UNKNOWN));
                        break;
                    case TreeItemType.INCOMING_CHANGESET:
                        ViewDataContext.Add (new TreeItem (FilesystemUIResources.PC_ZoomMode_NoIncomingChangeSets, TreeItemType.UNKNOWN));
                        break;
                    case TreeItemType.SUSPENDED_CHANGESET:
                        ViewDataContext.Add (new TreeItem (FilesystemUIResources.PC_ZoomMode_NoSuspendedChangeSets, TreeItemType.UNKNOWN));
                        break;
                }
            }

            TreeView_PendingChanges.DataContext = ViewDataContext;
        }
        #endregion

        /// <summary>
        /// Called from the client to highlight the first item and put focus on it. Save the search string and result.
        /// </summary>
        /// <param name="searchText">The searched text.</param>
        /// <param name="result">The filtered tree items</param>
        public void ShowResult (string searchText, List<TreeItem> result)
        {
            ClearSearchResult (false);

            if (result != null && result.Count > 0)
            {
                LoadSearchResult (searchText, result);
            }
        }

        /// <summary>
        /// Moves to the next match and selects it. For example, with 3 matches at index 0, one
        /// click goes to 1 and enables Prev; a second click goes to 2 and disables Next because 3
        /// == 2 + 1.
        /// </summary>
        private void OnFindNext_Button (object sender, RoutedEventArgs e)
        {
            if (searchResult == null)
            {
                return;
            }

            // With a single match there is nowhere to move, so the button is just disabled.
            if (searchResult.Count == 1)
            {
                //Enabled this button is meaningless.
                Button_Find_Next.IsEnabled = false;
                e.Handled = true;
                return;
            }

            // Highlight and focus on the next item in the filtered item list
            searchResult [++currentIndexOfSearchResult].Selected = true;

            // Ancestors are expanded before the container lookup, so the match's row can be found
            // and scrolled into view.
            ExpandUpToNode (searchResult [currentIndexOfSearchResult]);
            TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, searchResult [currentIndexOfSearchResult]);
            if (import != null)
            {
                import.BringIntoView ();
            }

            Button_Find_Prev.IsEnabled = true;

            // Update this button's status to disabled if the last item is highlighted
            if (searchResult.Count == currentIndexOfSearchResult + 1)
            {
                Button_Find_Next.IsEnabled = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The reverse of find-next. From index 2, one click goes to 1 and enables Next; a second
        /// click goes to 0 and disables Prev. The disabled button is what keeps the index from
        /// going below zero.
        /// </summary>
        private void OnFindPrev_Button (object sender, RoutedEventArgs e)
        {
            if (searchResult == null)
            {
                return;
            }

            // Highlight and focus on the previous item in the filtered item list
            searchResult [--currentIndexOfSearchResult].Selected = true;

            ExpandUpToNode (searchResult [currentIndexOfSearchResult]);
            TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, searchResult [currentIndexOfSearchResult]);
            if (import != null)
            {
                import.BringIntoView ();
            }

            Button_Find_Next.IsEnabled = true;

            // Update this button's status to disabled if the first item is highlighted
            if (currentIndexOfSearchResult == 0)
            {
                Button_Find_Prev.IsEnabled = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the stored matches, the index and the selection. The tooltips go back to their
        /// generic text, and both buttons stay disabled until LoadSearchResult enables one.
        /// </summary>
        private void ClearSearchResult (bool clearSearchText)
        {
            searchResult = null;
            currentIndexOfSearchResult = -1;

            if (clearSearchText)
            {
                SearchInputText = FilesystemUIResources.SearchFiles_TextBox_InitialInput;
            }

            Button_Find_Next.ToolTip = FilesystemUIResources.SearchFiles_GoToNext;
            Button_Find_Prev.ToolTip = FilesystemUIResources.SearchFiles_GoToPrevious;

            Button_Find_Next.IsEnabled = false;
            Button_Find_Prev.IsEnabled = false;

            foreach (TreeItem item in GetSelectedItems ())
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// Stores the matches, selects the first one, expands its ancestors and scrolls to it. Prev
        /// stays disabled from ClearSearchResult; Next and the search-specific tooltips are set
        /// only when there is more than one match.
        /// </summary>
        private void LoadSearchResult (string searchText, List<TreeItem> result)
        {
            searchResult = result;
            if (result != null && result.Count > 0)
            {
                currentIndexOfSearchResult = 0;

                // Highlight and focus on the first item in the filtered item list
                result [0].Selected = true;

                ExpandUpToNode (result [0]);
                TreeViewItem import = CustomTreeView.ContainerFromItem (TreeView_PendingChanges, result [0]);

                if (import != null)
                {
                    import.BringIntoView ();
                }

                if (result.Count > 1)
                {
                    Button_Find_Next.IsEnabled = true;
                    Button_Find_Next.ToolTip = String.Format (FilesystemUIResources.SearchFiles_GoToNextOccurenceOf, searchText);
                    Button_Find_Prev.ToolTip = String.Format (FilesystemUIResources.SearchFiles_GoToPreviousOccurenceOf, searchText);
                }
            }
        }

        #region decorate with build errors

        /// <summary>
        /// Decoration after a build happens only while the preference is on.
        /// </summary>
        private void SolutionBuildDone (object sender, BuildEventArgs e)
        {
            if (ScmPreferences.Instance.DecoratePCWithBuildErrors)
                DecorateBuildErrors ();
        }

        /// <summary>
        /// Does nothing on an empty tree. Otherwise DecorateBuildErrors receives the file paths
        /// that SolutionBuildOutputUtil reports along with the roots, and Deorate applies them.
        /// </summary>
        public void DecorateBuildErrors ()
        {
            if (treeItemRoots.Count == 0)
            {
                return;
            }

            DecorateBuildErrors decorator = new DecorateBuildErrors (this,
            SolutionBuildOutputUtil.GetFilePathsWithErrors (10), treeItemRoots);

            decorator.Deorate ();
        }

        /// <summary>
        /// Also does nothing on an empty tree. Passing null paths to DecorateBuildErrors and
        /// calling Clear removes the decorations.
        /// </summary>
        public void ClearBuildErrors ()
        {
            if (treeItemRoots.Count == 0)
            {
                return;
            }

            DecorateBuildErrors decorator = new DecorateBuildErrors (this, null, treeItemRoots);

            decorator.Clear ();
        }

        #endregion

        /// <summary>
        /// Only two preferences are handled here: build-error decoration is switched on or off
        /// right away, and the work item preference triggers RefreshView. Any other preference is
        /// ignored.
        /// </summary>
        private void ScmPreferencesChanged (object sender, ScmPreferencesEventArgs e)
        {
            if (e.PreferenceType == ScmPreferenceType.DECORATE_PENDING_CHANGES_WITH_BUILD_ERRORS)
            {
                if (e.Value)
                {
                    DecorateBuildErrors ();
                }
                else
                {
                    ClearBuildErrors ();
                }
            }
            else if (e.PreferenceType == ScmPreferenceType.SHOW_PENDING_CHANGES_WORK_ITEMS)
            {
                RefreshView ();
            }
        }

        /// <summary>
        /// All three drag handlers wrap the WPF args with DragObjectType.DROP, even for enter and
        /// leave, and hand them to the shared drag-drop service.
        /// </summary>
        private void Grid_Drop (object sender, DragEventArgs e)
        {
            RTCDragEventArgs rtcDragEventArgs = new RTCDragEventArgs (e, DragObjectType.DROP);
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCDropEvent (sender, rtcDragEventArgs);
        }

        private void DropGrid_DragEnter (object sender, DragEventArgs e)
        {
            RTCDragEventArgs rtcDragEventArgs = new RTCDragEventArgs (e, DragObjectType.DROP);
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCDragEnterEvent (sender, rtcDragEventArgs);
        }

        private void DropGrid_DragLeave (object sender, DragEventArgs e)
        {
            RTCDragEventArgs rtcDragEventArgs = new RTCDragEventArgs (e, DragObjectType.DROP);
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCDragLeaveEvent (sender, rtcDragEventArgs);
        }

        /// <summary>
        /// Pressing on a work item row starts a copy drag right away, with no movement threshold.
        /// The row must have a wrapper and a WorkItemSyncDTO handle.
        /// </summary>
        private void WorkItemDataTemplateGrid_PreviewMouseLeftButtonDown (object sender, MouseButtonEventArgs e)
        {
            Grid rootElement = sender as Grid;

            if (rootElement != null)
            {
                // The row is found by walking up from the grid so its bound TreeItem can be read.
                TreeViewItem treeViewItem = CustomTreeView.FindParentTreeViewItem (sender as DependencyObject);
                TreeItem item = treeViewItem.Header as TreeItem;
                if (item == null) return;

                Wrapper wrapper = item.Wrapper;
                if (wrapper == null) return;

                WorkItemSyncDTO handle = item.Handle as WorkItemSyncDTO;
                if (handle == null) return;

                // The id comes from the handle and the repository URL from the wrapper.
                string workItemId = handle.WorkItemItemId;
                string repositoryURL = wrapper.RepositoryURL;
                try
                {
                    //get the data according to the templategrid
                    RTCDragObject dragObject = new RTCDragObject (workItemId, repositoryURL,
                        GetSummaryfromLabel(handle.Label), GetIdfromLabel (handle.Label), DragObjectType.DRAG);
                    // Drop targets must ask for the same format string to get the drag object
                    // back.
                    DataObject dragData = new DataObject ();
                    dragData.SetData ("WorkItemDragDataFormat", dragObject);
                    // WPF's DoDragDrop does not return until the drag ends.
                    DragDrop.DoDragDrop (rootElement, dragData, DragDropEffects.Copy);
                }
                catch (Exception ex)
                {
                    // A failure during the drag, including a label that cannot be parsed, is
                    // logged as a warning and not rethrown.
                    RTCTrace.Msg (TraceLevel.Warning, "Error responding to DropEvent :PCView_WorkItemDataTemplateGrid_PreviewMouseLeftButtonDown " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Queues Refresh on the dispatcher the same way PostRefresh does, for private callers.
        /// </summary>
        private void PostRefreshRemoteChanges (PendingChangesRefreshInput input)
        {
            this.Dispatcher.BeginInvoke (DispatcherPriority.Background, new ParameterizedThreadStart (Refresh), input);
        }

        /// <summary>
        /// When a root targets the given workspace, a REMOTE refresh with fullRefresh set to true
        /// is queued rather than run immediately.
        /// </summary>
        public void RefreshIfRequired (Workspace targetWorkspace)
        {
            if (NeedsRefresh (targetWorkspace))
            {
                PendingChangesRefreshInput input = new PendingChangesRefreshInput (treeItemRoots, ComputeChanges.REMOTE, true);
                PostRefreshRemoteChanges (input);
            }
        }

        /// <summary>
        /// If we are looking at an outgoing change, is used to see if we need the refresh the pending changes view
        /// </summary>
        /// <param name="workspace">The target workspace for the changes to be delivered to</param>
        /// <returns></returns>
        private bool NeedsRefresh (Workspace workspace)
        {
            // True when any root's workspace sync handle targets the given workspace's id. With no
            // roots it returns false.
            if (treeItemRoots.Count > 0)
            {
                foreach (TreeItem root in treeItemRoots)
                {
                    WorkspaceSyncDTO handle = root.FindHandleOfType<WorkspaceSyncDTO> ();
                    if (handle.TargetWorkspaceItemId.Equals (workspace.ItemId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Marks the event handled so no default tooltip opens, then shows a rich hover for link or
        /// work item nodes.
        /// </summary>
        private void TreeView_PendingChanges_ToolTipOpening (object sender, ToolTipEventArgs e)
        {
            e.Handled = true;

            RTCTrace.Msg (TraceLevel.Info, "Executing PendingChangesToolTip.OnToolTipOpening()...");

            if ((sender is Image) || (sender is TextBlock))
            {
                Image thumbImage = sender as Image;
                TextBlock thumbTextBlock = sender as TextBlock;
                TreeItem item = null;

                if (thumbImage != null)
                {
                    // The image or text block sits inside a ContentPresenter whose Content is the
                    // row's TreeItem.
                    item = ((ContentPresenter) thumbImage.TemplatedParent).Content as TreeItem;
                }
                else if (thumbTextBlock != null)
                {
                    item = ((ContentPresenter) thumbTextBlock.TemplatedParent).Content as TreeItem;
                }

                if (item != null)
                {
                    object wrapper = item.Wrapper;
                    object handle = item.Handle;
                    string tooltipRepoURL = string.Empty;
                    string tooltipTargetURI = string.Empty;
                    string tooltipLabel = string.Empty;

                    // A link handle takes precedence. It supplies the repository URL, target URI
                    // and label directly.
                    if ((handle != null) && (handle is OslcLinkDTO))
                    {
                        tooltipRepoURL = ((OslcLinkDTO) handle).RepositoryUrl;
                        tooltipTargetURI = ((OslcLinkDTO) handle).TargetUri;
                        tooltipLabel = ((OslcLinkDTO) handle).LocalDescription;
                    }
                    else if ((wrapper != null) && (wrapper is PcWorkItemWrapper))
                    {
                        tooltipRepoURL = ((PcWorkItemWrapper) wrapper).RepositoryURL;

                        if (!(string.IsNullOrEmpty (tooltipRepoURL)) && (((PcWorkItemWrapper) wrapper).WorkItemSyncDTO != null))
                        {
                            // The work item URI is made by appending a fixed resource path and the
                            // work item id to the repository URL, with no separator added.
                            tooltipTargetURI = tooltipRepoURL + "resource/itemOid/com.ibm.team.workitem.WorkItem/" + ((PcWorkItemWrapper) wrapper).WorkItemSyncDTO.WorkItemItemId;
                            tooltipLabel = ((PcWorkItemWrapper) wrapper).WorkItemSyncDTO.Label;
                        }
                    }

                    // =============================================================================
                    // Trigger rich hover...
                    // =============================================================================
                    if (!string.IsNullOrEmpty (tooltipRepoURL) &&
                        !string.IsNullOrEmpty (tooltipTargetURI) &&
                        !string.IsNullOrEmpty (tooltipLabel))
                    {
                        // The hover is shown only when the repository URL, target URI and label
                        // are all non-empty. It is placed at the mouse position converted to
                        // screen coordinates.
                        com.ibm.team.process.ui.richhover.RichHoverUtil.ShowHover (TeamRepositoryClient.DefaultInstance.GetTeamRepository (tooltipRepoURL), tooltipTargetURI, null, tooltipLabel, this.PointToScreen (Mouse.GetPosition (null)));
                    }
                }
            }
        }
    }
}
