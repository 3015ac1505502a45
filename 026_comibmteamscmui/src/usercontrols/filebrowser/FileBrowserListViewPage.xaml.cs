/*
 * Shows a repository's files and folders in a tree and acts on the selected node. Converter turns
 * a node's Icon key into an image, and FileBrowserTemplateSelector picks a data template from the
 * node's item type. FileBrowserListViewPage builds a RepositoryFileTree from a
 * ParmsRepositoryFileBrowser input, binds it to grid1 and keeps the input so Refresh can rebuild
 * it. The mouse handlers select the TreeViewItem under the pointer first, so the context menu and
 * double-click act on that node. Double-clicking a file fetches it through an OperationRunner with
 * a progress dialog and raises FileOpened with the local path. ChangeAccessControl runs a
 * permissions request for the selected file, folder or link.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core;


using com.ibm.team.repository.common;
using com.ibm.team.repository.client;

using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.filesystem.client;
using com.ibm.team.repository.service;

using System.ComponentModel;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;

using System.Windows.Controls;
using System.Windows;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.itemssources.filebrowser;
using System.Diagnostics;
using com.ibm.team.scm.common.exceptions;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.client;
using com.ibm.team.RTC.NET.diagnostic;
using RepositoryItemType = com.ibm.team.scm.ui.filebrowser.RepositoryItemType;

namespace com.ibm.team.scm.ui.usercontrols.filebrowser
{
    /// <summary>
    /// This class is used to convert a repository item to its icon image
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(com.ibm.team.scm.ui.itemssources.filebrowser.RepositoryItemViewModel), typeof(System.Windows.Media.ImageSource))]
    class Converter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, or a model without an Icon key, yields no image; any other value must
            // be a RepositoryItemViewModel, or the cast throws.
            if (value == null)
            {
                return null;
            }

            RepositoryItemViewModel viewModel = (com.ibm.team.scm.ui.itemssources.filebrowser.RepositoryItemViewModel)value;
            if (string.IsNullOrEmpty(viewModel.Icon))
            {
                return null;
            }
            
            return SCMImageCollection.GetImageSource(viewModel.Icon);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way; binding an image back to a model is rejected.
            throw new NotSupportedException();
        }
    }

    public class FileBrowserTemplateSelector : DataTemplateSelector
    {

        /// <summary>
        /// Set this property to the template that provides the logic
        /// that will be displayed for a component in the tree
        /// </summary>
        public DataTemplate ComponentDataTemplate { get; set; }

        /// <summary>
        /// Set this property to the template that provides the logic
        /// that will be displayed for a folder in the tree
        /// </summary>
        public DataTemplate FolderDataTemplate { get; set; }

        /// <summary>
        /// Set this property to the template that provides the logic
        /// that will be displayed for a file in the tree
        /// </summary>
        public DataTemplate FileDataTemplate { get; set; }

        /// <summary>
        /// Set this property to the template that provides the logic
        /// that will be displayed for a symbolic link in the tree
        /// </summary>
        public DataTemplate SymLinkDataTemplate { get; set; }

        /// <summary>
        /// Set this property to the template that provides the logic
        /// that will be displayed for everything else in the tree
        /// </summary>
        public DataTemplate DefaultDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object node,
            DependencyObject container)
        {
            try
            {
                // A node that is not a RepositoryItemViewModel gets no template.
                RepositoryItemViewModel item = node as RepositoryItemViewModel;
                if (node == null || item == null)
                    return null;

                switch (item.ItemType)
                {
                    case RepositoryItemType.COMPONENT:
                        return ComponentDataTemplate;
                    case RepositoryItemType.FOLDER:
                        return FolderDataTemplate;
                    case RepositoryItemType.FILE:
                        return FileDataTemplate;
                    case RepositoryItemType.SYM_LINK:
                        return SymLinkDataTemplate;
                    // Any item type other than the four listed, for example a type added to
                    // RepositoryItemType later, falls back to DefaultDataTemplate.
                    default:
                        return DefaultDataTemplate;
                }

            }
            catch (System.Exception e)
            {
                // Errors are only traced as warnings, and the method then returns null.
                RTCTrace.Msg(TraceLevel.Warning, "Error getting TemplateHandler: " + e.ToString());
            }

            return null;
        }



    }

    public partial class FileBrowserListViewPage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Replaced with a new tree on every LoadResult; currentInput keeps the last input so
        /// Refresh can repeat the load.
        /// </summary>
        private RepositoryFileTree repositoryTree;
        private ParmsRepositoryFileBrowser currentInput = null;

        public event EventHandler<EventArgs> OnSelectionChanged_RepositoryTreeView;
        public event EventHandler<EventArgs> LoadedFileBrowser;
        public void OnLoadedFileBrowser()
        {
            if (this.LoadedFileBrowser != null)
            {
                this.LoadedFileBrowser(this, new EventArgs());
            }
        }

        

        public RepositoryItemViewModel SelectedNode
        {
            get
            {
                // Returns null when nothing is selected or when the selected item is not a
                // RepositoryItemViewModel.
                return repositoryTreeView.SelectedItem as RepositoryItemViewModel;
            }
        }

        public FileBrowserListViewPage()
        {
            InitializeComponent();
            repositoryTreeView.Items.SortDescriptions.Clear();
            // Sorts the tree's own items collection ascending by the view model's GroupAndName
            // value.
            SortDescription description = new SortDescription("GroupAndName", ListSortDirection.Ascending);
            repositoryTreeView.Items.SortDescriptions.Add(description);
        }

        public void LoadResult(ParmsRepositoryFileBrowser input)
        {
            currentInput = input;
            // A fresh tree is built on each load instead of updating the old one, and replacing
            // the DataContext rebinds grid1 to it.
            repositoryTree = new com.ibm.team.scm.ui.itemssources.filebrowser.RepositoryFileTree();
            repositoryTree.InitializeTree(input);
            grid1.DataContext = repositoryTree;
            
            // LoadedFileBrowser is raised only after the new tree is bound, so subscribers see the
            // loaded content.
            OnLoadedFileBrowser();
        }

        public void Refresh()
        {
            // Before the first LoadResult there is nothing to reload, so Refresh does nothing.
            if (currentInput != null)
            {
                LoadResult(currentInput);
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null)
            {
                return;
            }

            ContextMenu contextMenu = elem.ContextMenu;
            
            // Uses the tree's selection rather than the element under the pointer; the
            // right-button handler has already selected the clicked item.
            RepositoryItemViewModel node = (RepositoryItemViewModel)repositoryTreeView.SelectedItem;
            if (node != null)
            {
                Wrapper item = node.Wrapper;
                // Nodes without a Wrapper add nothing, so the menu opens with only its existing
                // entries.
                if (item != null)
                {
                    Selection selection = Selection.CreateFromSingle(this, item);
                    ContextMenuHelper.ContributeItemsToContextMenu(selection, contextMenu);
                }
            }
        }

        #region Handlers

        //Handler for MouseDoubleClick
        //Only allow file to be open.
        //If user double click on a folder, let the tree node expand naturally.
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            RepositoryItemViewModel item = (RepositoryItemViewModel)repositoryTreeView.SelectedItem;
            // Only files are opened. For folders e.Handled stays false, so the tree item expands
            // or collapses as usual.
            if (item!= null && (item.ItemType).Equals(RepositoryItemType.FILE))
            {
                handlers.FileBrowserArguments args = FileBrowserHandlerUtil.CreateArgument(item.Input, item);

                // If no valid arguments can be built, the double-click is ignored without a
                // message.
                if (args == null || (!args.areArgsValid()))
                {
                    return;
                }

                IProgressViewer viewer = new ProgressMonitorDialog(this, SCMUILibraryResources.OpeningFile);
                try
                {
                    OperationRunner<FileBrowserArguments, object> runner
                   = new OperationRunner<FileBrowserArguments, object>(viewer);

                    // OpenRemoteFile does the fetch with the progress dialog as viewer, and
                    // RunCompleted reports the outcome; the catch below only sees exceptions
                    // thrown while starting the run.
                    runner.Run(OpenRemoteFile,
                        args, RunCompleted);

                }
                catch (Exception ex)
                {
                    ExceptionHandler.Handle(SCMUILibraryResources.CompareEditor, SCMUILibraryResources.GenericErrorOpeningFile, ex);
                }
                e.Handled = true;
            }
        }

        //Handler for MouseRightButtonDown
        private void OnMouseRightButtonDown(object sender, RoutedEventArgs e)
        {
            DependencyObject originalElement = e.OriginalSource as DependencyObject;
            // Walks up the visual tree from the clicked element to the TreeViewItem that contains
            // it; a click on empty space reaches null and selects nothing.
            while (originalElement != null && !(originalElement is TreeViewItem))
            {
                originalElement = System.Windows.Media.VisualTreeHelper.GetParent(originalElement);
            }

            if (originalElement is TreeViewItem)
            {
                ((TreeViewItem)originalElement).IsSelected = true;
            }
            // Marked handled even when no item was found.
            e.Handled = true;
        }

        //Handler for MouseLeftButtonDown
        private void OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DependencyObject originalElement = e.OriginalSource as DependencyObject;
            while (originalElement != null && !(originalElement is TreeViewItem))
            {
                originalElement = System.Windows.Media.VisualTreeHelper.GetParent(originalElement);
            }

            if (originalElement is TreeViewItem)
            {
                ((TreeViewItem)originalElement).IsSelected = true;
            }
            // The left-button handler does the same walk, so a click on any part of an item's
            // template selects that item.
            e.Handled = true;
        }
        #endregion Handlers

        #region Context Menu Handles

        protected void ChangeAccessControl(object sender, RoutedEventArgs e)
        {
            // The selection may be null here; HandleChangeAccessControl returns early in that
            // case, and the progress dialog is created anyway.
            RepositoryItemViewModel node = (RepositoryItemViewModel)repositoryTreeView.SelectedItem;

            IProgressViewer viewer = new ProgressMonitorDialog(this, SCMUILibraryResources.FETCHING);
            HandleChangeAccessControl(node,viewer);
            e.Handled = true;
        }

        private static void HandleChangeAccessControl(RepositoryItemViewModel selectedItem, IProgressViewer viewer)
        {
            if (selectedItem == null)
                return;

            // Only files, folders and symbolic links have access control; components and any other
            // item types are ignored.
            if ((selectedItem.ItemType != RepositoryItemType.FILE) && 
                (selectedItem.ItemType != RepositoryItemType.FOLDER) &&
                selectedItem.ItemType != RepositoryItemType.SYM_LINK )
                return;


            ReadAccessHandlerArguments args = new ReadAccessHandlerArguments();
            args.repositoryURL = selectedItem.Input.repository.ConnectionInfo.RepositoryURI;
            args.componentID = selectedItem.ComponentId;

            VersionableInfo obj = new VersionableInfo();
            obj.ItemID = selectedItem.ItemId;
            obj.Type = selectedItem.ItemType.ToString();
            // The request always carries exactly one versionable, the selected item, typed by its
            // RepositoryItemType name.
            args.versionables = new System.Collections.Generic.List<VersionableInfo>() { obj };

            // Displays read or modify access for file or folder under the input statehandle
            if (selectedItem.ItemType == RepositoryItemType.FOLDER)
            {
                // Only folders get a parent seed: the input's workspace id with type "workspace".
                args.parentSeed_ItemID = selectedItem.Input.workspaceId;
                args.parentSeed_Type = "workspace";
                if (selectedItem.Input.Workspace != null && selectedItem.Input.Workspace.Workspace != null)
                {
                    // The workspace's own repository URL is used when the input has a loaded
                    // workspace; otherwise the browser's connection URL is used.
                    args.parentSeed_repoUrl = selectedItem.Input.Workspace.RepositoryURL;
                }
                else
                {
                    args.parentSeed_repoUrl = selectedItem.Input.repository.ConnectionInfo.RepositoryURI;
                }
                
            }

            OperationRunner<ReadAccessHandlerArguments, ScmVersionablePermissionsResult> runner
              = new OperationRunner<ReadAccessHandlerArguments, ScmVersionablePermissionsResult>(viewer);

            // AccessPermissionHandler does the fetch and handles the resulting permissions; this
            // method only assembles the arguments.
            runner.Run(AccessPermissionHandler.HandleAccessOperationRun,
                args, AccessPermissionHandler.HandleAccessOperationRunCompleted);
        }

        #endregion Context Menu Handles


        #region Open File
        /// <summary>
        /// Event for any component to open a text file in the compare editor
        /// </summary>
        public event EventHandler<FileOpenedArgs> FileOpened;

        /// <summary>
        /// Event argument for a file openned
        /// </summary>
        public class FileOpenedArgs : System.EventArgs
        {
            /// <summary>
            /// Full local path of the file that was opened.
            /// </summary>
            public string fileName;

            public FileOpenedArgs(string fileName)
            {
                this.fileName = fileName;
            }
        }

        /// <summary>
        /// Say that a file has been selected
        /// </summary>
        /// <param name="fileName">Full filename</param>
        public void OnOpenFile(string fileName)
        {
            if (this.FileOpened != null)
            {
                // FileOpened receives this page as sender; with no subscribers, nothing happens.
                this.FileOpened(this, new FileOpenedArgs(fileName));
            }
        }
        #endregion Open File

        //Opens a remote file
        private
         object OpenRemoteFile(FileBrowserArguments args, IProgressMonitor monitor)
        {
            FilesystemClient filesystemClient = FilesystemClient.DefaultInstance;
            string repositoryLocation = args.repositoryURL;
            // The repository is looked up from the URL carried in the arguments, not from the
            // current tree input.
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryLocation);

            // Two units of work are declared, and one is reported before the download starts.
            monitor = ProgressMonitorUtil.BeginWork(monitor,SCMUILibraryResources.OpeningRemoteFile, 2);
            try
            {
                monitor.Worked(1);
                // The download reports to a SubProgressMonitor over a NullProgressMonitor, so its
                // progress does not advance this monitor.
                string path = filesystemClient.GetRemoteFile(repository, args.workspaceID,
               args.componentID, args.fileItemID, args.stateID, args.fileName, new SubProgressMonitor(new NullProgressMonitor(), 2));

                // A cancel request made during the download stops here, before FileOpened is
                // raised for the fetched path.
                ProgressMonitorUtil.CheckCancel(monitor);
                OnOpenFile(path);
            }
            finally
            {
                // The monitor is completed even when the download or the cancel check throws.
                monitor.Done();
            }

            // The runner's result type is object, and nothing reads the result, so null is
            // returned.
            return null;
        }

        //Run completion
        private void RunCompleted(FileBrowserArguments arg, object result, bool cancelled, Exception error)
        {
          
            // A cancelled run ends silently, even when it also carries an error.
            if (cancelled)
            {
                return;
            }
            // A missing default editor is reported as information instead of going to the generic
            // error handler.
            if (error is DefaultEditorNotFoundException)
            {
                MessageDialog.Info(SCMUILibraryResources.OpenFile, SCMUILibraryResources.DefaultEditorNotFound);
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(SCMUILibraryResources.OpenFile, SCMUILibraryResources.GenericErrorOpeningFile, error);
            }
        }

        private void OnSelectionChanged_TreeView(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.OnSelectionChanged_RepositoryTreeView != null)
            {
                // Subscribers receive null EventArgs and must read the SelectedNode property to
                // get the new selection.
                this.OnSelectionChanged_RepositoryTreeView(this, null);
            }
        }
    }
}
