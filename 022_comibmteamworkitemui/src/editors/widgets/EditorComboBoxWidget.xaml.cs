/*
 * A WPF combo-box editor widget for one work item attribute, holding its choices in an observable
 * collection that serves as the combo box's data context. The host tab calls SetWidgetDataContext
 * to load the choices, then SetWidgetCurrentValue or SetWidgetModifiedValue to select a value. A
 * user selection is written to the tab's save data and published through the tab's property-change
 * mediator. Other widgets' changes come back through that mediator: when this attribute depends on
 * the changed one, the widget either toggles its enabled state or refetches its choices from the
 * work item client. Programmatic changes are wrapped in UnSubscribeToEvents/SubscribeToEvents so
 * they don't re-enter the selection handler.
 */
namespace com.ibm.team.workitem.ui.editors.widgets {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.process.client;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.workitem.client;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.ui.dialogs.editorinputs;
    using com.ibm.team.workitem.ui.editors.presentation;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.workitemhistory.events;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.operationrunner;

    /// <summary>
    /// Interaction logic for EditorComboBoxWidget.xaml
    /// </summary>
    public partial class EditorComboBoxWidget : UserControl, IWorkItemEditorWidget {
               
        /// <summary>
        /// Bound once as the combo box's DataContext in the constructor. Later code only clears,
        /// adds and inserts into this collection and never replaces it, so the binding stays
        /// attached.
        /// </summary>
        private ObservableCollection<UIItemDTO> ComboWidgerDataContext;
        /// <summary>
        /// Created in SetWidgetDataContext. The selection handler uses it without a null check, so
        /// SetWidgetDataContext must run before the user can change the selection.
        /// </summary>
        private ImageSetter EditorImageSetter;
        /// <summary>
        /// Re-entrancy guard for the selection handler. It is true when the handler is idle and
        /// false while a change is being processed, so a nested SelectionChanged raised by
        /// restoring SelectedItem is ignored.
        /// </summary>
        bool InSelectionProgress = true;

        public EditorComboBoxWidget() {
            InitializeComponent();
            ComboWidgerDataContext = new ObservableCollection<UIItemDTO>();
            EditorComboBox.DataContext = ComboWidgerDataContext;          
        }

        /// <summary>
        /// Handles a user selection. Choosing the allow-any-value entry prompts for a literal, and
        /// cancelling restores the previous item. Any other item has its Id saved, announced
        /// through the mediator and marked dirty. Errors are only traced, and IsModified becomes
        /// true in every case where an item was selected.
        /// </summary>
        private void EditorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (EditorTab == null) {
                return;
            }

            if (InSelectionProgress) {
                InSelectionProgress = false;
                var selectedItem = EditorComboBox.SelectedItem as UIItemDTO;
                if (selectedItem != null) {
                    try {
                        // The allow-any-value entry is a marker appended by SetWidgetDataContext;
                        // its Id is never saved as a value.
                        if (selectedItem.Id == WorkItemUIConstants.ALLOWANYVALUE_OPTION.Id) {
                            if (HandleAllowAnyValueOption()) {
                                EditorTab.SetPageDirty(e);
                                // The typed literal has no icon. This clears the image that
                                // SetWidgetCurrentValue set while selecting the literal.
                                EditorImageSetter.SetImageSource(string.Empty);
                            } else {
                                if(e.RemovedItems != null && e.RemovedItems.Count > 0) {
                                    // Setting SelectedItem raises SelectionChanged again. That
                                    // nested call returns at once because InSelectionProgress is
                                    // still false.
                                    EditorComboBox.SelectedItem = e.RemovedItems[0];
                                    UIItemDTO removedItem = e.RemovedItems[0] as UIItemDTO;
                                    if (removedItem != null) {
                                        EditorImageSetter.SetImageSource(removedItem.IconUrl);
                                    }
                                }
                            }
                        } else {
                            EditorTab.UpdateSaveAttributeData(AttributeIdentifier, selectedItem.Id);
                            // Raising this lets widgets that depend on this attribute refetch
                            // their values. The event also reaches this widget's own handler,
                            // which ignores it unless this attribute lists itself as a dependant.
                            EditorTab.PropertyValueChangedEventMediator.RaiseOnEditorAttributePropertyValueChangedEvent(AttributeIdentifier, selectedItem.Id, EditorTab.GetEditorData().ItemId);
                            EditorTab.SetPageDirty(e);
                            EditorImageSetter.SetImageSource(selectedItem.IconUrl);
                        }

                    } catch (Exception error) {
                        RTCTrace.Msg(TraceLevel.Warning, error.Message);
                    }
                    IsModified = true;
                }
                InSelectionProgress = true;
            }
        }

