using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.feeds;
using com.ibm.team.feeds.commands;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.process.ui.teamartifacts.handlers;
using com.ibm.team.process.ui.teamartifacts.resources;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// The team artifacts view: the tree of repository connections, project areas, feeds and my
    /// team areas that TeamArtifactTWDataProvider keeps, with the commands on the feeds.
    /// </summary>
    public partial class TeamArtifactTWUserControl : UserControl
    {
        private static readonly string[] TEMPLATE_KEYS = { "ConnectionDataTemplate", "ConnectionObjectDataTemplate", "ProjectAreaDataTemplate",
            "TeamAreaDataTemplate", "FavouritesDataTemplate", "FeedsDataTemplate", "FeedsObjectDataTemplate", "WorkItemHistoryObjectDataTemplate" };

        private readonly TeamArtifactTWDataProvider dataProvider;
        private readonly PendingChildrenComputer pendingChildrenComputer;

        public TeamArtifactTWUserControl()
        {
            InitializeComponent();
            foreach (string key in TEMPLATE_KEYS)
            {
                Resources[key] = Resources["CommonDataTemplate"];
            }
            dataProvider = new TeamArtifactTWDataProvider();
            TreeView_TeamArtifactsTW.ItemsSource = dataProvider.GetItems();

            // Nodes that hold a placeholder get their children when they are expanded.
            pendingChildrenComputer = new PendingChildrenComputer(Dispatcher);
            TreeView_TeamArtifactsTW.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));
            // The parts that own nodes of the tree give their children, through the mediator.
            pendingChildrenComputer.ChildrenProviders += ProcessUIEventMediator.DefaultInstance.RaiseNodeExpanded;
            TreeView_TeamArtifactsTW.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Delete)
                {
                    ProcessUIEventMediator.DefaultInstance.RaiseTeamArtifactsNodeDeleteKeyClicked(sender, e);
                }
            };

            CommandBindingCollection bindings = TreeView_TeamArtifactsTW.CommandBindings;
            bindings.Add(new OpenFeedCommandHandler(this).Binding);
            bindings.Add(FeedsCommandHandler.CreateNewTeamSubscriptionCommandBinding(TreeView_TeamArtifactsTW));
            bindings.Add(FeedsCommandHandler.NewFeedSubscription(TreeView_TeamArtifactsTW));
            bindings.Add(FeedsCommandHandler.CreateRefreshCommandBinding(TreeView_TeamArtifactsTW));
            bindings.Add(FeedsCommandHandler.MarkFeedReadCommandBinding(TreeView_TeamArtifactsTW));
            bindings.Add(FeedsCommandHandler.RefreshFeedCommandBinding(TreeView_TeamArtifactsTW));
            bindings.Add(FeedsCommandHandler.DeleteFeedCommandBinding(TreeView_TeamArtifactsTW));
            bindings.Add(FeedsCommandHandler.OpenFeedPropertiesCommandBinding(TreeView_TeamArtifactsTW));
        }

        /// <summary>
        /// The tool window that shows the view; its package opens the feeds.
        /// </summary>
        public ToolWindowPane ParentToolWindowPane { get; set; }

        private void TreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ProcessUIEventMediator.DefaultInstance.RaiseTeamArtifactsNodeDoubleClicked(sender, e);
        }

        /// <summary>
        /// A feed offers its commands, the feeds node the subscriptions, and the part that owns
        /// any other node its own menu; every node that no part handles offers to collapse the tree.
        /// </summary>
        private void TreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ContextMenu menu = TreeView_TeamArtifactsTW.ContextMenu;
            menu.Items.Clear();
            object selected = TreeView_TeamArtifactsTW.SelectedItem;
            TATreeItem taItem = selected as TATreeItem;
            if (selected is FeedTreeItem)
            {
                AddCommands(menu, TeamArtifactCommands.OpenFeedCommand, FeedsCommands.MarkFeedRead, FeedsCommands.RefreshFeed, FeedsCommands.DeleteFeed, FeedsCommands.OpenFeedProperties);
            }
            else if (taItem != null && taItem.Type == TATreeItemType.FEEDS_ROOT)
            {
                AddCommands(menu, FeedsCommands.NewTeamEventSubscription, FeedsCommands.AddNewFeedSubscription, FeedsCommands.RefreshFeedsFolder);
            }
            else
            {
                // The part that owns any other node opens its own menu and handles the event.
                ProcessUIEventMediator.DefaultInstance.RaiseContextMenuOpening(sender, e);
                if (e.Handled)
                {
                    return;
                }
            }
            MenuItem collapseAll = new MenuItem { Header = TeamArtifactsResources.COLLAPSE_ALL };
            collapseAll.Click += delegate { ProcessUIEventMediator.DefaultInstance.RaiseCollapseAllNodes(TreeView_TeamArtifactsTW); };
            menu.Items.Add(collapseAll);
        }

        private void AddCommands(ContextMenu menu, params RoutedUICommand[] commands)
        {
            foreach (RoutedUICommand command in commands)
            {
                menu.Items.Add(new MenuItem { Command = command, CommandTarget = TreeView_TeamArtifactsTW });
            }
            menu.Items.Add(new Separator());
        }
    }
}
