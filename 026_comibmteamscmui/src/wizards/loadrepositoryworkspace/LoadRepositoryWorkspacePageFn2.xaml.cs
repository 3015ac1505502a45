/*
 * Shows a wizard page with a checkbox tree of the chosen repository workspace's components and
 * their folders, and turns the user's checks into the folder set to load. A
 * PendingChildrenComputer fills the tree in the background: the root's children come from
 * GetWorkspaces and deeper levels from GetFolders. LoadRepositoryCheckStrategy keeps a fully
 * checked node's direct children unchecked and marks its ancestors partly checked, so a checked
 * node means "load this folder". Every check change queues EnableDisableFinish, which walks the
 * tree through GetCheckedElements. Finish runs the same walk, converts the result with
 * GetFoldersInComponent into data.FoldersToLoad, and hands the wizard data back through
 * data.OnReturn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Threading;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.client;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    public partial class LoadRepositoryWorkspacePageFn2 : Page
    {
        /// <summary>
        /// Container for component information as stored in the tree node
        /// </summary>
        public class ComponentInfo
        {
            /// <summary>
            /// Built once per component in GetWorkspaces and stored as that component's tree-node
            /// handle. GetCheckedElements uses the same instance as a dictionary key, so keys
            /// compare by reference. RootFolderId is what marks a whole-component selection.
            /// </summary>
            public ComponentInfo(String componentItemId, String componentName, String rootFolderId)
            {
                ComponentItemId = componentItemId;
                ComponentName = componentName;
                RootFolderId = rootFolderId;
            }

            public String ComponentItemId { get; set; }
            public String ComponentName { get; set; }
            public String RootFolderId { get; set; }
        }

        /// <summary>
        /// Container for folder information as stored in the tree node
        /// </summary>
        public class FolderInfo
        {
            /// <summary>
            /// Handle for every folder node. It carries the owning component's id, so GetFolders
            /// can fetch sub-folders and CollectCheckedFolders can report the folder without
            /// walking back up the tree.
            /// </summary>
            public FolderInfo(String componentItemId, String folderItemId)
            {
                ComponentItemId = componentItemId;
                FolderItemId = folderItemId;
            }

            public String ComponentItemId { get; set; }
            public String FolderItemId { get; set; }
        }

        /// <summary>
        /// Subclass the tree check strategy so we can ignore folders
        /// </summary>
        public class LoadRepositoryCheckStrategy : AllItemsCheckStrategy
        {
            /// <summary>
            /// The dispatcher goes to the base strategy. The page passes its own dispatcher, so
            /// updates run on the UI thread.
            /// </summary>
            public LoadRepositoryCheckStrategy(Dispatcher dispatcher)
                : base(dispatcher)
            { }

            /// <summary>
            /// Does nothing when the new state is null (partly checked). Only the true and false
            /// cases below change other nodes.
            /// </summary>
            protected override void UpdateGrayState(CheckboxTreeItem item, bool updateParent,
                    bool updateChildren, bool isInitialSet)
            {
                bool? check = item.IsChecked;

                // A checked node stands for its whole subtree. Its direct children are set to
                // false and every CheckboxTreeItem ancestor is set to null. For example, checking
                // Core/src unchecks Core/src/main and makes Core partly checked.
                if (true == check)
                {
                    foreach (TreeItem child in item.SubItems)
                    {
                        CheckboxTreeItem childItem = child as CheckboxTreeItem;
                        if (null != childItem)
                        {
                            // The two false flags stop this call from cascading, so only direct
                            // children are touched here.
                            CheckStrategy.SetCheckedState(childItem, false, false, false);
                        }
                    }
                    // The walk ends at the first ancestor that is not a CheckboxTreeItem, such as
                    // the plain root TreeItem.
                    TreeItem currentParent = item.Parent;
                    while (currentParent is CheckboxTreeItem)
                    {
                        CheckStrategy.SetCheckedState(currentParent as CheckboxTreeItem,
                                false, false, null);
                        currentParent = currentParent.Parent;
                    }
                    return;
                }

                // Unchecking also clears the direct children. Ancestors are then recomputed from
                // the bottom up, until one is found that holds a definite state.
                if (false == check)
                {
                    foreach (TreeItem child in item.SubItems)
                    {
                        CheckboxTreeItem childItem = child as CheckboxTreeItem;
                        if (null != childItem)
                        {
                            CheckStrategy.SetCheckedState(childItem, false, false, false);
                        }
                    }
                    TreeItem currentParent = item.Parent;
                    while (currentParent is CheckboxTreeItem)
                    {
                        CheckboxTreeItem currentParentItem = currentParent as CheckboxTreeItem;
                        Boolean? currentCheck = currentParentItem.IsChecked;
                        // An ancestor that is fully checked or unchecked is not derived from its
                        // children, so the upward walk stops there.
                        if (currentCheck.HasValue)
                        {
                            break;
                        }
                        else
                        {
                            // A partly checked ancestor stays null only while some checkbox child
                            // is still checked or partly checked. Otherwise it drops to false. For
                            // example, unchecking the last checked folder under a partly checked
                            // component sets that component to false.
                            Boolean? currentParentOrAll = false;
                            int count = currentParentItem.SubItems.Count;
                            if (count > 0)
                            {
                                foreach (TreeItem current in currentParentItem.SubItems)
                                {
                                    if (current is CheckboxTreeItem)
                                    {
                                        Boolean? subitemCheck = (current as CheckboxTreeItem).IsChecked;
                                        if (null == subitemCheck || true == subitemCheck)
                                        {
                                            currentParentOrAll = null;
                                            break;
                                        }
                                    }
                                }
                            }
                            // This ancestor gets the recomputed value, and the loop then moves one
                            // level up so the change can spread further.
                            CheckStrategy.SetCheckedState(currentParent
                                    as CheckboxTreeItem, false, false, currentParentOrAll);
                        }
                        currentParent = currentParent.Parent;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Shared wizard state. It supplies the repository, workspace id, load mode and initial
        /// components, and receives FoldersToLoad on Finish.
        /// </summary>
        private readonly LoadWizardData data;
        /// <summary>
        /// One strategy instance is shared by every CheckboxTreeItem created on this page.
        /// </summary>
        private readonly LoadRepositoryCheckStrategy allItemsCheckStrategy;
        /// <summary>
        /// Invisible root with a null handle. PopulateInBackground uses that null to tell the root
        /// apart from folder nodes, and GetCheckedElements iterates its children as the components.
        /// </summary>
        private readonly TreeItem root;
        public LoadRepositoryWorkspacePageFn2(LoadWizardData data)
        {
            this.data = data;
            InitializeComponent();

            // Next stays disabled and its click handler is empty, so Finish is the only way
            // forward from this page.
            _Button_Next.IsEnabled = false; // don't enable this until the a folder is selected

            // Outside BROWSE_FOLDERS_LOAD mode, folders get no expansion placeholder, so the tree
            // stops at top-level folders. The summary text is switched to match.
            if (data.LoadOperation != LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD)
            {
                PanelSummary.Text = SCMUILibraryResources.TOP_LEVEL_FOLDER_LOAD_SUMMARY;
            }

            allItemsCheckStrategy = new LoadRepositoryCheckStrategy(this.Dispatcher);

            // The computer calls PopulateInBackground to get children for nodes that hold a
            // placeholder. It raises ChildrenAdded once they are attached, which refreshes the
            // Finish button.
            PendingChildrenComputer computer = new PendingChildrenComputer(this.Dispatcher);
            computer.ChildrenProviders += PopulateInBackground;
            computer.ChildrenAdded += ChildrenAdded;
            root = new TreeItem("Root", null, null, null); //$NON-NLS-1$
            // The placeholder marks the root as having unresolved children, so the computation
            // started below fetches the components.
            root.Add(new UnresolvedChildrenPlaceholderItem(root));
            this.DataContext = root;

            computer.StartPendingChildrenComputation(root);
            // Expanding any tree node routes to the computer, which resolves that node's
            // placeholder on demand.
            this.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(computer.OnNodeExpanded));

            // CheckStateChanged is subscribed through the class, so it is a static event. It holds
            // this page through its handler until it is removed.
            CheckboxTreeItem.CheckStateChanged += OnCheckStateChanged;
            // The remove before the add lets a page that is unloaded and then loaded again
            // subscribe exactly once.
            this.Loaded += delegate
            {
                CheckboxTreeItem.CheckStateChanged -= OnCheckStateChanged;
                CheckboxTreeItem.CheckStateChanged += OnCheckStateChanged;
            };
            // Unsubscribing on unload keeps a page that is off screen from reacting to check
            // changes made in other trees.
            this.Unloaded += delegate
            {
                CheckboxTreeItem.CheckStateChanged -= OnCheckStateChanged;
            };
        }

        private void ChildrenAdded(Object sender, EventArgs e)
        {
            EnableDisableFinish();
        }

        /// <summary>
        /// This handler runs for a check change on any CheckboxTreeItem, because the event is
        /// static.
        /// </summary>
        private void OnCheckStateChanged(Object sender, EventArgs e)
        {
            // Background priority defers the recount until the check strategy's cascade of parent
            // and child updates has finished. The count then sees the final states.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate()
            {
                EnableDisableFinish();
            });
        }

        /// <summary>
        /// Finish is enabled exactly when at least one component yields a folder to load. The
        /// status returned by GetCheckedElements is not used here.
        /// </summary>
        private void EnableDisableFinish()
        {
            Dictionary<ComponentInfo, List<FolderInfo>> checkedElements = new Dictionary<ComponentInfo, List<FolderInfo>>();
            GetCheckedElements(checkedElements);
            if (checkedElements.Count == 0)
            {
                _Button_Finish.IsEnabled = false;
            }
            else
            {
                _Button_Finish.IsEnabled = true;
            }
        }

        /// <summary>
        /// Get the children that are to be used to fill the tree
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="monitor"></param>
        /// <returns></returns>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            // Only the root has a null handle, so a null handle means the components are wanted.
            // Every other node is expected to carry a FolderInfo.
            if (null == parent.Handle)
                return GetWorkspaces(parent, monitor);
            else
                return GetFolders(parent, monitor);
        }

        /// <summary>
        /// Get the children of a workspace (the components)
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="monitor"></param>
        /// <returns></returns>
        private List<TreeItem> GetWorkspaces(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> items = new List<TreeItem>();

            // get the list of components in this stream
            ScmClient client = ScmClient.DefaultInstance;
            // Ten work units in all: five for listing the components and five shared across
            // reading their top-level folders, one unit per component.
            monitor = ProgressMonitorUtil.BeginWork(monitor,    SCMUILibraryResources.LoadRepositoryWorkspacePageFn2_operation_compute_workspace_children, 10);
            try
            {
                Uri iconLocation = SCMImageCollection.GetImageUri("compont_unld_obj.gif"); //$NON-NLS-1$

                // A failure here is not caught, so it propagates to the computer after the finally
                // block has closed the monitor.
                Component[] components = client.GetComponentsByWorkspace(data.Repository, data.WorkspaceItemId,
                        new SubProgressMonitor(monitor, 5));

                SubProgressMonitor childrenMonitor = new SubProgressMonitor(monitor, 5);
                childrenMonitor.BeginWork(SCMUILibraryResources.LoadRepositoryWorkspacePageFn2_operation_compute_root_folders, components.Length);

                foreach (Component component in components)
                {
                    ComponentInfo componentInfo = new ComponentInfo(component.ItemId,
                            component.Name, component.RootFolder.ItemId);

                    // decide which are initially checked (if any) based on our initial values
                    bool isInitiallyChecked = ((null == data.InitialComponentItemIds) ||
                            (Array.IndexOf<String>(data.InitialComponentItemIds, component.ItemId) != -1));

                    // A component starts checked when no initial list was given, or when its id is
                    // in that list. Its top-level folders start with the same value.
                    bool? check = isInitiallyChecked;

                    CheckboxTreeItem componentItem = new CheckboxTreeItem(component.Name, iconLocation, parent, componentInfo, check, allItemsCheckStrategy);

                    // Errors are caught per component, so one component that cannot be read does
                    // not stop the rest from being listed.
                    try
                    {
                        // Reads the component's root folder "/" to get its top-level entries.
                        VersionableDTO componentVersionable = client.GetVersionableForPath(data.Repository, data.WorkspaceItemId,
                                component.ItemId, "/", new SubProgressMonitor(childrenMonitor, 1));   //$NON-NLS-1$
                        if (null != componentVersionable.Children)
                        {
                            Uri childIconLocation = SCMImageCollection.GetImageUri("folder_obj.gif"); //$NON-NLS-1$
                            foreach (Versionable child in componentVersionable.Children)
                            {
                                // Only entries of the folder type become tree nodes. Files and
                                // other versionables are skipped.
                                if (child.TypeName == "com.ibm.team.scm.Folder") //$NON-NLS-1$
                                {
                                    FolderInfo childInfo = new FolderInfo(component.ItemId, child.ItemId);
                                    CheckboxTreeItem childItem = new CheckboxTreeItem(child.Name, childIconLocation, componentItem, childInfo, check, allItemsCheckStrategy);
                                    // The placeholder makes the folder expandable, so GetFolders
                                    // is called for it later. This happens only when browsing
                                    // folders is allowed.
                                    if (data.LoadOperation == LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD)
                                    {
                                        childItem.Add(new UnresolvedChildrenPlaceholderItem(parent));
                                    }
                                    componentItem.Add(childItem);
                                }
                            }
                        }
                        // A component with no top-level folders is forced to unchecked, which
                        // keeps it out of GetCheckedElements even if it was in the initial list.
                        if (componentItem.SubItems.Count == 0)
                        {
                            componentItem.IsChecked = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // The error node is added in place of the folder children, and the
                        // component itself is still added to the results.
                        componentItem.Add(new ExceptionPlaceholderItem(parent, e));
                        RTCTrace.Msg(TraceLevel.Warning, "Exception while getting component children: " + e);
                    }
                    items.Add(componentItem);
                }

                childrenMonitor.Done();
            }
            finally
            {
                // The finally block closes the outer monitor on both success and exception.
                monitor.Done();
            }

            return items;
        }

        /// <summary>
        /// Get the children of a folder (its sub-folders)
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="monitor"></param>
        /// <returns></returns>
        private List<TreeItem> GetFolders(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> items = new List<TreeItem>();

            ScmClient client = ScmClient.DefaultInstance;
            // All ten units go to the single folder read below.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.LoadRepositoryWorkspacePageFn2_operation_compute_folder_children, 10);
            try
            {
                Uri iconLocation = SCMImageCollection.GetImageUri("folder_obj.gif"); //$NON-NLS-1$

                // Only folder nodes are expected here. Any other handle raises ArgumentException,
                // and the monitor is still closed by the finally block.
                if (parent.Handle is FolderInfo)
                {
                    FolderInfo parentInfo = (FolderInfo)parent.Handle;
                    VersionableDTO componentVersionable = client.GetFolderVersionableForId(data.Repository, data.WorkspaceItemId,
                        parentInfo.ComponentItemId, parentInfo.FolderItemId, new SubProgressMonitor(monitor, 10));
                    if (null != componentVersionable.Children)
                    {
                        foreach (Versionable child in componentVersionable.Children)
                        {
                            if (child.TypeName == "com.ibm.team.scm.Folder") //$NON-NLS-1$
                            {
                                FolderInfo childInfo = new FolderInfo(parentInfo.ComponentItemId, child.ItemId);
                                // Sub-folders always start unchecked, whatever the state of their
                                // parent, and they inherit the component id of the folder being
                                // expanded.
                                CheckboxTreeItem childItem = new CheckboxTreeItem(child.Name, iconLocation, parent, childInfo, false, allItemsCheckStrategy);
                                if (data.LoadOperation == LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD)
                                {
                                    childItem.Add(new UnresolvedChildrenPlaceholderItem(parent));
                                }
                                items.Add(childItem);
                            }
                        }
                    }
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            finally
            {
                monitor.Done();
            }
            return items;
        }

        /// <summary>
        /// Gets the list of checked folders
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private com.ibm.team.foundation.core.status.Status GetCheckedElements(Dictionary<ComponentInfo, List<FolderInfo>> result)
        {
            // Each top-level child of the root is treated as a component. Only checked or partly
            // checked components contribute entries.
            int needToLoadCount = 0;
            bool unresolved = false;
            // go through the list of components (top level folders of the tree view)
            foreach (TreeItem item in root)
            {
                CheckboxTreeItem componentItem = item as CheckboxTreeItem;
                if (null != componentItem)
                {
                    // Checked means the whole component. Partly checked means some folders
                    // somewhere under it are checked.
                    if (componentItem.IsChecked == true || null == componentItem.IsChecked)
                    {
                        // get the stored handle for the component
                        ComponentInfo componentInfo = componentItem.Handle as ComponentInfo;
                        if (null != componentInfo)
                        {
                            List<FolderInfo> folders = new List<FolderInfo>();
                            // A fully checked component becomes a single entry for its root
                            // folder. GetFoldersInComponent later recognises this as a
                            // whole-component load.
                            if (true == componentItem.IsChecked)
                            {
                                // the whole component is checked
                                // add the folderInfo for the component's root folder
                                FolderInfo folderInfo = new FolderInfo(componentInfo.ComponentItemId, componentInfo.RootFolderId);
                                folders.Add(folderInfo);
                            }
                            else
                            {
                                // only some folders are checked - go through the folders and add them
                                CollectCheckedFolders(componentItem, folders);
                            }
                            // A partly checked component whose walk finds no checked folder adds
                            // no key. EnableDisableFinish therefore still counts zero for it.
                            if (folders.Count > 0)
                            {
                                result[componentInfo] = folders;
                            }
                            needToLoadCount += folders.Count;
                        }
                        // This flag is set for every checked or partly checked component, whether
                        // or not folders were found. needToLoadCount can only grow inside the same
                        // branch.
                        unresolved = true;
                    }
                }
            }
            // The result is OK whenever some component was checked or partly checked, and the
            // no-folders error otherwise. Both callers ignore it and read the dictionary instead.
            // Example: Core checked and App partly checked with App/src checked gives {Core: [Core
            // root], App: [src]}.
            if (unresolved)
            {
                return com.ibm.team.foundation.core.status.Status.OK;
            }
            else if (needToLoadCount == 0)
            {
                return new com.ibm.team.foundation.core.status.Status(com.ibm.team.foundation.core.status.Severity.ERROR, SCMUILibraryResources.LoadRepositoryWorkspacePageFn2_error_no_folders_selected);
            }
            else
            {
                return com.ibm.team.foundation.core.status.Status.OK;
            }
        }

        /// <summary>
        /// Recurse the subtree adding the handle of any selected folders to the result
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="result"></param>
        private void CollectCheckedFolders(CheckboxTreeItem parent, List<FolderInfo> result)
        {
            // This depth-first walk adds every fully checked folder and descends through partly
            // checked ones. Nodes without a FolderInfo handle are skipped together with their
            // subtrees.
            foreach (TreeItem item in parent)
            {
                CheckboxTreeItem folderItem = item as CheckboxTreeItem;
                if (null != folderItem)
                {
                    if (folderItem.IsChecked == true || null == folderItem.IsChecked) // either this folder is checked or one of its sub-folders is
                    {
                        FolderInfo folderInfo = folderItem.Handle as FolderInfo;
                        if (null != folderInfo)
                        {
                            // The walk still descends below a checked folder, so any checked
                            // descendant is also reported.
                            if (folderItem.IsChecked == true) // this folder is checked
                            {
                                result.Add(folderInfo);
                            }
                            // recurse to look for sub-folders
                            CollectCheckedFolders(folderItem, result);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uncheck all tree items below parent
        /// </summary>
        /// <param name="parent"></param>
        private void UncheckAllItems(TreeItem parent)
        {
            // This recursive walk touches every CheckboxTreeItem below the given node, including
            // folders loaded by expansion.
            foreach (TreeItem item in parent)
            {
                CheckboxTreeItem componentItem = item as CheckboxTreeItem;
                if (null != componentItem)
                {
                    // This is the item's own single-argument SetCheckedState, which is not the
                    // static call used in the check strategy.
                    componentItem.SetCheckedState(false);
                    UncheckAllItems(componentItem);
                }
            }
        }

        /// <summary>
        /// Uncheck all tree items and then check all non-empty components (which will also check all their non-empty folders)
        /// </summary>
        /// <param name="check"></param>
        private void CheckAllItems(bool check)
        {
            // first uncheck everything
            UncheckAllItems(root);

            // Select-all does not check components themselves. Each component with children
            // becomes partly checked and all its top-level folders are checked, so each component
            // yields a list of folder ids rather than its root folder. Components without children
            // stay unchecked.
            if (check)
            {
                // then check all the non-empty components
                // first get the list of components
                foreach (TreeItem item in root)
                {
                    CheckboxTreeItem componentItem = item as CheckboxTreeItem;
                    if (null != componentItem && componentItem.SubItems != null && componentItem.SubItems.Count > 0)
                    {
                        // The component is set partly checked before its children are checked, so
                        // each child's true state matches the null ancestor the check strategy
                        // expects.
                        componentItem.IsChecked = null; // set it to partially checked
                        // then go through the folders in that component and check them
                        foreach (TreeItem child in componentItem.SubItems)
                        {
                            CheckboxTreeItem childItem = child as CheckboxTreeItem;
                            if (null != childItem)
                            {
                                childItem.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Move to the next page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickNextButton(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Move to the previous page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClickBackButton(object sender, RoutedEventArgs e)
        {
            // Returns to the previous wizard page. The tree and its checks on this page are not
            // written to data.
            NavigationService.GoBack();
        }

        /// <summary>
        /// Cancel the wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickCancelButton(object sender, RoutedEventArgs e)
        {
            // Cancels the wizard without touching FoldersToLoad.
            data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, data));
        }

        /// <summary>
        /// Accept the changes in the wizard and close the wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClickFinishButton(object sender, RoutedEventArgs e)
        {
            // first gather the list of folders that are selected
            Dictionary<ComponentInfo, List<FolderInfo>> checkedElements = new Dictionary<ComponentInfo, List<FolderInfo>>();
            // The walk runs again here rather than reusing an earlier result, so the checks as
            // they stand at click time are used.
            GetCheckedElements(checkedElements);

            // convert the raw list of checked items into data used for the load operation
            data.FoldersToLoad = GetFoldersInComponent(checkedElements);

            // The result goes back through the wizard data, which now carries the folders to load.
            data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, data));
        }

        /// <summary>
        /// Select-all enables Finish directly. This also happens when no component had folders and
        /// nothing ends up checked.
        /// </summary>
        private void OnSelectAllButton(object sender, RoutedEventArgs e)
        {
            CheckAllItems(true);
            _Button_Finish.IsEnabled = true;
        }

        /// <summary>
        /// Deselect-all disables Finish directly, because nothing remains checked after the walk.
        /// </summary>
        private void OnDeselectAllButton(object sender, RoutedEventArgs e)
        {
            CheckAllItems(false);
            _Button_Finish.IsEnabled = false;
        }

        /// <summary>
        /// Get the full name path of the item for displaying in an error message
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static String GetFullName(CheckboxTreeItem item)
        {
            // Builds a path by recursion up to the component name. For example, folder main under
            // src under component Core gives "Core/src/main".
            if (item.Handle is FolderInfo)
            {
                CheckboxTreeItem parent = item.Parent as CheckboxTreeItem;
                if (null != parent)
                {
                    return GetFullName(parent) + "/" + item.Name; //$NON-NLS-1$
                }
            }
            else if (item.Handle is ComponentInfo)
            {
                return item.Name;
            }
            // Any other handle, or a folder whose parent is not a CheckboxTreeItem, yields an
            // empty string.
            return String.Empty;
        }

        /// <summary>
        /// Convert the received list of checked items into FoldersInComponent for filesystemclient
        /// </summary>
        /// <param name="checkedElements"></param>
        /// <returns></returns>
        private FilesystemClient.FoldersInComponent[] GetFoldersInComponent(Dictionary<ComponentInfo, List<FolderInfo>> checkedElements)
        {
            // One entry per dictionary key, in the dictionary's enumeration order. The i counter
            // fills the array in step with the loop.
            FilesystemClient.FoldersInComponent[] results =
                    new FilesystemClient.FoldersInComponent[checkedElements.Keys.Count];

            int i = 0;
            foreach (ComponentInfo component in checkedElements.Keys)
            {
                List<FolderInfo> folderInfos = checkedElements[component];
                String[] folderItemIds = new String[folderInfos.Count];
                // The whole-component form is used only when the sole folder is the component's
                // root folder. This is the case produced by a fully checked component in
                // GetCheckedElements.
                if (folderInfos.Count == 1     // If the whole component is selected, do not use ToLoad = null (this will default to the WHOLECOMPONENT descriptor) because
                                               // it has been shown to perform very poorly for large workspaces
                        && null != component.RootFolderId
                        && component.RootFolderId.Equals(folderInfos[0].FolderItemId)
                    )
                {
                    results[i] = new FilesystemClient.FoldersInComponent(component.ComponentItemId, component.RootFolderId, component.ComponentName);
                }
                else
                {
                    // Otherwise every selected folder id is copied in list order. These are the
                    // folders CollectCheckedFolders gathered, whether top-level or deeper.
                    for (int j = 0; j < folderInfos.Count; j++)
                    {
                        folderItemIds[j] = folderInfos[j].FolderItemId;
                    }
                    results[i] = new FilesystemClient.FoldersInComponent(component.ComponentItemId, folderItemIds);
                }
                i++;
            }
            return results;
        }

        /// <summary>
        /// Pass double-clicks on tree items on to the pending children computer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The static handler on the computer receives the event as it stands, so a
            // double-click can resolve a node's pending children as well.
            PendingChildrenComputer.OnMouseDoubleClick(sender, e);
        }
    }
}
