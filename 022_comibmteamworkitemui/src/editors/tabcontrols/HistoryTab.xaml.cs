/*
 * Hosts the built-in history layout of a work item editor as a WPF tab. UpdatePresentationContents
 * builds widget controls from the first section of that layout and records their widget types.
 * InitializeTab or UpdateTabContents then binds each widget to the current editor data through
 * UpdateBrowserData and SetWidgetContext, and marks required fields with a trailing " * ". Widgets
 * reach back into the tab through EditorTab. When FetchSaveDataFromWidgets runs, edits gather in
 * three collections that the GetSave methods hand back as copies, and those collections are
 * cleared again on each initialize or update.
 */
namespace com.ibm.team.workitem.ui.editors.tabcontrols {
    using com.ibm.team.workitem.ui.editors.widgets;
    
    
    public partial class HistoryTab : System.Windows.Controls.UserControl, IWorkItemEditorTab {
        
        /// <summary>
        /// Section label taken from the layout in UpdatePresentationContents; InitializeTab shows
        /// it on HistorySlotLabel, so the layout must be applied first for the label to appear.
        /// </summary>
        private string historyTabMainLabelContent;
        
        /// <summary>
        /// Data of the work item shown; replaced on each initialize or update and read by every
        /// binding and value lookup.
        /// </summary>
        private com.ibm.team.workitem.ui.editors.openworkitem.OpenWorkItemEditorData editorData;
        
        /// <summary>
        /// Source of the new-item flag, dirty notifications, focus requests and the property-change
        /// mediator; calls on it are guarded by null checks in most places, but not in
        /// FocusOnTabWithPresentation or PropertyValueChangedEventMediator.
        /// </summary>
        private readonly com.ibm.team.workitem.ui.editors.openworkitem.OpenWorkItemEditViewController controller;
        
        /// <summary>
        /// Filled by reference by CreatePresentationControls when the generated controls are built,
        /// and exposed unchanged through HasUnsupportedControls.
        /// </summary>
        private bool hasUnsupportedControls;
        
        /// <summary>
        /// Pending attribute edits keyed by attribute; a later value for the same key replaces the
        /// earlier one.
        /// </summary>
        private System.Collections.Generic.Dictionary<string,string> attributeSaveData;
        
        /// <summary>
        /// Pending link entries with no duplicates, kept in order of their latest update.
        /// </summary>
        private System.Collections.Generic.List<string> attributeLinkData;
        
        private System.Collections.Generic.List<string> attributeApprovalData;
        
        /// <summary>
        /// WidgetType values of the attributes placed on this tab, matched by
        /// IsHostingPresentation.
        /// </summary>
        private System.Collections.Generic.List<string> hostingPresentations;
        
        private string tabTitle;

        /// <summary>
        /// The grid stays hidden until InitializeTab has bound the widgets, so half-filled controls
        /// are never shown.
        /// </summary>
        public HistoryTab(com.ibm.team.workitem.ui.editors.openworkitem.OpenWorkItemEditViewController controller, string tabLabel) {
            this.controller = controller;
            this.InitializeComponent();
            hasUnsupportedControls = false;
            attributeSaveData = new System.Collections.Generic.Dictionary<string,string>();
            attributeLinkData = new System.Collections.Generic.List<string>();
            attributeApprovalData = new System.Collections.Generic.List<string>();
            Grid_HistoryTab.Visibility = System.Windows.Visibility.Hidden;
            hostingPresentations = new System.Collections.Generic.List<string>();
            tabTitle = tabLabel;
        }
        
        /// <summary>
        /// Resets all pending save data, so edits gathered before a re-initialize are dropped. The
        /// grid is hidden while the widgets are rebound and shown again at the end, even when
        /// binding fails and UpdateBrowserData reports the error.
        /// </summary>
        public void InitializeTab(com.ibm.team.workitem.ui.editors.openworkitem.OpenWorkItemEditorData data) {
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Entering InitializeTab");
            Grid_HistoryTab.Visibility = System.Windows.Visibility.Hidden;
            attributeSaveData.Clear();
            attributeLinkData.Clear();
            attributeApprovalData.Clear();
            editorData = data;
            if ((!(string.IsNullOrEmpty(historyTabMainLabelContent) == true))) {
                HistorySlotLabel.Content = historyTabMainLabelContent;
            }

            // The controller's new-item flag decides whether widgets get attribute defaults or the
            // stored values.
            UpdateBrowserData(controller.IsNewFlagStatusTrue());
            Grid_HistoryTab.Visibility = System.Windows.Visibility.Visible;
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Exiting InitializeTab");
        }

