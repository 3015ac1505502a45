/*
 * Shows project areas, team areas and users in a tree and reports which one the user clicks.
 * SetRepositories hands the repositories to a UserTeamAreaDataProvider on a non-blocking runner.
 * The constructor registers ComputeChildrenForPendingNodes with a PendingChildrenComputer that
 * gets every TreeViewItem Expanded event, and that method fetches a node's children through the
 * provider found in PickerGrid's resources. A click sets exactly one of the three Selected
 * properties from the clicked item's Handle and raises UserTeamAreaSelected with matching event
 * args. Tree items take their icon from their type through UserTeamAreaTreeItemUtil.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using com.ibm.team.foundation.ui;
using com.ibm.team.process.client;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.resources;
using System.Diagnostics;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.process.ui.usercontrols.userteamareapicker
{
    /// <summary>
    /// Only picks an icon in UserTeamAreaTreeItemUtil; the picker decides selection by the runtime
    /// type of an item's Handle, not by this value.
    /// </summary>
    public enum UserTeamAreaTreeItemType
    {
        PROJECTAREA,
        TEAMAREA,
        USER
    }

    /// <summary>
    /// TreeItem representing a Team Area
    /// </summary>
    public class UserTeamAreaTreeItem : TreeItem
    {
        private UserTeamAreaTreeItemType type;

        public UserTeamAreaTreeItem(String name, UserTeamAreaTreeItemType type, Object ohandle)
            : this(name, type, null, ohandle)
        {
            
        }

        /// <summary>
        /// The icon URI is worked out from treeItemType before the base TreeItem constructor runs,
        /// with a new UserTeamAreaTreeItemUtil each time. The type field is stored only afterwards
        /// and is exposed read-only through Type.
        /// </summary>
        public UserTeamAreaTreeItem(String strname, UserTeamAreaTreeItemType treeItemType, TreeItem parent, Object ohandle)
            : base(strname, new UserTeamAreaTreeItemUtil().GetIconUri(treeItemType), parent, ohandle)
        {
            this.type = treeItemType;
        }
        public UserTeamAreaTreeItemType Type
        {
            get { return this.type; }
        }
    }

    /// <summary>
    /// Util class for UserTeamAreaTreeItem to obtain resources from the ImageCollection
    /// </summary>
    class UserTeamAreaTreeItemUtil
    {
        /// <summary>
        /// Method to get the Uri for the icon
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Uri GetIconUri(UserTeamAreaTreeItemType type)
        {
            // Stays empty for any value outside the three cases, and the empty path is still
            // passed to ProcessImageCollection.GetImageUri.
            String iconPath = String.Empty;

            switch (type)
            {
                case UserTeamAreaTreeItemType.PROJECTAREA:
                    iconPath = "projectarea_obj.gif";
                    break;
                case UserTeamAreaTreeItemType.TEAMAREA:
                    iconPath = "teamarea_obj.gif";
                    break;
                case UserTeamAreaTreeItemType.USER:
                    iconPath = "user_obj.gif";
                    break;
                default:
                    break;

            }

            return ProcessImageCollection.GetImageUri(iconPath);
        }

    }


    /// <summary>
    /// User control to display Process Area tree for Teams and Users
    /// </summary>
    public partial class UserTeamAreaPicker : UserControl
    {
        private const String PROCESS_DATA = "userteamareadata";
        /// <summary>
        /// Key looked up from PickerGrid in ComputeChildrenForPendingNodes to find an
        /// ObjectDataProvider whose ObjectInstance becomes the data provider.
        /// </summary>
        private static String PROCESS_DATA_PROVIDER = "userteamareadataprovider";

        /// <summary>
        /// Event that is sent when an item is clicked in a tree
        /// </summary>
        public event EventHandler<UserTeamAreaSelectedEventArgs> UserTeamAreaSelected;

        /// <summary>
        /// Created with this control's Dispatcher; it receives the tree's Expanded events and uses
        /// ComputeChildrenForPendingNodes as its children provider.
        /// </summary>
        private PendingChildrenComputer pendingChildrenComputer;
        /// <summary>
        ///  Team Area selected by the user
        /// </summary>
        public TeamAreaWorkingCopy SelectedTeamArea { get; private set; }

        /// <summary>
        ///  Project Area selected by the user
        /// </summary>
        public ProjectAreaWorkingCopy SelectedProjectArea { get; private set; }

        /// <summary>
        ///  Contributor selected by the user
        /// </summary>
        public ContributorDTO SelectedContributor { get; private set; }

        /// <summary>
        /// The SetRepositories delegate reads this field when it runs, not when Run is called. So a
        /// provider swapped in earlier by ComputeChildrenForPendingNodes is the one that receives
        /// the repositories.
        /// </summary>
        private  UserTeamAreaDataProvider dataProvider;

        /// <summary>
        /// Creates a UserTeamAreaPicker that displays repository connections and the Team Area hierarchy for each team area.
        /// </summary>
        public UserTeamAreaPicker()
        {
            this.dataProvider = new UserTeamAreaDataProvider();
            // Added before InitializeComponent so the resource already exists while the markup is
            // built.
            this.Resources.Add(PROCESS_DATA, this.dataProvider);
            this.InitializeComponent();

            this.pendingChildrenComputer = new PendingChildrenComputer(this.Dispatcher);
            this.pendingChildrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(ComputeChildrenForPendingNodes);
            // AddHandler on the TreeView catches the Expanded routed event bubbling up from any
            // nested TreeViewItem, so one handler covers nodes at every depth.
            this.TreeView_UserTeamAreas.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(this.pendingChildrenComputer.OnNodeExpanded));
        }

        /// <summary>
        /// set the repository connections to display in the team area picker
        /// </summary>
        /// <param name="repositories"></param>
        public void SetRepositories(List<ITeamRepository> repositories)
        {
            EmbeddedProgressViewer progressViewer = new EmbeddedProgressViewer(this.Block_Progress, true);
            OperationRunner<List<ITeamRepository>, Object> runner = new OperationRunner<List<ITeamRepository>, Object>(progressViewer);
            runner.IsBlocking = false;
            runner.Run(
                delegate(List<ITeamRepository> repos, IProgressMonitor monitor)
                {
                    // The 100 units split as 10 up front, 80 in a sub-monitor given to the data
                    // provider, and 10 in the finally block. The monitor therefore reaches 100 and
                    // is marked done even if SetRepositories throws.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_PROJECT_AREA_INFORMATION, 100);
                    try
                    {
                        monitor.Worked(10);
                        dataProvider.SetRepositories(repos, new SubProgressMonitor(monitor, 80));
                        return null;
                    }
                    finally
                    {

                        monitor.Worked(10);
                        monitor.Done();
                    }
                    
                },
                repositories);

        }

        /// <summary>
        /// callback for when one of the tree items is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserTeamArea_Selected(object sender, RoutedEventArgs e)
        {
            // as yields null when nothing is selected or the item is not a UserTeamAreaTreeItem,
            // and then no branch runs.
            UserTeamAreaTreeItem currentItem = this.TreeView_UserTeamAreas.SelectedItem as UserTeamAreaTreeItem;

            // Each branch stores one selection and clears the other two, so at most one is
            // non-null. A Handle of any other type keeps the previous selection and raises no
            // event. Example: clicking a contributor after a team area leaves SelectedTeamArea
            // null and SelectedContributor set.
            if (currentItem != null && currentItem.Handle is TeamAreaWorkingCopy)
            {
                this.SelectedTeamArea = currentItem.Handle as TeamAreaWorkingCopy;
                this.SelectedProjectArea = null;
                this.SelectedContributor = null;
                this.OnUserTeamAreaSelected();
            }
            else if (currentItem != null && currentItem.Handle is ProjectAreaWorkingCopy)
            {
                this.SelectedProjectArea = currentItem.Handle as ProjectAreaWorkingCopy;
                this.SelectedTeamArea = null;
                this.SelectedContributor = null;
                this.OnUserTeamAreaSelected();
            }
            else if (currentItem != null && currentItem.Handle is ContributorDTO)
            {
                this.SelectedContributor = currentItem.Handle as ContributorDTO;
                this.SelectedTeamArea = null;
                this.SelectedProjectArea = null;
                this.OnUserTeamAreaSelected();
            }
        }

        /// <summary>
        /// Method to trigger events after a team area is selected
        /// </summary>
        private void OnUserTeamAreaSelected()
        {
            // With no subscribers nothing is built. The checks go team area, then project area,
            // then contributor; because the click handler clears the other two, whichever one is
            // set picks the constructor, and if none is set no event fires.
            if (this.UserTeamAreaSelected != null)
            {
                UserTeamAreaSelectedEventArgs e = null;
                if (this.SelectedTeamArea != null)
                {
                    e = new UserTeamAreaSelectedEventArgs(this.SelectedTeamArea);
                }
                else if (this.SelectedProjectArea != null)
                {
                    e = new UserTeamAreaSelectedEventArgs(this.SelectedProjectArea);

                }
                else if (this.SelectedContributor != null)
                {
                    e = new UserTeamAreaSelectedEventArgs(this.SelectedContributor);
                }
                if (e != null)
                {
                    this.UserTeamAreaSelected(this, e);                  
                }
            }
        }

        private List<TreeItem> ComputeChildrenForPendingNodes(TreeItem parent, IProgressMonitor monitor)
        {
            // Uses the same 10/80/10 split as SetRepositories. The finally block completes the
            // monitor on every exit, including the return from inside the try.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                // Find the provider
                ObjectDataProvider provider = this.PickerGrid.TryFindResource(PROCESS_DATA_PROVIDER) as ObjectDataProvider;
                // The found instance replaces the field and is then shared with later
                // SetRepositories runs. If ObjectInstance is not a UserTeamAreaDataProvider, the
                // field becomes null and the check below falls through to the empty list.
                this.dataProvider = provider.ObjectInstance as UserTeamAreaDataProvider;

                if(parent is UserTeamAreaTreeItem)
                {
                    UserTeamAreaTreeItem node = (UserTeamAreaTreeItem)parent;
                    if (this.dataProvider != null)
                    {

                        return dataProvider.PopulateChildrenTeamAreas(node, new SubProgressMonitor(monitor, 80));
                    }
                }

            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();

            }

            // Reached when the parent is not a UserTeamAreaTreeItem or no provider was found;
            // callers get an empty list, not null.
            return new List<TreeItem>();
          }
    }


    /// <summary>
    /// Event that is passed after a Team Area is clicked in the UserTeamAreaPicker
    /// </summary>
    public class UserTeamAreaSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Returns the Team Area that was selected
        /// </summary>
        public TeamAreaWorkingCopy TeamArea { get; private set; }

        /// <summary>
        /// Returns the Project Area that was selected
        /// </summary>
        public ProjectAreaWorkingCopy ProjectArea { get; private set; }

        /// <summary>
        /// Returns the contributor that was selected
        /// </summary>
        public ContributorDTO Contributor { get; private set; }

        /// <summary>
        /// Each constructor sets exactly one of the three properties and nulls the others, matching
        /// the selection that OnUserTeamAreaSelected found.
        /// </summary>
        internal UserTeamAreaSelectedEventArgs(TeamAreaWorkingCopy teamArea)
        {
            this.TeamArea = teamArea;
            this.ProjectArea = null;
            this.Contributor = null;
        }

        internal UserTeamAreaSelectedEventArgs(ProjectAreaWorkingCopy projectArea)
        {
            this.ProjectArea = projectArea;
            this.TeamArea = null;
            this.Contributor = null;
        }

        internal UserTeamAreaSelectedEventArgs(ContributorDTO contributor)
        {
            this.Contributor = contributor;
            this.TeamArea = null;
            this.ProjectArea = null;
        }
    }
}
