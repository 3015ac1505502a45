using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.data;
using com.ibm.team.build.events;
using com.ibm.team.build.resources;
using com.ibm.team.build.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.events;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui;
using com.ibm.team.repository.common;
using BuildsUIResources = com.ibm.team.build.resources.BuildUIResources;

namespace com.ibm.team.build.ui.editors.buildresult
{
    /// <summary>
    /// A work item information contribution tab.
    /// </summary>
    internal partial class WorkItemTab : BuildEditorContributionTab
    {
        #region General Members

        private URLListViewControl WorkItemsIncludedCtrl;
        private URLListViewControl WorkItemsReportedCtrl;

        /// <summary>
        /// Kept in a field so Dispose can unsubscribe the same delegate from the process-wide
        /// mediator.
        /// </summary>
        private EventHandler<BuildResultEditorClickEventArgs> AssociatedWorkItemEventHandler;

        //For One click work item
        public void AssociateWorkItemClickHandler(Object obj)
        {
            BuildsEventMediator.DefaultInstance.RaiseAssociateWorkItemClickEvent(this,
                new BuildResultEditorClickEventArgs(BeData.GetBuildResultWrapper()));

        }

        private object AssociatedWorkItemFetchLock = new object();
        private object AssociatedWorkItemUpdateLock = new object();

        /// <summary>
        /// Creates the work item tab and listens for work items being associated with the build.
        /// </summary>
        /// <param name="be_data">the data to be used by the build result editor</param>
        public WorkItemTab(BuildResultEditorData be_data)
            : base(BuildUIResources.WorkItemsContribName, be_data)
        {
            InitializeComponent();
            WorkItemsIncludedCtrl = new URLListViewControl();
            WorkItemsReportedCtrl = new URLListViewControl();

            AssociatedWorkItemEventHandler = new EventHandler<BuildResultEditorClickEventArgs>(AssociatedWorkItemEvent);
            // The mediator is a shared instance, so this subscription keeps the tab alive until
            // Dispose removes it.
            BuildsEventMediator.DefaultInstance.AssociatedWorkItemEvent += AssociatedWorkItemEventHandler;
            SetInitialGroupBoxVisibility();

            
        }

        private void SetInitialGroupBoxVisibility()
        {
            // Hidden keeps the layout space; each group box becomes Visible only when its list has
            // items.
            WorkItemsReportedGroupBox.Visibility = Visibility.Hidden;
            WorkItemsInclGroupBox.Visibility = Visibility.Hidden;                        
        }

        private void ClearWorkItemControls()
        {
            WorkItemsReportedCtrl.Clear();
            WorkItemsIncludedCtrl.Clear();            
        }

        /// <summary>
        /// Handler method for when a Workitem event is fired
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void AssociatedWorkItemEvent(object sender, BuildResultEditorClickEventArgs args)
        {
            // The event reaches every open editor; only the one showing the same build item
            // refetches.
            if (args == null || BeData == null)
                return;

            BuildResultWrapper buildResultItem = BeData.GetBuildResultWrapper();
            if (args.Wrapper == null || buildResultItem == null)
                return;

            if (!args.Wrapper.ItemId.Equals(buildResultItem.ItemId))
                return;


            // set the tab's header so that it says that it is pending load
            string d = BuildsUIResources.BuildPending + @"..." + BuildsUIResources.WorkItemsContribName;
            BeData.GetController().SetTabItemHeader(BuildsUIResources.WorkItemsContribName, d);
            DisableTab();

            VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher, BuildsUIResources.FetchingWorkItems);
            OperationRunner<WorkItemTab, BuildResultWrapper> runner
                = new OperationRunner<WorkItemTab, BuildResultWrapper>(viewer);
            runner.Run(
                delegate(WorkItemTab tab, IProgressMonitor monitor)
                {
                    try
                    {
                        // Returning null makes FinishAssociatedWorkItem skip the update.
                        if (tab == null || tab.Dispatcher == null) return null;
                        lock (AssociatedWorkItemFetchLock)
                        {
                            // The build result is fetched again so that the new work item links
                            // show up.
                            return BeData.RefetchBuildResultWrapper(monitor);
                        }
                    }
                    finally
                    {
                        monitor.Done();
                    }
                },
                this,
                FinishAssociatedWorkItem
            );
        }

