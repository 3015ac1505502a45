using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.contextmenus;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    /// <summary>
    /// The sandbox explorer's view: the tree of the sandbox's folders and files with their sync
    /// state, filled in the background when a sandbox is set and as folders are expanded.
    /// </summary>
    public partial class SandboxExplorerControl : UserControl
    {
        private readonly SandboxToolwindowDataProvider dataProvider;
        private readonly PendingChildrenComputer pendingChildrenComputer;
        private SandboxWorkingCopy sandbox;

        public SandboxExplorerControl()
        {
            InitializeComponent();
            dataProvider = new SandboxToolwindowDataProvider();
            SandboxTree.ItemsSource = dataProvider.GetItems();

            // Folders hold a placeholder until they are expanded; their children are then read
            // by the data provider, through the mediator.
            pendingChildrenComputer = new PendingChildrenComputer(Dispatcher);
            pendingChildrenComputer.ChildrenProviders += SandboxExplorerEventMediator.DefaultInstance.RaiseSandboxNodeExpandedEvent;
            SandboxTree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));
        }

        /// <summary>
        /// The tool window that shows the view.
        /// </summary>
        public SandboxExplorerToolWindow ParentToolWindowPane { get; set; }

        /// <summary>
        /// The sandbox shown; setting it explores it again.
        /// </summary>
        public SandboxWorkingCopy Sandbox
        {
            get { return sandbox; }
            set
            {
                sandbox = value;
                if (sandbox != null)
                {
                    Explore(sandbox);
                }
            }
        }

        private void Explore(SandboxWorkingCopy toExplore)
        {
            OperationRunner<SandboxWorkingCopy, object> runner = new OperationRunner<SandboxWorkingCopy, object>(
                new ProgressMonitorDialog(this, SandboxExplorerResources.SandboxExplorerToolWindow));
            runner.Run(delegate(SandboxWorkingCopy explored, IProgressMonitor monitor)
            {
                SandboxExplorerEventMediator.DefaultInstance.OnExploreSandbox(SandboxTree, explored, monitor);
                return null;
            }, toExplore, delegate(SandboxWorkingCopy explored, object result, bool isCancelled, Exception error)
            {
                if (error != null)
                {
                    ExceptionHandler.Handle(this, SandboxExplorerResources.EXPLORE_SANDBOX_FAILED_TITLE,
                        String.Format(SandboxExplorerResources.EXPLORE_SANDBOX_FAILED_MESSAGE, explored.DisplayName), error);
                }
                else if (!isCancelled)
                {
                    SandboxExplorerEventMediator.DefaultInstance.OnSandboxPopulated(SandboxTree, explored);
                }
            });
        }

        private void SandboxTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SandboxExplorerContextMenu.ExportSandboxExplorerContextMenu(e, SandboxTree);
        }
    }
}