        /// <summary>
        /// Shows a modal text prompt. The method returns true only when the user confirms a
        /// non-empty literal. In that case the literal is stored as both Id and Label, and
        /// SetWidgetCurrentValue selects it; that call inserts it at the top of the list unless an
        /// entry already matches by Id or Label.
        /// </summary>
        private bool HandleAllowAnyValueOption() {
            StringInput input = new StringInput(WorkItemUIResources.AddLiteral_Title, WorkItemUIResources.AddLiteral_Input_Message);
            WPFUtil.ShowModalDialog(input);

            if (input.DialogResult == true) {
                String literal = input.input;
                if (!String.IsNullOrEmpty(literal)) {
                    EditorTab.UpdateSaveAttributeData(AttributeIdentifier, literal);
                    SetWidgetCurrentValue(new UIItemDTO() { Id = literal, Label=literal});
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///  This function will be invoked when an attribute property values get changed.
        ///  Once an attribute properties change, dependant attribute may need to change their 
        ///  value tying to attribute properties too. This function is for this propose.
        /// </summary>
        void EditorComboBoxWidget_OnEditorAttributePropertyValueChanged(object sender, EventArgs e) {
            WorkItemAttributePropertyChangedEventArgs args = e as WorkItemAttributePropertyChangedEventArgs;
            // After this guard, PropertyAttributeValue is non-empty for the rest of the method.
            if (args == null || String.IsNullOrEmpty(args.PropertyAttributeId) || String.IsNullOrEmpty(args.PropertyAttributeValue)) {
                return;
            }

            // Events from other work items open in the same mediator are ignored.
            if (args.WorkItemItemId.Equals(EditorTab.GetEditorData().ItemId)) {
                List<string> dependantAttributes = ControlAttribute.GetDependantAttributes();

                // only works when there are dependantAttributes
                if (dependantAttributes != null && dependantAttributes.Contains(args.PropertyAttributeId)) {
                    // Constraint date does not refetch its choices. The constraint type only
                    // enables it, and the ASAP literal disables it and clears IsModified.
                    if (AttributeIdentifier.Equals("com.ibm.team.apt.attribute.constraintdate") &&
                        args.PropertyAttributeId.Equals("com.ibm.team.apt.attribute.constrainttype")) {
                        if (String.IsNullOrEmpty(args.PropertyAttributeValue)) {
                            IsEnabled = false;
                            IsModified = false;
                            return;
                        }

                        if(args.PropertyAttributeValue.Equals("constraintEnum.literal.asap")) {
                            IsEnabled = false;
                            IsModified = false;
                            return;
                        }

                        IsEnabled = true;
                        return;
                    }

                    // Refetching happens only when the attribute has no script value providers.
                    if (ControlAttribute.GetScriptvalueProviders()== null || ControlAttribute.GetScriptvalueProviders().Count < 1) {
                        FetchandUpdateValues(args);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Runs GetAttributeUpdatedValues through the operation runner with a status-bar progress
        /// viewer, then passes the event args, the result, the cancel flag and any error to
        /// SetUpdatedValues.
        /// </summary>
        private void FetchandUpdateValues(WorkItemAttributePropertyChangedEventArgs args) {
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            OperationRunner<WorkItemAttributePropertyChangedEventArgs, UIItemDTO[]> runner = new OperationRunner<WorkItemAttributePropertyChangedEventArgs, UIItemDTO[]>(progressViewer);
            runner.Run(
                new OperationRunner<WorkItemAttributePropertyChangedEventArgs, UIItemDTO[]>.RunWithProgress(GetAttributeUpdatedValues),
                args,
                new OperationRunner<WorkItemAttributePropertyChangedEventArgs, UIItemDTO[]>.RunCompleted(SetUpdatedValues)
            );
        }

        /// <summary>
        /// Completion callback. Cancellation does nothing, and an error is reported to the user and
        /// traced. A null result keeps the current list. Otherwise the list is rebuilt from the
        /// result, and the earlier selection is kept even if it is no longer offered. For example,
        /// if B was selected and the result is [A, C], the list becomes [A, C, B] with B still
        /// selected.
        /// </summary>
        private void SetUpdatedValues(WorkItemAttributePropertyChangedEventArgs argument, UIItemDTO[] result, bool iscanceled, Exception error) {
            if (iscanceled) {
                return;
            }

            if (error != null) {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, string.Format(WorkItemUIResources.ERROR_CHANGING_WORK_ITEM_ATTRIBUTE, ControlAttribute.Label), error);
                RTCTrace.Msg(TraceLevel.Warning, error.Message);
                return;
            }

            try {
                // Rebuilding the collection changes the selection. With handlers detached, that
                // neither saves data nor marks the page dirty.
                UnSubscribeToEvents();
                UIItemDTO selectedItem = EditorComboBox.SelectedItem as UIItemDTO;


                if (result == null) {
                    SubscribeToEvents();
                    return;
                }

                ComboWidgerDataContext.Clear();
                bool isSelectedValueNotResult = true;
                foreach (UIItemDTO item in result) {
                    ComboWidgerDataContext.Add(item);
                    // Items are matched by Id, not by reference, because the result holds new DTO
                    // instances.
                    if (selectedItem != null && selectedItem.Id == item.Id) {
                        isSelectedValueNotResult = false;
                        EditorComboBox.SelectedItem = item;
                    } 
                }

                if(isSelectedValueNotResult && selectedItem!=null) {
                    ComboWidgerDataContext.Add(selectedItem);
                    EditorComboBox.SelectedItem = selectedItem;                   
                }

                SubscribeToEvents();
            } catch (Exception exception) {
                RTCTrace.Msg(TraceLevel.Warning, "EditorComboBoxWidget::SetUpdatedValues: errors " + exception);
            } 
        }

        /// <summary>
        /// Asks the work item client for this attribute's allowed values when the single changed
        /// attribute has the given value. The type comes from the editor data's Type identifier if
        /// present, otherwise from TypeId. The monitor is closed in finally, even when the call
        /// throws.
        /// </summary>
        private UIItemDTO[] GetAttributeUpdatedValues(WorkItemAttributePropertyChangedEventArgs argument, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 5);
            try {
                IWorkItemClient client = WorkItemClient.DefaultInstance;
                string type = (EditorTab.GetEditorData() != null && EditorTab.GetEditorData().Type != null) ?
                                EditorTab.GetEditorData().Type.Identifier : EditorTab.GetEditorData().TypeId;
                return client.GetValues(EditorTab.GetEditorData().ProjectArea, type,
                                                         AttributeIdentifier, new string[] { argument.PropertyAttributeId },
                                                         new string[] { argument.PropertyAttributeValue },
                                                         monitor);
            } finally {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Each call adds one handler per event. Every call site runs UnSubscribeToEvents first, so
        /// each handler stays registered once; removing a handler that isn't registered does
        /// nothing.
        /// </summary>
        public void SubscribeToEvents() {
            EditorComboBox.SelectionChanged += new SelectionChangedEventHandler(EditorComboBox_SelectionChanged);
            EditorTab.PropertyValueChangedEventMediator.OnEditorAttributePropertyValueChanged += new EventHandler(EditorComboBoxWidget_OnEditorAttributePropertyValueChanged);
        }

        public void UnSubscribeToEvents() {
            EditorComboBox.SelectionChanged -= new SelectionChangedEventHandler(EditorComboBox_SelectionChanged);
            EditorTab.PropertyValueChangedEventMediator.OnEditorAttributePropertyValueChanged -= new EventHandler(EditorComboBoxWidget_OnEditorAttributePropertyValueChanged);
        }

        /// <summary>
        /// Loads the available choices. EditorTab must already be set, because the image setter
        /// needs the editor's repository. If the context is not a UIItemDTO array, the method
        /// returns with the handlers still detached. The allow-any-value marker, when allowed, is
        /// always the last entry.
        /// </summary>
        public virtual void SetWidgetDataContext(Object context) {
            UnSubscribeToEvents();
            EditorImageSetter = new ImageSetter(EditorTab.GetEditorData().Repository, ImageControl);
            EditorImageSetter.SetImageSource(null);
            UIItemDTO[] items = context as UIItemDTO[];
            if (items == null) {
                return;
            }

            ComboWidgerDataContext.Clear();
            foreach (UIItemDTO item in items) {
                ComboWidgerDataContext.Add(item);
            }

            if (ControlAttribute.AllowAnyValue) {
                ComboWidgerDataContext.Add(WorkItemUIConstants.ALLOWANYVALUE_OPTION);
            }

            IsModified = false;
            SubscribeToEvents();
        }

        /// <summary>
        /// Selects the work item's stored value without recording a change. A match is found by Id
        /// first, then by Label. If nothing matches, the value is inserted at index 0 and selected.
        /// For example, with list [A(a), B(b)], a value (x, "B") selects B, while (y, "Z") gives
        /// [Z, A, B] with Z selected.
        /// </summary>
        public virtual void SetWidgetCurrentValue(Object context) {
            UnSubscribeToEvents();
            bool isValueSet = false;
            // IsValueSet ends true unless the value equals the attribute's null value for the
            // project area. This includes when the context is not a UIItemDTO.
            IsValueSet = true;
            UIItemDTO selItem = context as UIItemDTO;
            if (selItem != null) {
                foreach (UIItemDTO item in ComboWidgerDataContext) {
                    if (item.Id == selItem.Id) {
                        EditorComboBox.SelectedItem = item;
                        isValueSet = true;
                        IsValueSet = true;
                        break;
                    }
                }

                if (!isValueSet) {
                    foreach (UIItemDTO item in ComboWidgerDataContext) {
                        if (item.Label == selItem.Label) {
                            EditorComboBox.SelectedItem = item;
                            isValueSet = true;
                            break;
                        }
                    }
                }

                if (!isValueSet) {
                    ComboWidgerDataContext.Insert(0, selItem);
                    // SelectedIndex is set only when the combo box reports items.
                    if (EditorComboBox.Items.Count > 0) {
                        EditorComboBox.SelectedIndex = 0;
                    }
                }

                // Check the null value
                UIItemDTO attributeNullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as UIItemDTO;
                if (attributeNullValue != null && attributeNullValue.Id == selItem.Id) {
                    IsValueSet = false;
                }
            }
           
            UIItemDTO selectedItem = EditorComboBox.SelectedItem as UIItemDTO;
            if (selectedItem != null && EditorImageSetter != null) {
                EditorImageSetter.SetImageSource(selectedItem.IconUrl);
            }
            SubscribeToEvents();
        }

        /// <summary>
        /// Same matching as SetWidgetCurrentValue, but it then records the selected Id as save data
        /// and marks the page dirty. Both happen only when an item is selected and
        /// SetWidgetDataContext has created the image setter.
        /// </summary>
        public void SetWidgetModifiedValue(Object context) {
            UnSubscribeToEvents();
            bool isValueSet = false;
            IsValueSet = true;
            UIItemDTO selItem = context as UIItemDTO;
            if (selItem != null) {
                foreach (UIItemDTO item in ComboWidgerDataContext) {
                    if (item.Id == selItem.Id) {
                        EditorComboBox.SelectedItem = item;
                        isValueSet = true;
                        IsValueSet = true;
                        break;
                    }
                }

                if (!isValueSet) {
                    foreach (UIItemDTO item in ComboWidgerDataContext) {
                        if (item.Label == selItem.Label) {
                            EditorComboBox.SelectedItem = item;
                            isValueSet = true;
                            break;
                        }
                    }
                }

                if (!isValueSet) {
                    ComboWidgerDataContext.Insert(0, selItem);
                    if (EditorComboBox.Items.Count > 0) {
                        EditorComboBox.SelectedIndex = 0;
                    }
                }

                // Check the null value
                UIItemDTO attributeNullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as UIItemDTO;
                if (attributeNullValue != null && attributeNullValue.Id == selItem.Id) {
                    IsValueSet = false;
                }
            }

            UIItemDTO selectedItem = EditorComboBox.SelectedItem as UIItemDTO;
            if (selectedItem != null && EditorImageSetter != null) {
                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, selectedItem.Id);
                EditorTab.SetPageDirty(new EventArgs());
                EditorImageSetter.SetImageSource(selectedItem.IconUrl);
            }
            SubscribeToEvents();
        }

        public virtual void UpdateSaveDataInEditorTab() {
            //No Op. Derived classes can override and provide implementaion
        }

        public editors.tabcontrols.IWorkItemEditorTab EditorTab {
            get;
            set;
        }

        public string AttributeIdentifier { get; set; }
        
        public string WidgetIdentifier { get; set; }

        public bool IsModified { get; set; }

        /// <summary>
        /// False after SetWidgetCurrentValue or SetWidgetModifiedValue only when the selected value
        /// equals the attribute's null value; no event handler changes it.
        /// </summary>
        public bool IsValueSet { get; set; }

        public TextBlock LabelContainer { get; set; }

        public DetailsAttribute ControlAttribute { get; set; }

        public bool IsLabelOrientationHorizontal() {
            return true;
        }

        public virtual bool HasIconDisplay() {
            return true;
        }

        /// <summary>
        /// Selects the first item whose Id equals attrValue, with handlers detached, so no save
        /// data, mediator event or dirty flag follows. If no item matches, the selection is left
        /// unchanged.
        /// </summary>
        public void ExecuteOnScriptValue(string attrId, string attrValue) {
            UnSubscribeToEvents();
            foreach (UIItemDTO item in ComboWidgerDataContext) {
                if (item.Id == attrValue) {
                    EditorComboBox.SelectedItem = item;
                    break;
                }
            }
            SubscribeToEvents();
        }

        public void ExecuteOnDependentChange(string attrId, string attrValue) {
        }
    }
}
