/*
 * Hosts a work item's attributes in a WPF tab as left and right columns of section grids, binds
 * each widget to the work item's data, and buffers the edits that widgets report back.
 * UpdatePresentationContents builds the layout from a tab presentation. InitializeTab and
 * UpdateTabContents clear the edit buffers and walk every widget through SetWidgetContext to set
 * its data context, value, visibility and required-field marker. Widgets report edits through the
 * UpdateSave methods, and the GetSave methods hand copies to the caller, normally after
 * FetchSaveDataFromWidgets has asked each widget to push its data. Every walk over the layout
 * reads each section grid's child at index 1 as the grid holding the widgets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;

using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.RTC.NET.diagnostic;
using System.Threading;

namespace com.ibm.team.workitem.ui.editors.tabcontrols
{
    /// <summary>
    /// Interaction logic for CustomTab.xaml
    /// </summary>
    public partial class CustomTab : UserControl, IWorkItemEditorTab
    {
        /// <summary>
        /// Set by InitializeTab and UpdateTabContents. UpdateCustomTabData, SetWidgetContext and
        /// ExecuteEvent dereference it, so one of those two methods has to run before them.
        /// </summary>
        private OpenWorkItemEditorData editorData = null;
        /// <summary>
        /// Supplies the new-item flag, page-dirty raising, the event mediator, tab focusing and the
        /// type-change hint. InitializeTab, PropertyValueChangedEventMediator and
        /// FocusOnTabWithPresentation use it without a null check, so those need a non-null
        /// controller.
        /// </summary>
        private readonly OpenWorkItemEditViewController controller = null;
        /// <summary>
        /// Created on first use by UpdatePresentationContents for sections whose identifier is
        /// "left". Each of its rows holds one section grid.
        /// </summary>
        private Grid LeftCustomGrid;
        /// <summary>
        /// Created on first use for every section whose identifier is not "left". Its rows are
        /// filled the same way as the left grid's.
        /// </summary>
        private Grid RightCustomGrid;
        /// <summary>
        /// Passed by reference to the section builder for each laid-out section. It is read only
        /// through HasUnsupportedControls.
        /// </summary>
        private bool hasUnsupportedControls = false;
        /// <summary>
        /// Pending attribute edits keyed by identifier. A later update for the same key replaces
        /// the earlier value.
        /// </summary>
        private Dictionary<string, string> attributeSaveData = null;
        /// <summary>
        /// Pending link edits kept in order of their most recent update, with no duplicates.
        /// </summary>
        private List<string> attributeLinkData = null;
        /// <summary>
        /// Pending approval edits, ordered and deduplicated the same way as the link edits.
        /// </summary>
        private List<string> attributeApprovalData = null;
        /// <summary>
        /// Distinct widget type strings of the attributes laid out by the last
        /// UpdatePresentationContents call. IsHostingPresentation looks up presentation ids in this
        /// list.
        /// </summary>
        private List<string> hostingPresentations = null;
        /// <summary>
        /// Starts true and is set false as soon as one attribute in a labelled, non-empty section
        /// is laid out. Nothing in this class sets it back to true.
        /// </summary>
        private bool isTabHide = true;

        /// <summary>
        /// Label given at construction and returned unchanged by GetTabLabel.
        /// </summary>
        private string tabTitle = null;

        /// <summary>
        /// Only creates the empty buffers here. No widgets exist until UpdatePresentationContents
        /// builds the layout, and no data is bound until InitializeTab runs.
        /// </summary>
        public CustomTab(OpenWorkItemEditViewController controller,string tabLabel)
        {
            this.controller = controller;
            // Creates Grid_CustomTab from the XAML. Every later layout and enable/disable call
            // depends on that grid.
            InitializeComponent();
            attributeSaveData = new Dictionary<string, string>();
            attributeLinkData = new List<string>();
            attributeApprovalData = new List<string>();
            hasUnsupportedControls = false;
            hostingPresentations = new List<string>();
            tabTitle = tabLabel; 

        }


        /// <summary>
        /// Initialize the tab
        /// </summary>
        public void InitializeTab(OpenWorkItemEditorData data)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Entering InitializeTab");
            // Must be assigned before UpdateCustomTabData, which writes the new-item flag onto
            // this object first.
            editorData = data;
            // Clears edits buffered against any previous data, so GetSave calls return only edits
            // made after this binding.
            attributeSaveData.Clear();
            attributeLinkData.Clear();
            attributeApprovalData.Clear();
            // The tab grid stays hidden while the widgets are rebound and is shown again
            // afterwards.
            Grid_CustomTab.Visibility = Visibility.Hidden;
            // The controller's new-item status decides whether the widgets show default values or
            // the work item's stored values (see GetCurrentValue).
            UpdateCustomTabData(controller.IsNewFlagStatusTrue());
            Grid_CustomTab.Visibility = Visibility.Visible;
            RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Exiting InitializeTab");
        }


        /// <summary>
        /// Update the Tab contents
        /// </summary>
        public void UpdateTabContents(OpenWorkItemEditorData data)
        {
            // Drops buffered edits before rebinding, so stale values from the previous data are
            // not saved.
            attributeSaveData.Clear();
            attributeLinkData.Clear();
            attributeApprovalData.Clear();
            editorData = data;
            // Always passes false, so widgets show the stored attribute values rather than
            // creation defaults.
            UpdateCustomTabData(false);
        }
        /// <summary>
        /// Fetch the widget save data to save it from one tab to another
        /// </summary>
        public void FetchSaveDataFromWidgets()
        {
            // Dispatcher.Invoke runs synchronously on the UI thread at Render priority. The widget
            // walk therefore finishes before this call returns, and a caller can read the GetSave
            // methods right after it.
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ThreadStart(() =>
                {
                    FetchWidgetSaveData();
                }
                ));
            }
        }

        /// <summary>
        /// Update the Tab with attributes as per the presentation
        /// </summary>
        /// <param name="tabPresentationAttribute"></param>
        public void UpdatePresentationContents(EditorTabPresentationAttribute tabPresentationAttribute)
        {
            // Reused for each section and cleared at the start of each one. It collects that
            // section's attributes for the section builder.
            List<DetailsAttribute> sectionAttributes = new List<DetailsAttribute>();
            // Only the built-in custom attributes layout is handled. For any other layout
            // identifier this method changes nothing.
            if (tabPresentationAttribute.TabLayoutIdentifier.Equals("builtInCustomAttributesLayout"))
            {
                List<EditorSectionPresentationAttribute> editorSectionList = tabPresentationAttribute.SectionPresentationList;
                // Rebuilt from scratch so IsHostingPresentation reflects only this presentation.
                hostingPresentations.Clear();
                foreach (EditorSectionPresentationAttribute editorSectionPresentation in editorSectionList)
                {
                    sectionAttributes.Clear();
                    List<DetailsAttribute> detailsAttributes = editorSectionPresentation.SectionAttributes;
                    String sectionLabel = editorSectionPresentation.SectionLabel;

                    // Sections with an empty label or no attributes are skipped entirely. They add
                    // no row, record no widget type, and leave isTabHide unchanged.
                    if (!String.IsNullOrEmpty(sectionLabel) && detailsAttributes != null && detailsAttributes.Count > 0)
                    {

                        String groupLabel = sectionLabel;
                        bool isFillText = false;

                        foreach (DetailsAttribute detailsAttribute in detailsAttributes)
                        {
                            isTabHide = false;
                            // Each attribute is marked as a creation attribute according to the
                            // controller's new-item status at the time of layout.
                            detailsAttribute.IsCreationAttribute = controller.IsNewFlagStatusTrue();
                            sectionAttributes.Add(detailsAttribute);
                            // Keeps each widget type once. For example, two text attributes and
                            // one enumeration attribute record two entries.
                            if (!String.IsNullOrEmpty(detailsAttribute.WidgetType) && !hostingPresentations.Contains(detailsAttribute.WidgetType))
                            {
                                hostingPresentations.Add(detailsAttribute.WidgetType);
                            }
                        }

                        // Builds the grid for one section and reports through isFillText whether
                        // the section should take the remaining height. It also updates
                        // hasUnsupportedControls.
                        Grid groupTableGrid = EditorWidgetUIControlsHelper.CreateSectionControls(groupLabel, true, sectionAttributes, sectionAttributes.Count, false, ref hasUnsupportedControls, out isFillText);
                        // The identifier "left" goes to the left grid. Any other identifier goes
                        // to the right grid.
                        if(editorSectionPresentation.SectionIdentifier.Equals("left"))
                        {
                            if (LeftCustomGrid == null)
                            {                                
                                LeftCustomGrid = new Grid() { Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                            }
                            LeftCustomGrid.SetValue(Control.BackgroundProperty, WorkItemWidgetsWpfHelper.GetStandardBackground());
                            // A fill-text section gets a star-height row that takes the leftover
                            // space; other sections get an Auto row sized to their content. For
                            // example, an Auto section followed by a fill-text section leaves the
                            // second section stretching to the bottom of the column.
                            LeftCustomGrid.RowDefinitions.Add(isFillText ? new RowDefinition() { Height = new GridLength (1, GridUnitType.Star) } : new RowDefinition() { Height = GridLength.Auto });
                            // The row index is the count minus one, so each section lands in the
                            // row just appended. The third section in a column, for example, goes
                            // into row 2.
                            Grid.SetRow(groupTableGrid, (LeftCustomGrid.RowDefinitions.Count - 1));
                            LeftCustomGrid.Children.Add(groupTableGrid);

                        }
                        else
                        {
                            if (RightCustomGrid == null)
                            {
                                RightCustomGrid = new Grid() { Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                            }
                            RightCustomGrid.SetValue(Control.BackgroundProperty, WorkItemWidgetsWpfHelper.GetStandardBackground());
                            RightCustomGrid.RowDefinitions.Add(isFillText ? new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) } : new RowDefinition() { Height = GridLength.Auto });
                            Grid.SetRow(groupTableGrid, (RightCustomGrid.RowDefinitions.Count - 1));
                            RightCustomGrid.Children.Add(groupTableGrid);

                        }

                    }
                }
                //add groupTables to details table
                if (LeftCustomGrid != null && LeftCustomGrid.Children.Count > 0)
                {
                    // The left column, when present, is column 0 with a weight of 1 star.
                    Grid_CustomTab.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    Grid.SetColumn(LeftCustomGrid, 0);
                    Grid_CustomTab.Children.Add(LeftCustomGrid);
                }

                if (RightCustomGrid != null && RightCustomGrid.Children.Count > 0)
                {
                    // With no left column, the right grid takes the only column, so it fills the
                    // full width.
                    if (Grid_CustomTab.ColumnDefinitions.Count == 0)
                    {

                        Grid_CustomTab.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        Grid.SetColumn(RightCustomGrid, 0);
                    }
                    else
                    {
                        // With both columns present, the weights are 1 and 2 stars, so the left
                        // column gets one third of the width and the right column two thirds.
                        Grid_CustomTab.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                        Grid.SetColumn(RightCustomGrid, 1);
                    }
                    Grid_CustomTab.Children.Add(RightCustomGrid);

                }

            }
        }


        /// <summary>
        /// Method to return the Save Attribute Data
        /// </summary>
        public bool GetSaveAttributeData(out Dictionary<string,string> returnData)
        {
            // Returns a new dictionary, so the caller can change it without touching the buffer.
            // An empty buffer yields false and a null result.
            if (attributeSaveData.Count > 0)
            {
                returnData = new Dictionary<string,string>();
                Dictionary<string, string>.KeyCollection keyCollection = attributeSaveData.Keys;
                foreach (String key in keyCollection)
                {
                    returnData.Add(key, attributeSaveData[key]);
                }
                return true;
            }
            returnData = null;
            return false;
        }

        /// <summary>
        /// Method to return the Save Links Data
        /// </summary>
        public bool GetSaveLinkData(out String[] returnData)
        {
            // Copies the links in buffer order, which is the order of their most recent update. No
            // links yields false and null.
            if (attributeLinkData.Count > 0)
            {
                int i = 0;
                returnData = new String[attributeLinkData.Count];
                foreach (String linkData in attributeLinkData)
                {
                    returnData[i++] = linkData;
                }
                return true;
            }
            returnData = null;
            return false;
        }

        /// <summary>
        /// Method to return the Save Approval Data
        /// </summary>
        public bool GetSaveApprovalData(out String[] returnData)
        {
            // Copies the approvals in buffer order. No approvals yields false and null.
            if (attributeApprovalData.Count > 0)
            {
                int i = 0;
                returnData = new String[attributeApprovalData.Count];
                foreach (String approvalData in attributeApprovalData)
                {
                    returnData[i++] = approvalData;
                }
                return true;
            }
            returnData = null;
            return false;
        }

        /// <summary>
        /// Forwards the event to the controller with this tab as the sender. Without a controller
        /// nothing happens.
        /// </summary>
        public void SetPageDirty(EventArgs e)
        {
            if (controller != null)
            {
                controller.RaisePageDirty(this, e);
            }
        }

        /// <summary>
        /// Update Save Data Based on Event
        /// </summary>
        public void UpdateSaveAttributeData(String key, String value)
        {
            // Removing and then adding makes the last write win for a key. A null key makes the
            // Dictionary throw.
            if (attributeSaveData.ContainsKey(key))
            {
                attributeSaveData.Remove(key);
            }
            attributeSaveData.Add(key, value);
        }

        
        /// <summary>
        /// Update Save Link
        /// </summary>
        public void UpdateSaveLinksData(String saveData)
        {
            // Null or empty strings are ignored. An existing equal entry is moved to the end:
            // updating "a" in [a, b] gives [b, a].
            if (!String.IsNullOrEmpty(saveData))
            {
                if (attributeLinkData.Contains(saveData))
                {
                    attributeLinkData.Remove(saveData);
                }
                attributeLinkData.Add(saveData);
            }
        }

                
        /// <summary>
        /// Update Save Approval
        /// </summary>
        public void UpdateSaveApprovalData(String saveData)
        {
            // Same rule as for links. Empty input is ignored, and a repeated value moves to the
            // end instead of being added twice.
            if (!String.IsNullOrEmpty(saveData))
            {
                if (attributeApprovalData.Contains(saveData))
                {
                    attributeApprovalData.Remove(saveData);
                }
                attributeApprovalData.Add(saveData);
            }
        }

        /// <summary>
        /// Returns the instance given to the last InitializeTab or UpdateTabContents call, or null
        /// before either has run.
        /// </summary>
        public OpenWorkItemEditorData GetEditorData()
        {
            return editorData;
        }

        /// <summary>
        /// True until UpdatePresentationContents lays out at least one attribute in a labelled
        /// section.
        /// </summary>
        public bool IsHideTabTrue()
        {
            return isTabHide;
        }

        /// <summary>
        /// Cleanup of Editor contents
        /// </summary>
        public void CleanUp()
        {
            
            // Calls CleanUp only on widgets that are direct children of each section's index-1
            // grid.
            RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Entering CleanUp");
            // Any exception, including an index error from a section grid with fewer than two
            // children, is logged by its message. The rest of the walk is then abandoned.
            try
            {
                if (LeftCustomGrid != null && LeftCustomGrid.Children != null && LeftCustomGrid.Children.Count > 0)
                {
                    foreach (object obj in LeftCustomGrid.Children)
                    {
                        Grid controlGrid = obj as Grid;
                        if (controlGrid != null)
                        {
                            Grid widgetGrid = null;
                            widgetGrid = controlGrid.Children[1] as Grid;
                            if (widgetGrid != null && widgetGrid.Children.Count > 0)
                            {
                                foreach (Object obj1 in widgetGrid.Children)
                                {
                                    IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                    if (descControl != null)
                                    {
                                        descControl.CleanUp();
                                    }

                                }
                            }
                        }
                    }
                }
                if (RightCustomGrid != null && RightCustomGrid.Children != null && RightCustomGrid.Children.Count > 0)
                {
                    foreach (object obj in RightCustomGrid.Children)
                    {
                        Grid controlGrid = obj as Grid;
                        if (controlGrid != null)
                        {
                            Grid widgetGrid = null;
                            widgetGrid = controlGrid.Children[1] as Grid;
                            if (widgetGrid != null && widgetGrid.Children.Count > 0)
                            {
                                foreach (Object obj1 in widgetGrid.Children)
                                {
                                    IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                    if (descControl != null)
                                    {
                                        descControl.CleanUp();
                                    }

                                }
                            }
                        }
                    }
                }

            }

            catch (System.Exception e)
            {
               RTCTrace.Msg(TraceLevel.Error, e.Message);
            }

            RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Exiting Cleanup");
        }

        /// <summary>
        /// Implementation of execute event
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="targetId"></param>
        /// <param name="newValue"></param>
        /// <param name="index"></param>
        public void ExecuteEvent(String sourceId, string targetId, string newValue, int index)
        {
            // Only a change whose source is "workItemType" is handled. It records the new type id
            // on the editor data, flags a type change, and asks the controller to show the
            // type-change hint with the new value.
            if(sourceId.Equals("workItemType"))
            {
                editorData.TypeChangedTypeId = newValue;
                editorData.IsTypeChange = true;
                if (controller != null)
                {
                    controller.ShowWorkItemTypeChangeHint(WorkItemUIResources.Editor_Type_Change_message, newValue);
                }
            }
        }



        /// <summary>
        /// Whether the tab has unsupported controls
        /// </summary>
        public bool HasUnsupportedControls
        {
            // Reflects whatever the section builder reported across all sections laid out so far.
            get
            {
                return hasUnsupportedControls;
            }
        }


        /// <summary>
        /// Property to get the event listeners
        /// </summary>
        public WorkItemAttributePropertyChangedEventMediator PropertyValueChangedEventMediator
        {
            // Read straight from the controller on each access.
            get { return controller.AttributePropertyChangedEventMediator; }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. Disabling Grid_CustomTab also disables every widget
        /// inside it, because WPF propagates IsEnabled to descendants.
        /// </summary>
        public void DisableEditorTab()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ThreadStart(() =>
                {
                    Grid_CustomTab.IsEnabled = false;
                }
                ));
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread and re-enables the whole grid together with its
        /// widgets.
        /// </summary>
        public void EnableEditorTab()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ThreadStart(() =>
                {
                    Grid_CustomTab.IsEnabled = true;
                }
                ));
            }
            
        }

        /// <summary>
        /// Asks WPF to give keyboard focus to this control. The result of Focus is not checked.
        /// </summary>
        public void Focustab()
        {
            this.Focus();
        }
        

        /// <summary>
        /// Check whether presentationId  is hosted in the tab
        /// </summary>
        /// <param name="presentationId"></param>
        public bool IsHostingPresentation(string presentationId)
        {
            // The id is matched exactly, with ordinal string equality, against the widget types
            // recorded at layout time. A null or empty id is never hosted.
            if (String.IsNullOrEmpty(presentationId))
                return false;
            if (hostingPresentations.Contains(presentationId))
                return true;
            return false;
        }

        /// <summary>
        /// Focus on the tab with identifier
        /// </summary>
        /// <param name="presentationId"></param>
        public void FocusOnTabWithPresentation(string presentationId)
        {
                // Delegates to the controller, which decides which tab hosts the presentation.
                controller.FocusTabWithPresentationItem(presentationId);
        }

        /// <summary>
        /// Returns the label passed to the constructor.
        /// </summary>
        public string GetTabLabel()
        {
            return tabTitle;
        }

        /// <summary>
        /// Modify the attribute values in tab
        /// </summary>
        public void ModifyAttributeValuesInTab(Dictionary<String, object> attributeMap)
        {
            // Only widgets whose identifier is a key in the map receive a value; all other widgets
            // are left as they are. A null map, a null widget identifier or a bad section grid
            // throws, and the catch logs it and stops the walk.
            try
            {
                RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Entering ModifyAttributeValuesInTab");
                if (LeftCustomGrid != null && LeftCustomGrid.Children != null && LeftCustomGrid.Children.Count > 0)
                {
                    foreach (object obj in LeftCustomGrid.Children)
                    {
                        Grid controlGrid = obj as Grid;
                        if (controlGrid != null)
                        {
                            Grid widgetGrid = null;
                            widgetGrid = controlGrid.Children[1] as Grid;
                            if (widgetGrid != null && widgetGrid.Children.Count > 0)
                            {
                                foreach (Object obj1 in widgetGrid.Children)
                                {
                                    IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                    if (descControl != null && attributeMap.ContainsKey(descControl.AttributeIdentifier))
                                    {
                                        descControl.SetWidgetModifiedValue(attributeMap[descControl.AttributeIdentifier]);
                                    }

                                }
                            }
                        }
                    }
                }
                if (RightCustomGrid != null && RightCustomGrid.Children != null && RightCustomGrid.Children.Count > 0)
                {
                    foreach (object obj in RightCustomGrid.Children)
                    {
                        Grid controlGrid = obj as Grid;
                        if (controlGrid != null)
                        {
                            Grid widgetGrid = null;
                            widgetGrid = controlGrid.Children[1] as Grid;
                            if (widgetGrid != null && widgetGrid.Children.Count > 0)
                            {
                                foreach (Object obj1 in widgetGrid.Children)
                                {
                                    IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                    if (descControl != null && attributeMap.ContainsKey(descControl.AttributeIdentifier))
                                    {
                                        descControl.SetWidgetModifiedValue(attributeMap[descControl.AttributeIdentifier]);
                                    }

                                }
                            }
                        }
                    }
                }

                RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Exiting ModifyAttributeValuesInTab");    
            }

            catch (System.Exception e)
            {                
                RTCTrace.Msg(TraceLevel.Error, e.Message);
            }
        }


        /// <summary>
        /// Update the mandatory fields indicator
        /// </summary>
        /// <param name="attributeIdentifiers"></param>
        public void UpdateMandatoryFieldIndicator(String[] attributeIdentifiers)
        {
            // Moves the required marker onto exactly the listed identifiers. For example, with
            // ["severity"], the label "Priority * " becomes "Priority" and "Severity" becomes
            // "Severity * ". Running it twice gives the same labels.
            try
            {
                RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Entering UpdateMandatoryFieldIndicator");
                if (LeftCustomGrid != null && LeftCustomGrid.Children != null && LeftCustomGrid.Children.Count > 0)
                {
                    foreach (object obj in LeftCustomGrid.Children)
                    {
                        Grid controlGrid = obj as Grid;
                        if (controlGrid != null)
                        {
                            Grid widgetGrid = null;
                            widgetGrid = controlGrid.Children[1] as Grid;
                            if (widgetGrid != null && widgetGrid.Children.Count > 0)
                            {
                                foreach (Object obj1 in widgetGrid.Children)
                                {
                                    IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                    if (descControl != null)
                                    {
                                        TextBlock textBlock = descControl.LabelContainer;
                                        if (textBlock != null)
                                        {
                                            String title = textBlock.Text;
                                            if (!String.IsNullOrEmpty(title))
                                            {
                                                // The marker is three characters (space, star,
                                                // space), which is why exactly three characters are
                                                // cut from the end.
                                                if (title.EndsWith(" * "))
                                                {
                                                    title = title.Substring(0, (title.Length - 3));
                                                }
                                                // Enumerable.Contains on the array. A null array
                                                // throws, and the catch logs it and ends the update.
                                                if (attributeIdentifiers.Contains(descControl.AttributeIdentifier))
                                                {
                                                    title += " * ";
                                                }

                                                textBlock.Text = title;
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
                if (RightCustomGrid != null && RightCustomGrid.Children != null && RightCustomGrid.Children.Count > 0)
                {
                    foreach (object obj in RightCustomGrid.Children)
                    {
                        Grid controlGrid = obj as Grid;
                        if (controlGrid != null)
                        {
                            Grid widgetGrid = null;
                            widgetGrid = controlGrid.Children[1] as Grid;
                            if (widgetGrid != null && widgetGrid.Children.Count > 0)
                            {
                                foreach (Object obj1 in widgetGrid.Children)
                                {
                                    IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                    if (descControl != null)
                                    {
                                        TextBlock textBlock = descControl.LabelContainer;
                                        if (textBlock != null)
                                        {
                                            String title = textBlock.Text;
                                            if (!String.IsNullOrEmpty(title))
                                            {
                                                if (title.EndsWith(" * "))
                                                {
                                                    title = title.Substring(0, (title.Length - 3));
                                                }
                                                if (attributeIdentifiers.Contains(descControl.AttributeIdentifier))
                                                {
                                                    title += " * ";
                                                }

                                                textBlock.Text = title;
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }

                }
                RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Exiting UpdateMandatoryFieldIndicator");
            }

            catch (System.Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, e.Message); 
            }
        }

        /// <summary>
        /// Fetch the save data from widgets
        /// </summary>
        private void FetchWidgetSaveData()
        {
            // Unlike the other walks, this one also unwraps nested containers. When a child of the
            // widget grid is itself a Grid, that grid's child at index 1 is taken as the widget.
            // Exceptions are not caught here.
            RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Entering FetchWidgetSaveData");
            if (LeftCustomGrid != null && LeftCustomGrid.Children != null && LeftCustomGrid.Children.Count > 0)
            {
                foreach (object obj in LeftCustomGrid.Children)
                {
                    Grid controlGrid = obj as Grid;
                    if (controlGrid != null)
                    {
                        Grid widgetGrid = null;
                        widgetGrid = controlGrid.Children[1] as Grid;
                        if (widgetGrid != null && widgetGrid.Children != null && widgetGrid.Children.Count > 0)
                        {
                            foreach (Object obj1 in widgetGrid.Children)
                            {
                                IWorkItemEditorWidget descControl;
                                Grid containerGrid = obj1 as Grid;
                                if (containerGrid != null)
                                {
                                    // Assumes a wrapping grid keeps its widget at index 1. A
                                    // wrapper with fewer children throws.
                                    descControl = containerGrid.Children[1] as IWorkItemEditorWidget;
                                }
                                else
                                {
                                    descControl = obj1 as IWorkItemEditorWidget;
                                }
                                if (descControl != null)
                                {
                                    descControl.UpdateSaveDataInEditorTab();
                                }

                            }
                        }

                    }
                }
            }
            if (RightCustomGrid != null && RightCustomGrid.Children != null && RightCustomGrid.Children.Count > 0)
            {
                foreach (object obj in RightCustomGrid.Children)
                {
                    Grid controlGrid = obj as Grid;
                    if (controlGrid != null)
                    {
                        Grid widgetGrid = null;
                        widgetGrid = controlGrid.Children[1] as Grid;
                        if (widgetGrid != null && widgetGrid.Children != null && widgetGrid.Children.Count > 0)
                        {
                            foreach (Object obj1 in widgetGrid.Children)
                            {
                                IWorkItemEditorWidget descControl;
                                Grid containerGrid = obj1 as Grid;
                                if (containerGrid != null)
                                {
                                    descControl = containerGrid.Children[1] as IWorkItemEditorWidget;
                                }
                                else
                                {
                                    descControl = obj1 as IWorkItemEditorWidget;
                                }
                                if (descControl != null)
                                {
                                    descControl.UpdateSaveDataInEditorTab();
                                }

                            }
                        }

                    }
                }
            }
            RTCTrace.Msg(TraceLevel.Verbose, "CustomTab: Exiting FetchWidgetSaveData");
        }

        /// <summary>
        /// Updates the tab data
        /// </summary>
        /// <param name="newFlag"></param>
        private void UpdateCustomTabData(bool newFlag)
        {
            // The flag is written onto the editor data before any widget is bound. When no layout
            // exists yet, this is the only effect of the method.
            editorData.IsNewFlagOn = newFlag;
            if (LeftCustomGrid != null && LeftCustomGrid.Children != null && LeftCustomGrid.Children.Count > 0)
            {
                foreach (object obj in LeftCustomGrid.Children)
                {
                    Grid controlGrid = obj as Grid;
                    if (controlGrid != null)
                    {
                        Grid widgetGrid = null;
                        widgetGrid = controlGrid.Children[1] as Grid;
                        if (widgetGrid != null && widgetGrid.Children.Count > 0)
                        {
                            foreach (Object obj1 in widgetGrid.Children)
                            {
                                IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                if (descControl != null)
                                {
                                    // Each direct widget child is bound in turn. Widgets nested
                                    // inside wrapper grids are not reached by this walk.
                                    SetWidgetContext(descControl, newFlag);
                                }

                            }
                        }
                    }
                }
            }
            if (RightCustomGrid != null && RightCustomGrid.Children != null && RightCustomGrid.Children.Count > 0)
            {
                foreach (object obj in RightCustomGrid.Children)
                {
                    Grid controlGrid = obj as Grid;
                    if (controlGrid != null)
                    {
                        Grid widgetGrid = null;
                        widgetGrid = controlGrid.Children[1] as Grid;
                        if (widgetGrid != null && widgetGrid.Children.Count > 0)
                        {
                            foreach (Object obj1 in widgetGrid.Children)
                            {
                                IWorkItemEditorWidget descControl = obj1 as IWorkItemEditorWidget;
                                if (descControl != null)
                                {
                                    SetWidgetContext(descControl, newFlag);
                                }

                            }
                        }
                    }
                }

            }
        }

        private void SetWidgetContext(IWorkItemEditorWidget descControl, bool flag)
        {
            if (descControl != null)
            {
                // Gives the widget a reference to this tab, the tab that owns the edit buffers
                // filled by the UpdateSave methods.
                descControl.EditorTab = this;
                TextBlock textBlock = descControl.LabelContainer;
                // Widget and label are made visible again before UpdateVisibility applies its
                // rules, so a hidden state from an earlier binding does not carry over.
                if (descControl is UserControl)
                {
                    (descControl as UserControl).Visibility = Visibility.Visible;
                }
                if (textBlock != null)
                {
                    textBlock.Visibility = Visibility.Visible;
                }

                // Tells the widget's attribute whether the item is being created, matching the
                // flag used to pick its value below.
                descControl.ControlAttribute.IsCreationAttribute = flag;
                // The data context is the editable-options array when the editor data has one for
                // this attribute. Otherwise it is the attribute's stored value.
                object dataContext = GetDefaultDataContextforAttribute(descControl.AttributeIdentifier);
                descControl.SetWidgetDataContext(dataContext);

                descControl.SetWidgetCurrentValue(GetCurrentValue(descControl.AttributeIdentifier, flag));
                // When the label's Tag is not this widget's identifier, or is not a string at all,
                // the local label reference is dropped. The required marker below is then not
                // added to a label belonging to another attribute. A null Tag keeps the label.
                if (textBlock != null && textBlock.Tag != null)
                {
                    String identifier = (textBlock.Tag as String);
                    if (String.IsNullOrEmpty(identifier) || !identifier.Equals(descControl.AttributeIdentifier))
                    {
                        textBlock = null;
                    }
                }
                EditorWidgetUIControlsHelper.UpdateVisibility(descControl, controller, editorData, flag);

                // The marker is added only to a visible, required attribute's label that is
                // non-empty and does not already end with the marker. The marker is never removed
                // here; UpdateMandatoryFieldIndicator does that.
                if (descControl.ControlAttribute.DisplayVisibility)
                {
                    if (editorData.IsRequiredProperty(descControl.AttributeIdentifier))
                    {
                        if (textBlock != null)
                        {
                            String title = textBlock.Text;
                            if (!String.IsNullOrEmpty(title) && !title.EndsWith(" * "))
                            {
                                textBlock.Text = title + " * ";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the attribute's default value only when a controller exists and the new flag is
        /// set. In every other case it returns the stored value. For example, a new item with a
        /// default priority shows that default, while an existing item shows its saved priority.
        /// </summary>
        private object GetCurrentValue(String identifier, bool newFlag)
        {
            if (controller != null)
            {
                if (newFlag)
                    return editorData.GetAtrributeDefaultValue(identifier);
            }
            return editorData.GetworkItemAttributeValue(identifier);
        }


        /// <summary>
        /// Prefers the array returned by GetWorkItemEditablePropertiesMap for the attribute. When
        /// that is null, the attribute's current value is used as the context.
        /// </summary>
        private Object GetDefaultDataContextforAttribute(String attributeId)
        {
            UIItemDTO[] itemDTOs = editorData.GetWorkItemEditablePropertiesMap(attributeId);
            if (itemDTOs != null)
            {
                return itemDTOs;
            }
            return editorData.GetworkItemAttributeValue(attributeId);
        }
    }
}
