using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;
using System.Drawing;
using System.Windows.Threading;
using System.Threading;

using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.apt.rest.vsclient;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui;

using com.ibm.team.plans.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.editors.overview;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.workitem.ui.workitemhistory.events;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using com.ibm.team.workitem.common.model;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;
namespace com.ibm.team.workitem.ui.editors.openworkitem
{
    public class OpenWorkItemEditViewController : RtcEditViewController
    {
        ///<summary>
        /// data pertaining to work item editor
        ///</summary>
        private OpenWorkItemEditorData data;
        private WorkItemCaptionControl captionControl;
        private readonly List<IWorkItemEditorTab> editorTabList = new List<IWorkItemEditorTab>();
        private WorkItemChangeHintControl hintControl;
        private bool unsupportedWorkItem = false;
        internal bool IsOverrideNewFlagTrue = false;

        public OpenWorkItemEditViewController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact) :
            base(parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
            // The mediator is created in the constructor so tabs can subscribe before LayoutEditor
            // builds them.
            AttributePropertyChangedEventMediator = new WorkItemAttributePropertyChangedEventMediator();
            AttributePropertyChangedEventMediator.OnEditorAttributePropertyValueChanged += new EventHandler(AttributePropertyChangedEventMediator_OnEditorAttributePropertyValueChanged);
        }

        /// <summary>
        /// implements the EditorViewController abstract layoutEditor function
        /// </summary>
        protected override void LayoutEditor()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering LayoutEditor");
            hintControl = new WorkItemChangeHintControl();

            // Reset list
            editorTabList.Clear();

            AddCustomComtrolPanel(hintControl);