        /// <summary>
        /// Rebinds to new data without hiding the grid; passing false means widgets always get
        /// stored values here and never creation defaults.
        /// </summary>
        public void UpdateTabContents(com.ibm.team.workitem.ui.editors.openworkitem.OpenWorkItemEditorData data) {
            editorData = data;
            attributeSaveData.Clear();
            attributeLinkData.Clear();
            attributeApprovalData.Clear();
            UpdateBrowserData(false);
        }
        
        /// <summary>
        /// Acts only on the "builtInHistoryLayout" tab layout; any other layout leaves the tab and
        /// its hosting list unchanged.
        /// </summary>
        public void UpdatePresentationContents(com.ibm.team.workitem.ui.editors.presentation.EditorTabPresentationAttribute tabPresentationAttribute) {
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Entering UpdatePresentationContents");
            if ((tabPresentationAttribute.TabLayoutIdentifier.Equals("builtInHistoryLayout") == true)) {
                System.Collections.Generic.List<com.ibm.team.workitem.ui.editors.presentation.EditorSectionPresentationAttribute> presentationAttrs = tabPresentationAttribute.SectionPresentationList;
				//Set this list to empty before adding the widgets to this list
				hostingPresentations.Clear();
                // Only the first section is turned into controls: the break after adding its grid
                // ends the loop. A section without attributes also ends the loop, leaving no
                // controls built and the hosting list empty.
                foreach (com.ibm.team.workitem.ui.editors.presentation.EditorSectionPresentationAttribute attribute in presentationAttrs) {
                    System.Collections.Generic.List<com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute> attributes = new System.Collections.Generic.List<com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute>();
                    if ((!(string.IsNullOrEmpty(attribute.SectionLabel) == true))) {
                        historyTabMainLabelContent = attribute.SectionLabel;
                    }

                    System.Collections.Generic.List<com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute> allAttrs = attribute.SectionAttributes;
                    if ((allAttrs == null)) {
                        break;
                    }
                    foreach (com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute dtlAttr in allAttrs) {
                        // Each attribute is flagged as a creation attribute when the work item is
                        // new, before the controls are built from it.
                        dtlAttr.IsCreationAttribute = controller.IsNewFlagStatusTrue();
                        attributes.Add(dtlAttr);
                        // Blank widget types are skipped and each type is stored once, so
                        // IsHostingPresentation sees a set.
                        if ((!(string.IsNullOrEmpty(dtlAttr.WidgetType) == true) && hostingPresentations.Contains(dtlAttr.WidgetType) == false))
                        {
                            hostingPresentations.Add(dtlAttr.WidgetType);
                        }	
                    }
                    System.Windows.Controls.Grid propertiesData = com.ibm.team.workitem.ui.editors.utils.EditorWidgetUIControlsHelper.CreatePresentationControls(attributes, attributes.Count, ref hasUnsupportedControls, false);
                    // The generated grid goes into row 1 of the tab grid; the other methods reach
                    // it as the second child of Grid_HistoryTab.
                    System.Windows.Controls.Grid.SetRow(propertiesData, 1);
                    Grid_HistoryTab.Children.Add(propertiesData);
                    break;
                }
            }
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Exiting UpdatePresentationContents");
        }

        
        /// <summary>
        /// Returns a new dictionary with the pending edits so the caller cannot change the tab's
        /// own copy. With nothing pending it returns false and sets the output to null instead of
        /// an empty dictionary.
        /// </summary>
        public bool GetSaveAttributeData(out System.Collections.Generic.Dictionary<string,string> returnData) {
            if ((attributeSaveData.Count > 0)) {
                returnData = new System.Collections.Generic.Dictionary<string,string>();
                System.Collections.Generic.Dictionary<string,string>.KeyCollection keys = attributeSaveData.Keys;
                foreach (string key in keys) {
                    returnData.Add(key, attributeSaveData[key]);
                }

                return true;
            }

            returnData = null;
            return false;
        }
        
