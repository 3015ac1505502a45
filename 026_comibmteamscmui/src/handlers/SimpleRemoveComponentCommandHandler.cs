/*
 * Handles the delete-component command for a component tree. The can-execute handler enables the
 * command unless a TreeView parameter has no selected component working copy. The executed handler
 * splits the selected components into those it can remove directly and loaded ones that must be
 * unloaded first, using the base class's NeedToUnloadComponent. While doing so it counts loaded
 * components with outgoing or unresolved changes in inherited fields. It then asks for one or more
 * confirmations before deleting the directly removable components in one batch and unloading and
 * deleting the loaded ones one at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using SystemEnvironment = System.Environment;

namespace com.ibm.team.scm.ui.handlers
{
    public class SimpleRemoveComponentCommandHandler : RemoveComponentFunctions
    {
        /// <summary>
        /// Sets the message text used for loaded components to the simple-removal variant.
        /// Everything else comes from the base class, which is built around parentUI.
        /// </summary>
        public SimpleRemoveComponentCommandHandler(TreeView parentUI)
            : base(parentUI)
        {
            this.RemoveLoadedComponentMessage = SCMUILibraryResources.SimpleRemoveLoadedComponentMessage;
        }

        /// <summary>
        /// The command is disabled only when the parameter is a TreeView whose selected item is
        /// null or does not wrap a ComponentWorkingCopy. Any other parameter, including null,
        /// leaves the command enabled.
        /// </summary>
        public void CmdCanExecute_DeleteComponent(object sender, CanExecuteRoutedEventArgs e)
        {
            Object element = e.Parameter;

            if (element is TreeView)
            {
                TreeView tree = (TreeView)element;
                TreeItem selectedItem = (TreeItem)tree.SelectedItem;
                if (selectedItem == null || !(selectedItem.Handle is ComponentWorkingCopy))
                {
                    e.CanExecute = false;
                    return;
                }
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Acts only when the parameter is a CustomTreeView, which supports multi-selection. The
        /// counters are inherited fields that keep their values between runs, so they are reset
        /// first. The event is marked handled even if nothing is deleted.
        /// </summary>
        public void CmdExecuted_DeleteComponent(object sender, ExecutedRoutedEventArgs e)
        {
            Object element = e.Parameter;
            bool isAllOfffline = true;
            numberOfComponentsPendingChanges = 0;
            numberOfComponentsOutgoingChanges = 0;

            if (element is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)element;
                List<Object> wcs = tree.GetSelectedItems();

                List<ComponentWorkingCopy> componentWCs = new List<ComponentWorkingCopy>();
                List<bool> canRemoveLoadedComponent = new List<bool>();
                List<bool> loadedComponentHasIncoming = new List<bool>();
                List<bool> loadedComponentHasPendingChanges = new List<bool>();
                // Selected items that are not ScmTreeItems, or whose handle is not a
                // ComponentWorkingCopy, are skipped. As a result, componentWCs and the three flag
                // lists always grow together and stay aligned by index.
                foreach (Object wc in wcs)
                {
                    if (wc is ScmTreeItem)
                    {
                        ScmTreeItem comp = wc as ScmTreeItem;                        
                        ComponentWorkingCopy compwc = comp.Handle as ComponentWorkingCopy;
                        if (compwc != null)
                        {
                            componentWCs.Add(compwc);
                            TreeItem parentWs = comp.Parent;

                            bool canRemoveLoadedComp = true;
                            bool hasOutgoing = false;
                            bool hasPending = false;

                            // The unload check runs only when the parent item wraps a workspace.
                            // Under any other parent, the component counts as directly removable
                            // and has no outgoing or pending changes recorded.
                            if (parentWs.Handle is WorkspaceWorkingCopy)
                            {
                                canRemoveLoadedComp = !NeedToUnloadComponent(parentWs.Handle as WorkspaceWorkingCopy, compwc);
                                if (!canRemoveLoadedComp)
                                {
                                    hasOutgoing = CheckLoadedComponentChangesUtility.HasOutgoingChanges(compwc);
                                    if (hasOutgoing)
                                    {
                                        this.numberOfComponentsOutgoingChanges++;
                                    }
                                    hasPending = CheckLoadedComponentChangesUtility.HasUnresolvedChanges(compwc);
                                    if (hasPending)
                                    {
                                        this.numberOfComponentsPendingChanges++;
                                    }
                                }
                            }
                            // These lists parallel componentWCs. The delete loop below reads
                            // canRemoveLoadedComponent by the same index.
                            // loadedComponentHasIncoming actually stores the outgoing-changes
                            // flag.
                            canRemoveLoadedComponent.Add(canRemoveLoadedComp);
                            loadedComponentHasIncoming.Add(hasOutgoing);
                            loadedComponentHasPendingChanges.Add(hasPending);

                            if (!canRemoveLoadedComp)
                            {
                                isAllOfffline = false;
                            }
                        }
                    }
                }

                bool deleteContinue = false;
                // Only items that passed the component filter are counted. For example, selecting
                // two components and one workspace gives 2 here.
                this.numberOfSelectedComponents = componentWCs.Count;
                if (this.numberOfSelectedComponents == 0)
                {
                    // just return, nothing to do
                    return;
                }

                // show confirm message
                if (isAllOfffline)
                {
                    // all are offline components
                    String message = this.CreateComponentRemoveMessage(tree);
                    // Cancel is the default button, and only an explicit OK lets the deletion
                    // proceed.
                    MessageBoxResult rr = MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, message, MessageBoxResult.Cancel);
                    if (rr == MessageBoxResult.OK)
                    {
                        deleteContinue = true;
                    }
                    else
                    {
                        deleteContinue = false;
                    }
                }
                else
                {
                    // A single loaded component in the selection sends the whole selection through
                    // the unload-and-delete confirmation instead of the plain OK/Cancel prompt.
                    deleteContinue = this.ConfirmUnloadAndDeleteComponent(tree);
                }

                if (deleteContinue)
                {
                    // The extra warnings come in a fixed order: unresolved changes first, then
                    // outgoing changes, and the second is shown only if the first was accepted.
                    // For example, 2 pending and 0 outgoing means exactly one extra dialog.
                    if (numberOfComponentsPendingChanges > 0)
                    {
                        deleteContinue = this.ConfirmLoseUnresolvedChanges();
                    }
                    
                    if (deleteContinue && numberOfComponentsOutgoingChanges > 0)
                    {
                        deleteContinue = this.ConfirmLoseOutgoingChanges();
                    }
                }

                // now really delete
                if (deleteContinue)
                {
                    int i = 0;
                    // The current sandbox is read once and passed to every unload.
                    String sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
                    List<ComponentWorkingCopy> deletableComps = new List<ComponentWorkingCopy>();
                    List<ComponentWorkingCopy> loadedCompsNeedToUnload = new List<ComponentWorkingCopy>();
                    // Partitions the components by the parallel flag list. The index i must
                    // advance for every entry, including skipped branches, so it stays in step
                    // with componentWCs.
                    foreach (ComponentWorkingCopy compWC in componentWCs)
                    {
                        if (canRemoveLoadedComponent[i])
                        {                           
                            deletableComps.Add(compWC);
                        }
                        else
                        {
                            loadedCompsNeedToUnload.Add(compWC);                           
                        }
                        i++;
                    }
                
                    // Directly removable components are deleted together before any loaded
                    // component is unloaded and deleted individually.
                    this.DeleteAllComponents(deletableComps);                    

                    foreach (ComponentWorkingCopy compWC in loadedCompsNeedToUnload)
                    {
                        this.UnloadAndDeleteComponent(sandbox, compWC); 
                    }
                }
            }
            
            e.Handled = true;
        }            
    }
}
