/*
 * A WPF control for finding and picking work items by ID or by filters within a project area. The
 * constructor sets up a project-area menu, and the `Loaded` event then runs `UpdateControls`.
 * `UpdateControls` creates the `WorkItemSelector` result list, hooks the filter controls and
 * starts a fetch of editable properties, which `RunCompleted` turns into the work item type list.
 * Any change of text or filter calls `ScheduleSearch`. `ScheduleSearch` clears the list, shows a
 * searching status and starts either an ID search or a filtered search. When the search completes,
 * the status clears, a description is stored and the event is passed on. The project area is
 * shared by the `projectArea` field, the menu and the selector. Set it and `multipleSelection`
 * before the control loads, because the selector is built from them at that point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;
using Process = System.Diagnostics.Process;

namespace com.ibm.team.workitem.ui.dialogs.workitemselection
{
    public partial class WorkItemSelectionUserControl : UserControl
    {
        public DependencyObject parentObject = null;

        /// <summary>
        /// Read only in `CreateViewer`, which runs on `Loaded`, so it must be set before the
        /// control is shown. Changing it later does not affect a selector that already exists.
        /// </summary>
        public bool multipleSelection = false;

        /// <summary>
        /// The current project area, which may be null. It is written by `SetProjectArea`,
        /// `RestrictToRepository` and `SetDefaultProjectArea`. It is passed to the selector and to
        /// the editable-properties fetch.
        /// </summary>
        private ProjectAreaWorkingCopy projectArea;
        /// <summary>
        /// Null until `Loaded` runs `CreateViewer`. `ScheduleSearch` checks for null, but
        /// `GetWorkItems` and the Down-key handler assume the selector exists.
        /// </summary>
        private WorkItemSelector       workItemSelector;
        private WorkItemSelectionDlgMenu projectAreaMenu;

        /// <summary>
        /// Becomes the project combo's `DataContext` only inside `UpdateControls`. Reassigning it
        /// later through the public setters does not rebind a combo that is already loaded.
        /// </summary>
        private ObservableCollection<WorkItemMenuWrapper> ProjectAreaInfo;

        /// <summary>
        /// Written by `GetWorkItemAttributes` through the operation runner and read afterwards by
        /// `RunCompleted`, which fills the type combo from it.
        /// </summary>
        private WorkItemEditableProperties workItemEditableProperties;
        /// <summary>
        /// Stays null until the first search completes.
        /// </summary>
        private string             searchResultDescription;

        /// <summary>
        /// Forwarded with the selector as the sender. The other three events use this control as
        /// the sender.
        /// </summary>
        public event EventHandler<EventArgs> OnSearchCompleted;
        public event EventHandler<EventArgs> OnWorkItemsSelected;
        public event EventHandler<EventArgs> OnWorkItemsDeselected;
        public event EventHandler<EventArgs> OnWorkItemDoubleClicked;

        public WorkItemSelectionUserControl()
        {
            InitializeComponent();
            // Building the selector is deferred to `Loaded`, so setters called between
            // construction and loading decide the starting project area and selection mode.
            Loaded += WorkItemSelectionUserControl_Loaded;

            projectAreaMenu = new WorkItemSelectionDlgMenu(this);
            projectAreaMenu.SetInactiveOnDefault(true);
            projectAreaMenu.UpdateEnablement += dialogMenu_UpdateEnablement;

            // Starts empty, so the combo shows nothing until one of the public setters replaces
            // the collection before loading.
            ProjectAreaInfo = new ObservableCollection<WorkItemMenuWrapper>();
        }

        #region Event Handlers
        private void WorkItemSelectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Captures the area chosen before loading. It is matched to combo entries by item id,
            // because the entries can hold different working-copy instances for the same area.
            ProjectAreaWorkingCopy curProjArea = projectArea;
            UpdateControls();

            // Try to select the same project area that was selected before
            if (curProjArea != null && ProjectAreaSelectionCombo.Items != null)
            {
                foreach(Object item in ProjectAreaSelectionCombo.Items)
                {
                    if (item is WorkItemMenuWrapper && 
                        ((WorkItemMenuWrapper)item).DescribingObject is ProjectAreaWorkingCopy)
                    {
                        ProjectAreaWorkingCopy compareProjArea = ((WorkItemMenuWrapper)item).DescribingObject as ProjectAreaWorkingCopy;
                        if(compareProjArea.DTO.ItemId.Equals(curProjArea.DTO.ItemId))
                        {
                            // `SetProjectArea` runs before `SelectedItem` is set, so the menu and
                            // selector already point at the combo's own instance when the
                            // selection event fires.
                            SetProjectArea(compareProjArea);
                            ProjectAreaSelectionCombo.SelectedItem = item;
                            break;
                        }
                    }
                }

            }

            // Fallback - if no project area is selected, try to select an item in the Project area selection combo.
            // This is done only for the first time when a WorkItemSelectionUserControl is opened, project area selection combo will
            // be auto populated and there won't be any project area selected.
            if(projectArea != null && projectArea.DTO != null && ProjectAreaInfo != null)
            {
                // Runs whether or not the first pass matched. It walks the wrapper collection
                // rather than the combo items and only sets the selection.
                foreach(WorkItemMenuWrapper wrapper in ProjectAreaInfo)
                {
                    ProjectAreaWorkingCopy compareProjArea = (wrapper).DescribingObject as ProjectAreaWorkingCopy;
                    if(compareProjArea != null && compareProjArea.DTO != null && compareProjArea.DTO.ItemId.Equals(projectArea.DTO.ItemId))
                    {
                        ProjectAreaSelectionCombo.SelectedItem = wrapper;
                        break;
                    }
                }
            }

            // Focusing the ID box means the first keystroke already starts a search.
            searchIdText.Focus();
        }

        private void OnSearchIdText_KeyUp(object sender, KeyEventArgs e)
        {
            // Down arrow moves focus from the text box into the result list. The selector exists
            // by now because the text box is only usable after loading.
            if(e.Key.Equals(Key.Down))
            {
                workItemSelector.SetFocus();
            }
        }

        private void OnSearchIdText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke starts a new search. When the text is empty, the number parse fails,
            // so the filtered search runs.
            ScheduleSearch();
            // Only an empty box turns the filters back on after a numeric search has disabled
            // them.
            if(String.IsNullOrEmpty(searchIdText.Text)) {
                // enable all the controls
                ProjectAreaSelectionCombo.IsEnabled = true;
                includeResolvedCheckBox.IsEnabled = true;
                currentUserOnlyCheckBox.IsEnabled = true;
                workitemTypeCombo.IsEnabled = true;                
            }
        }

        /// <summary>
        /// Wired to both `Checked` and `Unchecked`, so either toggle searches again. The
        /// current-user handler below works the same way.
        /// </summary>
        private void OnIncludeResolvedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ScheduleSearch();
        }

        private void OnCurrentUserOnlyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ScheduleSearch();
        }

        /// <summary>
        /// This handler is detached while `RunCompleted` replaces the items, so filling the list
        /// does not start a search.
        /// </summary>
        private void workitemTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScheduleSearch();
        }

        private void viewer_SearchCompleted(object sender, EventArgs e)
        {
            // Clears the searching text that `ScheduleSearch` put up.
            statusText.Text = string.Empty;
            
            SetSearchResultDescription(workItemSelector.GetItemCount());

            if (OnSearchCompleted != null)
            {
                OnSearchCompleted(sender, e);
            }
        }

        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;            // If an item is double clicked check whether if belongs to the list box  
            // Walks up the visual tree from the clicked element to its `ListBoxItem`. A
            // double-click on empty space or the scrollbar reaches null and is ignored.
            while (originalSource != null && !(originalSource is ListBoxItem))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }
            if(originalSource == null)
            {
                return;
            }

            // The cast assumes every list item is a `WorkItemSummary`.
            WorkItemSummary workItemSummary = (WorkItemSummary)((ListBox)sender).ItemContainerGenerator.ItemFromContainer(originalSource);
            // The repository separator row shares the list with real results and must not open as
            // a work item.
            if (workItemSummary != null && !workItemSummary.Equals(WorkItemSelector.RepositoryMatchSeparator))
            {
                if (OnWorkItemDoubleClicked != null)
                {
                    OnWorkItemDoubleClicked(this, e);
                }
            }
        }

        private void matchingWorkItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Decided by the selector's current count. Going from two selected items to one raises
            // Selected again, and only reaching zero raises Deselected.
            if (workItemSelector.GetSelectedItemsCount() > 0)
            {
                if (OnWorkItemsSelected != null)
                {
                    OnWorkItemsSelected(this, e);
                }
            }
            else
            {
                if (OnWorkItemsDeselected != null)
                {
                    OnWorkItemsDeselected(this, e);
                }
            }
        }

        private void ProjectAreaSelectionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox source = (ComboBox)e.OriginalSource;
            if (source.SelectedItem is WorkItemMenuWrapper)
            {
                WorkItemMenuWrapper wrapper = (WorkItemMenuWrapper)source.SelectedItem;
                // Selecting a wrapper runs the same handler as clicking its menu entry. That
                // handler is what reaches `ProjectAreaSelected` in the inner menu class.
                wrapper.MenuClickedEventHandler(sender, e);	
            }
        }

        private void dialogMenu_UpdateEnablement(object sender, EventArgs e)
        {
            // Enable/disable the Project Area field depending on whether a Project Area has been selected
            ProjectAreaSelectionCombo.IsEnabled = projectAreaMenu.GetEnablement();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Narrows the menu to one repository and adopts its project area and wrappers. It does not
        /// touch the selector or the combo binding, so call it before the control loads.
        /// </summary>
        public void RestrictToRepository(ITeamRepository repository)
        {
            projectAreaMenu.RestrictToRepository(repository);
            projectArea = projectAreaMenu.GetProjectArea();
            ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();
        }

        public void SetDefaultProjectArea()
        {
            // Takes whatever area the menu currently reports, without restricting it to a
            // repository.
            projectArea = projectAreaMenu.GetProjectArea();
            ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();
        }

        /// <summary>
        /// A null area skips the repository restriction but still refreshes the wrappers. This
        /// method does not search; `ProjectAreaSelected` starts a search after calling it.
        /// </summary>
        public void SetProjectArea(ProjectAreaWorkingCopy projArea)
        {
            projectArea = projArea;
            if (projectArea != null)
            {
                projectAreaMenu.RestrictToRepository(projectArea.Parent);
            }
            ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();

            if (workItemSelector != null)
            {
                workItemSelector.SetProjectArea(projectArea);
            }
        }

        public ProjectAreaWorkingCopy GetProjectArea()
        {
            return projectArea;
        }

        public List<WorkItemSummary> GetWorkItems()
        {
            // Valid only after `Loaded`; before that the selector is null.
            return workItemSelector.GetWorkItems();
        }

        public string GetSearchResultDescription()
        {
            // Null until a search has completed at least once.
            return searchResultDescription;
        }
        #endregion

        #region Private methods
        private void UpdateControls()
        {
            // The combo is bound before the viewer is created. The filter handlers are attached
            // only after the viewer exists, so no search can run against a missing selector.
            ProjectAreaSelectionCombo.DataContext = ProjectAreaInfo;
            CreateViewer();
            SubscribeToEvents();
            // Starts loading the work item types once the controls are wired. `RunCompleted` fills
            // the combo later.
            GetWorkItemAttributesOperation();
        }

        private void CreateViewer()
        {
            // The selection mode and starting project area are fixed here for this selector.
            workItemSelector = new WorkItemSelector(projectArea, multipleSelection);
            workItemSelector.SearchCompleted += viewer_SearchCompleted;

            workItemSelector.listBox.SelectionChanged += matchingWorkItems_SelectionChanged;
            workItemSelector.listBox.MouseDoubleClick += listBox_MouseDoubleClick;
            matchingWorkItemsGrid.Children.Add(workItemSelector);
            // Makes the label's access key move focus to the result list.
            matchingWorkItemLabel.Target = workItemSelector.listBox;
        }

        private void SubscribeToEvents()
        {
            currentUserOnlyCheckBox.Checked += OnCurrentUserOnlyCheckBox_Checked;
            currentUserOnlyCheckBox.Unchecked += OnCurrentUserOnlyCheckBox_Checked;

            workitemTypeCombo.SelectionChanged += workitemTypeCombo_SelectionChanged;
            
            includeResolvedCheckBox.Checked += OnIncludeResolvedCheckBox_Checked;
            includeResolvedCheckBox.Unchecked += OnIncludeResolvedCheckBox_Checked;
        }

        private void ScheduleSearch()
        {
            if (workItemSelector != null)
            {
                // The list is emptied first so old results do not stay visible while the new
                // search runs.
                statusText.Text = WorkItemUIResources.WorkItemSelectionDialog_SEARCHING;
                // Null before `RunCompleted` has filled the combo or while nothing is selected.
                // The Any entry is a real item, so choosing it takes the four-argument overload.
                UIItemDTO selectedWorkItemTypeDTO = (UIItemDTO)workitemTypeCombo.SelectedItem;
                workItemSelector.listBox.DataContext = new List<WorkItemSummary>();
                int workItemId;
                // `Int32.TryParse` also accepts a sign and surrounding spaces, so " 42 " and "-5"
                // count as ID searches, while "42a" does not.
                if (Int32.TryParse(searchIdText.Text, out workItemId)) 
                {
                    // disable all the controls to restrict searching 
                    ProjectAreaSelectionCombo.IsEnabled = false;
                    includeResolvedCheckBox.IsEnabled = false;
                    currentUserOnlyCheckBox.IsEnabled = false;
                    workitemTypeCombo.IsEnabled = false;

                    // An ID search passes current user off, resolved items included and no type,
                    // so a resolved item can still be found by its number. For example, "123"
                    // searches for that ID with all filters disabled.
                    workItemSelector.Search(searchIdText.Text, false, true, null);
                 } else {
                     if (selectedWorkItemTypeDTO != null)
                     {
                         // For example, "crash" with Current user ticked and Include resolved
                         // unticked passes `true` and `false`. `== true` turns a null `IsChecked`
                         // into `false`.
                         workItemSelector.Search(searchIdText.Text,
                                                 currentUserOnlyCheckBox.IsChecked == true,
                                                 includeResolvedCheckBox.IsChecked == true,
                                                 selectedWorkItemTypeDTO);
                     }
                     else
                     {
                         workItemSelector.Search(searchIdText.Text,
                                                 currentUserOnlyCheckBox.IsChecked == true,
                                                 includeResolvedCheckBox.IsChecked == true);
                     }                     
                }
            }
        }

        private void SetSearchResultDescription(int totalCount)
        {
            // A count of 1 takes the singular text. Counts of 0 or 5 take the plural text, whose
            // "{0}" is replaced by the number, for example "5".
            String desc = (totalCount == 1) ? WorkItemUIResources.WorkItemSelectionDialog_ONE_WORKITEM_FOUND :
                                              WorkItemUIResources.WorkItemSelectionDialog_WORKITEMS_FOUND;
            desc = desc.Replace("{0}", totalCount.ToString());
            searchResultDescription = desc;
        }

        /// <summary>
        /// Hands `GetWorkItemAttributes` to an `OperationRunner` with a hidden progress viewer,
        /// passing "workItemType" as input. `RunCompleted` receives the outcome.
        /// </summary>
        private void GetWorkItemAttributesOperation()
        {
            // setup to hide progress since this is a time
            // degeneration operation.
            IProgressViewer viewier = new HiddenProgressViewer();


            OperationRunner<String, String> runner = new OperationRunner<string, string>(viewier);
            runner.Run(GetWorkItemAttributes, "workItemType", RunCompleted);
        }

        /// <summary>
        /// The `attributeType` argument is not read. The result goes into
        /// `workItemEditableProperties` rather than the return value. Progress adds up to 100: 10
        /// at the start, 80 in the sub-monitor and 10 in the `finally` block.
        /// </summary>
        private string GetWorkItemAttributes(string attributeType, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
            try
            {
                IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                monitor.Worked(10);
                workItemEditableProperties = workItemClient.GetWorkItemEditableProperties(projectArea, null, null, null, new SubProgressMonitor(monitor, 80));
                // Checked after the fetch, so a cancel still leaves the fetched properties in the
                // field.
                ProgressMonitorUtil.CheckCancel(monitor);
                return null;
            }
            finally
            {
                // Runs on success, cancel and exception alike, so the monitor is always completed.
                monitor.Worked(10);
                monitor.Done();
            }
        }

        private void RunCompleted (String fileItem, Object result, bool cancelled, Exception error)
        {
            // A cancelled run leaves the type combo as it was. The `error` argument is not
            // inspected.
            if(cancelled)
            {
                return;
            }
            List<UIItemDTO> uiItemDTOs = new List<UIItemDTO>();

            // Add "Any" label for workitem type 
            UIItemDTO anyUiItemDTO = new UIItemDTO();
            anyUiItemDTO.Label = WorkItemUIResources.LightweightWorkItemCreator_WorkItemType_Any;
            anyUiItemDTO.Id = "Any"; // For translated languages, using the label as a constructor will result in invalid REST URI


            uiItemDTOs.Add(anyUiItemDTO);

            // The handler is detached while the items change, so replacing `ItemsSource` does not
            // set off a search. It is attached again at the end.
            workitemTypeCombo.SelectionChanged -= workitemTypeCombo_SelectionChanged;

            // If no properties arrived or no set is named workItemType, `ItemsSource` is never set
            // and the Any entry is discarded.
            if(workItemEditableProperties != null && workItemEditableProperties.AllValues != null) {
                foreach (UIItemSetDTO uiItemSetDTO in workItemEditableProperties.AllValues)
                {
                    switch(uiItemSetDTO.AttributeName)
                    {
                        case "workItemType":
                            // Any stays first and the fetched types follow it.
                            uiItemDTOs.AddRange(uiItemSetDTO.UiItems);
                            workitemTypeCombo.ItemsSource = uiItemDTOs;
                            break;
                    }
                }
            }
            workitemTypeCombo.SelectionChanged += workitemTypeCombo_SelectionChanged;
        }
        #endregion

        #region Inner classes
        /// <summary>
        /// A menu subclass that sends project-area choices back to the control that owns it.
        /// </summary>
        private class WorkItemSelectionDlgMenu : ProjectAreaSelectionMenu
        {
            private readonly WorkItemSelectionUserControl control;

            public WorkItemSelectionDlgMenu(WorkItemSelectionUserControl ctrl)
            {
                control = ctrl;
            }

            protected override void ProjectAreaSelected(ProjectAreaWorkingCopy projectArea)
            {
                control.SetProjectArea(projectArea);

                // Rebuild table. Workitems may have changed
                if (control.workItemSelector != null)
                {
                    control.ScheduleSearch();
                }
            }
        }
        #endregion
    }
}