        /// <summary>
        /// Copies the link entries into an array in list order, for example ["a","b"] gives a
        /// two-element array; with no entries it returns false and a null array.
        /// </summary>
        public bool GetSaveLinkData(out string[] returnData) {
            if ((attributeLinkData.Count > 0)) {
                int index = 0;
                returnData = new string[attributeLinkData.Count];
                foreach (string data in attributeLinkData) {
                    returnData[index++] = data;
                }

                return true;
            }

            returnData = null;
            return false;
        }
        
        /// <summary>
        /// Same copy as GetSaveLinkData, applied to the approval entries.
        /// </summary>
        public bool GetSaveApprovalData(out string[] returnData) {
            if ((attributeApprovalData.Count > 0)) {
                int index = 0;
                returnData = new string[attributeApprovalData.Count];
                foreach (string data in attributeApprovalData) {
                    returnData[index++] = data;
                }

                return true;
            }

            returnData = null;
            return false;
        }
        
        /// <summary>
        /// Forwards the dirty notification with this tab as sender; without a controller nothing is
        /// raised.
        /// </summary>
        public void SetPageDirty(System.EventArgs e) {
            if ((controller != null)) {
                controller.RaisePageDirty(this, e);
            }
        }
        
        /// <summary>
        /// Remove-then-add makes the last value for a key win instead of throwing on a duplicate
        /// key.
        /// </summary>
        public void UpdateSaveAttributeData(string key, string value) {
            if (attributeSaveData.ContainsKey(key)) {
                attributeSaveData.Remove(key);
            }

            attributeSaveData.Add(key, value);
        }
        
        /// <summary>
        /// Null or empty entries are ignored. An existing entry is removed and added again, so it
        /// moves to the end: ["a","b"] updated with "a" becomes ["b","a"].
        /// </summary>
        public void UpdateSaveLinksData(string saveData) {
            if ((!(string.IsNullOrEmpty(saveData) == true))) {
                if (attributeLinkData.Contains(saveData)) {
                    attributeLinkData.Remove(saveData);
                }

                attributeLinkData.Add(saveData);
            }
        }
        
        /// <summary>
        /// Same rule as UpdateSaveLinksData for approval entries: blanks ignored, repeats moved to
        /// the end.
        /// </summary>
        public void UpdateSaveApprovalData(string saveData) {
            if ((!(string.IsNullOrEmpty(saveData) == true))) {
                if (attributeApprovalData.Contains(saveData)) {
                    attributeApprovalData.Remove(saveData);
                }

                attributeApprovalData.Add(saveData);
            }
        }
        
        public com.ibm.team.workitem.ui.editors.openworkitem.OpenWorkItemEditorData GetEditorData() {
            return editorData;
        }
        
        /// <summary>
        /// This tab never asks to be hidden.
        /// </summary>
        public bool IsHideTabTrue() {
            return false;
        }
        
