/*
 * Hosts the repository tree: LoadResult builds a RepositoryFileTree from the browser parameters
 * and binds it to grid1, and the tree's selection drives context menus and the selection event
 * raised to listeners. Double-clicking a file node builds Arguments with HandlerUtil and runs
 * OpenRemoteFile on an OperationRunner behind a progress dialog; that method downloads the file
 * with FilesystemClient and asks the owning RepositoryBrowserView to open it, and RunCompleted
 * reports failures. The mouse button handlers select the TreeViewItem under the pointer and mark
 * the event handled.
 */
using System;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.filebrowser.handlers;
using com.ibm.team.scm.ui.filebrowser.resources;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.filebrowser.view;
using com.ibm.team.foundation.ui;
using System.Windows.Media;
using System.Windows;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.client;

namespace com.ibm.team.scm.ui.filebrowser.view
{
    /// <summary>
    /// Interaction logic for FileBrowserListViewPage.xaml
    /// </summary>
    public partial class FileBrowserListViewPage : UserControl
    {
        private RepositoryFileTree repositoryTree;
        private ParmsRepositoryFileBrowser input;

        /// <summary>
        /// Null when the parameterless constructor was used; then LoadResult skips the label update
        /// and OpenRemoteFile returns without doing anything.
        /// </summary>
        RepositoryBrowserView fileBrowserView;

        public event System.EventHandler<System.EventArgs> OnSelectionChanged_RepositoryTreeView;
    
        /// <summary>
        /// Null when nothing is selected or the selected item is not a RepositoryItemViewModel.
        /// </summary>
        public RepositoryItemViewModel SelectedNode
        {
            get
            {
                return this.repositoryTreeView.SelectedItem as RepositoryItemViewModel;
            }
        }

        public FileBrowserListViewPage()
        {
            InitializeComponent();
        }
        public FileBrowserListViewPage(RepositoryBrowserView fileBrowserView)
        {
            this.fileBrowserView = fileBrowserView;
            // Takes the view's current input so the page holds parameters before LoadResult
            // supplies new ones.
            this.input = fileBrowserView.CurrentInput;
            InitializeComponent();
        }

		public void LoadResult(ParmsRepositoryFileBrowser input)
		{
            this.input = input;

            // The static flag is raised while the tree is built and lowered afterwards, even when
            // InitializeTree throws.
            RepositoryBrowserView.IsOperationRunning = true;

            try
            {
                // A new tree replaces the previous one on each call, and assigning it as grid1's
                // DataContext rebinds the XAML to it.
                repositoryTree = new RepositoryFileTree();
                repositoryTree.InitializeTree(input);

                this.grid1.DataContext = repositoryTree;

                if (fileBrowserView != null)
                {
                    fileBrowserView.SetLabelContent();
                }
            }
            finally
            {
                RepositoryBrowserView.IsOperationRunning = false;
            }
		}

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            ContextMenu menu = element.ContextMenu;
 
            // Direct cast, so a selected item of another type throws here; with no selection or no
            // wrapper the menu is left unchanged.
            RepositoryItemViewModel node = (RepositoryItemViewModel)repositoryTreeView.SelectedItem;
            if( node != null )
            {
                Wrapper wrapper = node.Wrapper;
                if (wrapper != null)
                {
                    // Contributed items act on a one-element selection holding the node's wrapper,
                    // with this page as the source.
                    ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(this, wrapper), menu);
                }
            }
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            RepositoryItemViewModel node = (RepositoryItemViewModel)repositoryTreeView.SelectedItem;