            // layout editor tabs based on data available
            if (IsNewFlagStatusTrue())
            {
                string typeId = data.TypeId;
                if (data.IsTypeChange) typeId = data.TypeChangedTypeId;
                List<EditorTabPresentationAttribute> tabsList = WorkItemEditorPresentation.DefaultInstance.GetEditorTabsPresentationFields(data.ProjectArea, typeId);
                // A null layout returns early with no tabs, leaving only the hint panel.
                // captionControl may still refer to the control from a previous layout.
                if (tabsList == null) return;
                captionControl = new WorkItemCaptionControl(this);

                // create a caption control and add EVEN IF srouce is null
                captionControl.UpdatePresentationContents(WorkItemEditorPresentation.DefaultInstance.GetEditorHeaderTabPresentationFields(data.ProjectArea, typeId));
                // A hidden caption still exists and is still updated, but it is kept out of
                // editorTabList and is not initialised or enabled with the tabs.
                if (!captionControl.IsHideTabTrue())
                {
                    // create a custom comtrol panel for associations
                    AddCustomInfoPanel(captionControl);
                    editorTabList.Add(captionControl);
                }

                // iterate through tab information from Lom file
                foreach (EditorTabPresentationAttribute tabPresentationAttribute in tabsList)
                {
                    // create workitemtab based on tablayoutindentifier
                    IWorkItemEditorTab editorTab = CreateWorkItemTab(tabPresentationAttribute.TabLayoutIdentifier,
                        tabPresentationAttribute.TabLabel);
                    if (editorTab != null)
                    {
                        editorTab.UpdatePresentationContents(tabPresentationAttribute);

                        // Check if hiddentab, then display. Else continue
                        if (!editorTab.IsHideTabTrue())
                        {
                            // add the tab and pass on the content
                            AddTab(tabPresentationAttribute.TabLabel, editorTab as FrameworkElement);
                            editorTabList.Add(editorTab);
                        }
                    }
                }
            }
            else if (data.IsTypeChange)
            {
                List<EditorTabPresentationAttribute> tabsList = WorkItemEditorPresentation.DefaultInstance.GetEditorTabsPresentationFields(data.ProjectArea, data.TypeChangedTypeId);
                if (tabsList == null) return;

                captionControl = new WorkItemCaptionControl(this);
                captionControl.UpdatePresentationContents(WorkItemEditorPresentation.DefaultInstance.GetEditorHeaderTabPresentationFields(data.ProjectArea, data.TypeChangedTypeId));
                if (!captionControl.IsHideTabTrue())
                {
                    // create a custom comtrol panel for associations
                    AddCustomInfoPanel(captionControl);
                    editorTabList.Add(captionControl);
                }

                // iterate through tab information from Lom file
                foreach (EditorTabPresentationAttribute tabPresentationAttribute in tabsList)
                {
                    // create workitemtab based on tablayoutindentifier
                    IWorkItemEditorTab editorTab = CreateWorkItemTab(tabPresentationAttribute.TabLayoutIdentifier,
                        tabPresentationAttribute.TabLabel);
                    if (editorTab != null)
                    {
                        editorTab.UpdatePresentationContents(tabPresentationAttribute);

                        // Check if hiddentab, then display. Else continue
                        if (!editorTab.IsHideTabTrue())
                        {
                            // add the tab and pass on the content
                            AddTab(tabPresentationAttribute.TabLabel, editorTab as FrameworkElement);
                            editorTabList.Add(editorTab);
                        }
                    }
                }
            }
            else
            {
                List<EditorTabPresentationAttribute> tabsList = WorkItemEditorPresentation.DefaultInstance.GetEditorTabsPresentationFields(data.ItemId, data.Repository);
                if (tabsList == null) return;
                captionControl = new WorkItemCaptionControl(this);

                captionControl.UpdatePresentationContents(WorkItemEditorPresentation.DefaultInstance.GetEditorHeaderTabPresentationFields(data.ItemId, data.Repository));

                if (!captionControl.IsHideTabTrue())
                {
                    // create a custom comtrol panel for associations
                    AddCustomInfoPanel(captionControl);
                    editorTabList.Add(captionControl);
                }

                // iterate through tab information from Lom file
                foreach (EditorTabPresentationAttribute tabPresentationAttribute in tabsList)
                {
                    // create workitemtab based on tablayoutindentifier
                    IWorkItemEditorTab editorTab = CreateWorkItemTab(tabPresentationAttribute.TabLayoutIdentifier,
                        tabPresentationAttribute.TabLabel);

                    if (editorTab != null)
                    {
                        editorTab.UpdatePresentationContents(tabPresentationAttribute);
                        // Check if hiddentab, then display. Else continue
                        if (!editorTab.IsHideTabTrue())
                        {
                            // add the tab and pass on the content
                            AddTab(tabPresentationAttribute.TabLabel, editorTab as FrameworkElement);
                            editorTabList.Add(editorTab);
                        }

                        // Collect rich text hover link data, if any, from presentation
                        CollectRichHoverLinks(data, tabPresentationAttribute);

                        // HasUnsupportedControls is checked again after the presentation has been
                        // applied. In the other branches only the check inside CreateWorkItemTab
                        // applies.
                        if (editorTab.HasUnsupportedControls)
                        {
                            unsupportedWorkItem = true;
                        }
                    }
                }
            }
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting LayoutEditor");
        }

        /// <summary>
        /// Collects Rich Hover Link data, if any, from presentation
        /// </summary>
        /// <param name="editorData">Work Item Editor Data</param>
        /// <param name="tabPresentationAttribute">Editor Tab Presentation Attribute</param>
        private void CollectRichHoverLinks(OpenWorkItemEditorData editorData, EditorTabPresentationAttribute tabPresentationAttribute)
        {
            if ((null != tabPresentationAttribute) && (null != tabPresentationAttribute.SectionPresentationList))
            {
                foreach (EditorSectionPresentationAttribute presAttr in tabPresentationAttribute.SectionPresentationList)
                {
                    if (null != presAttr.SectionAttributes)
                    {
                        foreach (DetailsAttribute detailsAttri in presAttr.SectionAttributes)
                        {
                            // Only static rich text presentations carry the "richText" property
                            // that hover links are read from.
                            if (detailsAttri.PresentationId.Equals("com.ibm.team.workitem.kind.staticRichText"))
                            {
                                // Add rich hover links from this text
                                EditorWorkItemUtils.FillInRichHoverLinkDetails(editorData, detailsAttri.GetProperty("richText"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// runs when a refresh occurs
        /// </summary>
        protected override void InitializeBeforeLoad()
        {
            // hide an existing hints
            if(hintControl != null)
            {
                hintControl.HideHint();
            }

            // On refresh the tabs are disabled until DisplayInitialEditData enables and
            // reinitialises them with the new data.
            foreach (IWorkItemEditorTab tab in editorTabList)
            {
                tab.DisableEditorTab();
            }
        }

        /// <summary>
        /// returns the state id of the work item
        /// </summary>
        /// <returns></returns>
        public override String GetStateID()
        {
            return data == null ? null : data.StateId;
        }

        /// <summary>
        /// implements the EditorViewController abstract fetchViewData function
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="monitor"></param>
        /// <returns></returns>
        protected override object FetchEditDataOperation(object arg, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering FetchEditDataOperation");
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);

            // clear any old data in editor data
            data.ClearAllMapData();
            try
            {
                // New items use the project area and the type, preferring TypeChangedTypeId when a
                // type change is pending. Existing items are loaded by ItemId.
                if (IsNewFlagStatusTrue())
                {
                    string typeId = data.TypeId;
                    if (data.IsTypeChange) typeId = data.TypeChangedTypeId;

                    WorkItemEditableProperties workItemEditableProperties = WorkItemClient.DefaultInstance.GetWorkItemEditableProperties(data.ProjectArea, null,
                        typeId, null, new SubProgressMonitor(monitor, 50));
                    if (workItemEditableProperties != null)
                    {
                        UpdateEditorDataEditableProperties(workItemEditableProperties);
                        UpdateEditorDataRequiredProperties(workItemEditableProperties);
                    }

                    ProgressMonitorUtil.CheckCancel(monitor);

                    // set default values for attributes
                    SetDefaultValues(new SubProgressMonitor(monitor, 20));

                    //bug: 205780
                    //fetch the link headers information
                    WorkItemEditorPresentation.DefaultInstance.FetchWorkItemLinkHeaderInformation(data.ProjectArea, false, new SubProgressMonitor(monitor, 30));
                    WorkItemEditorPresentation.DefaultInstance.FetchWorkItemApprovalHeaderInformation(data.ProjectArea, false, new SubProgressMonitor(monitor, 10));
#region Handling Work Item Typechange

                    if (NewFlag)
                    {
                        // A pending type change on a new item shows the chosen type. When no
                        // change is pending but a chosen type is still recorded, the type is
                        // restored from TypeBackUp.
                        if (data.IsTypeChange)
                        {
                            UIItemDTO workItemType = data.TypeChangedType;
                            if (workItemType != null)
                            {
                                System.Uri imageUrl = ImageLocationFetcher.GetImageLocation(workItemType.IconUrl, data.Repository, monitor);
                                data.Type = new WorkItemType(workItemType.Id, workItemType.Label, imageUrl, null);
                            }
                        }
                        else
                        {
                            // Set the Type Backup field
                            if (data.TypeChangedType != null)
                            {
                                UIItemDTO workItemType = data.TypeBackUp;
                                if (workItemType != null)
                                {
                                    System.Uri imageUrl = ImageLocationFetcher.GetImageLocation(workItemType.IconUrl, data.Repository, monitor);
                                    data.Type = new WorkItemType(workItemType.Id, workItemType.Label, imageUrl, null);
                                }
                            }
                        }
                    }
#endregion Handling Work Item Typechange
                    ProgressMonitorUtil.CheckCancel(monitor);
                }
                else
                {
                    // get the presentation
                    if (data.Repository != null && data.ProjectArea != null)
                    {
                        ProjectConfigurationDTO projectConfigurationDTO = PlansClient.DefaultInstance.GetProjectConfiguration
                            (data.Repository, data.ProjectArea.DTO.ItemId, new SubProgressMonitor(monitor, 20));

                        EditorWorkItemUtils.FillInModeDetails(data, projectConfigurationDTO);
                    }

                    monitor.Worked(20);

                    WorkItemEditableProperties workItemEditableProperties = null;
                    // Show	editable	property	values	for	type/state	chosen by	user
                    if (data.IsTypeChange && !IsOverrideNewFlagTrue)
                    {
                        workItemEditableProperties = WorkItemClient.DefaultInstance.GetWorkItemEditableProperties(data.ProjectArea, null, data.TypeChangedTypeId, null, new SubProgressMonitor(monitor, 30));
                    }
                    else
                    {
                        // set editableAttributes in data
                        workItemEditableProperties = WorkItemClient.DefaultInstance.GetWorkItemEditableProperties(data.ItemId, data.Repository, null, null, false, new SubProgressMonitor(monitor, 20));
                    }
                    if (workItemEditableProperties != null)
                    {
                        UpdateEditorDataEditableProperties(workItemEditableProperties);
                        UpdateEditorDataRequiredProperties(workItemEditableProperties);
                    }

                    ProgressMonitorUtil.CheckCancel(monitor);

                    // get the data 
                    WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem(data.ItemId, data.Repository, true, true, true, false,
                        new SubProgressMonitor(monitor, 20));
                    //set attributs to data
                    EditorWorkItemUtils.UpdateAttributesData(data, workItem, new SubProgressMonitor(monitor, 20));

                    // StateId must be set before the caption and later saves. It is the state sent
                    // with the next save of an existing item.
                    data.StateId = workItem.StateId;
                    //update caption control
                    UpdateCaptionTabString();

                    //bug: 205780
                    //fetch the link headers information
                    WorkItemEditorPresentation.DefaultInstance.FetchWorkItemLinkHeaderInformation(data.ProjectArea, false, new SubProgressMonitor(monitor, 10));
                    WorkItemEditorPresentation.DefaultInstance.FetchWorkItemApprovalHeaderInformation(data.ProjectArea, false, new SubProgressMonitor(monitor, 10));

                    //update action and relationships data
                    EditorWorkItemUtils.UpdateWorkItemEditorData(data, workItem, new SubProgressMonitor(monitor, 10));

                    // update history data
                    UpdateHistoryInformation(workItem, new SubProgressMonitor(monitor, 10));

                    // Add rich hover links from this item's text
                    EditorWorkItemUtils.FillInRichHoverLinkDetails(data, new SubProgressMonitor(monitor, 5));

                    ProgressMonitorUtil.CheckCancel(monitor);
                }
                RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting FetchEditDataOperation");
                return null;
            }
            catch (com.ibm.team.repository.TeamRepositoryException exp)
            {
                // run on main UI thread invoker
                if (CurrentDispatcher != null)
                {
                    CurrentDispatcher.Invoke(new ThreadStart(
                        delegate()
                        {
                            ExceptionHandler.HandleException(base.Parent, WorkItemUIResources.LightweightWorkItemCreator_ERROR_LOADING_WORK_ITEM, exp.Message, exp);
                        }), new object[0]);
                }
            }
            finally
            {
                monitor.Done();    
            }
            return null;
        }

        /// <summary>
        /// displayCompleted
        /// </summary>
        protected override void DisplayCompleted()
        {
            // While a type change is pending, the editor stays dirty so the new type is still
            // waiting to be saved. base.DisplayCompleted is skipped in this case.
            if (data.IsTypeChange)
            {
                editor.Dirty = true;
            }
            else
            {
                base.DisplayCompleted();
            }
            // The override only has to last for one layout, fetch and display cycle. It is cleared
            // here so later refreshes go back to following NewFlag.
            IsOverrideNewFlagTrue = false;
        }

        /// <summary>
        /// refresh overridden method
        /// </summary>
        public override void Refresh()
        {
            // Reset the new flag on refresh
            IsOverrideNewFlagTrue = false;
            // IsTypeChange is cleared before HandleTypeChange, so the fetch it starts loads the
            // item's stored type. A refresh during a pending type change therefore drops the
            // unsaved type and rebuilds the tabs for the stored type.
            if (data.IsTypeChange)
            {
                data.IsTypeChange = false;
                HandleTypeChange();
            }
            else
            {
                data.IsTypeChange = false;
                base.Refresh();
            }
        }



        /// <summary>
        /// implements the EditorViewController abstract displayInitialEditData function
        /// </summary>
        protected override void DisplayInitialEditData()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering DisplayInitialEditData");
            // set the data into carbon control
            foreach (IWorkItemEditorTab tab in editorTabList)
            {
                // Tabs are enabled again here because InitializeBeforeLoad or a save disabled
                // them.
                tab.EnableEditorTab();
                tab.InitializeTab(this.data);
            }

            // update caption tab string - Tab Name + Time STamp
            SetCaption(GetCaption());

            // show the hint for unsupported work items
            if (unsupportedWorkItem)
            {
                ShowUnSupportedWorkItemHint();
            }

            // update edit header icon & edit header witn workitem name & display number
            if (!IsNewFlagStatusTrue())
            {
                UpdateEditHeaderIconDisplayInformation();

                // bug 157814- fix the number of times work item is marked as read. This shouldn't happen from work item definition/model .Moved it from history layout to here
                if (data.Repository != null)
                {
                    MarkReadBinding.MarkRead(data.ItemId, data.Repository.ConnectionInfo.RepositoryURI);
                }
            }
            else
            {
                // Only new items use the type name plus creation time stamp as their header.
                // Existing items use the type label and number from
                // UpdateEditHeaderIconDisplayInformation.
                if (NewFlag && data.Type != null)
                {
                    string tabslabel = string.Format(WorkItemUIResources.Editor_Tab_TypeCaption_Format, data.Type.DisplayName, data.NewWorkItemTimeStampCaption);
                    SetEditHeader(tabslabel);

                    // Path to image file
                    SetItemIcon(data.Type.IconURL);
                }
            }
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting DisplayInitialEditData");
        }

        /// <summary>
        /// returns the caption for this tab
        /// </summary>
        /// <returns></returns>
        public override String GetCaption()
        {
            // A null caption string means the item is not loaded yet, or its id or summary could
            // not be read.
            return data.CaptionTabString == null ? WorkItemUIResources.LightweightWorkItemEditor_STATUS_LOADING : data.CaptionTabString;
        }

        protected override object RunSaveOperation(object arg, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering RunSaveOperation");
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.LighweightWorkItemCreator_SAVING_WORK_ITEM_PROGRESS, 300);

            try
            {
                // disable editor tab.
                foreach (IWorkItemEditorTab editorTab in editorTabList)
                {
                    editorTab.DisableEditorTab();
                }

                // fetch changed data from all editors tabs
                foreach (IWorkItemEditorTab editorTab in editorTabList)
                {
                    editorTab.FetchSaveDataFromWidgets();
                }

                // load data into parameter arrays
                if (NewFlag)
                {
                    //Create the data for save

                    //new data
                    List<string> workItemAttributesSaveNewList = new List<string>();
                    List<string> workItemAttributesSaveNewValuesList = new List<string>();
                    List<string> workItemLinksSaveList = new List<string>();
                    List<string> workItemApprovalsSaveList = new List<string>();

                    foreach (IWorkItemEditorTab editorTab in editorTabList)
                    {
                        Dictionary<string, string> dictionary;

                        // Set Attributes for Saving
                        if (editorTab.GetSaveAttributeData(out dictionary))
                        {
                            Dictionary<string, string>.KeyCollection keyic = dictionary.Keys;
                            foreach (string key in keyic)
                            {
                                //Just push all new attributes
                                workItemAttributesSaveNewList.Add(key);
                                workItemAttributesSaveNewValuesList.Add(dictionary[key]);
                            }
                            // Validation runs only after this tab's values have been copied into
                            // the lists. One failing tab aborts the whole save and returns null
                            // before any server call.
                            if (!ValidateAttributeValues(dictionary))
                            {
                                // If attachment size limit was exceeded then, don't proceed with saving.
                                return null;
                            }
                        }

                        // Set Links for saving
                        string[] linkdata;
                        // This is an else-if, so a tab that supplies link data is never asked for
                        // approval data. Each tab contributes links or approvals, not both.
                        if (editorTab.GetSaveLinkData(out linkdata))
                        {
                            workItemLinksSaveList.AddRange(linkdata);
                        }
                        // Else Set Approvals for saving
                        else if (editorTab.GetSaveApprovalData(out linkdata))
                        {
                            workItemApprovalsSaveList.AddRange(linkdata);
                        }
                    }

                    // let the data widget push their information

                    // get the links data from the Data
                    string[] newLinkTreeData = data.GetlinkDatainSaveFormat();
                    if (newLinkTreeData != null && newLinkTreeData.Length > 0)
                    {
                        workItemLinksSaveList.AddRange(newLinkTreeData);
                    }

                    // convert them to serializable
                    String[] workItemAttributesSaveNew = workItemAttributesSaveNewList.ToArray();
                    String[] workItemAttributesSaveNewValues = workItemAttributesSaveNewValuesList.ToArray();
                    String[] newWorkItemLinksSave = workItemLinksSaveList.ToArray();
                    String[] newWorkItemApprovalsSave = workItemApprovalsSaveList.ToArray();

                    ProgressMonitorUtil.CheckCancel(monitor);

                    // get the workItemType
                    string workItemType = data.TypeId;
                    if (data.IsTypeChange) workItemType = data.TypeChangedTypeId;

                    // add the additional save params
                    string[] parameters = null;
                    if (!string.IsNullOrEmpty(data.AdditionalSaveParams))
                    {
                        // The extended rich text flag is always sent, and always last. Any
                        // AdditionalSaveParams value goes in front of it as a single extra entry.
                        parameters = new string[2];
                        parameters[0] = data.AdditionalSaveParams;
                        parameters[1] = "com.ibm.team.workitem.common.internal.updateExtendedRichText";
                    }
                    else
                    {
                        parameters = new string[1];
                        parameters[0] = "com.ibm.team.workitem.common.internal.updateExtendedRichText";
                    }

                    // call save!!
                    OperationReportDTO operationReport = WorkItemClient.DefaultInstance.SaveWorkItem(data.ProjectArea,
                        workItemType, data.ItemId,
                        workItemAttributesSaveNew, workItemAttributesSaveNewValues,
                        parameters,
                        workItemApprovals: newWorkItemApprovalsSave, workItemLinks: newWorkItemLinksSave, internalState: null, monitor: new SubProgressMonitor(monitor, 200));

                    ProgressMonitorUtil.CheckCancel(monitor);

                    // if save is okay, then should update button bar to correct state
                    // update editor data with post save information
                    if (operationReport.Severity == LightweightWorkItemEditorConstants.OK)
                    {
                        // The server assigns the saved item's id and state. They replace the
                        // template id from SetDefaultValues so the refetch and later saves address
                        // the stored item.
                        data.ItemId = operationReport.WorkItem.ItemId;
                        data.StateId = operationReport.WorkItem.StateId;
                        UpdateEditorDataProperties(new SubProgressMonitor(monitor, 100));
                    }

                    RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting RunSaveOperation");
                    return operationReport;
                }

                List<string> workItemAttributesSaveList = new List<string>();
                List<string> workItemAttributesSaveValuesList = new List<string>();
                List<string> workItemLinkTreeSaveList = new List<string>();
                List<string> workItemApprovalSaveList = new List<string>();

                foreach (IWorkItemEditorTab editorTab in editorTabList)
                {
                    Dictionary<string, string> dictionary;
                    // Set Attributes for Saving
                    if (editorTab.GetSaveAttributeData(out dictionary))
                    {
                        Dictionary<string, string>.KeyCollection keyic = dictionary.Keys;
                        foreach (string key in keyic)
                        {
                            //Push only valid attributes
                            if (!IWorkItem.ShouldIgnoreProperty(key))
                            {
                                workItemAttributesSaveList.Add(key);
                                workItemAttributesSaveValuesList.Add(dictionary[key]);
                            }
                        }
                        // As in the new-item path, one tab whose description is too large stops
                        // the save. No partial save is sent.
                        if (!ValidateAttributeValues(dictionary))
                        {
                            // If attachment size limit was exceeded then, don't proceed with saving.
                            return null;
                        }
                    }

                    // Set Links for saving
                    string[] linkdata;
                    // As in the new-item branch, link data takes precedence and approval data is
                    // read only from tabs that return no links.
                    if (editorTab.GetSaveLinkData(out linkdata))
                    {
                        workItemLinkTreeSaveList.AddRange(linkdata);
                    }
                    // Else Set Approvals for saving
                    else if (editorTab.GetSaveApprovalData(out linkdata))
                    {
                        workItemApprovalSaveList.AddRange(linkdata);
                    }
                }

                // get the links data from the Data
                string[] linkTreeData = data.GetlinkDatainSaveFormat();
                if (linkTreeData != null && linkTreeData.Length > 0)
                {
                    workItemLinkTreeSaveList.AddRange(linkTreeData);
                }

                // also get the data from caption control
                Dictionary<string, string> captionData;
                // The caption control is read even when it is hidden. It is then not in
                // editorTabList, but its field is still set by LayoutEditor.
                captionControl.GetSaveAttributeData(out captionData);

                String[] workItemAttributesSave = workItemAttributesSaveList.ToArray();
                String[] workItemAttributesSaveValues = workItemAttributesSaveValuesList.ToArray();
                String stateID = data.StateId;
                // When the caption reports a state change, its data must contain "internalState".
                // The indexer throws KeyNotFoundException if it is missing. With no state change,
                // null is sent so the server keeps the current state.
                String stateTransition = (captionControl.IsStateChanged) ? captionData["internalState"] : null;
                String[] workItemLinksSave = workItemLinkTreeSaveList.ToArray();
                String[] workItemApprovalsSave = workItemApprovalSaveList.ToArray();

                // add the additional save params
                string[] parameters1 = null;
                // The same parameter layout is used for existing items: AdditionalSaveParams first
                // if set, then the extended rich text flag.
                if (!string.IsNullOrEmpty(data.AdditionalSaveParams))
                {
                    parameters1 = new string[2];
                    parameters1[0] = data.AdditionalSaveParams;
                    parameters1[1] = "com.ibm.team.workitem.common.internal.updateExtendedRichText";
                }
                else
                {
                    parameters1 = new string[1];
                    parameters1[0] = "com.ibm.team.workitem.common.internal.updateExtendedRichText";
                }

                OperationReportDTO saveReportDTO = WorkItemClient.DefaultInstance.SaveWorkItem(data.ItemId, stateID,
                    data.Repository,
                    workItemAttributesSave, workItemAttributesSaveValues,
                    parameters1,
                    workItemApprovals: workItemApprovalsSave, workItemLinks: workItemLinksSave, internalState: stateTransition,
                    monitor: new SubProgressMonitor(monitor, 200));

                //// if save is okay, then should update button bar to correct state
                // update editor data with post save information
                if (saveReportDTO.Severity == LightweightWorkItemEditorConstants.OK)
                {
                    UpdateEditorDataProperties(new SubProgressMonitor(monitor, 100));
                }

                RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting RunSaveOperation");
                return saveReportDTO;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// invokes the DoPostSave method in the save outer class
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="result"></param>
        /// <param name="isCancelled"></param>
        /// <param name="error"></param>
        protected override void DoPostSave(object arg, object result, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering DoPostSave");
            // if save was cancelled, skip this operation
            if (isCancelled)
            {
                // A cancelled save only re-enables the tabs. The dirty flag and hint are left as
                // they were.
                EnableAllTabs();
                return;
            }
            // hides the hint control
            try
            {
                if (hintControl != null)
                {
                    hintControl.HideHint();
                }

                OperationReportDTO saveReport = result as OperationReportDTO;

                // handle incase of an error
                if (error != null)
                {
                    // On every failure path the editor is marked dirty and the tabs are
                    // re-enabled. This keeps the user's edits, which were disabled at the start of
                    // RunSaveOperation, available to retry.
                    editor.Dirty = true;

                    if (error is AuthenticationRequiredException)
                    {
                        MessageDialog.Error(WorkItemUIResources.ERROR_SAVING_WORK_ITEM,
                                    new MessageDetails(
                                        WorkItemUIResources.REPOSITORY_NULL,
                                        WorkItemUIResources.REPOSITORY_NULL_MessageId,
                                        WorkItemUIResources.REPOSITORY_NULL_UserAction,
                                        WorkItemUIResources.REPOSITORY_NULL_UserExplanation));
                    }
                    else
                    {
                        // show the exception message
                        ExceptionHandler.Handle(WorkItemUIResources.LightweightWorkItemEditor_SAVE_WORK_ITEM,
                            error.InnerException != null ? error.InnerException.Message : WorkItemUIResources.LightweightWorkItemEditor_ERROR_SAVING_ATTRIBUTES, error);
                    }

                    // enable the widgets
                    EnableAllTabs();
                    return;
                }
                else if (saveReport != null && saveReport.Severity == LightweightWorkItemEditorConstants.ERROR)
                {
                    editor.Dirty = true;

                    // show a different UI if the error is of duplicate
                    if (saveReport.Infos != null && (saveReport.Infos.Length == 1) && (saveReport.Infos[0].CauseStatusCode == 70000))
                    {
                        ShowResolveDuplicateHint(saveReport.Infos[0].Description, saveReport.Infos[0].Summary);
                    }
                    else
                    {
                        // report an error
                        GenericOperation operation = new GenericOperation(string.Empty, com.ibm.team.foundation.core.data.Severity.ERROR, saveReport.OperationName);

                        SubOperationData subData = new SubOperationData(string.Empty);
                        subData.Problem = saveReport.Message;
                        subData.Message = saveReport.OperationName;

                        // Every info description goes on its own line of the reason. With no
                        // infos, the reason is left unset.
                        if (saveReport.Infos != null && saveReport.Infos.Length > 0)
                        {
                            StringBuilder reason = new StringBuilder();
                            foreach (var reportInfo in saveReport.Infos)
                            {
                                reason.AppendLine(reportInfo.Description);
                            }
                            subData.Reason = reason.ToString();
                        }
                        operation.AddAdvise(subData);
                        CoreEventsMediator.DefaultInstance.OnNewOperationAdvise(new GenericOperation[]{ operation });
                    }

                    // enable all the widgets
                    EnableAllTabs();
                    return;
                }
                else
                {
                    // enable editor tab and update tab contents from data
                    if (saveReport != null)
                    {
                        foreach (IWorkItemEditorTab editorTab in this.editorTabList)
                        {
                            editorTab.EnableEditorTab();
                            // update the view data to everyone
                            editorTab.UpdateTabContents(data);
                        }

                        // The saved item's id becomes the edited artifact id, which matters for a
                        // new item that had none before.
                        EditedArtifactId = data.ItemId;
                        editor.Dirty = false;

                        // update caption tab string - Tab Name + Time STamp
                        SetCaption(GetCaption());

                        // update the wrapper
                        String strWID = (data.GetworkItemAttributeValue("id") as UIItemDTO).Label;
                        // Int32.Parse throws for a missing or non-numeric id. The outer catch then
                        // only logs it, and the history, header and type-change steps below are
                        // skipped.
                        Int32 WID = Int32.Parse(strWID);
                        String WISummary = (data.GetworkItemAttributeValue("summary") as ContentDTO).Content;

                        WorkItemHistoryWrapper historyWrapper = new WorkItemHistoryWrapper(data.ItemId, WISummary, WID, data.Repository);
                        historyWrapper.ProjectArea = data.ProjectArea;
                        historyWrapper.ProjectAreaItemId = data.ProjectArea.DTO.ItemId;
                        historyWrapper.Type = data.Type;

                        UIItemDTO stateCamposite = data.GetworkItemAttributeValue("internalState") as UIItemDTO;
                        State state = null;
                        if (stateCamposite != null)
                        {
                            // A null stateCamposite still produces a State with null id and label.
                            // The history wrapper then always has a State object.
                            System.Uri stateIconUrl = ImageLocationFetcher.GetImageLocation(stateCamposite.IconUrl, data.ProjectArea.Parent, null);
                            state = new State(stateCamposite.Id, stateCamposite.Label, stateIconUrl, data.ProjectArea);
                        }
                        else
                        {
                            state = new State(null, null, null, data.ProjectArea);
                        }

                        UIItemDTO stateGroupCamposite = data.GetworkItemAttributeValue("stateGroup") as UIItemDTO;
                        int stateGroup;
                        // The state group is set only when its id parses as an integer. Otherwise
                        // the State keeps its default group.
                        if (stateGroupCamposite != null && Int32.TryParse(stateGroupCamposite.Id, out stateGroup))
                        {
                            state.StateGroup = stateGroup;
                        }
                        historyWrapper.State = state;

                        // A new item is added to the history list, while an existing one is
                        // updated in place.
                        if (NewFlag)
                        {
                            WorkItemEventMediator.DefaultInstance.RaiseOnAddtoWorkItemHistoryEvent(historyWrapper, new EventArgs());
                        }
                        else
                        {
                            WorkItemEventMediator.DefaultInstance.RaiseOnUpdateWorkItemHistoryEvent(historyWrapper, new EventArgs());
                        }

                        var type = data.GetworkItemAttributeValue("workItemType");
                        string workItemTypeId = ((UIItemDTO)type).Label;

                        // update the edit header
                        SetEditHeader(workItemTypeId + " " + WID);
                        SetWrapper(historyWrapper);

                        // bug 157814- fix the number of times work item is marked as read. This shouldn't happen from work item definition/model .Moved it from history layout to here
                        MarkReadBinding.MarkRead(data.ItemId, data.Repository.ConnectionInfo.RepositoryURI);

                        if (data.IsTypeChange)
                        {
                            if (NewFlag)
                            {
                                // A new item has just been saved, so it now exists on the server.
                                // Forcing the override makes IsNewFlagStatusTrue return false, so
                                // the following relayout and fetch load the saved item instead of
                                // preparing another new one.
                                IsOverrideNewFlagTrue = true;
                            }
                            else
                            {
                                IsOverrideNewFlagTrue = false;
                            }
                            // These flags are cleared before HandleTypeChange runs. The rebuilt
                            // layout and the fetch then see a plain existing item and not a
                            // pending type change.
                            data.IsTypeChange = false;
                            data.TypeBackUp = null;
                            data.TypeChangedType = null;
                            HandleTypeChange();
                        }

                        // set the save data to null for recirculation
                        ResetSaveParameters();
                    }
                    else
                    {
                        // save was refused before reaching the server; keep edits and re-enable tabs
                        editor.Dirty = true;
                        EnableAllTabs();
                        return;
                    }

                    editor.Dirty = false;
                }
                RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting DoPostSave");
            }
            catch (Exception exp)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error in Post save in OpenWorkItemEditViewController" + exp.Message);
            }
        }

        /// <summary>
        /// Set Editor Data
        /// </summary>
        /// <param name="editorData"></param>
        public override void SetEditorData(Object editorData)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering SetEditorData");
            this.data = editorData as OpenWorkItemEditorData;

            // EditedArtifactId is set only when data of the expected type with an ItemId is given.
            // Otherwise it keeps its previous value.
            if (this.data != null && this.data.ItemId != null)
            {
                EditedArtifactId = this.data.ItemId;
            }
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting SetEditorData");
        }

        protected override string EditedArtifactId { get; set; }

        /// <summary>
        /// Clean up all resources attached
        /// </summary>
        protected override void Cleanup()
        {
            // free up all resources attached
            foreach (IWorkItemEditorTab editorTab in editorTabList)
            {
                // iterate and clean up
                editorTab.CleanUp();
            }

            // call cleanup from base class
            base.Cleanup();
        }

        /// <summary>
        /// extension method to set the local data saved to null
        /// </summary>
        protected virtual void ResetSaveParameters()
        {
        }

        /// <summary>
        /// Enables all the tabs , which were disabled on a save
        /// </summary>
        private void EnableAllTabs()
        {
            foreach (IWorkItemEditorTab editorTab in this.editorTabList)
            {
                editorTab.EnableEditorTab();
            }
        }

        /// <summary>
        /// Validates the attribute values from a dictionary which is passed in .This is used for save
        /// Validations are performed whether text > 32K in description
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        private Boolean ValidateAttributeValues(Dictionary<String, String> dictionary)
        {
            if (dictionary.ContainsKey("description"))
            {
                string description = dictionary["description"];
                if (!string.IsNullOrEmpty(description))
                {
                    // The limit is counted in UTF-16 bytes, two per char, not in characters. 32768
                    // bytes is 16384 chars. For example, a description of 16385 chars is 32770
                    // bytes and is rejected.
                    int descriptionLength = Encoding.Unicode.GetByteCount(description);
                    if (descriptionLength > 32768)
                    {
                        //run on main UI thread invoker
                        if (CurrentDispatcher != null)
                        {
                            // Invoke blocks this save worker until the message has been shown on
                            // the UI thread. A null dispatcher means the save is still refused,
                            // just with no message.
                            CurrentDispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(ShowMessageInUIThread));
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        private static void ShowMessageInUIThread()
        {
            MessageDialog.Info(WorkItemUIResources.Editor_AttachmentLimit_Title, WorkItemUIResources.Editor_AttachmentLimit_Message);
        }

        /// <summary>
        /// Updates the Editor header caption , icon and display id for Edit View
        /// </summary>
        private void UpdateEditHeaderIconDisplayInformation()
        {
            try
            {
                // Any failure in reading the header data is logged and leaves the header and
                // wrapper unchanged.
                string strWID = (data.GetworkItemAttributeValue("id") as UIItemDTO).Label;
                Int32 WID = Int32.Parse(strWID);
                String WISummary = (data.GetworkItemAttributeValue("summary") as ContentDTO).Content;

                var type = data.GetworkItemAttributeValue("workItemType");
                string workItemTypeId = ((UIItemDTO)type).Label;

                SetEditHeader(workItemTypeId + " " + WID);

                // Path to image file
                SetItemIcon(data.Type.IconURL);
                WorkItemDisplayWrapper wrapper = new WorkItemDisplayWrapper(data.Repository.ConnectionInfo.RepositoryURI, data.ItemId, WISummary, WID)
                {
                    ViewHint = WrapperViewContext.THUMBNAIL
                };
                base.Wrapper = wrapper;
            }
            catch (Exception exp)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error updating Header information " + exp.Message);
            }
        }
        /// <summary>
        /// update history information
        /// </summary>
        /// <param name="copy"></param>
        private void UpdateHistoryInformation(WorkItemDTO copy, IProgressMonitor monitor)
        {
            try
            {
                // The wrapper is filled from the fetched item, and the modified event is raised on
                // the UI thread. Invoke blocks this worker until the listeners have run.
                var wrapper = new WorkItemHistoryWrapper(data.ItemId, null, data.Id, data.Repository);

                // Updating all the contents to populate the WIHistory so that the tooltip for each revision is correct.
                WorkItemWrapperUtil.GetWorkItemWrapper(copy, wrapper, data.Repository, monitor);

                // call all wihistory page open events
                if (CurrentDispatcher != null)
                {
                    CurrentDispatcher.Invoke(DispatcherPriority.Input,
                        new ThreadStart(delegate()
                        {
                            WorkItemEventMediator.DefaultInstance.RaiseOnWorkItemModifiedEvent(
                                new WorkItemHistoryWrapper[] { wrapper }, new EventArgs());
                        }));
                }
            }
            catch (Exception exp)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error updating History information " + exp.Message);
            }
        }

        /// <summary>
        /// helper function to create the tabs
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        private IWorkItemEditorTab CreateWorkItemTab(string identifier, string tabLabel)
        {
            IWorkItemEditorTab workItemEditorTab = null;
            switch (identifier)
            {
                case "builtInOverviewLayout":
                    workItemEditorTab = new OverViewTab(this, tabLabel);
                    break;
                case "builtInLinksLayout":
                    workItemEditorTab = new LinksTab(this, tabLabel);
                    break;
                case "builtInApprovalsLayout":
                    workItemEditorTab = new ApprovalsTab(this, tabLabel);
                    break;
                case "builtInHistoryLayout":
                    workItemEditorTab = new HistoryTab(this, tabLabel);
                    break;
                case "builtInCustomAttributesLayout":
                    workItemEditorTab = new CustomTab(this, tabLabel);
                    break;
                case "builtInHLayout":
                    workItemEditorTab = new CustomHTab(this, tabLabel);
                    break;
                default:
                    workItemEditorTab = null;
                    break;
            }

            // An unknown layout identifier yields null and marks the whole item as unsupported.
            // That later shows the hint offering the web UI.
            if (workItemEditorTab == null || workItemEditorTab.HasUnsupportedControls)
            {
                // unsupported layout identifier..mark this as an unsupported work item if it is not already
                unsupportedWorkItem = true;
            }

            return workItemEditorTab;
        }

        /// <summary>
        /// sets the data from a fetch and updates the editor data. Invoked after a save.
        /// </summary>
        /// <param name="monitor"></param>
        private void UpdateEditorDataProperties(IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering UpdateEditorDataProperties");
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 500);
            // After a save, the maps are cleared and everything is refetched by ItemId. The tabs
            // then show server-side values, such as assigned ids and computed fields.
            data.ClearAllMapData();
            try
            {
                // set editableAttributes in data
                WorkItemEditableProperties workItemEditableProperties = WorkItemClient.DefaultInstance.GetWorkItemEditableProperties(data.ItemId, data.Repository, null, null, false, new SubProgressMonitor(monitor, 200));
                if (workItemEditableProperties != null)
                {
                    UpdateEditorDataEditableProperties(workItemEditableProperties);
                    UpdateEditorDataRequiredProperties(workItemEditableProperties);
                }

                ProgressMonitorUtil.CheckCancel(monitor);

                // get the data 
                WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem(data.ItemId, data.Repository, true, true, true, false,
                    new SubProgressMonitor(monitor, 200));
                //set attributs to data
                EditorWorkItemUtils.UpdateAttributesData(data, workItem, new SubProgressMonitor(monitor, 50));

                //update action and relationships data
                EditorWorkItemUtils.UpdateWorkItemEditorData(data, workItem, new SubProgressMonitor(monitor, 30));

                data.StateId = workItem.StateId;
                //update caption control
                UpdateCaptionTabString();

               // History is updated only for items the editor treats as existing. DoPostSave adds
               // new items to history itself.
               if (!IsNewFlagStatusTrue())
               {
                   // update history data
                   UpdateHistoryInformation(workItem, new SubProgressMonitor(monitor, 20));
               }
                ProgressMonitorUtil.CheckCancel(monitor);
                RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting UpdateEditorDataProperties");
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// updates the editor data with  attributes which are editable -  0 -readonly 1 - editable 2 - editableOnCreationOnly
        /// </summary>
        /// <param name="workItemEditableProperties"></param>
        private void UpdateEditorDataEditableProperties(WorkItemEditableProperties workItemEditableProperties)
        {
            var allValues = workItemEditableProperties.AllValues;

            //pop the attributes and values into data
            if (allValues != null && allValues.Length > 0)
            {
                for (int i = 0; i < allValues.Length; i++)
                {
                    string workItemAttribute = allValues[i].AttributeName;
                    // Attributes whose UiItems are null are not put into the editable map at all.
                    if (allValues[i].UiItems != null)
                        data.AddToWorkItemEditablePropertiesMap(workItemAttribute, allValues[i].UiItems);
                }
            }
        }

        /// <summary>
        /// updates the editor data with  attributes which are required on save
        /// </summary>
        /// <param name="workItemEditableProperties"></param>
        private void UpdateEditorDataRequiredProperties(WorkItemEditableProperties workItemEditableProperties)
        {
            var requiredValues = workItemEditableProperties.RequiredProperties;
            if (requiredValues != null && requiredValues.Length > 0)
            {
                for (int i = 0; i < requiredValues.Length; i++)
                {
                    data.AddToRequiredProperties(requiredValues[i]);
                }
            }
        }

        /// <summary>
        /// sets the default values in the data for data not retrieveable from work item fetch
        /// </summary>
        /// <param name="monitor"></param>
        private void SetDefaultValues(IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering SetDefaultValues");
            string workItemType = data.TypeId;
            if (data.IsTypeChange) workItemType = data.TypeChangedTypeId;

            WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetNewWorkItem(data.ProjectArea, workItemType,
                monitor);
            if (workItem != null)
            {
                //attributes
                AttributeEntry[] attributes = workItem.Attributes;
                if (attributes != null && attributes.Length > 0)
                {
                    for (int j = 0; j < attributes.Length; j++)
                    {

                        String key = attributes[j].Key;
                        object value = attributes[j].Value;
                        // Null template values are skipped, so such attributes have no default
                        // entry.
                        if (value != null)
                            data.AddToAtrributeToDefaultValueMap(key, value);
                    }
                }
                // set the item id
                data.ItemId = workItem.ItemId;
            }
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting SetDefaultValues");
        }
        /// <summary>
        /// sets the wrapper object that aids in drag-drop...
        /// </summary>
        private void SetWrapper(WorkItemHistoryWrapper historyWrapper)
        {
            if (historyWrapper != null)
            {
                WorkItemDisplayWrapper wrapper = new WorkItemDisplayWrapper(historyWrapper.RepositoryURL, historyWrapper.ItemId, historyWrapper.Summary, historyWrapper.Id)
                {
                    ViewHint = WrapperViewContext.THUMBNAIL
                };
                base.Wrapper = wrapper;
            }
        }

        /// <summary>
        /// helper function to update caption tab
        /// </summary>
        private void UpdateCaptionTabString()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering UpdateCaptionTabString");
            String labelString = null;
            // Any failure reading the id or summary leaves CaptionTabString null. GetCaption then
            // shows the loading text.
            try
            {
                //update caption tab editor string
                String strWID = (data.GetworkItemAttributeValue("id") as UIItemDTO).Label;
                Int32 WID = Int32.Parse(strWID);
                String WISummary = (data.GetworkItemAttributeValue("summary") as ContentDTO).Content;
                labelString = WIHistoryTreeUtil.GetTreeItemDisplayName(WISummary, WID);

            }
            catch (Exception exp)
            {
                RTCTrace.Msg(TraceLevel.Error, "Exception on captiontab string " + exp.Message);
            }
            data.CaptionTabString = labelString;
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting UpdateCaptionTabString");
        }

        /// <summary>
        /// helper function to refresh editor
        /// </summary>
        /// <param name="nullArgument"></param>
        private void RefreshEditor(object nullArgument)
        {
            // A dirty editor asks before a refresh discards local changes. Cancel, or closing the
            // dialog, leaves everything unchanged.
            if (editor.Dirty)
            {
                // ask for permission to discard changes
                var result = MessageDialog.OkCancel(base.Parent, WorkItemUIResources.DiscardLocalChangesTitle, WorkItemUIResources.DiscardLocalChangesMsg,
                    SystemIcons.Warning, MessageBoxResult.Cancel);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }
            Refresh();
        }

        /// <summary>
        /// helper function to handle typechange
        /// </summary>
        /// <param name="nullArgument"></param>
        private void HandleTypeChange(object nullArgument)
        {
            // A type change rebuilds the editor and drops edits, so a dirty editor asks first.
            if (editor.Dirty)
            {
                // ask for permission to discard changes
                var result = MessageDialog.OkCancel(base.Parent, WorkItemUIResources.DiscardLocalChangesTitle, WorkItemUIResources.DiscardLocalChangesMsg,
                    SystemIcons.Warning, MessageBoxResult.Cancel);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }
            HandleTypeChange();
        }

        /// <summary>
        /// helper function to handle a typechange
        /// </summary>
        private void HandleTypeChange()
        {
            // rerun all operation
            IProgressViewer viewer = new ProgressMonitorDialog(base.Parent, WorkItemUIResources.WI_HISTORY_REFRESH);
            OperationRunner<OpenWorkItemEditorData, bool> runner = new OperationRunner<OpenWorkItemEditorData, bool>(viewer);
            // The runner blocks while the presentation for the new type is fetched, so the user
            // cannot edit a layout that is about to be replaced.
            runner.IsBlocking = true;
            //On Success - get new layout based on type change
            //On failure - show message from UI 
            runner.Run(GetPresentationForTypeChange, data, HandlePostPresentationFetch);
        }

        /// <summary>
        /// fetch run of presentation based on type
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="monitor"></param>
        /// <returns></returns>
        private bool GetPresentationForTypeChange(OpenWorkItemEditorData argument, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering GetPresentationForTypeChange");
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
                // hande dirty state. Call only to online repositories
                if (argument.Repository != null && argument.Repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    // order Attributes
                    WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(argument.ProjectArea,
                        argument.TypeChangedTypeId, false, new SubProgressMonitor(monitor, 15));

                    // update all attribute values
                    WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(
                        new WorkItemWrapper(argument.Repository.ConnectionInfo.RepositoryURI, argument.ItemId, argument.Id), true, new SubProgressMonitor(monitor, 15));

                    // retrieve null value details
                    WorkItemEditorPresentation.DefaultInstance.RetrieveNullValueDetailsFromServer(argument.ProjectArea, false, new SubProgressMonitor(monitor, 2));

                    monitor.Worked(25);

                    RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting GetPresentationForTypeChange");
                }
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// handle the post presentation fetch, to update the labels
        /// </summary>
        /// <param name="editData"></param>
        /// <param name="result"></param>
        /// <param name="iscanceled"></param>
        /// <param name="exception"></param>
        private void HandlePostPresentationFetch(OpenWorkItemEditorData editData, bool result, Boolean iscanceled, Exception exception)
        {
            // A cancelled fetch leaves the current layout and the hint unchanged.
            if (iscanceled) return;

            // hide the hint control
            hintControl.HideHint();

            // update the id, caption, icon
            if (data.Type != null)
            {
                 // The layout is reset before LayoutEditor and base.Refresh. The new tabs must
                 // exist before the refresh fetch so they can be initialised with the new type's
                 // data.
                 base.ResetLayout(data.Type.DisplayName,  data.Type.IconURL);
            }
            else
            {
                 base.ResetLayout("",  null);
            }

            // re{}layout the editor
            LayoutEditor();

            // call the view to refresh with new layout
            base.Refresh();
        }

        private void UnsupportedWI(object nullArgument)
        {
            // Ask the user about showing this dialog
            var result = EditorPreferenceUtil.ShowUnsupportedWIDialog(base.Parent, this.data.ProjectArea.DTO.ItemId);

            // The item is opened in the web UI and this editor is closed only on Yes. Any other
            // answer keeps the editor open.
            if (result == MessageBoxResult.Yes)
            {
                var webUrl = WorkItemWebUrl.GetViewWorkItemWebUrl(this.data.Id.ToString(),
                    this.data.ProjectArea.Parent);

                VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(webUrl.WebURL);
                // close this Work Item
                CloseWorkItem();
            }
        }

        /// <summary>
        /// close the workitem editor
        /// </summary>
        private void CloseWorkItem()
        {
            IVsRunningDocumentTable docTable = global::Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;

            if (docTable != null)
            {
                // find the document
                IVsHierarchy hier = null;
                uint itemid = uint.MaxValue;
                IntPtr unkDocData = IntPtr.Zero;
                uint cookie = uint.MaxValue;

                // RDT_NoLock means FindAndLockDocument takes no lock, so no unlock is needed.
                // uint.MaxValue is kept as the cookie sentinel for "not found".
                int hr = docTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, base.DocumentFilePath, out hier, out itemid, out unkDocData, out cookie);

                if (hr == VSConstants.S_OK && cookie != uint.MaxValue)
                {
                    var docTable2 = docTable as IVsRunningDocumentTable2;
                    if (docTable2 != null)
                    {
                        // The document is closed without saving or prompting, so unsaved local
                        // edits are dropped. This happens only after the user has chosen the web
                        // UI.
                        uint saveType = (uint)__FRAMECLOSE.FRAMECLOSE_NoSave;

                        int hr1 = docTable2.CloseDocuments(saveType, null, cookie);

                        // InternalClose runs only if the shell actually closed the document.
                        if (hr1 == VSConstants.S_OK)
                        {
                            base.InternalClose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// hint for unsupported work item
        /// </summary>
        private void ShowUnSupportedWorkItemHint()
        {
            hintControl.ShowHint(WorkItemUIResources.Editor_Unsupported_Heading,
                WorkItemUIResources.Editor_Unsupported_Message1, UnsupportedWI);
        }

        /// <summary>
        /// hint for resolved duplicate heading
        /// </summary>
        /// <param name="message"></param>
        /// <param name="toolTip"></param>
        private void ShowResolveDuplicateHint(string message, string toolTip)
        {
            hintControl.ShowHint(message, toolTip, GetDuplicateWorkItem);
        }

        /// <summary>
        /// handler for when hint is pressed
        /// </summary>
        /// <param name="nullArgument"></param>
        private void GetDuplicateWorkItem(object nullArgument)
        {
            // show the dialog
            WorkItemSelectionDialog dialog = new WorkItemSelectionDialog(base.Parent, data.Repository, false);
            var wiSummary = dialog.GetSingleWorkItem();

            if (wiSummary != null)
            {
                // nooww!! find the link type header
                Dictionary<string, EditorLinksDataFields> linkMap =
                    WorkItemEditorPresentation.DefaultInstance.GetLinkTargetTypesHeaderInformation(data.ProjectArea, true);

                // only if map has this entry
                if (linkMap.ContainsKey("com.ibm.team.workitem.linktype.duplicateworkitem"))
                {
                    // create a map
                    EditorLinksDataFields headerData = linkMap["com.ibm.team.workitem.linktype.duplicateworkitem"];
                    // extract the information from the human readable text
                    Dictionary<string, string> linkTreeData = EditorWorkItemUtils.CreateMapForLinksTree("com.ibm.team.workitem.linktype.duplicateworkitem",
                        headerData.DisplayName, wiSummary.ItemId, true, true);

                    // add the data to be changed
                    data.AddToLinkTreeModifiedValues(linkTreeData);

                    // set editor as dirty. This will be saved on a save. Typically save is already enabled after the first time you click on hint
                    editor.Dirty = true;

                    // hide the hint
                    hintControl.HideHint();
                }
            }
        }

        /// <summary>
        /// Mediator for work item attribute change event. Implements WI view's common button bar state change event and work item state change event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AttributePropertyChangedEventMediator_OnEditorAttributePropertyValueChanged(object sender, EventArgs e)
        {
            WorkItemAttributePropertyChangedEventArgs workItemArgs = e as WorkItemAttributePropertyChangedEventArgs;
            // Events with no attribute id or no value are ignored. A cleared attribute therefore
            // triggers no required-field update.
            if (workItemArgs == null ||
                string.IsNullOrEmpty(workItemArgs.PropertyAttributeId)
                || string.IsNullOrEmpty(workItemArgs.PropertyAttributeValue))
            {
                return;
            }

            // Show required attributes UI in this editor only if the the event was fired by this editor
            if (!workItemArgs.WorkItemItemId.Equals(data.ItemId))
            {
                return;
            }

            // handle State change if State attribute is changed in editor
            if (workItemArgs.PropertyAttributeId.Equals("internalState"))
            {
                this.HandleStateChange(workItemArgs.PropertyAttributeValue,null);
            }
                    // handle State change if Resolution attribute is changed in editor
            else if (workItemArgs.PropertyAttributeId.Equals("internalResolution"))
            {
                // "internalResolution" values are split on ':'. For example, "s1:r1" gives state
                // "s1" and resolution "r1". A value with one part gives a null resolution. Empty
                // pieces are dropped, so ":r1" yields the single part "r1", which is treated as
                // the state.
                string[] parts = workItemArgs.PropertyAttributeValue.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    string stateId = (parts.Length == 2) ? parts[1] : null;
                    this.HandleStateChange(parts[0], stateId);                    
                }
            }        
        }

        private void HandleStateChange(string stateId,string resolutionId)
        {
            if (string.IsNullOrEmpty(stateId))
            {
                return;
            }
            // The runner does not block, so the required-field lookup runs in the background with
            // status bar progress while the user keeps editing.
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, WorkItemUIResources.WI_HISTORY_REFRESH);
            var operationRunner = new OperationRunner<Dictionary<string, string>, String[]>(progressViewer);
            operationRunner.IsBlocking = false;

            // The dictionary always holds "internalState" and optionally "internalResolution".
            // These are the keys GetRequiredAttributesForStateChange reads.
            Dictionary<string, string> objectMap = new Dictionary<string, string>(2);
            objectMap.Add("internalState", stateId);

            if (resolutionId != null)
                objectMap.Add("internalResolution", resolutionId);

            operationRunner.Run(GetRequiredAttributesForStateChange, objectMap,
                                   HandleRequiredAttributesAsteriskDisplay);

        }

        /// <summary>
        /// get the required attributes from work item definition
        /// </summary>
        /// <param name="objectMap"></param>
        /// <param name="monitor"></param>
        /// <returns></returns>
        String[] GetRequiredAttributesForStateChange(Dictionary<string, string> objectMap, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering GetRequiredAttributesForStateChange");
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);

                // hande dirty state. Call only to online repositories
                if (data.Repository != null && data.Repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    string stateId = objectMap["internalState"];
                    string resolutionId = null;
                    if (objectMap.ContainsKey("internalResolution"))
                    {
                        resolutionId = objectMap["internalResolution"];
                    }

                    UIItemDTO[] stateUiItems = data.GetWorkItemEditablePropertiesMap("internalState");

                    // get the values into the for method
                    bool callService = true;
                    string[] requiredProperties = new string[] { };

                    // fetch only if we dont have the information
                    if (stateUiItems.Any(dto => dto.Id.Equals(stateId)))
                    {
                        callService = false;
                        requiredProperties = data.GetRequiredProperties().ToArray();
                    }

                    if (callService)
                    {
                        var workItemEditableProperties = WorkItemClient.DefaultInstance.GetWorkItemEditableProperties
                            (data.ItemId, data.ProjectArea, null, stateId, resolutionId, true,
                            new SubProgressMonitor(monitor, 50));

                        requiredProperties = workItemEditableProperties.RequiredProperties;
                        monitor.Worked(25);
                    }

                    RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting GetRequiredAttributesForStateChange");
                    // return the required properties
                    return requiredProperties;
                }
            }
            finally
            {
                monitor.Done();
            }
            return null;
        }

        /// <summary>
        /// update the UI with required properties
        /// </summary>
        /// <param name="objectMap"></param>
        /// <param name="requiredProps"></param>
        /// <param name="iscanceled"></param>
        /// <param name="exception"></param>
        private void HandleRequiredAttributesAsteriskDisplay(Dictionary<string, string> objectMap, String[] requiredProps, Boolean iscanceled, Exception exception)
        {
            // A null or empty result leaves the existing mandatory indicators as they are.
            // Indicators are never cleared from here.
            if (iscanceled || requiredProps == null) return;
            if (requiredProps.Length <= 0) return;

            foreach (IWorkItemEditorTab editorTab in editorTabList)
            {
                editorTab.UpdateMandatoryFieldIndicator(requiredProps);
            }
        }

        /// <summary>
        /// Decides whether the editor treats the item as new. IsOverrideNewFlagTrue wins over
        /// NewFlag. After a new item is saved and its type changed, the next layout and fetch then
        /// go down the existing-item path, which loads the item by its ItemId.
        /// </summary>
        public bool IsNewFlagStatusTrue()
        {
            if (IsOverrideNewFlagTrue) return false;

            return NewFlag;
        }

        /// <summary>
        /// public handler to be invoked from outside editor
        /// </summary>
        public void ShowWorkItemModifiedHint(object toolTip)
        {
            if (hintControl != null)
            {
                // The merge hint is used when local edits would be affected by the server change,
                // and the plain refresh hint otherwise. Both run RefreshEditor, which asks before
                // discarding changes.
                if (editor.Dirty)
                {
                    hintControl.ShowHint(WorkItemUIResources.WorkItemMergeHint, toolTip as String, RefreshEditor);
                }
                else
                {
                    hintControl.ShowHint(WorkItemUIResources.WorkItemRefreshHint, toolTip as String, RefreshEditor);
                }
            }
        }

        /// <summary>
        /// public handler to be invoked from outside editor
        /// </summary>
        public void ShowWorkItemTypeChangeHint(string TipMessage, string typeId)
        {
            if (hintControl != null)
            {
                hintControl.ShowHint(TipMessage, TipMessage, new Action<object>(HandleTypeChange));
            }
        }

        /// <summary>
        /// Mediator for work item attribute change event
        /// </summary>
        public WorkItemAttributePropertyChangedEventMediator AttributePropertyChangedEventMediator
        {
            get;
            private set;
        }

        public void FocusTabWithPresentationItem(string presentationId)
        {
            IWorkItemEditorTab tabContainingPresentation = null;
            foreach (IWorkItemEditorTab workTab in editorTabList)
            {
                // The first tab hosting the presentation wins. The tab is found by its label, so a
                // tab with no label cannot be focused.
                if (workTab.IsHostingPresentation(presentationId))
                {
                    tabContainingPresentation = workTab;
                    break;
                }
            }
            if (tabContainingPresentation != null)
            {
                var panelName = tabContainingPresentation.GetTabLabel();
                if (string.IsNullOrEmpty(panelName))
                {
                    return;
                }
                var item = editor.GetTabItem(panelName);
                if (item == null) return;

                item.Focus();
            }
        }

        /// <summary>
        /// method to push values into the editor from custom controls. All sections and tabs are refreshed
        /// </summary>
        /// <param name="attributeDictionary">Dictionary that holds attribute vs values for changed values</param>
        protected void UpdateEditorAttributesUIValues(Dictionary<string, object> attributeDictionary)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Entering UpdateEditorAttributesUIValues");
            // Every tab receives the full dictionary, and each applies the attributes it shows.
            foreach (IWorkItemEditorTab editorTab in editorTabList)
            {
                editorTab.ModifyAttributeValuesInTab(attributeDictionary);
            }
            RTCTrace.Msg(TraceLevel.Verbose, "OpenWorkItemEditViewController: Exiting UpdateEditorAttributesUIValues");
        }
    }
}
