/*
 * Shows a work item's category attribute in a WPF combo box, backed by a short display list and a
 * full list of known values. The display list puts the current category first, then the session's
 * most-recently-used categories, then the attribute's values. It is cut to five entries, and a
 * trailing "more" entry opens a category picker over all editable values. Each setter removes the
 * event handlers while it changes the selection and restores them afterwards, so setting values
 * from code never runs the save-and-notify path. A user's choice writes the category Id to the
 * editor tab's save data and raises the mediator's property-changed event. A change to a dependent
 * attribute of the same work item fetches new values and rebuilds the list while keeping the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.client;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.dialogs.categorypicker;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.workitemhistory.events;
using System.Diagnostics;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.ui.resources;
using System.Collections.ObjectModel;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorCategoryComboWidget.xaml
    /// </summary>
    public partial class EditorCategoryComboWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Number of regular entries kept before the more option is appended, so the combo shows at
        /// most six items.
        /// </summary>
        private const int MaxDisplayedComboBox = 5;
        /// <summary>
        /// Re-entrancy guard for the selection handler: true means no handler run is active.
        /// HandleMoreCategoryOption sets SelectedItem or SelectedIndex while the handler is still
        /// attached, which raises SelectionChanged again; with the guard false, that nested call
        /// does nothing.
        /// </summary>
        private bool InSelectionProgress = true;
       
        /// <summary>
        /// Bound once as the combo's DataContext; GetAttributeValuesForComboboxDisplay clears and
        /// refills it instead of replacing it, so the binding stays valid.
        /// </summary>
        private ObservableCollection<UIItemDTO> ComboDataContextView;

        /// <summary>
        /// The trimmed list last shown, ending with the more option. Each rebuild replaces it, and
        /// the setters search it to find the instance to select.
        /// </summary>
        private List<UIItemDTO> categoryViewList;
        /// <summary>
        /// Every value from the last data context, plus categories the setters added. It is never
        /// trimmed, so setters can find a category by Id even after it was cut from the display.
        /// </summary>
        private List<UIItemDTO> categoryCompleteList;

        /// <summary>
        /// Category placed at index 0 on each rebuild, which keeps it inside the five-entry cut;
        /// reassigned from InsertUIItemToList's return value.
        /// </summary>
        private UIItemDTO CurrentCategory;

        public EditorCategoryComboWidget()
        {
            InitializeComponent();           
            ComboDataContextView = new ObservableCollection<UIItemDTO>();
            CategoryComboBox.DataContext = ComboDataContextView;
            categoryViewList = new List<UIItemDTO>();
            categoryCompleteList = new List<UIItemDTO>();
        }

        /// <summary>
        /// Always paired with UnSubscribeToEvents in the setters. Calling this twice without
        /// unsubscribing would attach each handler twice, because += adds duplicates.
        /// </summary>
        public void SubscribeToEvents()
        {
            CategoryComboBox.SelectionChanged += CategoryComboBox_SelectionChanged;
            EditorTab.PropertyValueChangedEventMediator.OnEditorAttributePropertyValueChanged += EditorCategoryComboWidget_OnEditorAttributePropertyValueChanged;
        }

        public void UnSubscribeToEvents()
        {
            CategoryComboBox.SelectionChanged -= CategoryComboBox_SelectionChanged;
            EditorTab.PropertyValueChangedEventMediator.OnEditorAttributePropertyValueChanged -= EditorCategoryComboWidget_OnEditorAttributePropertyValueChanged;
        }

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
        /// Expects a UIItemDTO array. Any other object, or null, leaves the lists as they are but
        /// still resets IsModified. An empty array clears everything and skips the rebuild, so not
        /// even the more option is shown.
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            UnSubscribeToEvents();
            
            UIItemDTO[] AttributeList = context as UIItemDTO[];
            if (AttributeList != null)
            {
                ComboDataContextView.Clear();
                categoryCompleteList.Clear();
                categoryViewList.Clear();

                try
                {
                    if (AttributeList.Length > 0)
                    {                        
                        for (int i = 0; i < AttributeList.Length; i++ )
                        {                            
                            UIItemDTO item = AttributeList[i];
                            // Blank Arguments fall back to the label; this changes the caller's
                            // items in place.
                            if (string.IsNullOrEmpty(item.Arguments))
                            {
                                item.Arguments = item.Label;
                            }

                            // Both lists start identical; the rebuild below then trims
                            // categoryViewList to the displayed entries.
                            categoryCompleteList.Add(item);
                            categoryViewList.Add(item);
                        }

                        GetAttributeValuesForComboboxDisplay();
                    }
                }
                catch (Exception e)
                {
                    // An exception here is only logged, so the lists may hold just the items added
                    // before it.
                    RTCTrace.Msg(TraceLevel.Error, "Error while setting Data Context EditorCategoryComboWidget" +e.Message);
                }
            }
            IsModified = false;
            SubscribeToEvents();
        }

        /// <summary>
        /// Shows a saved value without touching save data or IsModified. It accepts a CategoryDTO,
        /// resolved by Id, or a UIItemDTO used as is; any other input, or null, selects nothing and
        /// leaves IsValueSet false.
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context)
        {
            UnSubscribeToEvents();
            IsValueSet = false;

            UIItemDTO categorySelected;

            if (context is CategoryDTO)
            {
                // A category missing from the complete list is added to both lists when it has an
                // Id, so a value outside the fetched set can still be shown.
                categorySelected = categoryCompleteList.Find(one => one.Id == ((CategoryDTO)context).Id);
                if (categorySelected == null)
                {
                    CategoryDTO temp = context as CategoryDTO;
                    if (temp.Id != null)
                    {
                        categorySelected = new UIItemDTO() { Id = temp.Id, IconUrl = temp.IconUrl, Label = temp.Label };
                        if (string.IsNullOrEmpty(temp.Arguments))
                        {
                            categorySelected.Arguments = temp.Label;
                        }
                        categoryCompleteList.Add(categorySelected);
                        categoryViewList.Add(categorySelected);

                        GetAttributeValuesForComboboxDisplay();                        
                    }
                }
            }
            else
            {
                categorySelected = context as UIItemDTO;
            }

            if (categorySelected != null)
            {
                IsValueSet = true;
                try
                {
                    if (categorySelected.Id != null)
                    {
                        // Set before the rebuild so the category lands at the top and survives the
                        // cut to five entries.
                        CurrentCategory = categorySelected;

                        GetAttributeValuesForComboboxDisplay();

                        // Selects the rebuilt view list's own instance with the matching Id, not
                        // the object passed in.
                        foreach (UIItemDTO item in categoryViewList)
                        {
                            if (item.Id == categorySelected.Id)
                            {
                                CategoryComboBox.SelectedItem = item;
                                IsValueSet = true;
                                break;                                
                            }
                        }

                        // A category equal to the attribute's null value for the project area
                        // counts as not set, so IsValueSet ends false even though it is selected.
                        var attributeNullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as CategoryDTO;
                        if (attributeNullValue != null && attributeNullValue.Id == categorySelected.Id)
                        {
                            IsValueSet = false;
                        }

                    }
                    else
                    {
                        // Without an Id the match is by label, and IsValueSet stays true as set
                        // above.
                        foreach (UIItemDTO item in categoryViewList)
                        {
                            if (item.Label == categorySelected.Label)
                            {
                                CategoryComboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Error while setting Data Context EditorCategoryComboWidget" + e.Message);
                }
            }

            SubscribeToEvents();
        }

        /// <summary>
        /// Resolves the category the same way as SetWidgetCurrentValue. When an entry with a
        /// matching Id is found, it also writes that Id to save data, sets IsModified and marks the
        /// page dirty. The mediator event is not raised here, and with the handlers detached the
        /// selection change raises nothing either.
        /// </summary>
        public void SetWidgetModifiedValue(object context)
        {
            UnSubscribeToEvents();
            IsValueSet = false;

            UIItemDTO categoryToBeSet;

            if (context is CategoryDTO)
            {
                categoryToBeSet = categoryCompleteList.Find(one => one.Id == ((CategoryDTO)context).Id);
                if (categoryToBeSet == null)
                {
                    CategoryDTO temp = context as CategoryDTO;
                    if (temp.Id != null)
                    {
                        categoryToBeSet = new UIItemDTO() { Id = temp.Id, IconUrl = temp.IconUrl, Label = temp.Label };
                        if (string.IsNullOrEmpty(temp.Arguments))
                        {
                            categoryToBeSet.Arguments = temp.Label;
                        }
                        categoryCompleteList.Add(categoryToBeSet);
                        categoryViewList.Add(categoryToBeSet);

                        GetAttributeValuesForComboboxDisplay();  
                    }
                }
            }
            else
            {
                categoryToBeSet = context as UIItemDTO;
            }

            if (categoryToBeSet != null)
            {
                IsValueSet = true;
                try
                {
                    if (categoryToBeSet.Id != null)
                    {
                        CurrentCategory = categoryToBeSet;

                        GetAttributeValuesForComboboxDisplay();

                        foreach (UIItemDTO temp in categoryViewList)
                        {
                            if (temp.Id == categoryToBeSet.Id)
                            {
                                CategoryComboBox.SelectedItem = temp;
                                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, temp.Id);
                                IsModified = true;
                                EditorTab.SetPageDirty(new EventArgs());
                                IsValueSet = true;
                                break;
                            }
                        }
                    }
                    else
                    {                        
                        foreach (UIItemDTO temp in categoryViewList)
                        {
                            // The label fallback skips entries with an empty Id, so only a
                            // category that can be saved by Id is chosen.
                            if (temp.Label == categoryToBeSet.Label && !string.IsNullOrEmpty(temp.Id))
                            {
                                CategoryComboBox.SelectedItem = temp;
                                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, temp.Id);
                                IsModified = true;
                                EditorTab.SetPageDirty(new EventArgs());
                                break;
                            }
                        }                        
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Error while setting Data Context EditorCategoryComboWidget" + e.Message);
                }
            }

            SubscribeToEvents();
        }

        /// <summary>
        /// Intentionally empty: save data is pushed to the tab as each selection is made.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
        }

        /**
         * Handle the ... (more) option to reuse the existing category picker.
         */
        private void HandleMoreCategoryOption(UIItemDTO previousSelection)
        {
            // The picker gets the attribute's full editable values from editor data, not the
            // trimmed display list.
            OpenWorkItemEditorData eData = EditorTab.GetEditorData();
            UIItemDTO[] allCategories = eData.GetWorkItemEditablePropertiesMap(AttributeIdentifier);
            List<UIItemDTO> newCategoryList = (allCategories != null && allCategories.Length > 0) ? new List<UIItemDTO>(allCategories) : new List<UIItemDTO>();

            UIItemDTO uiitemdto = WorkItemUIConstants.MORE_OPTION;
            // Removing and re-adding moves the more option to the end of the picker's list.
            if (newCategoryList.Contains(uiitemdto))
            {
                newCategoryList.Remove(uiitemdto);
            }
            newCategoryList.Add(uiitemdto);

            WorkItemsSessionCache sessionCache = WorkItemsSessionCacheManager.DefaultInstance.GetSessionCache(eData.ProjectArea);

            UIItemDTO[] AttributeList = newCategoryList.ToArray();
            CategoryPickerDialog pickerDialog = new CategoryPickerDialog(this, AttributeList);

            WPFUtil.ShowModalDialog(pickerDialog);

            UIItemDTO selectedCategory = null;
            // Only a confirmed dialog yields a selection; a cancelled or closed dialog falls
            // through to restoring the earlier selection.
            if (pickerDialog.DialogResult == true)
            {
                selectedCategory = pickerDialog.SelectedCategory;
            }

            if (selectedCategory != null)
            {
                // When a display entry already has the picked Id, that entry replaces the picker's
                // object, so the later SelectedItem assignment points at an item in the list.
                UIItemDTO existingCategory = UpdateCategoryValues(selectedCategory);
                if (existingCategory != null)
                {
                    selectedCategory = existingCategory;
                }

                //DOORs can push categories to session cache so the cache may not include this category but only other user mru categories
                sessionCache.AddCategory(selectedCategory);

                // Setting the current category, then rebuilding, puts the pick at the top of the
                // displayed list before it is selected.
                CurrentCategory = selectedCategory;
                GetAttributeValuesForComboboxDisplay();

                // This assignment raises SelectionChanged again; the handler ignores it because
                // InSelectionProgress is still false.
                CategoryComboBox.SelectedItem = selectedCategory;

                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, CurrentCategory.Id);

                // Same save and notify steps as a direct pick in
                // CategoryComboBox_SelectionChanged, so dependent widgets refresh.
                EditorTab.PropertyValueChangedEventMediator.RaiseOnEditorAttributePropertyValueChangedEvent(AttributeIdentifier, CurrentCategory.Id, EditorTab.GetEditorData().ItemId);
            }
            else if (previousSelection != null)
            {
                // On cancel, the entry that was selected before "more" is put back; with none, the
                // selection is cleared.
                CategoryComboBox.SelectedItem = previousSelection;
            }
            else
            {
                CategoryComboBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Copies the display list into a new list and appends the category only if no entry has
        /// the same Id. It returns the matching entry, or null when none matched; with several
        /// matches, the last one wins. Example: with [A, B, more], picking B returns B and the copy
        /// is unchanged, while picking C gives [A, B, more, C] and returns null.
        /// </summary>
        private UIItemDTO UpdateCategoryValues(UIItemDTO category)
        {
            UIItemDTO existingCategory = null;
            if (category != null)
            {
                List<UIItemDTO> newCategoryList = new List<UIItemDTO>();
                bool cacheHasCategory = false;
                if (categoryViewList != null && categoryViewList.Count > 0)
                {
                    foreach (UIItemDTO catItem in categoryViewList)
                    {
                        if (catItem.Id.Equals(category.Id))
                        {
                            cacheHasCategory = true;
                            existingCategory = catItem;
                        }
                        newCategoryList.Add(catItem);
                    }
                }

                if (!cacheHasCategory)
                {
                    newCategoryList.Add(category);
                }
                categoryViewList = newCategoryList;
            }
            return existingCategory;
        }

        /// <summary>
        /// Builds the display list from a copy of categoryViewList. Session MRU categories are
        /// requested at indexes 0, 1, 2 and so on, then the current category at index 0, then the
        /// list is cut to five and the more option appended last. Example: eight entries after the
        /// inserts become the first five, then more, so six are shown.
        /// </summary>
        private void GetAttributeValuesForComboboxDisplay()
        {
            //Clear Earlier Items
            ComboDataContextView.Clear();
            List<UIItemDTO> newCategoryList = categoryViewList != null && categoryViewList.Count > 0 ? new List<UIItemDTO>(categoryViewList) : new List<UIItemDTO>();

            // The MRU categories come from the session cache of the editor's project area, so this
            // needs EditorTab and its editor data to be set.
            WorkItemsSessionCache sessionCache = WorkItemsSessionCacheManager.DefaultInstance.GetSessionCache(EditorTab.GetEditorData().ProjectArea);
            int insertIndex = 0;
            foreach (UIItemDTO uidto in sessionCache.MRUCategories)
            {
                EditorWorkItemUtils.InsertUIItemToList(newCategoryList, insertIndex++, uidto);
            }

            if (CurrentCategory != null)
            {
                CurrentCategory = EditorWorkItemUtils.InsertUIItemToList(newCategoryList, 0, CurrentCategory);
            }

            if (newCategoryList.Count > MaxDisplayedComboBox)
            {
                // Removes everything from index 5 onward; with eight entries, RemoveRange(5, 3).
                newCategoryList.RemoveRange(MaxDisplayedComboBox, newCategoryList.Count - MaxDisplayedComboBox);
            }

            UIItemDTO uiitemdto = WorkItemUIConstants.MORE_OPTION;
            // Because the cut happens before the more option is appended, the more option is never
            // cut and always ends up last.
            if (newCategoryList.Contains(uiitemdto))
            {
                newCategoryList.Remove(uiitemdto);
            }
            newCategoryList.Add(uiitemdto);

            // Entries cut here remain only in categoryCompleteList.
            categoryViewList = newCategoryList;

            foreach (UIItemDTO uiStateDTO in newCategoryList)
            {
                ComboDataContextView.Add(uiStateDTO);
            }
        }

        /// <summary>
        /// Does nothing until EditorTab is assigned, because saving and notifying both need it.
        /// </summary>
        private void CategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (EditorTab == null)
            {
                return;
            }

            if (InSelectionProgress)
            {
                InSelectionProgress = false;

                try
                {
                    object selected = CategoryComboBox.SelectedItem;
                    // The first removed item is the selection before this change, used to restore
                    // the combo when the picker is cancelled.
                    object previousSelection = (e.RemovedItems != null && e.RemovedItems.Count > 0) ? e.RemovedItems[0] : null;

                    if (selected != null && selected is UIItemDTO)
                    {
                        // The page is marked dirty for any UIItemDTO selection, including the more
                        // option, even if the picker is then cancelled.
                        EditorTab.SetPageDirty(e);

                        if (selected.Equals(WorkItemUIConstants.MORE_OPTION))
                        {
                            HandleMoreCategoryOption(previousSelection as UIItemDTO);
                        }
                        else
                        {
                            EditorTab.UpdateSaveAttributeData(AttributeIdentifier, ((UIItemDTO)selected).Id);
                            // The editor's ItemId goes with the event so that listeners can ignore
                            // changes from other work items.
                            EditorTab.PropertyValueChangedEventMediator.RaiseOnEditorAttributePropertyValueChangedEvent(AttributeIdentifier, ((UIItemDTO)selected).Id, EditorTab.GetEditorData().ItemId); 
                        }
                    }
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Error while setting Data Context EditorCategoryComboWidget" + ex.Message);
                }

                // Reset after the try/catch, so an exception that is caught and logged does not
                // leave the guard stuck false.
                InSelectionProgress = true;
            }
        }


        /// <summary>
        /// Fetches new values only when the event carries a non-empty attribute id and value,
        /// belongs to this editor's work item, and names an attribute this control depends on. It
        /// is also skipped when the control has any script value providers.
        /// </summary>
        private void EditorCategoryComboWidget_OnEditorAttributePropertyValueChanged(object sender, EventArgs e)
        {
            WorkItemAttributePropertyChangedEventArgs eventArgs = e as WorkItemAttributePropertyChangedEventArgs;
            if (eventArgs == null || String.IsNullOrEmpty(eventArgs.PropertyAttributeId) || String.IsNullOrEmpty(eventArgs.PropertyAttributeValue))
            {
                return;
            }

            if (eventArgs.WorkItemItemId.Equals(EditorTab.GetEditorData().ItemId))
            {
                List<String> AttributeDependancyList = ControlAttribute.GetDependantAttributes();

                if (AttributeDependancyList != null && AttributeDependancyList.Contains(eventArgs.PropertyAttributeId))
                {
                    if ((ControlAttribute.GetScriptvalueProviders() == null || ControlAttribute.GetScriptvalueProviders().Count < 1))
                    {
                        FetchandUpdateValues(eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// The runner calls GetAttributeUpdatedValues with the event arguments and passes its
        /// outcome to SetUpdatedValues; progress is reported through the status-bar viewer.
        /// </summary>
        private void FetchandUpdateValues(WorkItemAttributePropertyChangedEventArgs args)
        {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            OperationRunner<WorkItemAttributePropertyChangedEventArgs, UIItemDTO[]> runner = new OperationRunner<WorkItemAttributePropertyChangedEventArgs, UIItemDTO[]>(viewer);
            runner.Run(GetAttributeUpdatedValues, args, SetUpdatedValues);
        }

        /// <summary>
        /// Cancellation and errors keep the current values; errors are also reported to the user
        /// and logged.
        /// </summary>
        private void SetUpdatedValues(WorkItemAttributePropertyChangedEventArgs argument, UIItemDTO[] result, bool iscanceled, Exception error)
        {
            if (iscanceled)
            {
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, String.Format(WorkItemUIResources.ERROR_CHANGING_WORK_ITEM_ATTRIBUTE, ControlAttribute.Label), error);
                RTCTrace.Msg(TraceLevel.Warning, error.Message);
                return;
            }

            try
            {
                // Captured before SetWidgetDataContext clears the bound collection, which would
                // otherwise lose the selection.
                object existingSelection = CategoryComboBox.SelectedItem;

                SetWidgetDataContext(result);                

                if (existingSelection != null && existingSelection is UIItemDTO)
                {
                    // Reapplied as the current category, so it stays at the top of the list even
                    // if the new values do not include it.
                    SetWidgetCurrentValue(existingSelection);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "EditorCategoryComboWidget::SetUpdatedValues: errors " + ex);
            }
        }

        /// <summary>
        /// Asks the work item client for this attribute's values given the single changed attribute
        /// and its value. The progress monitor is started with five units of work and finished in
        /// the finally block, even if GetValues throws.
        /// </summary>
        private UIItemDTO[] GetAttributeUpdatedValues(WorkItemAttributePropertyChangedEventArgs argument, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 5);
            try
            {
                IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                // Prefers the type object's identifier and falls back to TypeId when the editor
                // data has no Type.
                string typeId = (EditorTab.GetEditorData() != null && EditorTab.GetEditorData().Type != null) ? EditorTab.GetEditorData().Type.Identifier : EditorTab.GetEditorData().TypeId ;                
                return workItemClient.GetValues(EditorTab.GetEditorData().ProjectArea, typeId, AttributeIdentifier, new[] { argument.PropertyAttributeId }, new[] { argument.PropertyAttributeValue }, monitor);
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }
}
}
