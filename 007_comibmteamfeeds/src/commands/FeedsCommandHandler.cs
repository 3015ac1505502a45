/*
 * Builds WPF CommandBinding objects that tie the feeds routed commands to handler classes. Each
 * factory creates a new handler around the given tree view and binds that handler's CmdExecuted
 * and CmdCanExecute to one FeedsCommands command. The handler, and the tree view it holds,
 * therefore live as long as the binding does. Calling a factory twice yields two independent
 * handlers bound to the same command.
 */
using System.Windows.Input;
using System.Windows.Controls;
using com.ibm.team.feeds.handlers;

namespace com.ibm.team.feeds.commands
{
    public class FeedsCommandHandler
    {

        public static CommandBinding CreateNewTeamSubscriptionCommandBinding(TreeView selectedTreeView)
        {
            NewTeamSubscriptionHandler commandHandler = new NewTeamSubscriptionHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.NewTeamEventSubscription, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

        public static CommandBinding CreateRefreshCommandBinding(TreeView selectedTreeView)
        {
            RefreshFeedsFolderHandler commandHandler = new RefreshFeedsFolderHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.RefreshFeedsFolder, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);


        }

        /// <summary>
        /// The only factory that also takes a sender, which is passed to OpenFeedCommandHandler
        /// along with the tree view.
        /// </summary>
        public static CommandBinding OpenFeedCommandBinding(object sender, TreeView selectedTreeView)
        {
            OpenFeedCommandHandler commandHandler = new OpenFeedCommandHandler(sender, selectedTreeView);

            return new CommandBinding(FeedsCommands.OpenFeed, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

        /// <summary>
        /// Binds MarkFeedRead to a handler that reads the selection from the given tree view.
        /// </summary>
        public static CommandBinding MarkFeedReadCommandBinding(TreeView selectedTreeView)
        {
            MarkFeedReadCommandHandler commandHandler = new MarkFeedReadCommandHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.MarkFeedRead, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

        public static CommandBinding DeleteFeedCommandBinding(TreeView selectedTreeView)
        {
            DeleteFeedCommandHandler commandHandler = new DeleteFeedCommandHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.DeleteFeed, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

        public static CommandBinding RefreshFeedCommandBinding(TreeView selectedTreeView)
        {
            RefreshFeedItemHandler commandHandler = new RefreshFeedItemHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.RefreshFeed, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

        public static CommandBinding OpenFeedPropertiesCommandBinding(TreeView selectedTreeView)
        {
            OpenFeedPropertiesHandler commandHandler = new OpenFeedPropertiesHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.OpenFeedProperties, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

        /// <summary>
        /// Binds the AddNewFeedSubscription command to AddFeedSubscriptionHandler.
        /// </summary>
        public static CommandBinding NewFeedSubscription(TreeView selectedTreeView)
        {
            AddFeedSubscriptionHandler commandHandler = new AddFeedSubscriptionHandler(selectedTreeView);

            return new CommandBinding(FeedsCommands.AddNewFeedSubscription, commandHandler.CmdExecuted, commandHandler.CmdCanExecute);

        }

    }
}