        #endregion



        #region BuildEditorContributionTab overrides

        /// <summary>
        /// Posts the refreshed build data to the UI thread and then rebuilds the lists through
        /// Initialize; a cancel or error leaves the tab disabled with its pending header.
        /// </summary>
        private void FinishAssociatedWorkItem(WorkItemTab tab, BuildResultWrapper result, bool isCanceled, System.Exception exception)
        {
            // if the fetch was cancelled or there are errors, don't update the UI
            if (isCanceled || exception != null)
                return;

            // if the tree was closed or we are being disposed, don't update the UI
            if (BeData == null || result == null)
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
                     lock (AssociatedWorkItemUpdateLock)
                     {
                         try
                         {
                             // Reset the tabs header so it no longer says that it is still fetching data
                             BeData.GetController().SetTabItemHeader(BuildUIResources.WorkItemsContribName, BuildUIResources.WorkItemsContribName);

                             //update the WorkItem contribution data
                             BeData.SetWorkItemContributionData(tab.Dispatcher, result);

                             //Clear old data. Refresh is used because of VSSBM::00023423 
                             Initialize();

                         }
                         catch (Exception ex)
                         {
                             RTCTrace.Exception(ex);
                         }                        
                     }
                 }));
        }
        
        /// <summary>
        /// Rebuilds both lists from BeData; the tab is hidden only when both the reported list and
        /// the included list are empty.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                //disable the tab incase we have to turn it off in the middle of things
                DisableTab();
                // Set first so that only finding no work items at all turns the tab off.
                _displayTab = true;

                //Clear old data. Refresh is used because of VSSBM::00023423
                ClearWorkItemControls();

                bool reportedControlUsed = false;
                bool includedControlUsed = false;

                // do nothing if there are no work items
                if (BeData.WorkItemReportedViewObj != null &&
                    BeData.WorkItemReportedViewObj.WorkItemsList != null &&
                    BeData.WorkItemReportedViewObj.WorkItemsList.Count > 0)
                {
                    // The control copies the list, so later changes to the view object need
                    // another Initialize.
                    WorkItemsReportedCtrl.Initialize(BeData.WorkItemReportedViewObj.WorkItemsList);
                    WorkItemsReportedGroupBox.Visibility = Visibility.Visible;
                    reportedControlUsed = true;
                }

                if (BeData.WorkItemIncludedViewObj != null &&
                    BeData.WorkItemIncludedViewObj.WorkItemsList != null &&
                    BeData.WorkItemIncludedViewObj.WorkItemsList.Count > 0)
                {
                    WorkItemsIncludedCtrl.Initialize(BeData.WorkItemIncludedViewObj.WorkItemsList);
                    WorkItemsInclGroupBox.Visibility = Visibility.Visible;
                    includedControlUsed = true;
                }

                if (!includedControlUsed && !reportedControlUsed)
                {
                    _displayTab = false;
                }
                else
                {
                    // The reported work items end with the link that associates another work item
                    // with the build (AssociateWorkItemClickHandler).
                    WorkItemsReportedCtrl.UrlItems.Add(new URLItem(BuildsUIResources.AssociateWorkItem, null, AssociateWorkItemClickHandler, URLType.GeneralURI));
                    WorkItemsReportedGroupBox.Visibility = Visibility.Visible;
                }

                // Assigned every time even when unused, so the group box always holds the control.
                WorkItemsReportedGroupBox.Content = WorkItemsReportedCtrl;
                WorkItemsInclGroupBox.Content = WorkItemsIncludedCtrl;
            }
            catch (Exception e)
            {
                RTCTrace.Exception(e);
            }
            finally
            {
                // Always re-enables the tab and signals completion, even after an exception, so
                // the editor does not wait forever.
                EnableTab();

                // add an event to this Tab that indicates that the tab has completed fetching all of its data successfully.
                BeData.GetController().OnTabCompletedLoadingEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// @see com.ibm.team.build.ui.editors.buildresult.BuildEditorContributionTab.Dispose()
        /// </summary>
        public override void Dispose()
        {
            // Without this the mediator keeps a reference to the tab and would keep handling
            // events for a closed editor.
            BuildsEventMediator.DefaultInstance.AssociatedWorkItemEvent -= AssociatedWorkItemEventHandler;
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
    }
}
