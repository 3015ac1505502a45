/*
 * Opens the feed channel selected in the team artifacts tree in its own tool window, reusing a
 * window cached under the channel URL when that window still has a feeds view. The same path runs
 * from the open-feed command and from tree double-clicks relayed by the process UI event mediator.
 * CreateOperation does the opening itself and returns null instead of handing back an operation.
 */
namespace com.ibm.team.process.ui.teamartifacts.handlers
{
    using System.Windows;
    using System.Windows.Input;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.process.common;
    using com.ibm.team.foundation.ui.resources;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.client;
    using com.ibm.team.process.ui.events;
    using com.ibm.team.feeds;
    using com.ibm.team.feeds.resources;
    using Microsoft.VisualStudio.Shell.Interop;
    using com.ibm.team.feeds.model;
    using Microsoft.VisualStudio.Shell;
    using com.ibm.team.feeds.view;

    class OpenFeedCommandHandler : OperationCommandHandler
    {
        private TeamArtifactTWUserControl parentControl;

        public OpenFeedCommandHandler(TeamArtifactTWUserControl parentControl)
            : base(parentControl, TeamArtifactCommands.OpenFeedCommand) 
        {
            this.parentControl = parentControl;
            // Subscribing to the shared default mediator sends double-clicks through the same
            // check-then-open path as the command.
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsNodeDoubleClicked += new MouseButtonEventHandler(FeedDoubleClicked);
        }

        #region implemented members of OperationCommandHandler

        public override string ActionTitle
        {
            get
            {
                return FeedsResourceProvider.OpenFeed;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FeedsResourceProvider.OpenFeedError;
            }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            object treeItem = parentControl.TreeView_TeamArtifactsTW.SelectedItem;
            Channel channel = null;

            // Only a FeedTreeItem selection goes further; an empty selection or any other item
            // type falls through to the final null.
            if (treeItem != null && (treeItem is FeedTreeItem))
            {
                channel = ((FeedTreeItem)treeItem).Handle as Channel;

                // A feed item whose handle is not a Channel has no URL or title to work with, so
                // nothing opens.
                if (channel == null)
                {
                    return null;
                }

                // The package is needed to create new windows; if the cast fails, no window is
                // created or shown.
                TeamArtifactPackage package = parentControl.ParentToolWindowPane.Package as TeamArtifactPackage;
                if (package != null)
                {
                    FeedsToolWindowCache provider = FeedsToolWindowCache.DefaultInstance;

                    FeedsToolWindow window = null;
                    if (provider.ExistsToolWindow(channel.getUrl()))
                    {
                        window = provider.GetToolWindow(channel.getUrl());
                    }

                    // A missing cached window, or one whose view is gone, is replaced by a new
                    // window that is titled, registered under the channel URL and loaded. A reused
                    // window is not reloaded.
                    if (window == null || window.GetFeedsView() == null)
                    {
                        window = package.CreateFeedsToolWindow();
                        window.Caption = channel.getTitle();
                        provider.AddToolWindow(channel.getUrl(), window);

                        FeedsView feedsview = window.GetFeedsView();
                        if (feedsview != null)
                        {
                            feedsview.LoadChannel(channel);
                        }
                    }

                    // Both reused and newly created windows are brought forward here.
                    if(window.Frame != null && window.Frame is IVsWindowFrame)
                    {
                        ((IVsWindowFrame)window.Frame).Show();
                    }
                }
            }
            return null;
        }

        private class OpenFeedOperation : AbstractOperation
        {
            Channel channel;
            FeedsView feedsview;

            public OpenFeedOperation(Channel channel, FeedsView feedsview)
            {
                this.channel = channel;
                this.feedsview = feedsview;

            }

            public override bool Run(IProgressMonitor monitor)
            {
                if (feedsview != null)
                {
                    feedsview.LoadChannel(channel);
                }
               
                return true;
            }
        }

        /// <summary>
        /// The command is enabled for any selected feed item, even one whose handle is not a
        /// Channel, which CreateOperation then ignores.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            object treeItem = parentControl.TreeView_TeamArtifactsTW.SelectedItem;

            if (treeItem != null && (treeItem is FeedTreeItem))
            {
                return true;
            }
            return false;
        }
        #endregion

        private void FeedDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            if (EvaluateCanExecute(sender, null))
            {
                // A null event argument is fine here, because CreateOperation never reads it.
                CreateOperation(sender, null);
            }
            // The double-click is marked handled even when the clicked item is not a feed.
            e.Handled = true;
        }
    }
}
