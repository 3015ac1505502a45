/*
 * Lets the user choose which components of a stream or workspace flow target take part in flow:
 * either all of them or a picked subset. The constructor reads the target's scoped component ids
 * to pick the starting mode. The Loaded handler then fetches the target's components on a
 * non-blocking runner into the list's source collection, and WorkerComplete applies the mode and
 * preselects the scoped components. The radio buttons, select buttons and selection handler keep
 * the list, the deselect button and the action button enabled in step with the mode. PerformAction
 * writes the chosen component ids into SelectedComponents, which stays empty when all components
 * flow.
 */
using com.ibm.team.foundation.core.operationrunner;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.repository;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.editors.workspace;

namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// Interaction logic for EditFlowTargetDialog.xaml
    /// </summary>
    public partial class EditFlowTargetDialog : RTCDialog
    {

        #region Fields
        private ITeamRepository repository;
        private bool initialized = false;
        /// <summary>
        /// True when every component flows. It is set from the target's scoped ids in the
        /// constructor and from the radio buttons, and it is read by PerformAction and
        /// WorkerComplete.
        /// </summary>
        private bool FlowAllComponents { get; set; }

        //Itemsources
        private WorkerThreadObservableCollection<ListBox_ComponentDetailItem> ComponentListSource = new WorkerThreadObservableCollection<ListBox_ComponentDetailItem>();

        //Results
        internal List<String> SelectedComponents = new List<string>();

        /// <summary>
        /// The target being edited. Its name fills the prompt and the progress text, and its scoped
        /// component ids decide the starting mode and which rows WorkerComplete preselects.
        /// </summary>
        private FlowTargetWorkingCopy flowTarget;
        #endregion

        #region Constructor

        public EditFlowTargetDialog(DependencyObject parent, ITeamRepository repository, com.ibm.team.scm.common.FlowTargetWorkingCopy flowTarget)
        {
            InitializeComponent();
            ComponentListSource.CollectionChanged += new NotifyCollectionChangedEventHandler(ComponentListSource_CollectionChanged);
            WPFUtil.ParentToWin32Window(parent, this);
            ButtonPanel.SetActionHandler(this);

            // The prompt names the target and says whether it is a stream or a workspace, chosen
            // from IsStream.
            String repoType = com.ibm.team.scm.ui.resources.SCMUILibraryResources.STREAM;
            if (flowTarget.IsStream == false) { repoType = com.ibm.team.scm.ui.resources.SCMUILibraryResources.WORKSPACE; }
            TextBlockChooseComponents.Text = String.Format(com.ibm.team.scm.ui.resources.SCMUILibraryResources.COMPONENT_FLOW_SELECTION_MESSAGE, flowTarget.Name, repoType);

            DataContext = this;
            ListBox_Components.ItemsSource = this.ComponentListSource;
            this.repository = repository;
            this.flowTarget = flowTarget;

            // An empty scope list means the target flows all components. For example, a target
            // with no scoped ids opens in flow-all mode, and one with two scoped ids opens in
            // selected mode.
            if (flowTarget.ScopedComponentItemIds.Count == 0)
            {
                FlowAllComponents = true;
                RadioButton_FlowAll.IsChecked = true;
            }
            else
            {
                FlowAllComponents = false;
                RadioButton_FlowSelected.IsChecked = true;
            }
        }

        private void ComponentListSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rows are added to the source by the background load in OnDialogLoaded, so the list
            // view is refreshed on every change to show the new rows.
            ListBox_Components.Items.Refresh();
        }
        #endregion

        #region IDialogAction

        public override void PerformAction()
        {
            base.PerformAction();

            //Collect the selected components
            SelectedComponents.Clear();
            // In flow-all mode the result is left empty, matching the empty scope list that the
            // constructor reads as flow all. Otherwise each selected list item adds its id. For
            // example, with rows A, B and C and with A and C selected, SelectedComponents becomes
            // the ids of A and C in list order.
            if (FlowAllComponents == false)
            {
                foreach (Object o in this.ListBox_Components.Items)
                {
                    ListBox_ComponentDetailItem component = o as ListBox_ComponentDetailItem;
                    // Selection is read from the list itself, so rows without a generated
                    // container still count.
                    if (component != null && this.ListBox_Components.SelectedItems.Contains(o))
                    {
                        SelectedComponents.Add(component.ComponentId);
                    }
                }
            }
        }

        #endregion

        #region Events

        private void OnComponentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectionInformation();
        }

        //Update the enablement of the buttons from the current selection
        private void UpdateSelectionInformation()
        {
            // With at least one selected row, the deselect button and the action button are
            // enabled. With none, both are disabled, so an empty selection cannot be confirmed in
            // selected mode.
            int matches = this.ListBox_Components.SelectedItems.Count;

            if (matches > 0)
            {
                this.Button_DeSelectAll.IsEnabled = true;
                this.ButtonPanel.EnableActionButton = true;
            }
            else
            {
                this.Button_DeSelectAll.IsEnabled = false;
                this.ButtonPanel.EnableActionButton = false;
            }
        }

        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            // The load runs on a non-blocking runner with progress shown in the dialog's own
            // progress block, and WorkerComplete sets up the starting selection once it ends.
            EmbeddedProgressViewer viewer = new EmbeddedProgressViewer(this.Block_Progress, true, null);
            OperationRunner<FlowTargetWorkingCopy, object> runner = new OperationRunner<FlowTargetWorkingCopy, object>(viewer);
            runner.IsBlocking = false;
            runner.Run(delegate(FlowTargetWorkingCopy workspace, IProgressMonitor monitor)
            {
                // Work is declared as 100 units. The fetch takes 5 and the finally block reports
                // 10 more before Done.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(com.ibm.team.scm.ui.resources.SCMUILibraryResources.FETCHING_FLOW_COMPONENTS, workspace.Name), 100);
                try
                {

                    List<WorkspaceComponentDTO> components = FilesystemClient.DefaultInstance.GetComponentsForWorkspace(this.repository, workspace.ItemId, new SubProgressMonitor(monitor, 5));

                    foreach (WorkspaceComponentDTO component in components)
                    {
                        Boolean teamArea = false;
                        Boolean myContrib = false;
                        // The third flag passed to the row is true when the owner is an
                        // IContributorHandle. The fourth is true when the owner's item id equals
                        // the logged-in contributor's.
                        if (component.Owner is IContributorHandle)
                        {
                            teamArea = true;
                        }

                        if (TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(this.repository).ItemId.Equals(component.Owner.ItemId))
                        {
                            myContrib = true;
                        }

                        ListBox_ComponentDetailItem detailItem = new ListBox_ComponentDetailItem(component.Name, component.ItemId, teamArea, myContrib);
                        // Each row is inserted through WorkspaceEditorUtil.InsertComponentByName
                        // rather than appended, and each insert raises CollectionChanged.
                        WorkspaceEditorUtil.InsertComponentByName(ComponentListSource, detailItem);
                    }
                    return null;
                }
                finally
                {
                    monitor.Worked(10);
                    monitor.Done();
                }
            },
            this.flowTarget,
            WorkerComplete);
        }

        /// <summary>
        /// On cancel nothing is changed. On error the failure is reported with the target's name.
        /// On success the list is set up for the current mode.
        /// </summary>
        private void WorkerComplete(FlowTargetWorkingCopy workspace, object returnValue, bool isCancelled, Exception error)
        {
            //If it was cancelled, do nothing
            if (isCancelled)
            {
                //Do nothing
            }

                //if it was an error, let the user known about it and continue
            else if (error != null)
            {
                ExceptionHandler.Handle(com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_FETCHING_FLOW_TARGET_COMPONENTS_TITLE, String.Format(com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_FETCHING_FLOW_TARGET_COMPONENTS_MESSAGE, workspace.Name), error);
            }

            else
            {

                if (FlowAllComponents == true)
                {
                    // Flow-all mode selects every row and locks the list and both select buttons,
                    // leaving only the action button enabled.
                    ListBox_Components.SelectAll();
                    ListBox_Components.IsEnabled = false;
                    Button_DeSelectAll.IsEnabled = false;
                    Button_SelectAll.IsEnabled = false;
                    ButtonPanel.EnableActionButton = true;
                    RadioButton_FlowAll.IsChecked = true;
                }
                else
                {
                    Button_DeSelectAll.IsEnabled = true;
                    Button_SelectAll.IsEnabled = true;
                    ListBox_Components.IsEnabled = true;
                    RadioButton_FlowSelected.IsChecked = true;
                    //Select the appropriate items in the list
                    int numSelected = 0;
                    foreach (Object o in this.ListBox_Components.Items)
                    {
                        Boolean matched = false;
                        foreach (String componentItemId in flowTarget.ScopedComponentItemIds)
                        {
                            ListBox_ComponentDetailItem component = o as ListBox_ComponentDetailItem;
                            if (component != null && component.ComponentId.Equals(componentItemId))
                            {
                                matched = true;
                                break;
                            }
                        }
                        if (matched == true)
                        {
                            this.ListBox_Components.SelectedItems.Add(o);
                            numSelected++;
                        }
                    }

                    if (numSelected > 0)
                    {
                        ButtonPanel.EnableActionButton = true;
                        Button_DeSelectAll.IsEnabled = true;
                    }
                    else
                    {
                        ButtonPanel.EnableActionButton = false;
                        Button_DeSelectAll.IsEnabled = false;
                    }
                }
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            ListBox_Components.SelectAll();
        }

        private void UnselectAll_Click(object sender, RoutedEventArgs e)
        {
            ListBox_Components.UnselectAll();
        }

        private void OnFlowAllClicked(object sender, RoutedEventArgs e)
        {
            // Switching to flow all locks the list but keeps its selection. PerformAction ignores
            // the selection in this mode, so the action button is enabled whatever is selected.
            ListBox_Components.IsEnabled = false;
            FlowAllComponents = true;
            Button_DeSelectAll.IsEnabled = false;
            Button_SelectAll.IsEnabled = false;
            ButtonPanel.EnableActionButton = true;
        }
        private void OnFlowCheckedComponentsClicked(object sender, RoutedEventArgs e)
        {
            ListBox_Components.IsEnabled = true;
            FlowAllComponents = false;
            Button_DeSelectAll.IsEnabled = true;
            Button_SelectAll.IsEnabled = true;
            // The deselect button is turned on above and then re-evaluated here against the
            // current selection, together with the action button.
            UpdateSelectionInformation();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height changes resize the list, by the same amount as the dialog; for example,
            // growing from 400 to 460 adds 60 to the list. A previous height of 0, as at first
            // layout, is skipped so that the list is not grown by the whole initial height.
            if (e.HeightChanged)
            {
                Size oldSize = e.PreviousSize;
                if (oldSize.Height > 0)
                {
                    ListBox_Components.Height += e.NewSize.Height - e.PreviousSize.Height;
                }
            }
        }
        #endregion
    }
}
