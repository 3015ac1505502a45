/*
 * Dialog that shows a sandbox directory as a checkbox tree so the user can pick the folders and
 * files to refresh. The root starts ticked and has a placeholder child. When a node is expanded,
 * PendingChildrenComputer calls PopulateInBackground, which lists that directory's subfolders and
 * files, each starting with its parent's tick state. The checkbox handlers push a new state down
 * through UpdateChildren and recompute every ancestor through UpdateParent and GetThreeState.
 * EvaluateDialogState then enables or disables the action button. GetSelectedPathList reads the
 * final ticks, returning null for a fully ticked root or else the paths of the highest fully
 * ticked items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.filesystem.client;

namespace com.ibm.team.filesystem.ui.uiutil
{
    using TreeItem = com.ibm.team.foundation.ui.TreeItem;

    //  A dialog to request that the user selects child folder(s) or file(s) to refresh from a sandbox

    public partial class RefreshSandboxDialog : RTCDialog
    {
        private readonly string sandbox;
        /// <summary>
        /// Bound as DataContext; it only ever holds the single root item.
        /// </summary>
        private readonly List<TreeItem> rootItems;

        /// <summary>
        /// The sandbox root item, whose tick state drives both the action button and
        /// GetSelectedPathList.
        /// </summary>
        private readonly TreeItem root;

        /// <summary>
        /// Icon URIs shared by every folder and file node created in PopulateInBackground.
        /// </summary>
        private Uri folderIcon = Icons.GetImageUri("images\\folder_obj.gif");
        private Uri fileIcon = Icons.GetImageUri("images\\file_obj.gif");

        public RefreshSandboxDialog(DependencyObject parent, String sandboxPath)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);
            sandbox = sandboxPath;
            RTCDialog_RefreshSandbox.Title = string.Format(FilesystemUIResources.RefreshSandbox, sandboxPath);

            rootItems = new List<TreeItem>();
            DataContext = rootItems;

            DirectoryInfo topDir = new DirectoryInfo(sandbox);
            // The root starts ticked and carries a DirectoryInfo handle, which
            // PopulateInBackground needs in order to list its children.
            root = new TreeItem(sandbox, folderIcon, null, true, topDir);
            // The placeholder gives the root an expander before its contents have been read.
            root.Add(new UnresolvedChildrenPlaceholderItem(root));
            rootItems.Add(root);

            // The computer is given the dialog's Dispatcher; it handles node expansion through the
            // handler added below.
            PendingChildrenComputer computer = new PendingChildrenComputer(Dispatcher);

            // PopulateInBackground is the only children provider registered here.
            computer.ChildrenProviders += PopulateInBackground;
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(computer.OnNodeExpanded));

            ButtonPanel.SetActionHandler(this);
        }

        //  Run in a separate thread, calculates child items to a selected item

        private List<TreeItem> PopulateInBackground(TreeItem parent, com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            try
            {
                // Work totals 10 units: 2 at the start, 3 after folders, 3 after files and 2 in
                // the finally block, which also calls Done when listing throws; the exception
                // still propagates.
                monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.Pending, 10);
                monitor.Worked(2);
                // A node whose handle is not a DirectoryInfo, such as a file, gets an empty child
                // list.
                DirectoryInfo parentDir = parent.Handle as DirectoryInfo;
                if (parentDir != null)
                {
                    DirectoryInfo[] childDirs = parentDir.GetDirectories();
                    foreach (DirectoryInfo childDir in childDirs)
                    {
                        if (!childDir.Name.StartsWith(".jazz") && !childDir.Name.Equals(".metadata"))      //  Skip workspace/stream and eclipse metadata
                        {
                            TreeItem child;
                            // Each child copies parent.IsTicked, so children loaded under a ticked
                            // folder appear ticked; ignored items get a decorator but can still be
                            // ticked.
                            SyncCache.SyncInfo info = SyncCache.Instance.GetSyncStatus(childDir.FullName);
                            if (info.Ignored)
                            {
                                child = new TreeItem(childDir.Name, folderIcon, parent, parent.IsTicked, FilesystemUIResources.IgnoredDecorator, childDir);
                            }
                            else
                            {
                                child = new TreeItem(childDir.Name, folderIcon, parent, parent.IsTicked, childDir);
                            }
                            // Every subfolder gets its own placeholder so it can be loaded lazily
                            // when expanded.
                            child.Add(new UnresolvedChildrenPlaceholderItem(child));
                            children.Add(child);
                        }
                    }

                    monitor.Worked(3);
                    FileInfo[] childFiles = parentDir.GetFiles();
                    foreach (FileInfo file in childFiles)
                    {
                        // This compares the whole attribute set, so only files whose attributes
                        // are exactly System are skipped; for example, a System plus Hidden file
                        // is listed.
                        if (file.Attributes != FileAttributes.System)                                         //  Skip internal temp files
                        {
                            TreeItem child;
                            SyncCache.SyncInfo info = SyncCache.Instance.GetSyncStatus(file.FullName);
                            if (info.Ignored)
                            {
                                child = new TreeItem(file.Name, fileIcon, parent, parent.IsTicked, FilesystemUIResources.IgnoredDecorator, file);
                            }
                            else
                            {
                                child = new TreeItem(file.Name, fileIcon, parent, parent.IsTicked, file);
                            }
                            children.Add(child);
                        }
                    }
                    monitor.Worked(3);
                }
            }
            finally
            {
                monitor.Worked(2);
                monitor.Done();
            }
            return children;
        }

        //  A double-click was performed on a tree element
        //  Irrelevant as this is a selection tree

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PendingChildrenComputer.OnMouseDoubleClick(sender, e);
        }

        //  A key was pressed in the tree control
        //  If the key is a space, change the selection of the selected element

        private void ResourceTree_KeyDown(object sender, KeyEventArgs e)
        {
            // Space cycles the tick state: indeterminate and ticked become unticked, and unticked
            // becomes ticked.
            if (e.Key == Key.Space)
            {
                TreeViewItem viewItem = e.OriginalSource as TreeViewItem;
                if (viewItem != null)
                {
                    TreeItem treeItem = viewItem.Header as TreeItem;
                    if (treeItem != null)
                    {
                        if (treeItem.IsTicked == null)
                        {
                            treeItem.IsTicked = false;
                        }
                        else
                        {
                            treeItem.IsTicked = !treeItem.IsTicked;
                        }
                    }
                }
            }
        }

        //  A checkbox check state was changed - evaluate and adjust state of parents/children

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Ticking pushes true to all loaded descendants first, then recomputes each ancestor
            // from its children.
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                TreeItem treeItem = checkBox.DataContext as TreeItem;
                if (treeItem != null)
                {
                    UpdateChildren(treeItem, true);
                    UpdateParent(treeItem);
                }
            }
            EvaluateDialogState();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                TreeItem treeItem = checkBox.DataContext as TreeItem;
                if (treeItem != null)
                {
                    UpdateChildren(treeItem, false);
                    UpdateParent(treeItem);
                }
            }
            EvaluateDialogState();
        }

        /// <summary>
        /// An indeterminate state is not pushed down to children and does not re-evaluate the
        /// action button.
        /// </summary>
        private void CheckBox_Indeterminate(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                TreeItem treeItem = checkBox.DataContext as TreeItem;
                if (treeItem != null)
                {
                    UpdateParent(treeItem);
                }
            }
        }

        //  Recursively update the items children's check state

        private void UpdateChildren(TreeItem node, bool isChecked)
        {
            foreach (TreeItem child in node)
            {
                // A child already at the target value is skipped along with its subtree, which
                // stops the recursion where the tree already agrees.
                if (child.IsTicked == null || child.IsTicked != isChecked)
                {
                    child.IsTicked = isChecked;
                    UpdateChildren(child, isChecked);
                }
            }
        }

        //  Recursively update the items parents' check state

        private void UpdateParent(TreeItem node)
        {
            if (node.Parent != null)
            {
                TreeItem parent = node.Parent;
                // For example, a parent with one ticked and one unticked child becomes
                // indeterminate, and the recursion continues up to the root.
                parent.IsTicked = GetThreeState(parent);
                UpdateParent(parent);
            }
        }

        //  Calculate the actual checkstate, based on the aggregated child item check states

        private bool? GetThreeState(TreeItem parent)
        {
            // Both flags start true: a node with no children keeps both and returns null, only
            // ticked children give true, only unticked give false, and any mix or indeterminate
            // child gives null.
            bool allTrue = true;
            bool allFalse = true;

            foreach (TreeItem child in parent)
            {
                if (child.IsTicked == true)
                {
                    if (allFalse)
                    {
                        allFalse = false;
                    }
                }
                else if (child.IsTicked == false)
                {
                    if (allTrue)
                    {
                        allTrue = false;
                    }
                }
                else
                {
                    if (allFalse)
                    {
                        allFalse = false;
                    }
                    if (allTrue)
                    {
                        allTrue = false;
                    }
                }
            }

            if (allTrue && allFalse)
            {
                return null;
            }

            if (allTrue)
            {
                return true;
            }

            if (allFalse)
            {
                return false;
            }

            return null;
        }

        //  Whenever the selection changes update the OK button state

        private void EvaluateDialogState()
        {
            // The button is enabled when the root is ticked or partly ticked, and disabled only
            // when nothing is ticked.
            ButtonPanel.EnableActionButton = root.IsTicked == true || root.IsTicked == null;
        }

        //  Once we are done, collect all selected root paths
        //  (which could be directories or files) and return them to the caller
        
        public string[] GetSelectedPathList()
        {
            // A fully ticked root returns null instead of a path list.
            if (root.IsTicked == true)
            {
                return null;
            }
            // Example: a partly ticked root with folder A ticked and folder B partly ticked,
            // holding ticked file f, yields A and f.
            List<TreeItem> items = new List<TreeItem>();
            items = GetTopCheckedChildren(root);
            // The array is sized by the item count; an entry whose handle is neither a
            // DirectoryInfo nor a FileInfo stays null.
            string[] paths = new string[items.Count];
            int count = 0;
            foreach (TreeItem item in items)
            {
                if (item.Handle != null)
                {
                    if (item.Handle is DirectoryInfo)
                    {
                        DirectoryInfo dirInfo = item.Handle as DirectoryInfo;
                        if (dirInfo != null)
                        {
                            String path = dirInfo.FullName;
                            paths[count++] = path; 
                        }
                    }
                    else if (item.Handle is FileInfo)
                    {
                        FileInfo fileInfo = item.Handle as FileInfo;
                        if (fileInfo != null)
                        {
                            String path = fileInfo.FullName;
                            paths[count++] = path;  
                        }
                    }
                }
            }
            return paths;
        }
 
        //  Return the list of checked children

        private List<TreeItem> GetTopCheckedChildren(TreeItem node)
        {
            // Ticked items are taken whole without descending into them, partly ticked items are
            // searched recursively, and unticked ones are skipped.
            List<TreeItem> items = new List<TreeItem>();
            foreach (TreeItem child in node)
            {
                if (child.IsTicked == true)
                {
                    items.Add(child);
                }
                else if (child.IsTicked == null)
                {
                    items.AddRange(GetTopCheckedChildren(child));
                }
            }
            return items;
        }

    }
}
