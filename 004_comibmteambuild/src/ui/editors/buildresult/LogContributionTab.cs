/*
 * Fills the Logs tab with a build result's downloads and logs. Initialize shows a pending header,
 * disables the tab and starts a background operation that loads log data into BeData.
 * FinishLogsDatFetch then queues a UI update on the tab's dispatcher that restores the header,
 * passes the downloads to the hosted list control, re-enables the tab and raises the controller's
 * tab-completed event.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.ibm.team.build.resources;
using com.ibm.team.build.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
namespace com.ibm.team.build.ui.editors.buildresult
{
	/// <summary>
	/// Log Contribution Tab.
	/// </summary>
	/// <seealso cref="com.ibm.team.build.ui.editors.buildresult.BuildEditorContributionTab"/>
	internal partial class LogContributionTab : BuildEditorContributionTab
	{
		/// <summary>
		/// Serializes the dispatched UI updates from FinishLogsDatFetch.
		/// </summary>
		object UpdateLockObj = new object();
		/// <summary>
		/// Serializes the background fetches into BeData.
		/// </summary>
		object FetchLockObj = new object();

		DownloadItemListControl ctrl;
		
		public LogContributionTab(BuildResultEditorData be_data)
			:base(BuildUIResources.LogsTab, be_data)
		{
			InitializeComponent();

			this.ctrl = new DownloadItemListControl();
			// The list control is created once, and each completed fetch refills it.
			Grid_1.Children.Add(ctrl);
		}

		public override void Initialize()
		{
			String header = BuildUIResources.BuildPending + "..." + BuildUIResources.LogsTab;
			this.BeData.GetController().SetTabItemHeader(BuildUIResources.LogsTab, header);
			this.DisableTab();
			var  progressViewer = new VsStatusbarProgressViewer(this.Dispatcher,BuildUIResources.FetchingLogs);
			var runner = new OperationRunner<LogContributionTab, object>(progressViewer);
			runner.Run(delegate(LogContributionTab tab, IProgressMonitor monitor) 
				{
					try 
					{
						lock (FetchLockObj)
						{					
							// All 100 units of work go to the single sub-monitor below.
							ProgressMonitorUtil.BeginWork(monitor, BuildUIResources.FetchingLogs, 100);	
							this.BeData.SetLogContributorTabData(this.Dispatcher, new SubProgressMonitor(monitor,100));					
						}
					} 
					finally 
					{
						// Runs even if the fetch throws, so the progress display always ends.
						monitor.Done();
					}
					return null;
			}, this, FinishLogsDatFetch);		

        }
		   
		   /// <summary>
           /// Called when the log data fetch is finished. Displays the Build Log Data.
           /// </summary>
		   /// <param name="isCanceled">true if the task was cancelled</param>
           /// <param name="exception">exception. If not null, indicates that the task encountered errors</param>
		   /// <param name="nullObj">Object returned after completion of log data fetch task</param>
		void FinishLogsDatFetch(LogContributionTab tab, object nullObj, bool isCanceled, Exception exception) 
		{
			// On cancel or error the tab stays disabled under the pending header, and no completed
			// event is raised.
			if (isCanceled || exception != null) 
			{
				return;
			}
			if (this.BeData == null || tab == null) 
			{
				return;
			}
			tab.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (ThreadStart)delegate
			{
				lock (UpdateLockObj) 
				{
					try 
					{
						DisableTab();
						_displayTab = true;
						this.BeData.GetController().SetTabItemHeader(BuildUIResources.LogsTab, BuildUIResources.LogsTab);

						// With no log data the tab is not displayed, but the finally block still
						// enables it and raises the event.
						if (this.BeData.LogViewObject == null) 
						{
							_displayTab = false;
							return;
						}			
						
						// Sorts the downloads list in place, then replaces the control's items.
						this.ctrl.Initialize(this.BeData.LogViewObject.Downloads);
					}
					catch (Exception e) 
					{
						RTCTrace.Exception(e);
					}
					finally 
					{					
						this.EnableTab();						
						this.BeData.GetController().OnTabCompletedLoadingEvent(this, new EventArgs());
					}
				}
			});
		}
		
	    public override void Dispose()
	    {
		    
	    }

	    /// <summary>
		/// Disables this tab
		/// </summary>
		public override void DisableTab()
		{
			this.IsEnabled = false;
		}

		/// <summary>
        /// Enables this tab
		/// </summary>
		public override void EnableTab()
		{
			this.IsEnabled = true;
		}
		 
    }
}
