/*
 * Holds three dialogs. The repository file picker shows a tree whose folders load their children
 * from ScmClient only on first expansion and, on OK, records the chosen file, its path and its
 * component. The property browser puts resource extenders into a hosted Windows Forms property
 * grid and applies or clears their edits on OK or Cancel. The symlink warning shows a list of
 * messages under a warning icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.jazzproperties;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// Picks a file of a workspace or stream in the repository: the components (or the one
    /// component named) expand into their folders and files as they are opened.
    /// </summary>
    public class RepositoryFileSelectionDialog : RTCDialog
    {
        private readonly ITeamRepository repository;
        private readonly string workspaceItemId;
        private readonly TreeView tree = new TreeView { MinHeight = 300, MinWidth = 400 };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        /// <summary>
        /// Fetches the workspace's components synchronously while constructing; a null
        /// componentItemId keeps every component, otherwise only the one whose item id matches
        /// becomes a root.
        /// </summary>
        public RepositoryFileSelectionDialog(DependencyObject parent, ITeamRepository repository, string workspaceItemId, string componentItemId, string title)
            : base(parent)
        {
            this.repository = repository;
            this.workspaceItemId = workspaceItemId;
            Title = title ?? SCMUILibraryResources.ResourceManager.GetString("SELECT_REMOTE_FILE");
            SizeToContent = SizeToContent.WidthAndHeight;
            DockPanel content = new DockPanel { Margin = new Thickness(8) };
            // The buttons are docked and added first so that the tree, added last, fills the
            // remaining space of the DockPanel.
            DockPanel.SetDock(buttons, Dock.Bottom);
            content.Children.Add(buttons);
            content.Children.Add(tree);
            Content = content;
            buttons.SetActionHandler(this);
            buttons.EnableActionButton = false;
            tree.SelectedItemChanged += delegate
            {
                TreeViewItem item = tree.SelectedItem as TreeViewItem;
                // Only items tagged with a Node whose Versionable is a file enable OK; component
                // roots (Versionable null), folders and the loading placeholders (no tag) leave it
                // disabled.
                buttons.EnableActionButton = item != null && item.Tag is Node && ((Node)item.Tag).Versionable is com.ibm.team.filesystem.FileItem;
            };
            foreach (com.ibm.team.scm.Component component in ScmClient.DefaultInstance.GetComponentsByWorkspace(repository, workspaceItemId, null))
            {
                if (componentItemId == null || componentItemId == component.ItemId)
                {
                    // Each root node starts at path "/" with no versionable; its children are
                    // fetched when it is expanded.
                    tree.Items.Add(FolderItem(component.Name, new Node { ComponentItemId = component.ItemId, Path = "/" }));
                }
            }
        }

        /// <summary>The file chosen.</summary>
        public com.ibm.team.scm.Versionable SelectedResource { get; private set; }

        /// <summary>Its path in its component, as "/folder/file".</summary>
        public string SelectedPath { get; private set; }

        /// <summary>The item id of its component.</summary>
        public string ParentComponentId { get; private set; }

        public override void PerformAction()
        {
            // Checks the selection again rather than relying on the button state, so a call
            // without a selected file returns early and leaves the three result properties as they
            // were.
            TreeViewItem item = tree.SelectedItem as TreeViewItem;
            Node node = item == null ? null : item.Tag as Node;
            if (node == null || !(node.Versionable is com.ibm.team.filesystem.FileItem))
            {
                return;
            }
            SelectedResource = node.Versionable;
            SelectedPath = node.Path;
            ParentComponentId = node.ComponentItemId;
            base.PerformAction();
        }

        private TreeViewItem FolderItem(string name, Node node)
        {
            TreeViewItem item = new TreeViewItem { Header = name, Tag = node };
            // A placeholder child gives the item an expander before anything is fetched; it is
            // cleared away on first expansion.
            item.Items.Add(new TreeViewItem { Header = SCMUILibraryResources.ResourceManager.GetString("COMPUTE_CHILDREN") });
            item.Expanded += delegate
            {
                // Loaded makes the fetch happen once per folder; later expansions keep the
                // children already built.
                if (node.Loaded)
                {
                    return;
                }
                node.Loaded = true;
                item.Items.Clear();
                VersionableDTO folder = ScmClient.DefaultInstance.GetVersionableForPath(repository, workspaceItemId, node.ComponentItemId, node.Path, null);
                // A null folder or null children yields an empty loop, so the folder ends up with
                // no children and no placeholder.
                foreach (com.ibm.team.scm.Versionable child in (folder == null ? null : folder.Children) ?? new com.ibm.team.scm.Versionable[0])
                {
                    // Builds the child's path from the parent's: for the root "/", TrimEnd gives
                    // "" and child "src" becomes "/src"; under "/src" child "Main.java" becomes
                    // "/src/Main.java", with no doubled slash.
                    Node childNode = new Node { ComponentItemId = node.ComponentItemId, Path = node.Path.TrimEnd('/') + "/" + child.Name, Versionable = child };
                    // Subfolders get their own placeholder and lazy fetch through FolderItem;
                    // every other versionable becomes a leaf that carries its Node for the
                    // selection check.
                    item.Items.Add(child is com.ibm.team.scm.Folder ? FolderItem(child.Name, childNode) : new TreeViewItem { Header = child.Name, Tag = childNode });
                }
            };
            return item;
        }

        private class Node
        {
            public string ComponentItemId;
            public string Path;
            public com.ibm.team.scm.Versionable Versionable;
            public bool Loaded;
        }
    }

    /// <summary>
    /// Shows the Jazz properties of resources (their extenders) in a property grid; OK applies
    /// the edits, Cancel drops them.
    /// </summary>
    public class PropertyBrowserDialog : RTCDialog
    {
        /// <summary>
        /// Keeps only the list's AbstractResourceExtender elements, the ones that Apply and Clear
        /// are called on.
        /// </summary>
        private readonly List<AbstractResourceExtender> extenders;

        public PropertyBrowserDialog(DependencyObject parent, string resourcePath, ArrayList extenders)
            : base(parent)
        {
            this.extenders = extenders.OfType<AbstractResourceExtender>().ToList();
            Title = resourcePath;
            Width = 500;
            Height = 500;
            // The grid gets every element of the passed list, including any that are not
            // extenders; with several objects selected, a PropertyGrid shows only the properties
            // they have in common.
            System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { SelectedObjects = extenders.ToArray(), ToolbarVisible = false };
            DialogButtonPanel buttons = new DialogButtonPanel();
            buttons.SetActionHandler(this);
            DockPanel content = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            content.Children.Add(buttons);
            content.Children.Add(new WindowsFormsHost { Child = grid });
            Content = content;
        }

        public override void PerformAction()
        {
            foreach (AbstractResourceExtender extender in extenders)
            {
                // Applies each extender's edits in list order before the base action runs.
                extender.Apply();
            }
            base.PerformAction();
        }

        public override void CancelAction()
        {
            foreach (AbstractResourceExtender extender in extenders)
            {
                // Clears each extender's pending edits before the base cancel runs, so the grid's
                // changes are not kept.
                extender.Clear();
            }
            base.CancelAction();
        }
    }

    /// <summary>
    /// Lists the symbolic links of a check-in that are broken or will not work on every
    /// platform.
    /// </summary>
    public class SymlinkWarning : BasicMessageDialog
    {
        public SymlinkWarning(List<string> messages)
            : base(null, SCMUILibraryResources.SYMBOLIC_LINK_PROPERTIES, SCMUILibraryResources.SymlinkWarningBasicMessage,
                System.Drawing.SystemIcons.Warning, MessageBoxButton.OK, MessageBoxResult.OK)
        {
            SetDialogContent(new ListBox { ItemsSource = messages, MaxHeight = 300 });
        }
    }
}