        /// <summary>
        /// Lets every widget in the generated grid release its resources. Any error, including a
        /// missing second child before the layout has been built, is only traced and not shown to
        /// the user.
        /// </summary>
        public void CleanUp() {
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Entering CleanUp");
            try {
                System.Windows.UIElement controlChildren = Grid_HistoryTab.Children[1];
                System.Windows.Controls.Grid ctrlChildren = controlChildren as System.Windows.Controls.Grid;
                if (((ctrlChildren != null) 
                            && (ctrlChildren.Children.Count > 0))) {
                    foreach (object widgetObject in ctrlChildren.Children) {
                        com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget descControl = widgetObject as com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget;
                        if ((descControl != null)) {
                            descControl.CleanUp();
                        }
                    }
                }
            }
            catch (System.Exception exp) {
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, exp.Message);
            }

            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Exiting Cleanup");
        }
        
        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread, so the save data is gathered
        /// before this call returns and the GetSave methods can be read right after.
        /// </summary>
        public void FetchSaveDataFromWidgets() {
            if (this.Dispatcher != null) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, ((System.Threading.ThreadStart)(() => {
                                this.FetchWidgetSaveData();
                            })));
            }
        }
        
        /// <summary>
        /// Only a change from the "workItemType" source is handled: the new type is recorded on the
        /// editor data and the controller shows a hint. sourceId must not be null, since Equals is
        /// called on it.
        /// </summary>
        public void ExecuteEvent(string sourceId, string targetId, string newValue, int index) {
            if ((sourceId.Equals("workItemType") == true)) {
                editorData.TypeChangedTypeId = newValue;
                editorData.IsTypeChange = true;
                if ((controller != null)) {
                    controller.ShowWorkItemTypeChangeHint(com.ibm.team.workitem.ui.resources.WorkItemUIResources.Editor_Type_Change_message, newValue);
                }
            }
        }
        
        public bool HasUnsupportedControls {
            get {
                return hasUnsupportedControls;
            }
        }
        
        /// <summary>
        /// Delegates straight to the controller, so a tab built without a controller cannot provide
        /// a mediator.
        /// </summary>
        public com.ibm.team.workitem.ui.workitemhistory.events.WorkItemAttributePropertyChangedEventMediator PropertyValueChangedEventMediator {
            get {
                return controller.AttributePropertyChangedEventMediator;
            }
        }
        
        /// <summary>
        /// Marshalled to the UI thread so it can be called from other threads; disabling the grid
        /// disables every generated widget inside it.
        /// </summary>
        public void DisableEditorTab() {
            if (this.Dispatcher != null) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, ((System.Threading.ThreadStart)(() => {
                                            this.Grid_HistoryTab.IsEnabled = false;
                                        })));
            }
        }
        
        public void EnableEditorTab() {
            if (this.Dispatcher != null) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, ((System.Threading.ThreadStart)(() => {
                                            this.Grid_HistoryTab.IsEnabled = true;
                                        })));
            }
        }
        
        public void Focustab() {
            this.Focus();
        }
        
        /// <summary>
        /// Compares the id against the widget types gathered in UpdatePresentationContents; null or
        /// empty ids never match.
        /// </summary>
        public bool IsHostingPresentation(string presentationId) {
            if (string.IsNullOrEmpty(presentationId)) {
                return false;
            }
            if (hostingPresentations.Contains(presentationId)) {
                return true;
            }
            return false;
        }
        
        public void FocusOnTabWithPresentation(string presentationId) {
            controller.FocusTabWithPresentationItem(presentationId);
        }	
		
		public string GetTabLabel()
		{
			return tabTitle;
		}
        
        /// <summary>
        /// Pushes new values only to widgets whose attribute identifier is a key of the map; other
        /// widgets keep their values. Errors are reported through the exception handler as an
        /// open-work-item error.
        /// </summary>
        public void ModifyAttributeValuesInTab(System.Collections.Generic.Dictionary<string,object> attributeMap) {
            try {
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Entering ModifyAttributeValuesInTab");
                System.Windows.UIElement controlChildren = Grid_HistoryTab.Children[1];
                System.Windows.Controls.Grid ctrlChildren = controlChildren as System.Windows.Controls.Grid;
                if (((ctrlChildren != null) 
                            && (ctrlChildren.Children.Count > 0))) {
                    foreach (object widgetObject in ctrlChildren.Children) {
                        com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget descControl = widgetObject as com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget;
                        if (((descControl != null) 
                                    && attributeMap.ContainsKey(descControl.AttributeIdentifier))) {
                            descControl.SetWidgetModifiedValue(attributeMap[descControl.AttributeIdentifier]);
                        }
                    }
                }
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Exiting ModifyAttributeValuesInTab");
            }
            catch (System.Exception exp) {
                com.ibm.team.foundation.ui.ExceptionHandler.HandleException(com.ibm.team.workitem.ui.resources.WorkItemUIResources.ERROR_TITLE, com.ibm.team.workitem.ui.resources.WorkItemUIResources.ErrorOpenWorkItem, exp);
            }

        }
		
		/// <summary>
		/// Rebuilds the required marker on every widget label from the given identifiers.
		/// </summary>
		public void UpdateMandatoryFieldIndicator(string[] attributeIdentifiers)
		{
			try
            {
				com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Entering UpdateMandatoryFieldIndicator");
				System.Windows.UIElement controlChildren = Grid_HistoryTab.Children[1];
				System.Windows.Controls.Grid ctrlChildren = controlChildren as System.Windows.Controls.Grid;
				if ((ctrlChildren != null && (ctrlChildren.Children.Count > 0)))
				{
					foreach (object widgetObject in ctrlChildren.Children)
					{
						com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget descControl = widgetObject as com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget;
						if (descControl != null)
						{
							System.Windows.Controls.TextBlock labelContainer = descControl.LabelContainer;
							if (labelContainer != null)
							{
								string labelText = labelContainer.Text;
								if (!string.IsNullOrEmpty(labelText))
								{
									// Any existing marker is stripped first, which is three
									// characters: "Owner * " becomes "Owner". It is then added
									// back only for listed attributes, so "Owner" not in the list
									// stays unmarked and a listed one becomes "Owner * ".
									if (labelText.EndsWith(" * "))
									{
										labelText = labelText.Substring(0, labelText.Length - 3);
									}
									// A null identifier array makes Enumerable.Contains throw, and
									// the catch then reports it through the exception handler.
									if(System.Linq.Enumerable.Contains(attributeIdentifiers, descControl.AttributeIdentifier))
									{
										labelText +=" * ";
									}
									labelContainer.Text = labelText;
								}
							}
						}
					}
				}
				com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "HistoryTab: Exiting UpdateMandatoryFieldIndicator");
			}
			catch (System.Exception exp)
            {
                com.ibm.team.foundation.ui.ExceptionHandler.HandleException(com.ibm.team.workitem.ui.resources.WorkItemUIResources.ERROR_TITLE, com.ibm.team.workitem.ui.resources.WorkItemUIResources.ErrorOpenWorkItem, exp);
            }
		}
        
        /// <summary>
        /// Records the new-item flag on the editor data, then binds every widget in the generated
        /// grid. The editor data must be set before this runs, and the grid must already have been
        /// built; otherwise the missing child is reported as an open-work-item error.
        /// </summary>
        private void UpdateBrowserData(bool flag) {
            try {
                editorData.IsNewFlagOn = flag;
                System.Windows.UIElement controlChildren = Grid_HistoryTab.Children[1];
                System.Windows.Controls.Grid ctrlChildren = controlChildren as System.Windows.Controls.Grid;
                if (((ctrlChildren != null) 
                            && (ctrlChildren.Children.Count > 0))) {
                    foreach (object widgetObject in ctrlChildren.Children) {
                        com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget descControl = widgetObject as com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget;
                        if ((descControl != null)) {
                            SetWidgetContext(descControl, flag);
                        }
                    }
                }
            }
            catch (System.Exception exp) {
                com.ibm.team.foundation.ui.ExceptionHandler.HandleException(com.ibm.team.workitem.ui.resources.WorkItemUIResources.ERROR_TITLE, com.ibm.team.workitem.ui.resources.WorkItemUIResources.ErrorOpenWorkItem, exp);
            }

        }
        
        /// <summary>
        /// Binds a widget to this tab and to the editor data: it makes the widget and its label
        /// visible, sets the data context and value, lets the helper decide visibility, and then
        /// adds the required marker.
        /// </summary>
        private void SetWidgetContext(com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget descControl, bool flag) {
            if ((descControl != null)) {
                descControl.EditorTab = this;
                System.Windows.Controls.TextBlock labelContainer = descControl.LabelContainer;
                if ((descControl is System.Windows.Controls.UserControl)) {
                    ((System.Windows.Controls.UserControl)(descControl)).Visibility = System.Windows.Visibility.Visible;
                }

                if ((labelContainer != null)) {
                    labelContainer.Visibility = System.Windows.Visibility.Visible;
                }

                // The creation flag is set before the value lookup so that the widget and the
                // helper see the same mode.
                descControl.ControlAttribute.IsCreationAttribute = flag;
                // The data context is the editable property list when the attribute has one,
                // otherwise the stored value.
                object dataContext = GetDefaultDataContextforAttribute(descControl.AttributeIdentifier);
                descControl.SetWidgetDataContext(dataContext);
                descControl.SetWidgetCurrentValue(GetCurrentValue(descControl.AttributeIdentifier, flag));
                // A label whose Tag names another attribute, or whose Tag is not a non-empty
                // string, is dropped from the marker step, so a shared label is not starred for an
                // attribute it does not belong to. A label without a Tag keeps the marker.
                if (((labelContainer != null) 
                            && (labelContainer.Tag != null))) {
                    string labelTagAttribute = labelContainer.Tag as string;
                    if ((string.IsNullOrEmpty(labelTagAttribute) == true || labelTagAttribute.Equals(descControl.AttributeIdentifier) == false)) {
                        labelContainer = null;
                    }
                }
				// Visibility is settled before the check below, because the marker depends on
				// DisplayVisibility after this update.
				com.ibm.team.workitem.ui.editors.utils.EditorWidgetUIControlsHelper.UpdateVisibility(descControl, controller, editorData, flag);
                // Only visible required attributes get " * ", and the EndsWith check stops
                // repeated binds from stacking markers.
                if (((descControl.ControlAttribute.DisplayVisibility == true) 
                            && (editorData.IsRequiredProperty(descControl.AttributeIdentifier) == true))) {
                    if ((labelContainer != null)) {
                        string labelText = labelContainer.Text;
                        if (!(string.IsNullOrEmpty(labelText) == true)) {
                            if ((labelText.EndsWith(" * ") == false)) {
                                labelContainer.Text = (labelText + " * ");
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// For a new work item with a controller present the attribute default is used; in every
        /// other case, including a null controller, the stored attribute value is returned.
        /// </summary>
        private object GetCurrentValue(string identifier, bool newFlag) {
            if ((controller != null)) {
                if (newFlag) {
                    return editorData.GetAtrributeDefaultValue(identifier);
                }
            }

            return editorData.GetworkItemAttributeValue(identifier);
        }
        
        /// <summary>
        /// Used as the widget's data context: the editable properties map wins when it is non-null,
        /// for example a list of choices; otherwise the attribute's current value is used.
        /// </summary>
        private object GetDefaultDataContextforAttribute(string attributeId) {
            com.ibm.team.workitem.query.rest.dto.UIItemDTO[] hierarchyData = editorData.GetWorkItemEditablePropertiesMap(attributeId);
            if (hierarchyData != null) {
                return hierarchyData;
            }

            return editorData.GetworkItemAttributeValue(attributeId);
        }
        
        /// <summary>
        /// Calls UpdateSaveDataInEditorTab on each widget in the generated grid; the widgets were
        /// handed this tab as EditorTab in SetWidgetContext. Unlike the other loops there is no
        /// count check, since an empty grid just skips the loop. Errors are reported as a save
        /// failure.
        /// </summary>
        public void FetchWidgetSaveData() {
            try {
                System.Windows.UIElement controlChildren = Grid_HistoryTab.Children[1];
                System.Windows.Controls.Grid ctrlChildren = controlChildren as System.Windows.Controls.Grid;
                if ((ctrlChildren != null)) {
                    foreach (object widgetObject in ctrlChildren.Children) {
                        com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget descControl = widgetObject as com.ibm.team.workitem.ui.editors.widgets.IWorkItemEditorWidget;
                        if ((descControl != null)) {
                            descControl.UpdateSaveDataInEditorTab();
                        }
                    }
                }
            }
            catch (System.Exception exp) {
#pragma warning disable 612,618
                com.ibm.team.foundation.ui.ExceptionHandler.HandleException(com.ibm.team.workitem.ui.resources.WorkItemUIResources.ERROR_TITLE, com.ibm.team.workitem.ui.resources.WorkItemUIResources.ERROR_SAVING_WORK_ITEM, exp);
#pragma warning restore 612,618
            }
        }
    }
}
