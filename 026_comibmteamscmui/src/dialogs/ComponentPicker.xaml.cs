using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.repository.client;
using com.ibm.team.scm.client;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.repository.client.internalimpl;

namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// Logic for the dialog for selecting a component from a tree view.
    /// </summary>
    public partial class ComponentPicker : RTCDialog
    {
        /// <summary>
        /// Display name of the hidden root; it is the DataContext, and the tree binds to its
        /// children.
        /// </summary>
        private const string ROOT_NODE = "Root";

        // Fetches the children of outgoing tree items after they're expanded.
        private PendingChildrenComputer pendingChildrenComputer;

        // Name of the default image to apply when dynamically creating a view
        private Uri componentImage;

        // The following items are set by the command using this dialog when
        // the dialog is invoked.

        private string repositoryUrl;
        /// <summary>
        /// The components of this workspace fill the tree; componentId is left out of it.
        /// </summary>
        private string workspaceId;
        private string componentId;

        // Returned verbatim to the command using this dialog so that it can continue
        // processing input.  Not all dialogs necessarily return input in this fashion.
        private Component selection;

        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        public ComponentPicker(string repositoryUrl, string workspaceId, string componentId)
        {
			// Create and load the default image
			// for the components, requested by UX layer
			componentImage = SCMImageCollection.GetImageUri("compont_unld_obj.gif");

            InitializeComponent();

            this.repositoryUrl = repositoryUrl;
            this.workspaceId = workspaceId;
            this.componentId = componentId;

            this.pendingChildrenComputer = new PendingChildrenComputer(this.Dispatcher);
            this.pendingChildrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
            // Expanding any tree item in the dialog hands off to the computer, which fetches that
            // item's children on a worker thread.
            this.AddHandler(TreeViewItem.ExpandedEvent, new System.Windows.RoutedEventHandler(this.pendingChildrenComputer.OnNodeExpanded));

            // The set of items in the dialog, only one initially by convention
            TreeItem rootNode = new TreeItem(ROOT_NODE, null, null, null);
            // The placeholder marks the root's children as not yet fetched until
            // PopulateInBackground replaces them.
            rootNode.Add(new UnresolvedChildrenPlaceholderItem(rootNode));
            this.DataContext = rootNode;

            // The root is never expanded by the user, so its fetch is started here by hand.
            this.pendingChildrenComputer.StartPendingChildrenComputation(rootNode);

            // set delegate to respond to dialog button presses.
            ButtonPanel.SetActionHandler(this);

        }

        /// <summary>
        /// Populates the data context in the background using a worker thread.
        /// </summary>
        /// <param name="parent">the root of the data context</param>
        /// <param name="monitor">progress monitor displaying progress on UI</param>
        private System.Collections.Generic.List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> items = new List<TreeItem>();

            try
            {

                TeamRepositoryClient teamRepositoryClient = TeamRepositoryClient.DefaultInstance;
                com.ibm.team.repository.common.ITeamRepository repository = teamRepositoryClient.GetTeamRepository(repositoryUrl);
                // A missing or logged-out repository gives an empty tree with no error, and
                // returns before BeginWork, though Done still runs in finally.
                if (repository == null || repository.State != com.ibm.team.repository.common.TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return items;
                }

                // All 10 units go to the single component fetch.
                monitor.BeginWork(SCMUILibraryResources.FETCHING, 10);

                // Ask the SCM client for the list of components to display in the UI
                ScmClient scmClient = ScmClient.DefaultInstance;
                Component[] components = scmClient.GetComponentsByWorkspace(
                    repository, this.workspaceId, new SubProgressMonitor(monitor, 10));

                foreach(Component c in components)
                {
                    // Don't allow picking of the component already present in the
                    // current stream
                    if (c.ItemId != this.componentId)
                    {
                        // Each component is stored as the item's handle so selection can give back
                        // the Component itself.
                        TreeItem componentItem = new TreeItem(c.Name, this.componentImage, parent, c);
                        items.Add(componentItem);
                    }
                }

                return items;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Delegate method, called when user selects a tree item
        /// </summary>
        private void TreeView_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeView tv = sender as TreeView;
            // Any selected item turns on the action button, even if its handle is not a Component
            // and selection comes out null.
            TreeItem item = tv.SelectedItem as TreeItem;
            this.selection = item.Handle as Component;
            this.ButtonPanel.EnableActionButton = true;
        }

        /// <summary>
        /// Returns currently selected tree item.
        /// </summary>
        public com.ibm.team.scm.Component Selection
        {
            get
            {
                return this.selection;
            }
        }
    }
}
