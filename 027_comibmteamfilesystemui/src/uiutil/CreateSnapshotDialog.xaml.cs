/*
 * Dialog that collects a snapshot name, a description and, optionally, components to leave out.
 * The component panel appears only after Advanced. It is filled from the workspace's describing
 * DTO when one is cached, otherwise through a background fetch whose completion fills it.
 * Advanced2 hides the panel again and clears the list. Validation checks an empty name first,
 * then, while the panel is visible, that at least one component is checked. ShowError and
 * HideError switch the OK button with the error panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.filesystem.ui.uiutil
{
    /// <summary>
    /// Interaction logic for CreateSnapshotDialog.xaml
    /// </summary>
    public partial class CreateSnapshotDialog : RTCWindow
    {
        /// <summary>
        /// Source of the components; whether DescribingDTO is set decides between the cached list
        /// and a fetch.
        /// </summary>
        readonly WorkspaceWrapper workspace;
        /// <summary>
        /// Bound as the checked list's data context; Advanced1 and WorkerCompleted add without
        /// clearing, so Advanced2's Clear keeps entries from doubling on the next open.
        /// </summary>
        readonly ObservableCollection<ComponentListData> componentList;

        public string SnapshotName
        {
            get { return TextBox_Name.Text; }
        }

        public string Description
        {
            get { return TextBox_Description.Text; }
        }

        /// <summary>
        /// Null while the component panel is hidden, meaning no choice was made. Otherwise it holds
        /// the IDs of the unchecked entries; with 3 listed and 1 unchecked it is a one-element
        /// array, and with all checked it is empty.
        /// </summary>
        public string[] ExcludedComponents
        {
            get
            {
                string[] excludedComponents = null;
                if (StackPanel_Components.Visibility == Visibility.Visible)
                {
                    List<Object> deselectedItems = CheckedListBoxControl.GetDeselectedItems();
                    excludedComponents = new string[deselectedItems.Count];
                    int idx = 0;
                    foreach (Object deselectedItem in deselectedItems)
                    {
                        excludedComponents[idx++] = (deselectedItem as ComponentListData).ComponentId;
                    }
                }
                return excludedComponents;
            }
        }

        /// <summary>
        /// False whenever the panel is hidden, so only an open panel with nothing checked blocks
        /// OK.
        /// </summary>
        public bool ShowErrorOnAllDeselected
        {
            get
            {
                return (StackPanel_Components.Visibility == Visibility.Visible)
                    && (CheckedListBoxControl.GetSelectedItemsCount() == 0);
            }
        }

        /// <summary>
        /// OK starts disabled and the panel hidden; OnLoaded_TextBox_Name enables OK if an initial
        /// name was supplied.
        /// </summary>
        public CreateSnapshotDialog(DependencyObject parent, string title, WorkspaceWrapper workspaceWrapper, string initialSnapshotName)
        {
            InitializeComponent();

            WPFUtil.ParentToWin32Window(parent, this);

            CheckedListBoxControl.OnSelectionChanged_CheckedListBox += CheckedListBoxControl_OnSelectionChanged;

            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }

            this.workspace = workspaceWrapper;
            // The workspace context note is hidden when the snapshot is of a stream.
            if (workspace.IsStream)
            {
                Info_WorkspaceContext.Visibility = Visibility.Collapsed;
            }

            componentList = new ObservableCollection<ComponentListData>();
            // Bound before any items exist, so later additions show up through the observable
            // collection.
            CheckedListBoxControl.DataContext = componentList;

            TextBox_Name.Text = initialSnapshotName;

            StackPanel_Error.Visibility = Visibility.Hidden;
            Button_OK.IsEnabled = false;
            Button_Advanced1.Visibility = Visibility.Visible;
            Button_Advanced2.Visibility = Visibility.Collapsed;
            ProgressBar.Visibility = Visibility.Collapsed;
            StackPanel_Components.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selecting the preset name lets the user type over it at once.
        /// </summary>
        private void OnLoaded_TextBox_Name(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(TextBox_Name.Text))
            {
                TextBox_Name.SelectAll();
                TextBox_Name.Focus();
                Button_OK.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same order as the selection handler: a missing name is reported ahead of an empty
        /// component selection.
        /// </summary>
        private void OnTextChanged_TextBox_Name(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBox_Name.Text))
            {
                ShowError(FilesystemUIResources.NewSnapshot_Error_Name);
            }
            else if (ShowErrorOnAllDeselected)
            {
                ShowError(FilesystemUIResources.NewSnapshot_Error_NoComponents);
            }
            else
            {
                HideError();
            }
        }

        private void CheckedListBoxControl_OnSelectionChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(TextBox_Name.Text))
            {
                ShowError(FilesystemUIResources.NewSnapshot_Error_Name);
            }
            else if (ShowErrorOnAllDeselected)
            {
                ShowError(FilesystemUIResources.NewSnapshot_Error_NoComponents);
            }
            else
            {
                HideError();
            }
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and returns the value to the
        /// caller.
        /// </summary>
        private void OnClick_Button_OK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnClick_Button_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// With a cached DTO no fetch is needed. Sync DTOs mark unloaded components with a
        /// different icon. Plain workspace DTOs use the unloaded icon for all of them. Both drop
        /// components their helper reports as not local.
        /// </summary>
        private void OnClick_Button_Advanced1(object sender, RoutedEventArgs e)
        {
            if (workspace.DescribingDTO != null)
            {
                if (workspace.DescribingDTO is WorkspaceSyncDTO)
                {
                    WorkspaceSyncDTO sync = workspace.DescribingDTO as WorkspaceSyncDTO;
                    if (sync.Components != null)
                    {
                        foreach (ComponentSyncDTO component in sync.Components)
                        {
                            if (!TreeItemsUtil.IsComponentNotLocal(component))
                            {
                                if (component.Loaded)
                                {
                                    componentList.Add(new ComponentListData(component.ComponentItemId, component.ComponentName, Icons.GetImageSource("images\\compont_obj.gif")));
                                }
                                else
                                {
                                    componentList.Add(new ComponentListData(component.ComponentItemId, component.ComponentName, Icons.GetImageSource("images\\compont_unld_obj.gif")));
                                }
                            }
                        }
                    }
                }
                else if (workspace.DescribingDTO is WorkspaceDTO)
                {
                    WorkspaceDTO snapshot = workspace.DescribingDTO as WorkspaceDTO;
                    if (snapshot.Components != null)
                    {
                        foreach (com.ibm.team.scm.Component component in snapshot.Components)
                        {
                            if (!SyncCache.Instance.IsComponentNotLocal(component.ItemId))
                            {
                                componentList.Add(new ComponentListData(component.ItemId, component.Name, Icons.GetImageSource("images\\compont_unld_obj.gif")));
                            }
                        }
                    }
                }
                // Everything starts checked, so opening the panel alone excludes nothing.
                CheckedListBoxControl.SelectAll();
                StackPanel_Components.Visibility = Visibility.Visible;
                Button_Advanced1.Visibility = Visibility.Collapsed;
                Button_Advanced2.Visibility = Visibility.Visible;
            }
            else
            {
                // Without a cached DTO the panel opens only when WorkerCompleted gets a result.
                FetchComponents();
            }
        }

        /// <summary>
        /// Once the panel is hidden only the name needs checking, since ShowErrorOnAllDeselected is
        /// then false and ExcludedComponents returns null.
        /// </summary>
        private void OnClick_Button_Advanced2(object sender, RoutedEventArgs e)
        {
            StackPanel_Components.Visibility = Visibility.Collapsed;
            Button_Advanced2.Visibility = Visibility.Collapsed;
            Button_Advanced1.Visibility = Visibility.Visible;
            if (string.IsNullOrEmpty(TextBox_Name.Text))
            {
                ShowError(FilesystemUIResources.NewSnapshot_Error_Name);
            }
            else
            {
                HideError();
            }

            componentList.Clear();
        }

        /// <summary>
        /// One entry of the checked list; DisplayName returns ComponentName, and the two-argument
        /// constructor leaves Image null.
        /// </summary>
        internal class ComponentListData
        {
            public string ComponentId { get; set; }
            public string ComponentName { get; set; }
            public System.Windows.Media.ImageSource Image { get; set; }

            public ComponentListData(string componentId, string componentName)
            {
                this.ComponentId = componentId;
                this.ComponentName = componentName;
            }

            public ComponentListData(string componentId, string componentName, System.Windows.Media.ImageSource image)
            {
                this.ComponentId = componentId;
                this.ComponentName = componentName;
                this.Image = image;
            }

            public string DisplayName
            {
                get
                {
                    return this.ComponentName;
                }
            }
        }

        /// <summary>
        /// Disables OK while a message is shown; HideError clears the message and enables OK again.
        /// </summary>
        private void ShowError(string message)
        {
            Button_OK.IsEnabled = false;
            TextBlock_Error.Text = message;
            StackPanel_Error.Visibility = Visibility.Visible;
        }

        private void HideError()
        {
            StackPanel_Error.Visibility = Visibility.Hidden;
            TextBlock_Error.Text = string.Empty;
            Button_OK.IsEnabled = true;
        }

        #region "get components run"

        /// <summary>
        /// An OperationRunner tied to the dialog's progress bar runs WorkerRun and then calls
        /// WorkerCompleted with its result, cancel flag or error.
        /// </summary>
        public void FetchComponents()
        {
            // Advanced and OK are disabled during the fetch so neither can run twice;
            // WorkerCompleted enables Advanced again and OK where a name is given.
            OperationRunner<WorkspaceWrapper, List<WorkspaceComponentDTO>> fetchComponentsRunner = new OperationRunner<WorkspaceWrapper, List<WorkspaceComponentDTO>>(this.ProgressBar);
            Button_Advanced1.IsEnabled = false;
            Button_OK.IsEnabled = false;
            ProgressBar.Visibility = Visibility.Visible;
            fetchComponentsRunner.Run(WorkerRun, workspace, WorkerCompleted);
        }

        /// <summary>
        /// Work totals 10 units: 1 at start, 2 after the repository lookup, 5 through the
        /// sub-monitor for the component query and 1 in finally. A cancel is checked before the
        /// query starts.
        /// </summary>
        private List<WorkspaceComponentDTO> WorkerRun(WorkspaceWrapper wrapper, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingComponents, 10);
            monitor.Worked(1);
            try
            {
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wrapper.RepositoryURL);
                monitor.Worked(2);
                ProgressMonitorUtil.CheckCancel(monitor);
                return FilesystemClient.DefaultInstance.GetComponentsForWorkspace(repository, wrapper.ItemId, new SubProgressMonitor(monitor, 5));
            }
            finally
            {
                monitor.Worked(1);
                monitor.Done();
            }
        }

        /// <summary>
        /// Cancel, error and a null result all leave the list empty and the panel hidden, so
        /// Advanced can be pressed again.
        /// </summary>
        private void WorkerCompleted(WorkspaceWrapper input, List<WorkspaceComponentDTO> result, bool isCancelled, Exception error)
        {
            try
            {
                if (isCancelled)
                {
                    return;
                }

                if (error != null)
                {
                    ShowError(FilesystemUIResources.NewSnapshot_Error_NoComponentInformation);
                    return;
                }

                if (result != null)
                {
                    foreach (WorkspaceComponentDTO workspaceComponent in result)
                    {
                        componentList.Add(new ComponentListData(workspaceComponent.ItemId, workspaceComponent.Name, Icons.GetImageSource("images\\compont_unld_obj.gif")));
                    }
                    CheckedListBoxControl.SelectAll();
                    StackPanel_Components.Visibility = Visibility.Visible;
                    Button_Advanced1.Visibility = Visibility.Collapsed;
                    Button_Advanced2.Visibility = Visibility.Visible;
                }
            }
            finally
            {
                // Runs on every path, including the early returns for cancel and error, so the
                // progress bar is always hidden and Advanced re-enabled.
                ProgressBar.Visibility = Visibility.Collapsed;
                Button_Advanced1.IsEnabled = true;
                // OK follows the name: a snapshot needs one, while a failed component fetch
                // still leaves a snapshot of all components to make.
                Button_OK.IsEnabled = !string.IsNullOrEmpty(TextBox_Name.Text);
            }
        }

        #endregion
    }
}
