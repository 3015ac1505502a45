/*
 * Shows one referenced work item as formatted id-and-summary text with a web hyperlink, and lets
 * the user pick or clear it through a menu on an image button. Each of the three setters casts its
 * context to a WorkItemDTO, builds a display wrapper through EditorWorkItemUtils, and fills the
 * text and link. Only SetWidgetModifiedValue and the menu's Add and Remove handlers write into the
 * editor tab's save data and mark the page dirty. Each setter detaches the button's mouse handler
 * before it starts and reattaches it at the end, including when the catch block has logged an
 * exception.
 */
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows;
using com.ibm.team.workitem.ui.editors.presentation;
using System;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.process.common;
using System.Windows.Controls.Primitives;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.dialogs.workitemselection;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorWorkItemWidget.xaml
    /// </summary>
    public partial class EditorWorkItemWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Written only by the menu handlers: Add stores the chosen item and Remove sets it to
        /// null. The three setters never assign it.
        /// </summary>
        private WorkItemDisplayWrapper currentValue;

        public EditorWorkItemWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be paired with UnSubscribeToEvents. Each setter unsubscribes first, so calling a
        /// setter repeatedly does not stack extra copies of the handler.
        /// </summary>
        public void SubscribeToEvents()
        {            
            WidgetImageButton.PreviewMouseLeftButtonDown += WidgetImageButton_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this is harmless on the first
        /// setter call.
        /// </summary>
        public void UnSubscribeToEvents()
        {
            WidgetImageButton.PreviewMouseLeftButtonDown -= WidgetImageButton_PreviewMouseLeftButtonDown;            
        }

        #region IWorkItemEditorWidget Members

        public IWorkItemEditorTab EditorTab
        {
            get;
            set;
        }

        public string AttributeIdentifier
        {
            get;            
            set;
        }

        public string WidgetIdentifier
        {
            get;
            set;
        }

        public bool IsModified
        {
            get;
            set;
        }

        public bool IsValueSet
        {
            get;
            set;
        }

        public TextBlock LabelContainer
        {
            get;
            set;
        }

        public DetailsAttribute ControlAttribute
        {
            get;
            set;
        }

        public bool IsLabelOrientationHorizontal()
        {
            return true;
        }

        public bool HasIconDisplay()
        {
            return false;
        }

        /// <summary>
        /// Updates only the display; IsValueSet and IsModified are left alone. If the context is
        /// not a WorkItemDTO, or no wrapper is built, the text and link keep whatever they showed
        /// before. EditorTab must already be assigned, or the call fails inside the try and is only
        /// logged.
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            UnSubscribeToEvents();
            
            try
            {
                // Editor data is fetched before the cast, so a missing tab or editor data is
                // logged even when the context is not a DTO.
                ITeamRepository repository = EditorTab.GetEditorData().Repository;
                var currentWorkItemDTOValue = context as WorkItemDTO;
                if (currentWorkItemDTOValue != null)
                {
                    WorkItemDisplayWrapper value = EditorWorkItemUtils.GetWrapperObjectForEditorLinksTreeItem(currentWorkItemDTOValue, repository, null);
                    if (value != null)
                    {
                        WidgetDisplayText.Text = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, value.WorkItemID, value.Summary);
                        ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(value.WorkItemID.ToString(), EditorTab.GetEditorData().Repository);
                        WidgetHyperlink.NavigateUri = location.WebURL;
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error while setting work item value EditorWorkItemWidget:SetWidgetDataContext" + e.Message);
            }

            SubscribeToEvents();
        }

        /// <summary>
        /// IsValueSet is set to true before anything else, so it stays true for a null or non-DTO
        /// context. It is cleared only when the incoming DTO's Id equals the Id of the attribute's
        /// null value for the project area. For example, if both Ids are 42, the widget shows the
        /// item but reports no value set.
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context)
        {
            UnSubscribeToEvents();
            IsValueSet = true;

            try
            {
                ITeamRepository repository = EditorTab.GetEditorData().Repository;
                var currentWorkItemDTOValue = context as WorkItemDTO;
                if (currentWorkItemDTOValue != null)
                {
                    WorkItemDisplayWrapper value = EditorWorkItemUtils.GetWrapperObjectForEditorLinksTreeItem(currentWorkItemDTOValue, repository, null);
                    if (value != null)
                    {
                        WidgetDisplayText.Text = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, value.WorkItemID, value.Summary);
                        ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(value.WorkItemID.ToString(), EditorTab.GetEditorData().Repository);
                        WidgetHyperlink.NavigateUri = location.WebURL;

                        //Check if the widget holds the attribute's null value
                        var currentOriginalValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as WorkItemDTO;
                        
                        // The Id comparison runs only after a wrapper was built. A context that
                        // yields no wrapper therefore keeps IsValueSet true.
                        if (currentOriginalValue != null && currentOriginalValue.Id == currentWorkItemDTOValue.Id)
                        {
                            IsValueSet = false;
                        }
                    }
                }  
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error while setting work item value EditorWorkItemWidget:SetWidgetDataContext" + e.Message);
            }            
            
            SubscribeToEvents();
        }

        /// <summary>
        /// Does the same work as SetWidgetCurrentValue, and also pushes the item into the tab's
        /// save data, marks the page dirty and sets IsModified. Those three steps still run when
        /// the value matches the attribute's null value, so clearing IsValueSet does not prevent
        /// saving.
        /// </summary>
        public void SetWidgetModifiedValue(Object context)
        {
            UnSubscribeToEvents();
            IsValueSet = true;

            try
            {
                ITeamRepository repository = EditorTab.GetEditorData().Repository;
                var currentWorkItemDTOValue = context as WorkItemDTO;
                if (currentWorkItemDTOValue != null)
                {
                    WorkItemDisplayWrapper value = EditorWorkItemUtils.GetWrapperObjectForEditorLinksTreeItem(currentWorkItemDTOValue, repository, null);
                    if (value != null)
                    {
                        WidgetDisplayText.Text = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, value.WorkItemID, value.Summary);
                        ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(value.WorkItemID.ToString(), EditorTab.GetEditorData().Repository);
                        WidgetHyperlink.NavigateUri = location.WebURL;

                        var currentOriginalValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as WorkItemDTO;
                        if (currentOriginalValue != null && currentOriginalValue.Id == currentWorkItemDTOValue.Id)
                        {
                            IsValueSet = false;
                        }

                        // The save data receives WorkItemItemID, which is a different field from
                        // the WorkItemID shown in the text and used for the URL.
                        EditorTab.UpdateSaveAttributeData(AttributeIdentifier, value.WorkItemItemID);
                        EditorTab.SetPageDirty(new EventArgs());
                        IsModified = true;
                    }                    
                }  
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error while setting work item value EditorWorkItemWidget:SetWidgetDataContext" + e.Message);
            }
            
            SubscribeToEvents();
        }

        /// <summary>
        /// Left empty; save data is pushed directly by SetWidgetModifiedValue and the menu
        /// handlers.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {

        }

        #endregion        

        #region event handlers

        /// <summary>
        /// Builds a new menu on every left press, with Add first and Remove second. The menu is
        /// three times the button's current rendered width and is opened at once at the mouse
        /// position.
        /// </summary>
        void WidgetImageButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = new ContextMenu();

            MenuItem mi = new MenuItem { Header =  WorkItemUIResources.Editor_Command_Add };
            mi.Click += new RoutedEventHandler(AddButtonClick);
            contextMenu.Items.Add(mi);

            mi = new MenuItem { Header =  WorkItemUIResources.EditorLinksTab_RemoveLinks};
            mi.Click += new RoutedEventHandler(RemoveButtonClick);
            contextMenu.Items.Add(mi);

            WidgetImageButton.ContextMenu = contextMenu;
            WidgetImageButton.ContextMenu.Width = 3 * WidgetImageButton.ActualWidth;
            // The opening handler closes and handles any menu the button would open by itself,
            // such as on right-click, so the menu appears only through this left-press path.
            WidgetImageButton.ContextMenuOpening += WidgetImageButton_ContextMenuOpening;
            WidgetImageButton.ContextMenu.PlacementTarget = WidgetImageButton;
            WidgetImageButton.ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenuService.SetPlacement(WidgetImageButton, System.Windows.Controls.Primitives.PlacementMode.Left);
            // Setting IsOpen here is what shows the menu. The button's own ContextMenuOpening
            // route is not involved.
            WidgetImageButton.ContextMenu.IsOpen = true;

        }

        /// <summary>
        /// Clears the display and currentValue, then stores an empty string as the attribute's save
        /// data so the reference is removed on save. IsModified and IsValueSet are not changed.
        /// </summary>
        private void RemoveButtonClick(object sender, RoutedEventArgs e)
        {
            WidgetDisplayText.Text = null;
            WidgetHyperlink.NavigateUri = null;
            this.currentValue = null;

            EditorTab.UpdateSaveAttributeData(AttributeIdentifier, "");
            EditorTab.SetPageDirty(e);
        }

        /// <summary>
        /// Opens the selection dialog for the editor's project area and asks it for one work item.
        /// A null result means nothing was chosen, and the widget and save data stay as they were.
        /// Exceptions from the dialog or the URL lookup are logged, and any display changes already
        /// made remain.
        /// </summary>
        private void AddButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ProjectAreaWorkingCopy projectArea = EditorTab.GetEditorData().ProjectArea;
                WorkItemSelectionDialog diaolog = new WorkItemSelectionDialog(this, projectArea, true);

                WorkItemSummary workItemSummary = diaolog.GetSingleWorkItem();
                if (workItemSummary != null)
                {
                    // internal data 
                    WorkItemDisplayWrapper currentvalue = new WorkItemDisplayWrapper(projectArea.Parent.ConnectionInfo.RepositoryURI, workItemSummary.ItemId, workItemSummary.Summary, workItemSummary.Id);
                    
                    //display data
                    WidgetDisplayText.Text = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, workItemSummary.Id, workItemSummary.Summary);
                    // The URL is built from the selected item's own project area parent, not from
                    // the editor data's repository that the setters use.
                    ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(workItemSummary.Id.ToString(), workItemSummary.ProjectArea.Parent);
                    WidgetHyperlink.NavigateUri = location.WebURL;

                    // The wrapper is built from the project area's repository URI and the
                    // summary's item id, summary and numeric id.
                    this.currentValue = currentvalue;

                    if (this.currentValue != null)
                    {
                        // Stores WorkItemItemID, the same field that SetWidgetModifiedValue
                        // records, so both paths save the item in the same form.
                        EditorTab.UpdateSaveAttributeData(AttributeIdentifier, this.currentValue.WorkItemItemID);
                    }

                    // Only the page is marked dirty; IsModified is not set on this path, unlike
                    // SetWidgetModifiedValue.
                    EditorTab.SetPageDirty(e);
                }  
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error during add EditorWorkItemWidget:AddButtonClick " + exception.Message);
            }
        }

        /// <summary>
        /// Cancels the menu the button would otherwise open by itself.
        /// </summary>
        private void WidgetImageButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            WidgetImageButton.ContextMenu.IsOpen = false;
            e.Handled = true;
        }

        /// <summary>
        /// Ignores senders that are not Hyperlinks. Otherwise the click is handed to
        /// EditorWidgetsUtil, and any failure is logged with only its message.
        /// </summary>
        void WidgetHyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link == null)
            {
                return;
            }

            try
            {
                EditorWidgetsUtil.OnHyperLinkClickOnFlowDocument(sender, e);
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Error, exception.Message);
            }
        }

        #endregion

    }
}
