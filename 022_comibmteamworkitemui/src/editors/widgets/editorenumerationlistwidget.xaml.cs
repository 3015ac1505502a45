/*
 * Shows an enumeration attribute as a grid of check boxes and keeps the ids the user has ticked.
 * The editor tab passes values in through SetWidgetDataContext, SetWidgetCurrentValue and
 * SetWidgetModifiedValue, which fill initialValues and selectedValues from a ListDTO. Only
 * SetWidgetCurrentValue also fetches the enumeration's possible values through an OperationRunner.
 * Its completion callback rebuilds the grid with one row per value and ticks the values found in
 * initialValues. Clicks then add or remove ids in selectedValues, and UpdateSaveDataInEditorTab
 * writes that list back to the tab as a JSON array while IsModified is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Media.Imaging;
using com.ibm.team.foundation.json;
using com.ibm.team.workitem.client.internalimpl;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.editors.widgets {
    /// <summary>
    /// Interaction logic for EditorEnumerationListWidget.xaml
    /// </summary>
    public partial class EditorEnumerationListWidget : System.Windows.Controls.UserControl, IWorkItemEditorWidget {

        /// <summary>
        /// Carries one enumeration value from the fetch to the grid: its id, its display label and
        /// the icon location resolved for it. Each check box keeps its instance in Tag, so
        /// chkBox_Click can find the id.
        /// </summary>
        private class CheckBoxUIItem {
            public String Id;
            public String Label;
            public System.Uri Icon;
        }

        /// <summary>
        /// Items of the last value set through SetWidgetDataContext or SetWidgetCurrentValue. They
        /// are used only to decide which check boxes start ticked when the grid is rebuilt.
        /// </summary>
        List<UIItemDTO> /* List with check selected*/ initialValues;
        /// <summary>
        /// Ids that UpdateSaveDataInEditorTab saves. The list starts as the ids of initialValues
        /// and then follows clicks and modified values, so the two lists can differ.
        /// </summary>
        List<String> /* List with check selected*/ selectedValues;

        public EditorEnumerationListWidget() {
            this.InitializeComponent();            
            initialValues = new List<UIItemDTO>();
            selectedValues = new List<String>();
        }

        #region IWorkItemEditorWidget implementation

        public IWorkItemEditorTab EditorTab { get; set; }

        public String AttributeIdentifier {
            get;
            set;
        }

        public String WidgetIdentifier {
            get;
            set;
        }

        public bool IsModified {
            get;
            set;
        }

        public bool IsValueSet {
            get;
            set;
        }

        public TextBlock LabelContainer {
            get;
            set;
        }

        public DetailsAttribute ControlAttribute {
            get;
            set;
        }

        public virtual bool IsLabelOrientationHorizontal() {
            return true;
        }

        public bool HasIconDisplay() {
            return false;
        }

        /// <summary>
        /// Resets both lists to the items of a ListDTO without fetching values or touching the
        /// grid, IsModified or IsValueSet. A null or non-list context leaves both lists empty.
        /// </summary>
        public virtual void SetWidgetDataContext(object context) {
            initialValues.Clear();
            selectedValues.Clear();

            if (context == null) {
                return;
            }
            if (context is ListDTO) {
                ListDTO listDTO = context as ListDTO;
                if (listDTO == null) {
                    return;
                }
                if (listDTO.Items != null && listDTO.Items.Length > 0) {
                    
                    // OfType skips array entries that are not UIItemDTO, including null entries.
                    foreach (UIItemDTO tempItem in listDTO.Items.OfType<UIItemDTO>()) {
                        initialValues.Add(tempItem);
                        selectedValues.Add(tempItem.Id);
                    }
                }
            }              
        }

        public virtual void SetWidgetCurrentValue(object context) {
            if (context == null) {
                return;
            }

            if (context is ListDTO) {
                ListDTO listContext = context as ListDTO;
                if (listContext == null) {
                    return;
                }
                // An empty or null Items array clears the previous lists; the enum values are
                // still fetched below.
                initialValues.Clear();
                selectedValues.Clear();
                if (listContext.Items != null && listContext.Items.Length > 0) {
                    foreach (UIItemDTO tempItem in listContext.Items.OfType<UIItemDTO>()) {
                        initialValues.Add(tempItem);
                        selectedValues.Add(tempItem.Id);
                    }
                }
            }

            // Each call starts a new fetch, and the grid is rebuilt only when that fetch
            // completes. The fetch also runs when context is not a ListDTO, and in that case the
            // previous lists are kept.
            FetchEnumValuesAndDisplayOperation();
            // IsModified is reset here, before the fetch completes, so the loaded value counts as
            // unchanged.
            IsModified = false;
            IsValueSet = true;
        }

        /// <summary>
        /// Merges ids into selectedValues: ids already present are skipped and none are removed,
        /// while initialValues and the grid are left as they are. Only a ListDTO context marks the
        /// widget modified and the page dirty, but IsValueSet is set for any non-null context.
        /// </summary>
        public void SetWidgetModifiedValue(object context) {
            if (context == null) {
                return;
            }

            if (context is ListDTO) {
                ListDTO listDTO = context as ListDTO;
                if (listDTO.Items != null && listDTO.Items.Length > 0) {                    
                    foreach (UIItemDTO tempItem in listDTO.Items.OfType<UIItemDTO>()) {
                        if (!selectedValues.Contains(tempItem.Id)) {
                            selectedValues.Add(tempItem.Id);
                        }
                    }
                }

                IsModified = true;
                this.EditorTab.SetPageDirty(new EventArgs());
            }
            
            IsValueSet = true;
        }

        /// <summary>
        /// Does nothing unless a change was recorded. Otherwise it sends the JSONArray's string
        /// form of selectedValues, with the ids in list order, and clears IsModified.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab() {
            if (IsModified) {
                JSONArray jason = new JSONArray();
                foreach (String tempItem in selectedValues) {
                    jason.Add(tempItem);
                }
                this.EditorTab.UpdateSaveAttributeData(AttributeIdentifier, jason.ToString());
                IsModified = false;
            }
        }
        #endregion

        #region AttributeWidget operations

        /// <summary>
        /// The progress viewer is created with the calling thread's dispatcher. The editor's
        /// repository is passed as the argument to FetchEnumValuesAndDisplayRun, and
        /// FetchEnumValuesAndDisplayRunCompleted is the callback that receives its list.
        /// </summary>
        private void FetchEnumValuesAndDisplayOperation() {
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTES);
            OperationRunner<ITeamRepository, List<CheckBoxUIItem>> operationRunner = new OperationRunner<ITeamRepository, List<CheckBoxUIItem>>(progressViewer);
            operationRunner.Run(FetchEnumValuesAndDisplayRun, EditorTab.GetEditorData().Repository, FetchEnumValuesAndDisplayRunCompleted);
        }

        /// <summary>
        /// Work is split into 40 units for fetching the enumeration values, one unit per value for
        /// its icon lookup, and 50 more once all items are built. Done runs in the finally block
        /// even when a lookup throws.
        /// </summary>
        private List<CheckBoxUIItem> FetchEnumValuesAndDisplayRun(ITeamRepository argument, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.LightweightWorkItemEditor_STATUS_LOADING, 100);
            List<CheckBoxUIItem> resultDisplay = new List<CheckBoxUIItem>();
            try {
                // Instead of using the stub, talking to the WorkingItemClient directly
                UIItemDTO[] valuesAndActions = WorkItemClient.DefaultInstance.GetEnumerationValues(ControlAttribute.Type, EditorTab.GetEditorData().ProjectArea, new SubProgressMonitor(monitor, 40));

                foreach (UIItemDTO access in valuesAndActions) {
                    Uri iconUrl = ImageLocationFetcher.GetImageLocation(access.IconUrl, argument, new SubProgressMonitor(monitor, 1));
                    resultDisplay.Add(new CheckBoxUIItem {Icon = iconUrl, Id = access.Id, Label = access.Label});
                }

                monitor.Worked(50);
            } finally {
                monitor.Done();
            }
            return resultDisplay;
        }

        /// <summary>
        /// A cancelled run leaves the grid untouched. On error, the message shown is the inner
        /// exception's message if there is one, otherwise a formatted text naming the attribute's
        /// label. The grid is not cleared on error, so rows from an earlier fetch stay.
        /// </summary>
        private void FetchEnumValuesAndDisplayRunCompleted(ITeamRepository argument, List<CheckBoxUIItem> result, bool iscanceled, Exception exception) {
            if (iscanceled) {
                return;
            }
            if (exception != null) {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, (exception.InnerException != null) ? exception.InnerException.Message : String.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES, ControlAttribute.Label), exception);
                RTCTrace.Msg(TraceLevel.Warning, WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES);
                RTCTrace.Msg(TraceLevel.Warning, exception.Message);
                return;
            }

            try {
                // Clearing first means an empty or null result leaves an empty grid rather than
                // stale rows.
                this.Grid_EnumerationList.Children.Clear();
                this.Grid_EnumerationList.RowDefinitions.Clear();
                if (result == null || result.Count == 0) {
                    return;
                }
                // The grid's rows and children are cleared above, so each completed fetch
                // rebuilds the list starting at row 0.
                int rowNumber = 0;
                // Each value fills one auto-height row, with the check box in column 0, the icon
                // in column 1 and the label in column 2. A check box starts ticked when
                // initialValues holds an item with the same id, so ids in initialValues that match
                // no fetched value get no row.
                foreach (CheckBoxUIItem dto in result) {
                    System.Windows.Controls.CheckBox chkBox = new System.Windows.Controls.CheckBox {
                        Tag = dto,
                        IsChecked = initialValues.Exists(matchItem => matchItem.Id == dto.Id),
                        Margin = new Thickness(5)
                    }; 
                    chkBox.Click += new RoutedEventHandler(chkBox_Click);     
                    this.Grid_EnumerationList.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    Grid.SetRow(chkBox, rowNumber);
                    Grid.SetColumn(chkBox, 0);                               
                    
                    System.Windows.Controls.Image iconImage = new System.Windows.Controls.Image() {
                        Source = new BitmapImage(dto.Icon),
                        Margin = new Thickness(5, 0, 5, 0)             
                    };
                    Grid.SetRow(iconImage, rowNumber);
                    Grid.SetColumn(iconImage, 1);

                    TextBlock txtBlock = new TextBlock() {
                        Text = dto.Label,
                        Margin = new Thickness(5)
                    };
                    Grid.SetRow(txtBlock, rowNumber);
                    Grid.SetColumn(txtBlock, 2);
                    
                    this.Grid_EnumerationList.Children.Add(chkBox);
                    this.Grid_EnumerationList.Children.Add(iconImage);
                    this.Grid_EnumerationList.Children.Add(txtBlock);
                    rowNumber++;
                }
            } catch (System.Exception e) {
                // Any failure while building rows is only traced, and rows added before it stay in
                // the grid.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "EditorEnumerationListWidget::FetchEnumValuesAndDisplayRunCompleted: error " + e);
            }
        }

        /// <summary>
        /// Keeps selectedValues in step with one check box: a ticked box adds its id once, and any
        /// other state (unticked or indeterminate) removes it. Every click marks the widget
        /// modified and the page dirty, even if the list ends up as it was.
        /// </summary>
        private void chkBox_Click(object sender, RoutedEventArgs e) {
            System.Windows.Controls.CheckBox chkBox = sender as System.Windows.Controls.CheckBox;
            if (chkBox == null) {
                return;
            }

            CheckBoxUIItem ui = chkBox.Tag as CheckBoxUIItem;
            if (ui == null) {
                return;
            }

            if (chkBox.IsChecked == true) {
                if (!selectedValues.Contains(ui.Id)) {
                    selectedValues.Add(ui.Id);
                }
            } else {
                if (selectedValues.Contains(ui.Id)) {
                    selectedValues.Remove(ui.Id);
                }
            }
            IsModified = true;
            EditorTab.SetPageDirty(e);
        }
        #endregion
    }
}
