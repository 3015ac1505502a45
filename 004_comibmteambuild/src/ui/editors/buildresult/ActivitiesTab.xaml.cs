using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.data;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.build.ui.editors.buildresult
{
	/// <summary>
	/// Interaction logic for ActivitiesTab.xaml
	/// </summary>
	partial class ActivitiesTab : BuildEditorContributionTab
	{
		private readonly Object _fetchLockObj = new Object();
		private readonly Object _updateLockObj = new Object();
		private static OperationRunner<ActivitiesTab, Object>.RunWithProgress al;

		public ActivitiesTab(BuildResultEditorData be_data)
			: base(BuildUIResources.ActivitiesTab, be_data)
		{
			InitializeComponent();

			// Add the "Copy" context menu option to do just what one would expect it to do.
			ContextMenu ctxtmenu
			= ActivitiesListView.ContextMenu
			= new ContextMenu();

			MenuItem menuitem = new MenuItem();
			menuitem.Header = BuildUIResources.Copy_Menu;
			menuitem.Click += OnCopyClicked;

			ctxtmenu.Items.Add(menuitem);
		}

		public override void Initialize()
		{
			string header = BuildUIResources.BuildPending
							+ "..."
							+ BuildUIResources.ActivitiesTab;

			BeData.GetController().SetTabItemHeader(
				BuildUIResources.ActivitiesTab, header);

			// The tab stays disabled while activities load in the background and is enabled again
			// only on a successful fetch.
			DisableTab();
			VsStatusbarProgressViewer progressViewer = new VsStatusbarProgressViewer(
				this.Dispatcher, BuildUIResources.FetchingActivities);
			OperationRunner<ActivitiesTab, Object> fetchingActivitiesDataThread = new OperationRunner<ActivitiesTab, Object>(progressViewer);
			fetchingActivitiesDataThread.Run(delegate(ActivitiesTab tab, IProgressMonitor monitor)
			{
				try
				{
					// Serialises fetches so that two Initialize calls do not fill the activity
					// data at the same time.
					lock (this._fetchLockObj)
					{
						monitor.BeginWork(BuildUIResources.FetchingActivities, 100);
						BeData.SetActivitiesTabData(new SubProgressMonitor(monitor, 100));
					}
					return null;
				}
				finally
				{
					monitor.Done();
				}
			},
			this,
			//RunWithProgress
			delegate (ActivitiesTab tab, Object nullObj, bool isCanceled, Exception exception)
			{
				FinishActivitiesDataFetch(tab, nullObj, isCanceled, exception);
			} //RunComplete
 );
		}

		private void FinishActivitiesDataFetch(ActivitiesTab tab, Object nullObj, Boolean isCanceled, Exception exception)
		{
			// On cancel or error the tab keeps its pending header and stays disabled.
			if (isCanceled || exception != null) {
				return;
			}
			// scenario load a build, issue Update Build button press - switch to another 
			// build result editor thats fine -async call below take a while, and is unsafe if BeData or context/tab has changed !
			if (this.BeData == null || tab == null) {
				return;
			}
			try{
				// The completion callback may run off the UI thread, so the UI update is posted to
				// the tab's dispatcher.
				tab.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(() =>
				{
					lock (this._updateLockObj)
					{
						DisableTab();
						this._displayTab = true;
						BeData.GetController().SetTabItemHeader(
							BuildUIResources.ActivitiesTab, BuildUIResources.ActivitiesTab);
						// The view binds to the fetched activity object only after the header has
						// been reset.
						this.DataContext = BeData.BrActivityViewObject;
						EnableTab();
					}
				}));
			}catch(Exception e){
				RTCTrace.Exception(e);
			}
		}
		/// <summary>
		/// Fill-in the "copy" string; a tab delimited multi-[row/column] data string.
		///  Useful for pasting into text, excel, etc.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="evt"></param>
		public void OnCopyClicked(Object e, RoutedEventArgs evt)
		{
			try{
				// Errors during copying are only traced, so a failed copy leaves the clipboard
				// unchanged without any message.
				if (evt.Source == null) {
					return;
				}
				if (ActivitiesListView.SelectedItems == null) {	// Maybe nothing safe in the listView?
					return;
				}

				// Get the goods from the BuildActivityViewObject:
				String copystring =
					BuildActivityViewObject.getCopyStrings(
					ActivitiesListView.SelectedItems);

				// Write it out, to windows clipboard object:
				ClipboardUtils.CopyToClipboardAsText(copystring);
			}catch(Exception e1){
				RTCTrace.Exception(e1);
			}
		}
		public override void Dispose(){}
		public override void DisableTab()
		{
			IsEnabled = false;
		}

		public override void EnableTab()
		{
			IsEnabled = true;
		}

	}
}
