/*
 * Shows a process area attribute, either a project area or a team area, as a label with a button
 * that opens an Add/Remove menu. Values arrive as UIItemDTO objects through SetWidgetDataContext,
 * SetWidgetCurrentValue and SetWidgetModifiedValue. Each of these detaches the button's mouse
 * handler while updating and reattaches it afterwards. Add opens a process area picker and Remove
 * blanks the value; both write into the editor tab's save data and mark the page dirty.
 * UpdateSaveDataInEditorTab is empty because changes are pushed to the tab as they happen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorProcessAreaWidget.xaml
    /// </summary>
    public partial class EditorProcessAreaWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Holds the item shown in the label, and its Id is what Add saves. Each setter replaces
        /// it, and it becomes null when the context is not a UIItemDTO; in that case the label
        /// keeps its previous text.
        /// </summary>
        private UIItemDTO currentValue = null;        

        public EditorProcessAreaWidget()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Delegates with the same target and method compare equal, so UnSubscribeToEvents removes
        /// this handler. Calling Unsubscribe before Subscribe keeps exactly one handler attached
        /// however often the setters run.
        /// </summary>
        public void SubscribeToEvents()
        {
            WidgetImageButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(WidgetImageButton_PreviewMouseLeftButtonDown);
        }
        public void UnSubscribeToEvents()
        {
            WidgetImageButton.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(WidgetImageButton_PreviewMouseLeftButtonDown);
        }
        #region IWorkItemEditorWidget Members

        public IWorkItemEditorTab EditorTab { get; set; }
        public string AttributeIdentifier { get; set; }
        public string WidgetIdentifier { get; set; }
        public bool IsModified { get; set; }
        public bool IsValueSet { get; set; }
        public TextBlock LabelContainer { get; set; }
        public DetailsAttribute ControlAttribute { get; set; }

        public bool IsLabelOrientationHorizontal()
        {
            return true;
        }

        public bool HasIconDisplay()
        {
            return false;
        }

        /// <summary>
        /// Updates only the label, leaving IsValueSet and IsModified untouched.
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            UnSubscribeToEvents();
            currentValue = context as UIItemDTO;
            if (currentValue != null)
            {
                WidgetTextBlock.Text = currentValue.Label;
            }
             SubscribeToEvents();
        }

        public virtual void SetWidgetCurrentValue(object context)
        {
            UnSubscribeToEvents();
            currentValue = context as UIItemDTO;
            if (currentValue != null)
            {
                WidgetTextBlock.Text = currentValue.Label;
                IsValueSet = true;
                // EditorTab must be set here. If the label equals the label of the attribute's
                // null value for the project area, the value counts as unset. For example, a null
                // value labelled "Unassigned" with a current label "Unassigned" gives IsValueSet
                // false.
                UIItemDTO tempCurrentValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as UIItemDTO;            
                if(tempCurrentValue != null && !string.IsNullOrEmpty(tempCurrentValue.Label) && tempCurrentValue.Label == currentValue.Label)
                {
                    IsValueSet = false;
                }
            }
            SubscribeToEvents();
        }
        /// <summary>
        /// Unlike SetWidgetCurrentValue, this also records the item's Id for saving, flags the
        /// widget as modified and dirties the page. A null or non-DTO context changes none of
        /// these.
        /// </summary>
        public void SetWidgetModifiedValue(object context)
        {
            UnSubscribeToEvents();
            currentValue = context as UIItemDTO;
            if (currentValue != null )
            {
                WidgetTextBlock.Text = currentValue.Label;
                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, currentValue.Id);
                IsValueSet = true;
                IsModified = true;
                EditorTab.SetPageDirty(new EventArgs());
                UIItemDTO tempCurrentValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as UIItemDTO;
                if (tempCurrentValue != null && !string.IsNullOrEmpty(tempCurrentValue.Label) && tempCurrentValue.Label == currentValue.Label)
                {
                    IsValueSet = false;
                }
            }
            SubscribeToEvents();
        }

        /// <summary>
        /// Intentionally empty, since every change has already been written through
        /// UpdateSaveAttributeData.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
        }

        #endregion

        /// <summary>
        /// The menu is rebuilt on every left press and opened directly by setting IsOpen, at the
        /// mouse position, three button widths wide.
        /// </summary>
        private void WidgetImageButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = new ContextMenu();

            // Add To Add Button
            MenuItem addMenuItem = new MenuItem();
            addMenuItem.Header = WorkItemUIResources.Editor_Command_Add;
            addMenuItem.Click += new RoutedEventHandler(AddButtonClick);
            contextMenu.Items.Add(addMenuItem);

            // Add To Remove Button
            MenuItem removeMenuItem = new MenuItem();
            removeMenuItem.Header = WorkItemUIResources.EditorLinksTab_RemoveLinks;
            removeMenuItem.Click += new RoutedEventHandler(RemoveButtonClick);
            contextMenu.Items.Add(removeMenuItem);

            WidgetImageButton.ContextMenu = contextMenu;
            WidgetImageButton.ContextMenu.Width = 3 * WidgetImageButton.ActualWidth;
            WidgetImageButton.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(WidgetImageButton_ContextMenuOpening);
            WidgetImageButton.ContextMenu.PlacementTarget = WidgetImageButton;
            WidgetImageButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            ContextMenuService.SetPlacement(WidgetImageButton, System.Windows.Controls.Primitives.PlacementMode.Left);
            WidgetImageButton.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Stores an empty string rather than null as the saved value. Neither IsModified nor
        /// IsValueSet is changed.
        /// </summary>
        private void RemoveButtonClick(object sender, RoutedEventArgs e)
        {
            WidgetTextBlock.Text = null;
            currentValue = null;
            EditorTab.UpdateSaveAttributeData(AttributeIdentifier, "");
            EditorTab.SetPageDirty(e);
        }

        private void AddButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A WidgetIdentifier of exactly "projectArea" gets a project-area-only picker with
                // its own title and message. Any other identifier gets a picker built from the
                // tab's repository.
                bool isApplyPicker = !"projectArea".Equals(WidgetIdentifier);
                ProcessAreaPickerDialog picker;
                if (isApplyPicker)
                {
                    picker = new ProcessAreaPickerDialog(this, EditorTab.GetEditorData().Repository, true);
                }
                else
                {
                    picker = new ProcessAreaPickerDialog(this, false, WorkItemUIResources.SelectProjectArea,
                        WorkItemUIResources.SelectProjectAreaMessage);
                }

                WPFUtil.ShowModalDialog(picker);
                // DialogResult is nullable, so only an explicit true applies the selection.
                if (picker.DialogResult != null && picker.DialogResult.Value)
                {
                    ProjectAreaWorkingCopy selectedProjectArea = picker.SelectedProjectArea;
                    TeamAreaWorkingCopy selectedTeamArea = picker.SelectedTeamArea;
                    if (selectedProjectArea != null)
                    {
                        UIItemDTO selectedProject = new UIItemDTO()
                        {
                            Id = selectedProjectArea.DTO.ItemId,
                            Label = selectedProjectArea.DisplayName,
                            IsArchived = selectedProjectArea.DTO.Archived
                        };
                        WidgetTextBlock.Text = selectedProject.Label;
                        currentValue = selectedProject;
                    }
                    // The team area is checked after the project area, so when the picker returns
                    // both, the team area wins.
                    if (selectedTeamArea != null)
                    {
                        UIItemDTO selectedTeam = new UIItemDTO()
                        {
                            Id = selectedTeamArea.ItemId,
                            Label = selectedTeamArea.Name,
                            IsArchived = false
                        };
                        WidgetTextBlock.Text = selectedTeam.Label;
                        currentValue = selectedTeam;
                    }
                    // If the picker returned neither area, the previous currentValue, if any, is
                    // saved again, and the page is dirtied regardless.
                    if (currentValue != null)
                    {
                        EditorTab.UpdateSaveAttributeData(AttributeIdentifier, currentValue.Id);
                    }
                    EditorTab.SetPageDirty(e);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at error level and not rethrown, so the label and
                // currentValue may already have changed.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error,"Error during add EditorProcessAreaWidget:AddButtonClick " + ex.Message);
            }
        }

        /// <summary>
        /// Cancels the framework's own right-click opening so the menu appears only through the
        /// left-press handler.
        /// </summary>
        private void WidgetImageButton_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {          
            WidgetImageButton.ContextMenu.IsOpen = false;
            e.Handled = true;
        }
    
    }
}