            // Only FILE nodes open; for any other node the event is left unhandled for other
            // handlers.
            if (node != null && node.ItemType.Equals(RepositoryItemType.FILE))
            {
                Arguments parms = HandlerUtil.CreateArgument(node.Input, node);

                // Missing or invalid arguments return without marking the event handled.
                if (parms == null || !parms.areArgsValid())
                {
                    return;
                }

                IProgressViewer progressViewer = new ProgressMonitorDialog(this, RepositoryBrowserResources.OpeningFile);

                try
                {
                    // OpenRemoteFile runs with progress reported to the dialog and RunCompleted
                    // receives the outcome; the catch below sees only exceptions thrown out of Run
                    // itself.
                    OperationRunner<Arguments, object> runner = new OperationRunner<Arguments, object>(progressViewer);
                    runner.Run(new OperationRunner<Arguments, object>.RunWithProgress(OpenRemoteFile),
                        parms, new OperationRunner<Arguments, object>.RunCompleted(RunCompleted));
                }
                catch (Exception error)
                {
                    ExceptionHandler.Handle(RepositoryBrowserResourceProvider.CompareEditor, RepositoryBrowserResourceProvider.GenericErrorOpeningFile, error);
                }

                e.Handled = true;
            }
        }

        private void OnMouseRightButtonDown(object sender, RoutedEventArgs e)
        {
            DependencyObject depO = e.OriginalSource as DependencyObject;
            // Walks up the visual tree from the element actually clicked, such as content inside
            // the item template, to its TreeViewItem container.
            while (depO != null && !(depO is TreeViewItem))
            {
                depO = VisualTreeHelper.GetParent(depO);
            }

            // Code to make a TreeViewItem get selected when a mouse right button is pressed.
            if (depO is TreeViewItem)
            {
                (depO as TreeViewItem).IsSelected = true;
            }

            // Marked handled even when no TreeViewItem was found above the clicked element.
            e.Handled = true;
        }

        /// <summary>
        /// Same walk as the right-button handler; a left press selects the item, and handling the
        /// event stops later handlers from acting on it.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DependencyObject depO = e.OriginalSource as DependencyObject;
            while (depO != null && !(depO is TreeViewItem))
            {
                depO = VisualTreeHelper.GetParent(depO);
            }

            // Code to make a TreeViewItem get selected when a mouse left button is pressed.
            if (depO is TreeViewItem)
            {
                (depO as TreeViewItem).IsSelected = true;
            }

            e.Handled = true;
        }

        // Downloads the remote file and opens it.
        private object OpenRemoteFile(Arguments args, IProgressMonitor monitor)
        {
            if (fileBrowserView == null)
            {
                return null;
            }

            FilesystemClient fsClient = FilesystemClient.DefaultInstance;

            String repoUrl = args.repositoryURL;
            ITeamRepository r = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoUrl);
            // Two units of work: one reported before the download, the rest covered by Done in the
            // finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryBrowserResources.OpeningRemoteFile, 2);

            try
            {
                monitor.Worked(1);

                // The download reports to a SubProgressMonitor over a NullProgressMonitor, so its
                // own progress does not show in the dialog; the returned path is what OpenDocument
                // opens.
                String path = fsClient.GetRemoteFile(r, args.workspaceID,
                    args.componentID, args.fileItemID, args.stateID, args.fileName, new SubProgressMonitor(new NullProgressMonitor(), 2));

                // A cancel requested during the download is checked here, before the document is
                // opened.
                ProgressMonitorUtil.CheckCancel(monitor);

                fileBrowserView.OpenDocument(path);
            }
            finally
            {
                // Done runs even when the download or OpenDocument throws; the exception still
                // propagates out of this method.
                monitor.Done();
            }

            return null;
        }

        // Called when the open operation completes.
        private void RunCompleted(Arguments arg, object result, bool cancelled, Exception error)
        {
            // Cancellation shows nothing, whatever error is set.
            if (cancelled)
            {
                // return quietly
                return;
            }

            // Checked before the generic case so a missing default editor gives an information
            // message instead of going to the exception handler.
            if (error is DefaultEditorNotFoundException)
            {
                MessageDialog.Info(RepositoryBrowserResources.OpenFile, RepositoryBrowserResources.DefaultEditorNotFound);
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(RepositoryBrowserResources.OpenFile, RepositoryBrowserResources.GenericErrorOpeningFile, error);
                return;
            }

        }

        private void OnSelectionChanged_TreeView(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (OnSelectionChanged_RepositoryTreeView != null)
            {
                // Listeners get this page as sender and null as the event arguments.
                OnSelectionChanged_RepositoryTreeView(this, null);
            }
        }
	}
}
