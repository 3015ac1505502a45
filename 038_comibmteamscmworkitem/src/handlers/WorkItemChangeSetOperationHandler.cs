/*
 * Turns work-item commands on change sets or work-item nodes (open, quick edit, associate and
 * remove) into background operations and handles their completion. The constructors keep the
 * selected change sets or work items and take the repository URL from the first element. The
 * change-set constructors also take the target workspace ID from it. The view context decides
 * whether remove and quick edit show a checked selection dialog. CreateOperation branches on
 * Command, runs any confirmation or selection dialogs itself, and returns an operation, or null
 * when the user cancels or nothing applies. RunCompleted then opens the resolved work items or
 * raises a change-set refresh event, and sends failures to the shared exception handler with a
 * message chosen by the same command.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.scm.workitem.util;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.wrappers;
using System;

namespace com.ibm.team.scm.workitem.handlers
{

    /// <summary>
    /// Commands are compared against the ScmWorkItemCommands instances in each property, in
    /// CreateOperation and in RunCompleted. A command that matches none of them gets an empty title
    /// and message and a null operation.
    /// </summary>
    class WorkItemChangeSetOperationHandler : OperationCommandHandler
    {        
        /// <summary>
        /// Set only by the change-set constructors. It stays null when the handler was built from
        /// work items, and ChangeSetIDLst then yields an empty list.
        /// </summary>
        private readonly List<ChangeSetData> changeSetDataList;
        /// <summary>
        /// Set only by the work-item constructor. The open commands read it and do nothing when it
        /// is null or empty.
        /// </summary>
        private readonly List<WorkItemData> workItemDataList;
        /// <summary>
        /// Copied from the first list element. It stays null for a null or empty list, and
        /// RunCompleted then raises an error for the open commands instead of opening anything.
        /// </summary>
        private readonly string repositoryURL;
        /// <summary>
        /// Read only by the associate command. When it is null, the selection dialog is scoped to
        /// the whole repository instead of the owning project area.
        /// </summary>
        private readonly string targetWorkspaceItemID;
        /// <summary>
        /// True shows a checked selection dialog for remove and quick edit. False removes
        /// everything after one confirmation, or quick-edits every associated work item. The
        /// work-item constructor leaves it at its default of false.
        /// </summary>
        private readonly bool showRemoveWISelDialog;

        /// <summary>
        /// Only element 0 is read, so every change set in the selection is served through the first
        /// one's repository and target workspace.
        /// </summary>
        private WorkItemChangeSetOperationHandler(DependencyObject parent, List<ChangeSetData> changeSetDataList, System.Windows.Input.ICommand command)
            : base(parent, command)
        {
            this.changeSetDataList = changeSetDataList;
            if ((changeSetDataList != null) && (changeSetDataList.Count > 0))
            {
                repositoryURL = changeSetDataList[0].RepositoryURL;
                targetWorkspaceItemID = changeSetDataList[0].TargetWorkspaceItemID;
            }
        }

        public WorkItemChangeSetOperationHandler(DependencyObject parent, List<ChangeSetData> changeSetDataList, ICommand command, WrapperViewContext viewHint)
            : this(parent, changeSetDataList, command)
        {
            //When hint is Navigator, RTC provides us a parameter that we can use to suppress the workitem selection dialog and instead show a prompt window asking confirmation once.
            //When hint is something else, RTC doesn't provide any further info, so other than showing the selection dialog, nothing else can be done.
            if (viewHint == WrapperViewContext.Navigator)
            {
                showRemoveWISelDialog = false;
            }
            else
            {
                showRemoveWISelDialog = true;
            }
        }
     
        /// <summary>
        /// The viewContext argument is not consulted, so showRemoveWISelDialog stays false and
        /// targetWorkspaceItemID stays null.
        /// </summary>
        public WorkItemChangeSetOperationHandler(DependencyObject parent, List<WorkItemData> workItemDataList, ICommand command, WrapperViewContext viewContext)
            : base(parent, command)
        {
            this.workItemDataList = workItemDataList;
            if ((workItemDataList != null) && (workItemDataList.Count > 0))
            {
                repositoryURL = workItemDataList[0].RepositoryURL;
            }
        } 

        /// <summary>
        /// Used as the caption of the removal confirmation and of error reports in RunCompleted.
        /// OpenWorkItem and OpenWorkItems share one title.
        /// </summary>
        public override string ActionTitle
        {
            get
            {
                if (Command == ScmWorkItemCommands.AssociateWorkItem)
                {
                    return com.ibm.team.filesystem.ui.util.ResourceUtil.AssociateWorkItems;
                }
                else if (Command == ScmWorkItemCommands.RemoveWorkItem)
                {
                    return com.ibm.team.filesystem.ui.util.ResourceUtil.RemoveWorkItems;
                }
                else if (Command == ScmWorkItemCommands.OpenWorkItems || Command == ScmWorkItemCommands.OpenWorkItem)
                {
                    return com.ibm.team.workitem.ui.utils.ResourceUtil.OpenWorkItems;
                }
                else if (Command == ScmWorkItemCommands.QuickEditWorkItem )
                {
                    return com.ibm.team.workitem.ui.utils.ResourceUtil.QuickEditWorkItem_Menu;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// QuickEditWorkItem shares the generic failure text with the open commands, and any other
        /// command returns an empty string.
        /// </summary>
        protected override string ErrorMessage
        {
            get
            {
                if (Command == ScmWorkItemCommands.AssociateWorkItem)
                {
                    return com.ibm.team.filesystem.changeset.ResourceUtil.ErrorAssociateWorkItem;
                }
                else if (Command == ScmWorkItemCommands.RemoveWorkItem)
                {
                    return com.ibm.team.filesystem.changeset.ResourceUtil.ErrorRemoveWorkItem; 
                    
                }
                else if (Command == ScmWorkItemCommands.OpenWorkItems || Command == ScmWorkItemCommands.OpenWorkItem || Command == ScmWorkItemCommands.QuickEditWorkItem)
                {
                    return com.ibm.team.filesystem.ui.util.ResourceUtil.OperationFailedMessage;
                }

                return string.Empty;
            }
        }

        protected override AbstractOperation CreateOperation(object sender, System.Windows.Input.ExecutedRoutedEventArgs ea)
        {
            // Work items are added to history before the URI operation runs, so they appear there
            // even if opening later fails. A null or empty list falls through to return null.
            if ((Command == ScmWorkItemCommands.OpenWorkItem) || (Command == ScmWorkItemCommands.OpenWorkItems))
            {
                if ((workItemDataList != null) && (workItemDataList.Count != 0))
                {
                    AddWorkItemsToHistory(workItemDataList);
                    return new CreateWorkItemURIOperation(workItemDataList);
                }
            }
            else if (Command == ScmWorkItemCommands.AssociateWorkItem)
            {
                List<WorkItemSummary> workItemSummaryList = null;

                //Get ProjAreaWorkingCopy of the target WorkSpaceComponent                
                ProjectAreaWorkingCopy projAreaWorkingCopy = null;
                WorkItemSelectionDialog workItemSelectionDlg = null;
                // The assignment inside the condition looks up the project area that owns the
                // target workspace. If there is no workspace ID or no owner is found, the dialog
                // is scoped to the repository instead.
                if (targetWorkspaceItemID != null && (projAreaWorkingCopy = ScmWorkItemUtil.GetOwnerProjectArea(repositoryURL, targetWorkspaceItemID, null)) != null)
                {
                    //call show dialog with targetProjAreaWorkingCopy
                    workItemSelectionDlg = new WorkItemSelectionDialog(ParentControl, projAreaWorkingCopy, true);
                }
                else
                {
                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
                    workItemSelectionDlg = new WorkItemSelectionDialog(ParentControl, repo, true);
                }

                WPFUtil.ShowModalDialog(workItemSelectionDlg);
                // DialogResult is a nullable bool, and only an explicit true reads the selection.
                // Closing the window leaves the list null, and the method returns null.
                if (workItemSelectionDlg.DialogResult != null && (bool)workItemSelectionDlg.DialogResult)
                {
                    workItemSummaryList = workItemSelectionDlg.GetResults();
                }

                // An empty selection is treated the same as a cancel, and no operation is created.
                if (workItemSummaryList != null && workItemSummaryList.Count > 0)
                {
                    //Add Workitems to History
                    ScmWorkItemUtil.AddWorkItemsToHistory(ParentControl, workItemSummaryList, repositoryURL);

                    //Associate Workitems to changesets
                    return new AddWorkItemsOperation(changeSetDataList, workItemSummaryList);
                }
            }
            else if (Command == ScmWorkItemCommands.RemoveWorkItem)
            {
                // ConfirmWorkItems shows an info message and returns false when no selected change
                // set has work items, which ends the command with no operation.
                if (ConfirmWorkItems(changeSetDataList, ScmWorkItemCommands.RemoveWorkItem.Name))
                {
                    // With the dialog, only the checked IDs are removed. Without it, in the
                    // Navigator context, one yes/no prompt comes before an operation that is given
                    // no ID list.
                    if (showRemoveWISelDialog)
                    {
                        List<string> workitemLst;
                        // GetWorkItemsToRemove returns false on cancel or when nothing is checked,
                        // so no operation is created.
                        if (GetWorkItemsToRemove(changeSetDataList, out workitemLst))
                        {
                            return new RemoveWorkItemsOperation(changeSetDataList, workitemLst);
                        }

                    }
                    else
                    {
                        if (ConfirmRemoveOnce())
                        {
                            return new RemoveWorkItemsOperation(changeSetDataList);
                        }
                    }
                }
            }
            else if (Command == ScmWorkItemCommands.QuickEditWorkItem)
            {
                ProjectAreaWorkingCopy projAreaWorkingCopy = null;
                ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);

                try
                {
                    if (ConfirmWorkItems(changeSetDataList, ScmWorkItemCommands.QuickEditWorkItem.Name))
                    {
                        // Passing showRemoveWISelDialog means the Navigator context edits every
                        // associated work item without asking. Elsewhere the user picks them, and
                        // a cancel yields null so no editor opens.
                        List<string> workItemLst = GetWorkItems(changeSetDataList, showRemoveWISelDialog);
                        // Only the first connected project area is used as the editing context for
                        // every work item. When none is found, no editor opens, but the items are
                        // still recorded in history.
                        List<ProjectAreaWorkingCopy> projWorkingCopyList = ProjectAreaPicker.GetAllConnectedProjectAreas(repo, false);
                        if (projWorkingCopyList != null && projWorkingCopyList.Count > 0)
                        {
                            projAreaWorkingCopy = projWorkingCopyList[0];
                        }

                        if (workItemLst != null && workItemLst.Count != 0)
                        {
                            foreach (string workItemId in workItemLst)
                            {
                                if (projAreaWorkingCopy != null)
                                {
                                    LightweightWorkItemEditorContext lightweightWorkItemEditorContext = new LightweightWorkItemEditorContext(workItemId, projAreaWorkingCopy);

                                    LightweightWorkItemEditorDialog lightweightWorkItemEditorDialog = new LightweightWorkItemEditorDialog(this.ParentControl, lightweightWorkItemEditorContext);
                                    // Show is non-modal, so one editor window opens per work item
                                    // and the loop continues without waiting for any of them.
                                    lightweightWorkItemEditorDialog.Show();
                                }
                            }
                            AddWorkItemsToHistory(changeSetDataList, workItemLst);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures here are only traced, and the branch still returns null.
                    RTCTrace.Msg(TraceLevel.Warning, "Error responding to QuickEditWorkItem CreateOperation" + ex.Message);
                }
            }

            // Null covers cancellation, nothing selected, an unmatched command, and quick edit,
            // which does its work directly above.
            return null;
        }

        /// <summary>
        /// Records each opened work item in history by raising an add-to-history event on the
        /// shared mediator. The repository comes from the handler's URL when that is set. Otherwise
        /// each item's URL is validated until a repository is obtained, and that repository is
        /// reused for the remaining items.
        /// </summary>
        private void AddWorkItemsToHistory(List<WorkItemData> workItemList)
        {
            
            ITeamRepository repo = null;
            if(repositoryURL != null )
            {
                repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
            }
            
            if (workItemList != null && workItemList.Count > 0)
            {                
                foreach (WorkItemData workItem in workItemList)
                {
                    // Each item has its own try, so a label whose prefix is not an integer (which
                    // makes Int32.Parse throw) skips only that item.
                    try
                    {
                        if (workItem.WorkItemSyncDTO != null)
                        {

                            // A label such as "42: Fix build" gives the summary " Fix build", with
                            // its leading space kept, and the number 42. A label without a colon
                            // gives the whole label and 0.
                            String workItemSummary = GetSummaryfromLabel(workItem.WorkItemSyncDTO.Label);
                            String workItemId = workItem.WorkItemSyncDTO.WorkItemItemId;

                            int workItemNo = GetIdfromLabel(workItem.WorkItemSyncDTO.Label);

                            if (repo == null)
                            {
                                repo = RepositoryConnectionUtils.ValidateRepositoryConnection(ParentControl, workItem .RepositoryURL);
                            }
                            if (repo != null)
                            {
                                WorkItemHistoryWrapper wrapper = new WorkItemHistoryWrapper(workItem.RepositoryURL, workItemId, workItemSummary, workItemNo, repo);
                                WorkItemEventMediator.DefaultInstance.RaiseOnAddtoWorkItemHistoryEvent(wrapper, new EventArgs());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RTCTrace.Msg(TraceLevel.Error, "Error responding to AddWorkItemsToHistory" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the overload above, but is driven by the IDs chosen for quick edit. Each
        /// change set's work items are matched against workItemList, so an item linked to two
        /// selected change sets raises the history event twice.
        /// </summary>
        private void AddWorkItemsToHistory(List<ChangeSetData> changeSetDataList, List<string> workItemList)
        {
            ITeamRepository repo = null;
            if (repositoryURL != null)
            {
                repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
            }

            if (changeSetDataList != null && changeSetDataList.Count > 0)
            {
                foreach (ChangeSetData changeSetData in changeSetDataList)
                {
                    try
                    {
                        // Only WorkItems is searched here, so change sets that carry only
                        // ReasonDTOs add nothing to history.
                        if (changeSetData.WorkItems != null)
                        {
                            foreach (WorkItemSyncDTO workItem in changeSetData.WorkItems)
                            {
                                // List.Contains is a linear scan, so the cost grows with the
                                // number of chosen IDs times the number of associated work items.
                                if (workItemList.Contains(workItem.WorkItemItemId))
                                {
                                    String workItemSummary = GetSummaryfromLabel(workItem.Label);

                                    int workItemNo = GetIdfromLabel(workItem.Label);

                                    if (repo == null)
                                    {
                                        repo = RepositoryConnectionUtils.ValidateRepositoryConnection(ParentControl, changeSetData.RepositoryURL);
                                    }
                                    if (repo != null)
                                    {
                                        WorkItemHistoryWrapper wrapper = new WorkItemHistoryWrapper(changeSetData.RepositoryURL, workItem.WorkItemItemId, workItemSummary, workItemNo, repo);
                                        WorkItemEventMediator.DefaultInstance.RaiseOnAddtoWorkItemHistoryEvent(wrapper, new EventArgs());
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RTCTrace.Msg(TraceLevel.Error, "Error responding to AddWorkItemsToHistory" + ex.Message);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the distinct work items of all change sets, lets the user check which ones to
        /// remove, and returns their IDs through the out list. The out list is always assigned,
        /// even when the result is false. True means at least one item was checked and the dialog
        /// was confirmed.
        /// </summary>
        private static bool GetWorkItemsToRemove(ICollection<ChangeSetData> changeSetDataList, out List<string> workitemsToRemove )
        {
            workitemsToRemove = new List<string>();

            if (changeSetDataList != null && changeSetDataList.Count > 0)
            {
                //WIs are stored with ID as key to prevent duplicate WorkItems in Dialog (in the case of same workitems are associated with multiple changeset).
                Hashtable workitemSet = new Hashtable();
                
                foreach (ChangeSetData changeSetData in changeSetDataList)
                {
                    if (changeSetData.WorkItems != null)
                    {
                        foreach (WorkItemSyncDTO workItem in changeSetData.WorkItems)
                        {
                            // The first occurrence wins, so a work item seen again through another
                            // change set keeps its earlier label.
                            if (!workitemSet.ContainsKey(workItem.WorkItemItemId))
                            {
                                workitemSet[workItem.WorkItemItemId] = new WorkitemInfo(workItem.WorkItemItemId, workItem.Label);
                            }
                            
                        }
                    }

                    else if (changeSetData.ReasonDTOs != null)
                    {
                        foreach (ReasonDTO reasonDTO in changeSetData.ReasonDTOs)
                        {
                            if (!workitemSet.ContainsKey(reasonDTO.Location))
                            {
                                workitemSet[reasonDTO.Location] = new WorkitemInfo(reasonDTO.Location, System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(reasonDTO.Label)));
                            }
                        }
                    }
                }

                // Hashtable enumeration order is unspecified, so the dialog lists the items in no
                // guaranteed order.
                WorkitemInfo[] values = new WorkitemInfo[workitemSet.Values.Count];
                workitemSet.Values.CopyTo(values, 0);

                CheckedListSelectionDialog dialog = new CheckedListSelectionDialog(null, com.ibm.team.filesystem.changeset.ResourceUtil.RemoveWorkItems, com.ibm.team.filesystem.changeset.ResourceUtil.SelectWorkitems, values);

                WPFUtil.ShowModalDialog(dialog);
                if (dialog.DialogResult != null && (bool)dialog.DialogResult)
                {
                    Object[] selectedItems = dialog.GetSelectedItems();
                    if (selectedItems != null)
                    {
                        for (int i = 0; i < selectedItems.Length; i++)
                        {
                            // Only WorkitemInfo entries are taken, and any other selected object
                            // is ignored.
                            if (selectedItems[i] is WorkitemInfo)
                            {
                                workitemsToRemove.Add(((WorkitemInfo)selectedItems[i]).ID);
                            }
                        }
                    }
                    if (workitemsToRemove.Count > 0)
                    {
                        return true;
                    }
                }
            }

            // Reached for a null or empty list, a cancelled dialog, or a confirmed dialog with
            // nothing checked.
            return false;
        }

        /// <summary>
        /// Returns the distinct work-item IDs of the change sets in first-seen order. When
        /// isShowDlgOptionOn is false, it returns all of them at once. Otherwise it shows a checked
        /// dialog and returns the checked IDs, or an empty list if none are checked.
        /// </summary>
        private static List<string> GetWorkItems(ICollection<ChangeSetData> changeSetDataList, bool isShowDlgOptionOn)
        {
            //WIs are stored with ID as key to prevent duplicate WorkItems in Dialog (in the case of same workitems are associated with multiple changeset).
            List<string> workitemIdList = new List<string>() ;
            WorkitemInfo tempInfo = null;

            if (changeSetDataList != null && changeSetDataList.Count > 0)
            {
                Hashtable workitemSet = new Hashtable();
                foreach (ChangeSetData changeSetData in changeSetDataList)
                {
                    if (changeSetData.WorkItems != null)
                    {
                        foreach (WorkItemSyncDTO workItem in changeSetData.WorkItems)
                        {
                            if (!workitemSet.ContainsKey(workItem.WorkItemItemId))
                            {
                                tempInfo = new WorkitemInfo(workItem.WorkItemItemId, workItem.Label);
                                workitemSet[workItem.WorkItemItemId] = tempInfo;
                                workitemIdList.Add(tempInfo.ID);
                            }
                        }
                    }
                    else if (changeSetData.ReasonDTOs != null)
                    {
                        foreach (ReasonDTO reasonDTO in changeSetData.ReasonDTOs)
                        {
                            if (!workitemSet.ContainsKey(reasonDTO.Location))
                            {
                                // Unlike GetWorkItemsToRemove, this passes the reason label
                                // unconverted, and the caller uses only the ID.
                                tempInfo = new WorkitemInfo(reasonDTO.Location, reasonDTO.Label);
                                workitemSet[reasonDTO.Location] = tempInfo;
                                workitemIdList.Add(tempInfo.ID);
                            }

                        }
                    }
                }

                WorkitemInfo[] values = new WorkitemInfo[workitemSet.Values.Count];
                workitemSet.Values.CopyTo(values, 0);

                if (!isShowDlgOptionOn)
                {
                    return workitemIdList;
                }
                else
                {
                    // The IDs collected above are discarded, so the list holds only the IDs the
                    // user checks.
                    workitemIdList.Clear();
                }

                CheckedListSelectionDialog dialog = new CheckedListSelectionDialog(null, com.ibm.team.workitem.ui.utils.ResourceUtil.QuickEditWorkItem_Menu, com.ibm.team.workitem.ui.utils.ResourceUtil.SelectWorkItems, values);

                WPFUtil.ShowModalDialog(dialog);
                if (dialog.DialogResult != null && (bool)dialog.DialogResult)
                {
                    Object[] selectedItems = dialog.GetSelectedItems();
                    if (selectedItems != null)
                    {
                        for (int i = 0; i < selectedItems.Length; i++)
                        {
                            if (selectedItems[i] is WorkitemInfo)
                            {
                                workitemIdList.Add(((WorkitemInfo)selectedItems[i]).ID);
                            }
                        }
                    }
                    return workitemIdList;
                }
            }

            // Reached for a null or empty change-set list or a cancelled dialog. The quick-edit
            // caller treats null as nothing to edit.
            return null;
        }

        /// <summary>
        /// Returns true as soon as any change set reports HasWorkItems. When none do, including for
        /// an empty list, it shows an info message titled for remove or quick edit according to
        /// commandName and returns false. Any other command name returns false without a message.
        /// </summary>
        private bool ConfirmWorkItems(List<ChangeSetData> changeSetList, string commandName)
        {
            //confirm existence of work items in changeset(s)
            bool changeSetHasWorkItems = false;
            foreach (ChangeSetData data in changeSetList)
            {
                if (data.HasWorkItems)
                {
                    changeSetHasWorkItems = true;
                    break;
                }
            }

            if (!changeSetHasWorkItems)
            {
                if (commandName == ScmWorkItemCommands.RemoveWorkItem.Name)
                {
                    MessageDialog.Info(com.ibm.team.filesystem.ui.util.ResourceUtil.RemoveWorkItems, com.ibm.team.filesystem.ui.util.ResourceUtil.NoWorkItemsInChangeSets);
                }
                else if (commandName == ScmWorkItemCommands.QuickEditWorkItem.Name)
                {
                    MessageDialog.Info(com.ibm.team.workitem.ui.utils.ResourceUtil.QuickEditWorkItem_Menu, com.ibm.team.filesystem.ui.util.ResourceUtil.NoWorkItemsInChangeSets);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks a single yes/no question with No as the default, so only an explicit Yes lets the
        /// removal of all work items go ahead.
        /// </summary>
        private bool ConfirmRemoveOnce()
        {
            MessageBoxResult mbresult = MessageDialog.YesNo(ActionTitle, com.ibm.team.filesystem.ui.util.ResourceUtil.RemoveWorkItemsWarning, MessageBoxResult.No);
            if (mbresult == MessageBoxResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only associate and remove change the links between change sets and work items, so only
        /// these two trigger a refresh.
        /// </summary>
        private bool ShouldRaiseRefreshEvent()
        {
            if (Command == ScmWorkItemCommands.AssociateWorkItem || Command == ScmWorkItemCommands.RemoveWorkItem)
            {
                return true;
            }
            return false;
        }

        private void RaiseRefreshEvent()
        {
            if (ShouldRaiseRefreshEvent())
            {
                // The refresh event carries the command, the repository URL and the item ID of
                // every selected change set, in selection order.
                ScmEventMediator.DefaultInstance.OnChangeSetsRefreshed(Command, repositoryURL, ChangeSetIDLst());
            }
        }

        private List<string> ChangeSetIDLst()
        {
            List<string> changeSetItemIDList = new List<string>();
            if (changeSetDataList != null)
            {
                foreach (ChangeSetData data in changeSetDataList)
                {
                    changeSetItemIDList.Add(data.ChangeSetItemID);
                }
            }

            return changeSetItemIDList;
        }
        
        /// <summary>
        /// Cancelled or failed runs are passed to the base handler unchanged. For a successful
        /// open, the integer IDs resolved by the operation are opened against the handler's
        /// repository. A missing URL is turned into an exception so it reaches the same
        /// error-reporting path. Any other successful operation goes to RaiseRefreshEvent, which
        /// acts only for associate and remove.
        /// </summary>
        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)
        {
            if (cancelled || (error != null))
            {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }

            try
            {
                if ((operation is CreateWorkItemURIOperation))
                {
                    if (!string.IsNullOrEmpty(repositoryURL))
                    {
                        List<int> workItemIds = (operation as CreateWorkItemURIOperation).WorkItemIdList;
                        ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
                        // A null ID list opens nothing and reports nothing.
                        if (workItemIds != null)
                        {
                            WorkItemsUIUtil.OpenWorkItems(ParentControl, workItemIds, repository);
                        }
                    }
                    else
                    {
                        throw new Exception(com.ibm.team.workitem.ui.utils.ResourceUtil.OpenWorkItems);
                    }
                }
                else
                {
                    RaiseRefreshEvent();
                }
            }
            catch (Exception e)
            {
                // Associate and remove report errors with their own messages. Open and every other
                // command share the generic failure text.
                if (Command == ScmWorkItemCommands.AssociateWorkItem)
                {
                    ExceptionHandler.Handle(ParentControl, ActionTitle,
                     com.ibm.team.filesystem.changeset.ResourceUtil.ErrorAssociateWorkItem, e);
                }                
                else if (Command == ScmWorkItemCommands.RemoveWorkItem)
                {
                    ExceptionHandler.Handle(ParentControl, ActionTitle,
                      com.ibm.team.filesystem.changeset.ResourceUtil.ErrorRemoveWorkItem, e);
                }
                else if (Command == ScmWorkItemCommands.OpenWorkItem || Command == ScmWorkItemCommands.OpenWorkItems)
                {
                    ExceptionHandler.Handle(ParentControl, ActionTitle,
                        com.ibm.team.filesystem.ui.util.ResourceUtil.OperationFailedMessage, e);
                }
                else 
                {
                    ExceptionHandler.Handle(ParentControl, ActionTitle,
                        com.ibm.team.filesystem.ui.util.ResourceUtil.OperationFailedMessage, e);
                }                
            }
        }

        /// <summary>
        /// Returns everything after the first colon: "7: Crash on save" gives " Crash on save", and
        /// "a:b:c" gives "b:c". A null, empty or colon-free label is returned unchanged.
        /// </summary>
        private string GetSummaryfromLabel(String label)
        {
            if (!string.IsNullOrEmpty(label))
            {
                if (label.Contains(":"))
                {
                    int strLength = label.IndexOf(":") + 1;
                    int getlength = label.Length - strLength;
                    return label.Substring(strLength, getlength);
                }
            }
            return label;
        }

        /// <summary>
        /// Parses the text before the first colon as an integer, so "7: Crash on save" gives 7.
        /// Without a colon, or for null or empty input, it returns 0. A non-numeric prefix makes
        /// Int32.Parse throw, and the history methods catch that for each item.
        /// </summary>
        private int GetIdfromLabel(String label)
        {
            if (!string.IsNullOrEmpty(label)) 
            {
                if (label.Contains(":"))
                {
                    String workitemId = label.Substring(0, label.IndexOf(":"));
                    return Int32.Parse(workitemId);
                }
            }
            return 0;
        }
    }
}
