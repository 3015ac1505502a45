/*
 * Modal picker listing the components of a repository. The constructor shows a single processing
 * placeholder row. FetchComponents disables the list, starts WorkerRun in the background and then
 * blocks in the modal dialog. WorkerCompleted replaces the placeholder with the fetched
 * non-special components and enables the list again. OK or a double-click on a row stores
 * SelectedComponent and closes the dialog through DialogResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for ComponentList.xaml
    /// </summary>
    public partial class ComponentList : Window
    {
        private readonly RepositoryInfo repository;
        private readonly ObservableCollection<ComponentData> componentList;
        /// <summary>
        /// Passed to FillComponents to scope which components are fetched.
        /// </summary>
        private readonly String containerItemId;

        /// <summary>
        /// The component chosen by the user, or null if none was chosen.
        /// </summary>
        public ComponentData SelectedComponent { get; private set; }

        public ComponentList(DependencyObject parent, RepositoryInfo repository, String containerItemId)
        {
            InitializeComponent();

            WPFUtil.ParentToWin32Window(parent, this);

            this.componentList = new ObservableCollection<ComponentData>();
            // Placeholder row shown until WorkerCompleted clears the collection.
            this.componentList.Add(ComponentData.ProcessingNode);
            componentListView.DataContext = this.componentList;

            this.repository = repository;
            this.containerItemId = containerItemId;
            SelectedComponent = null;
        }

        public void FetchComponents()
        {
            IProgressViewer progressViewer = new HiddenProgressViewer();

            OperationRunner<RepositoryInfo, Object> runner =
                new OperationRunner<RepositoryInfo, object>(progressViewer);
            // Stays disabled until the finally block in WorkerCompleted, which runs on success,
            // cancel and error.
            this.componentListView.IsEnabled = false;
            // The fetch starts before ShowModalDialog blocks, so the results arrive while the
            // dialog is already open.
            runner.Run(WorkerRun, this.repository, WorkerCompleted);
            WPFUtil.ShowModalDialog(this);
        }

        private Object WorkerRun(RepositoryInfo repo, IProgressMonitor monitor)
        {
            // Work is sized at 110: 10 units are reported now and 50 are handed to the sub-monitor
            // for FillComponents; Done accounts for the rest.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingComponents, 110);
            monitor.Worked(10);
            repo.FillComponents(new SubProgressMonitor(monitor, 50), this.containerItemId);
            monitor.Done();
            return null;
        }

        /// <summary>
        /// On cancel or error, the processing placeholder is left in the list and the list is still
        /// enabled.
        /// </summary>
        private void WorkerCompleted(RepositoryInfo repo, Object result, bool isCancelled, Exception error)
        {
            try
            {
                if (isCancelled)
                    return;

                if (error != null)
                {
                    ExceptionHandler.Handle(
                        FilesystemUIResources.FetchingComponents,
                        FilesystemUIResources.ProblemFetchingComponents,
                        error);
                    return;
                }

                var data = this.componentListView.DataContext as ObservableCollection<ComponentData>;

                // CheckAccess is true only on the thread that owns the list view; on any other
                // thread the list keeps its placeholder.
                if (data != null && this.componentListView.CheckAccess())
                {
                    data.Clear();
                    foreach (var component in repo.Components)
                    {
                        // Special components are filtered out here and are also rejected by
                        // SetSelectedComponent.
                        if (! component.IsSpecial)
                        {
                            data.Add(component);
                        }
                    }
                }
            }
            finally {
                this.componentListView.IsEnabled = true;
            }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window; with no valid selection it closes with
            // false.
            this.DialogResult = SetSelectedComponent();
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewElement = sender as FrameworkElement;
            if (viewElement == null)
            {
                return;
            }

            // make sure were actually clicking on an item not on whitespace.
            var item = e.OriginalSource as DependencyObject;
            // Walks up the visual tree from the clicked element; reaching the top without a
            // ListViewItem means the click landed on empty space.
            while (item != null && !(item is ListViewItem)) 
            {
                item = VisualTreeHelper.GetParent(item);
            }

            if (item == null)
            {
                return;
            }

            // A double-click on a special row leaves the dialog open.
            if (SetSelectedComponent()) 
            {
                this.DialogResult = true;
            }
        }

        private bool SetSelectedComponent()
        {
            SelectedComponent = this.componentListView.SelectedItem as ComponentData;
            // SelectedComponent is assigned even when the item is special; only the return value
            // reports that it is unusable.
            return SelectedComponent != null && !SelectedComponent.IsSpecial;
        }
    }
}
