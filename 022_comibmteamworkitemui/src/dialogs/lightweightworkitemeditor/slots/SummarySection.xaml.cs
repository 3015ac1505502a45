/*
 * Code-behind for the summary, state and resolution part of the lightweight work item editor; it
 * writes the user's choices into a shared LightweightWorkItemEditorContext. SetContext must run
 * before SetCurrentValues or any handler, because those use the context and the image setters it
 * creates. FillCombos must run before SetCurrentValues, because FillStateCombo replaces the state
 * list and would drop the current state placed at index 0. Picking a state or action starts a
 * background lookup of allowed resolutions. That lookup overwrites the internalResolution entry in
 * the map, and its completion callback refills the resolution combo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.client;
using com.ibm.team.repository.dtos;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.client.internalimpl;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor.slots {
    /// <summary>
    /// Interaction logic for SummarySection.xaml
    /// </summary>
    public partial class SummarySection : UserControl
    {
        /// <summary>
        /// Names checked by IsRequiredPropertiesSet.
        /// </summary>
        private readonly List<string> requiredProperties = new List<string>();
        /// <summary>
        /// Maps attribute name to its choices. FillStateCombo reads actionValues with the indexer,
        /// so that key must be added before FillCombos or a KeyNotFoundException is thrown.
        /// </summary>
        private readonly Dictionary<string, UIItemDTO[]> propertyToValuesMap = new Dictionary<string, UIItemDTO[]>();
        private LightweightWorkItemEditorContext context;
        /// <summary>
        /// Captured by FillResolutionCombo before it replaces the choices.
        /// </summary>
        private UIItemDTO lastResolutionSelected = null;
        private ImageSetter stateImageSetter;
        private ImageSetter resolutionImageSetter;

        public SummarySection() {
            InitializeComponent();
        }

        /**
         * Must be invoked after all controls for the page have been created
         */
        public void SetContext(LightweightWorkItemEditorContext editorContext) {
            context = editorContext;
            // The image setters need the context's repository, so they are built here and not in
            // the constructor.
            CreateImageSetters();
        }

        /**
         * Must be invoked after all controls for the page have been created
         */
        public void SubscribeToUIEvents() {
            // Until this runs, changing these controls from code does not reach the context or
            // start a resolution lookup.
            summaryText.TextChanged += summaryText_TextChanged;
            stateComboBox.SelectionChanged += stateComboBox_SelectionChanged;
            resolutionComboBox.SelectionChanged += resolutionComboBox_SelectionChanged;
        }

        /**
         * Must be invoked after all controls for the page have been created
         */
        public void UnSubscribeToUIEvents() {
            summaryText.TextChanged -= summaryText_TextChanged;
            stateComboBox.SelectionChanged -= stateComboBox_SelectionChanged;
            resolutionComboBox.SelectionChanged -= resolutionComboBox_SelectionChanged;
        }

        /**
         * Must be invoked to fill combo containing set of possible values
         */
        public void AddToPropertyValuesMap(String attributeName, UIItemDTO[] attributeValues) {
            // Dictionary.Add throws ArgumentException for a name already present, so each name can
            // be added only once this way.
            propertyToValuesMap.Add(attributeName, attributeValues);
        }

        /**
         * Must be invoked after the constructor to add properties that must not be empty
         */
        public void AddToRequiredPropertiesMap(String attributeName) {
            requiredProperties.Add(attributeName);
        }

        public bool IsRequiredPropertiesSet() {
            // Only summary has a check, and any other required name counts as set. Example: with
            // required names [summary] and empty text, the result is false.
            foreach (string attributeName in requiredProperties) {
                switch (attributeName) {
                    case "summary":
                        if (string.IsNullOrEmpty(summaryText.Text)) {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        /**
         * Fills all combos of the section
         */
        public void FillCombos() {
            FillStateCombo();
            FillResolutionCombo();
        }

        /**
         * Sets the current values of all attributes in the section
         */
        public void SetCurrentValues(String attributeName, Value attributeValue) {
            switch (attributeName)
            {
                case "summary":
                    // summaryText_TextChanged casts this DataContext back to ContentDTO and hands
                    // it to the context, so the value passed here must be a ContentDTO.
                    summaryText.DataContext = attributeValue;
                    break;
                case "internalState":
                    UIItemDTO currentValue = (UIItemDTO)attributeValue;
                    // The current state is wrapped as a STATE entry so it can sit in the same list
                    // as the ACTION entries.
                    StateAction selectedState = new StateAction(currentValue.Id, currentValue.Label, currentValue.IconUrl, StateActionType.STATE);
                    ObservableCollection<StateAction> collection = (ObservableCollection<StateAction>)stateComboBox.ItemsSource;
                    if(collection == null)
                        collection = new ObservableCollection<StateAction>();
                    // Index 0 is kept for the current state, and a second call replaces it instead
                    // of adding another. Example: actions [A, B] become [S, A, B]; calling again
                    // with T gives [T, A, B].
                    if (collection.Count > 0 && collection[0].Type == StateActionType.STATE)
                        collection[0] = selectedState;
                    else
                        collection.Insert(0, selectedState);
                    stateComboBox.ItemsSource = collection;
                    // If handlers are already attached, selecting index 0 fires
                    // stateComboBox_SelectionChanged and starts a resolution lookup.
                    stateComboBox.SelectedIndex = 0;
                    stateImageSetter.SetImageSource(selectedState.IconUrl);
                    break;
                case "internalResolution":
                    // FindSelectedResolution gives -1 when the value is not among the current
                    // choices, which clears the selection. The combo is then disabled until
                    // FillResolutionCombo re-enables it.
                    resolutionComboBox.SelectedIndex = FindSelectedResolution((UIItemDTO)attributeValue);
                    resolutionImageSetter.SetImageSource(((UIItemDTO)attributeValue).IconUrl);
                    resolutionComboBox.IsEnabled = false;
                    break;
            }
        }

        private void summaryText_TextChanged(object sender, TextChangedEventArgs e) {
            // The context receives the bound DataContext object, not the TextBox's Text string.
            ContentDTO text = (ContentDTO)((TextBox)sender).DataContext;
            context.Summary = text;
        }

        private void stateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectedItem is null when the items are replaced or cleared, and such a change is
            // ignored.
            StateAction selectedState = (StateAction)((ComboBox)sender).SelectedItem;
            if (selectedState == null)
                return;
            context.State = selectedState;
            stateImageSetter.SetImageSource(selectedState.IconUrl);
            // Every selection, including the current state at index 0, starts a fresh resolution
            // lookup.
            UpdateResolution();
        }

        private void resolutionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // May be null, for example after the choices are replaced. The context then gets a
            // null resolution and the icon is cleared.
            UIItemDTO combinedSelectedResolution = (UIItemDTO)((ComboBox)sender).SelectedItem;
            context.Resolution = combinedSelectedResolution;
            resolutionImageSetter.SetImageSource(combinedSelectedResolution != null ? combinedSelectedResolution.IconUrl : null);
        }

        private void UpdateResolution() {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.LightweightWorkItemEditor_COMPUTING_RESOLUTION);
            OperationRunner<LightweightWorkItemEditorContext, object> resolutionRunner = new OperationRunner<LightweightWorkItemEditorContext, object>(viewer);
            // GetResolutionValues runs with status-bar progress, and SetResolutionValues receives
            // its outcome.
            resolutionRunner.Run(GetResolutionValues, context, SetResolutionValues);
        }

        private object GetResolutionValues(LightweightWorkItemEditorContext editorContext, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.LightweightWorkItemEditor_COMPUTING_RESOLUTION, 5);
            try {
                //get the resolutions for this state
                IWorkItemClient client = WorkItemClient.DefaultInstance;
                UIItemDTO[] internalValues = null;
                // A STATE id and an ACTION id go into different argument slots of GetValues; the
                // other slot stays null.
                switch (context.State.Type) {
                    case StateActionType.ACTION: //for an action the resolution is based on the action values
                        internalValues = client.GetValues(context.ItemId, context.TeamRepository, "internalResolution", null, null, null, context.State.Id, monitor);
                        break;
                    case StateActionType.STATE:
                        internalValues = client.GetValues(context.ItemId, context.TeamRepository, "internalResolution", null, null, context.State.Id, null, monitor);
                        break;
                }
                // The work total is 5: four units are reported after the lookup, and Done closes
                // the rest.
                monitor.Worked(4);
                // Cancellation is checked here, before the map is overwritten.
                ProgressMonitorUtil.CheckCancel(monitor);
                // The entry is replaced, not added, because every state change repeats this lookup
                // and a second Add would throw.
                if (propertyToValuesMap.ContainsKey("internalResolution"))
                    propertyToValuesMap["internalResolution"] = internalValues;
                else
                    propertyToValuesMap.Add("internalResolution", internalValues);
                return null;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Refills the resolution choices from the values GetResolutionValues stored; a failed
        /// lookup is reported and leaves the choices as they were.
        /// </summary>
        private void SetResolutionValues(LightweightWorkItemEditorContext editorContext, object result, bool isCancelled, Exception error) {
            if (isCancelled) {
                return;
            }
            if (error != null) {
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.LightweightWorkItemEditor_ERROR_COMPUTING_RESOLUTION, error);
                return;
            }
            FillResolutionCombo();
        }

        private void FillStateCombo() {
            ObservableCollection<StateAction> states = new ObservableCollection<StateAction>();

            // Only the actions go in here; SetCurrentValues later adds the current state at index
            // 0.
            UIItemDTO[] actionValues = propertyToValuesMap["actionValues"];
            if (actionValues != null && actionValues.Length > 0) {
                for (int i = 0; i < actionValues.Length; i++) {
                    UIItemDTO value = actionValues[i];
                    states.Add(new StateAction(value.Id, value.Label, value.IconUrl, StateActionType.ACTION));
                }
            }
            stateComboBox.ItemsSource = states;
        }

        private void FillResolutionCombo() {
            // The current choice is saved before the list is replaced, but only while the combo is
            // enabled.
            if (resolutionComboBox.IsEnabled && (resolutionComboBox.SelectedItem != null)) {
                lastResolutionSelected = (UIItemDTO)resolutionComboBox.SelectedItem;
            }

            var resolutions = new ObservableCollection<UIItemDTO>();
            if (propertyToValuesMap.ContainsKey("internalResolution")) {
                UIItemDTO[] internalResolutions = propertyToValuesMap["internalResolution"];
                if (internalResolutions != null && internalResolutions.Length > 0) {
                    for (int i = 0; i < internalResolutions.Length; i++) {
                        // The resolution whose Id is DUPLICATE_ID is left out of the choices.
                        if (internalResolutions[i].Id != LightweightWorkItemEditorConstants.DUPLICATE_ID)
                            resolutions.Add(internalResolutions[i]);
                    }
                }
            }

            resolutionComboBox.ItemsSource = resolutions;
            // Once SetCurrentValues has set it, index 0 holds the current state. Selecting it, or
            // nothing (-1), therefore disables the combo. Example: selecting the action at index 2
            // while three resolutions are loaded enables it.
            resolutionComboBox.IsEnabled = (stateComboBox.SelectedIndex > 0) && (resolutions.Count > 0);
        }

        private int FindSelectedResolution(UIItemDTO selectedValue) {
            if (selectedValue != null) {
                var resolutions = (ObservableCollection<UIItemDTO>)resolutionComboBox.ItemsSource;
                if (resolutions != null && resolutions.Count > 0) {
                    for (int i = 0; i < resolutions.Count; i++) {
                        // Matches on Id or, failing that, on Label, and returns the first hit.
                        if (resolutions[i].Id == selectedValue.Id || resolutions[i].Label == selectedValue.Label) {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        private void CreateImageSetters()
        {
            stateImageSetter = new ImageSetter(context.TeamRepository,stateImage);
            resolutionImageSetter = new ImageSetter(context.TeamRepository, resolutionImage);
        }
    }
}
