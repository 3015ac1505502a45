using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using com.ibm.team.build.data;
using com.ibm.team.build.resources;
using com.ibm.team.build.util;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.ui.editors.buildresult
{
	/// <summary>
	/// Control that lists the downloads and logs of a build result.
	/// </summary>
	internal partial class DownloadItemListControl : UserControl
	{ 
		public ObservableCollection<DownloadItem> DownloadItems;
		
		#region Constructors
		
		public DownloadItemListControl()
		{
			this.InitializeComponent();
        
			this.DownloadItems = new ObservableCollection<DownloadItem>();			
			this.DownloadsListView.ItemsSource = this.DownloadItems;
					
		}
		#endregion
		
		public void Initialize(List<DownloadItem> downloads)
		{
			// Sorts the caller's list in place before copying it, so the caller sees the new order
			// too.
			downloads.Sort(new DownloadItemSorter());
			// Refills the same collection rather than replacing it, so the unfiltered ItemsSource
			// binding stays valid.
			this.DownloadItems.Clear();
			foreach (DownloadItem download in downloads)
			{
				this.DownloadItems.Add(download);				
			}
		}

		/// <summary>
		/// Context menu opening event handler. Sets up the context menu for the log entries.
		/// </summary>
		void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			FrameworkElement fw = sender as FrameworkElement;
			if (fw == null)
				return;
			// The menu is created once and reused; its items are contributed again on every
			// opening.
			ContextMenu contextMenu = fw.ContextMenu;
			if (contextMenu == null)
			{
				contextMenu= new ContextMenu();
				fw.ContextMenu= contextMenu;
			}

			Selection selection = null;
			List<DownloadItem> selectedItems = new List<DownloadItem>();
			DownloadItem downloadItem;
			// Only DownloadItem entries go into the selection; other selected objects are skipped.
			foreach (Object selectedItem in this.DownloadsListView.SelectedItems) 
			{
				downloadItem = selectedItem as DownloadItem;
				if (downloadItem != null) 
				{
					selectedItems.Add(downloadItem);
				}
			}
			selection = Selection.Create(this, selectedItems);
			
			ContextMenuHelper.ContributeItemsToContextMenu(selection,contextMenu);
		}
		
		
		/// <summary>
		/// Event handler for a clicked link. Downloads the item's repository content if it has any,
		/// otherwise opens its URL in a web browser.
		/// </summary>
        void OnUrlClicked(object sender, RoutedEventArgs e)
        {
			if (e.Source == null) 
			{
				return;
			}
			try 
			{
				Hyperlink hyperlink = e.Source as Hyperlink;
				DownloadItem downloadItem = hyperlink.Tag as DownloadItem;		
				
				// Stored content takes precedence over the URL; an item with neither does nothing.
				if (!String.IsNullOrEmpty(downloadItem.ContentId))				
				{          
					RepositoryContentDownloader downloader = new RepositoryContentDownloader(this, downloadItem);						
					downloader.StartDownload();
				} 
				else if (!String.IsNullOrEmpty(downloadItem.URL)) 
				{
					BuildUtil.OpenURI(downloadItem.URL);
				}
				else 
				{
					return;
				}
			} 
			catch (Exception fault) 
			{
				RTCTrace.Exception(fault);
			} 
			
        }

		private void Go_Button_Click(object sender, RoutedEventArgs e)
		{
			this.FilterDownloadList();
		}

		/// <summary>
		/// Compares the name, label and description of each DownloadItem with the regular expression that the user entered and displays
		/// only those items that match it.
		/// </summary>
		private void FilterDownloadList()
		{
			// Whitespace-only input counts as empty and restores the full list.
			string searchText = this.SearchText.Text.Trim();
			
			if (searchText.Equals(String.Empty))
			{
				this.DownloadsListView.ItemsSource = this.DownloadItems;
				return;
			} 
			
			var results = new ObservableCollection<DownloadItem>();
			Regex regex;
	        
			try
			{
				// User text is a regular expression; an invalid pattern is traced and the current
				// view is left unchanged.
				regex = new Regex(searchText, RegexOptions.Compiled | RegexOptions.IgnoreCase);
			} 
			catch (Exception e)
			{
				RTCTrace.Exception(e);
				return;
			}
			
			foreach (var downloadItem in this.DownloadItems)
			{
	          
				try
				{
					// A null Name, Label or Description makes IsMatch throw, so that item is
					// dropped from the results even if another field would match.
					if (regex.IsMatch(downloadItem.Name) || regex.IsMatch(downloadItem.Label) || regex.IsMatch(downloadItem.Description))
					{
						results.Add(downloadItem);
					}
				} 
				catch (ArgumentNullException e)
				{
					RTCTrace.Exception(e);
				} 
			}	      
			// The filtered collection is a snapshot; a later Initialize refills DownloadItems but
			// not this view.
			this.DownloadsListView.ItemsSource = results;
		}
	}
	
	
}
