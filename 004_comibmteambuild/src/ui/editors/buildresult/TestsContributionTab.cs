using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.build.data;
using com.ibm.team.build.events;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.build.ui.editors.buildresult
{
    /// <summary>
    /// Contribution tab to show the test results
    /// </summary>
    internal partial class TestsContributionTab : BuildEditorContributionTab
    {
        #region General Members

        /// <summary>
        /// The fetch lock wraps the background read of test data and the update lock wraps the UI
        /// refresh, so a second fetch or a second refresh waits for the one in progress instead of
        /// overlapping it.
        /// </summary>
        private object FetchLockObj = new object();
        private object UpdateLockObj = new object();

        //the data provider
        private JUnitTestDataProvider dataProvider;

        /// <summary>
        /// Created in Initialize, not in the constructor, because it needs the tab's Dispatcher to
        /// fill tree nodes when they are expanded.
        /// </summary>
        private PendingChildrenComputer computer;

        /// <summary>
        /// Bound as the DataContext once data arrives; SetItems clears and refills this same
        /// collection, so the binding never has to be replaced.
        /// </summary>
        public TreeItems DisplayItems;

        /// <summary>
        /// Creates the tests tab and its context menu.
        /// </summary>
        /// <param name="be_data">the data to be used by the build result editor</param>
        public TestsContributionTab(BuildResultEditorData be_data)
            : base(BuildUIResources.TestsTab, be_data)
        {
            // The checkbox starts unchecked here and Initialize checks it, but the final state is
            // only decided once the results are in.
            InitializeComponent();
            ShowSuccessfulBox.IsChecked = false;

            DisplayItems = new TreeItems();
            //Create the right click menu.
            //Currently only one item shown with the possibility of dynamic population depending
            //on the clicked item.
            ContextMenu m = TestsTreeView.ContextMenu = new ContextMenu();
            MenuItem mnuItem = new MenuItem();
            mnuItem.Header = BuildUIResources.CreateNewWorkItem;
            mnuItem.Click += new RoutedEventHandler(OnCreateNewWorkItemClicked);
            // Starts disabled; the context-menu handler enables it only for a failing or erroring
            // test case in a non-personal build.
            mnuItem.IsEnabled = false;
            m.Items.Add(mnuItem);
        }

        #endregion

        #region BuildEditorContributionTab overrides

        /// <summary>
        /// Marks the tab as pending and disables it, then fetches test results off the UI thread;
        /// FinishTestsDataFetch fills the tree when the fetch ends.
        /// </summary>
        public override void Initialize()
        {
            computer = new PendingChildrenComputer(this.Dispatcher);
            dataProvider = new JUnitTestDataProvider(BeData.GetBuildResultWrapper());
            ShowSuccessfulBox.IsChecked = true;
            dataProvider.SetFlags(true);
            TestsTreeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(computer.OnNodeExpanded));

            //set the tab's header so that it says that it is pending load
            string d = BuildUIResources.BuildPending + @"..." + BuildUIResources.TestsTab;
            BeData.GetController().SetTabItemHeader(BuildUIResources.TestsTab, d);
            DisableTab();

            VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher, BuildUIResources.FetchingTests);
            OperationRunner<TestsContributionTab, List<JUnitTestComponentWrapper>> runner 
                = new OperationRunner<TestsContributionTab, List<JUnitTestComponentWrapper>>(viewer);
            runner.Run(
                delegate(TestsContributionTab tab, IProgressMonitor monitor)
                {
                    try
                    {
                        // Try to acquire object lock so we don't run if the data is already loaded
                        lock (FetchLockObj)
                        {
                            // Returning null here makes the finish step treat the build as having
                            // no tests and hide the tab.
                            if (BeData == null) return null;
                            return BeData.GetTestContributionData(monitor);
                        }
                    }
                    finally
                    {
                        // Runs even when the fetch throws, so the status bar progress always ends.
                        monitor.Done();
                    }
                },
                this,
                FinishTestsDataFetch
            );        
        }


        /// <summary>
        /// Runs when the background fetch ends, possibly on a worker thread, so every UI change is
        /// posted through the Dispatcher; cancelled or failed fetches leave the tab disabled with
        /// its pending header.
        /// </summary>
        private void FinishTestsDataFetch(TestsContributionTab tab, List<JUnitTestComponentWrapper> testComponentWrappers, bool isCanceled, Exception exception)
        {
            // if the fetch was cancelled or there are errors, don't update the UI
            if (isCanceled || exception != null)
                return;

            // if the tree was closed or we are being disposed, don't update the UI
            if (BeData == null || tab == null)
                return;

            // otherwise, update the statusbar and UI
            tab.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.DataBind,
                 new System.Threading.ThreadStart(() =>
                 {
                     // Try to acquire the object
                     // We already acquired the fetch lock
                     // But we need to finish loading before
                     // the beData object is disposed in Tree.Dispose()
                     lock(UpdateLockObj)
                     {
                         try
                         {
                             // Set before any early return, so only the empty-result and
                             // missing-view branches below turn the tab off.
                             _displayTab = true;
                             DisableTab();
                             // Reset the tabs header so it no longer says that it is still fetching data
                             BeData.GetController().SetTabItemHeader(BuildUIResources.TestsTab, BuildUIResources.TestsTab);

                             //check whether there are any non null test results
                             if (testComponentWrappers == null || testComponentWrappers.Count == 0)
                             {
                                 // An empty or null list hides the tab; the finally block still
                                 // enables it and raises the completion event.
                                 _displayTab = false;
                                 return;
                             }

                             // update the Test Results contribution data
                             BeData.SetTestContributorData(tab.Dispatcher, testComponentWrappers);

                             if (BeData.TestsViewObject == null)
                             {
                                 _displayTab = false;
                                 return;
                             }

                             // Builds with failures open showing only the failing items; builds
                             // where everything passed show all tests.
                             if (BeData.TestsViewObject.HasErrorItems())
                             {
                                 ShowSuccessfulBox.IsChecked = false;
                             }
                             else
                             {
                                 ShowSuccessfulBox.IsChecked = true;
                             }
                             // When IsChecked is null, passing tests are shown.
                             dataProvider.SetFlags(ShowSuccessfulBox.IsChecked ?? true);
                             List<TreeItem> items = dataProvider.CreateRootItems(BeData.TestsViewObject.ComponentWrappers);
                             SetItems(items);

                             // Set only after SetItems has filled DisplayItems, so the tree binds
                             // to the finished root items.
                             this.DataContext = DisplayItems;
                         }
                         catch (Exception ex)
                         {
                             // Errors are only traced; the finally block still enables the tab and
                             // signals that loading ended, so the editor is never left waiting.
                             RTCTrace.Exception(ex);
                         }
                         finally
                         {
                             // enable the tab incase we have to turn it off in the middle of things
                             EnableTab();

                             // add an event to this Tab that indicates that the tab has completed fetching all of its data successfully.
                             BeData.GetController().OnTabCompletedLoadingEvent(this, new EventArgs());                            
                         }
                     }
                 }));
        }

        /// <summary>
        /// Re-evaluate the list and remove / re-add items
        /// If the showSuccessful flag is true, then re-add all items
        /// If the showSuccessful flag is set to false then remove success items from the display 
        /// but keep all error items
        /// </summary>
        /// <param name="showSuccessful">flag to determine displaying success items</param>
        private void Reevaluate(bool showSuccessful)
        {
            // Null means the tab was never constructed properly; once it exists, this call reuses
            // the cached root items instead of fetching them again.
            if (DisplayItems == null)
                return;

            dataProvider.SetFlags(showSuccessful);
            List<TreeItem> items = dataProvider.GetRootItems();
            SetItems(items);
        }

        private void SetItems(List<TreeItem> treeItems)
        {
            // A null list leaves the current tree as it is, while an empty list clears it.
            if (treeItems == null)
                return;

            DisplayItems.Clear();
            foreach (TreeItem item in treeItems)
            {
                DisplayItems.Add(item);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes the checkbox is never in the indeterminate state; XAML does not set
            // IsThreeState.
            Reevaluate((bool)ShowSuccessfulBox.IsChecked);
        }

        /// <summary>
        /// @see com.ibm.team.build.ui.editors.buildresult.BuildEditorContributionTab.Dispose()
        /// </summary>
        public override void Dispose()
        {
            // nothing to do here
        }

        public override void DisableTab()
        {
            this.IsEnabled = false;
        }

        public override void EnableTab()
        {
            this.IsEnabled = true;
        }
        #endregion

        /// <summary>
        /// Files a work item only for the selected node if it has errors or failures; the summary
        /// is built from the test name and the description from its content text.
        /// </summary>
        private void OnCreateNewWorkItemClicked(Object sender, RoutedEventArgs e)
        {
            FrameworkElement item = sender as FrameworkElement;

            if (item == null)
                return;

            Object o = TestsTreeView.SelectedItem;
            JUnitTestTreeViewItem ti = o as JUnitTestTreeViewItem;
            if (ti != null)
            {
                if (ti.ErrorCount > 0 || ti.FailureCount > 0)
                {
                    string summary = string.Format(BuildUIResources.TestWorkItemSummary, ti.Name);
                    StringBuilder description = new StringBuilder();
                    description.AppendLine(ti.ContentString);

                    BuildsEventMediator.DefaultInstance.RaiseCreateAssociateWorkItemWithTextEvent(this,
                        new CreateAssociateWorkItemWithTextEventArgs(BeData.GetBuildResultWrapper(), summary, description.ToString()));
                }
            }
        }

        /// <summary>
        /// Re-evaluated every time the menu opens: all items are disabled first, then enabled only
        /// for a failing or erroring test case in a non-personal build.
        /// </summary>
        private void TestTreeView_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement item = sender as FrameworkElement;

            if (item == null)
                return;

            BuildResultWrapper buildResultWrapper = BeData.GetBuildResultWrapper();

            // A null build result counts as not personal.
            bool isPersonalBuild = (buildResultWrapper != null) && buildResultWrapper.PersonalBuild;

            ContextMenu menu = item.ContextMenu;
            DisableContextMenuItems(menu);

            Object o = TestsTreeView.SelectedItem;
            JUnitTestTreeViewItem ti = o as JUnitTestTreeViewItem;
            if (ti != null && ti.TestItemType.Equals(JUnitTestItemType.JUNITTEST_TESTCASE))
            {
                if (ti.ErrorCount > 0 || ti.FailureCount > 0)
                {
                    if (!isPersonalBuild)
                    {
                        EnableContextMenuItems(menu);
                    }
                }
            }
        }

        private void EnableContextMenuItems(ContextMenu menu)
        {
            ItemCollection items = menu.Items;
            foreach (Object o in items)
            {
                MenuItem item = o as MenuItem;
                if (item != null)
                {
                    item.IsEnabled = true;
                }
            }
        }

        private void DisableContextMenuItems(ContextMenu menu)
        {
            ItemCollection items = menu.Items;
            foreach (Object o in items)
            {
                MenuItem item = o as MenuItem;
                if (item != null)
                {
                    item.IsEnabled = false;
                }
            }
        }
    }
}
